/*
 * Collects a user name and password and passes both to a new Matrice window, which handles the
 * rest of the session. OK refuses to continue while either box is empty. Cancel closes this form,
 * and Enter and Escape trigger the same two buttons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RespMatrice
{
    public class Login : Form
    {
        private IContainer components;

        private Button okbtn;

        private Label label1;

        private Label label2;

        private Button cancelbtn;

        private TextBox user;

        private TextBox password;

        public Login()
        {
            this.InitializeComponent();
        }

        private void okbtn_Click(object sender, EventArgs e)
        {
            // Both fields are required. An empty value only shows a message and leaves this form
            // open so the user can try again.
            if (string.IsNullOrEmpty(this.user.Text) || string.IsNullOrEmpty(this.password.Text))
            {
                MessageBox.Show("Please provide UserName and Password");
                return;
            }
            // The credentials go into the matrix window, which hands them to MatriceExec for its
            // directory helper.
            Matrice matrice = new Matrice(this.user.Text, this.password.Text)
            {
                StartPosition = FormStartPosition.CenterScreen
            };
            // The matrix window exits the application when it closes. Shown modeless: Mono's
            // modal loop would take the quit message that Application.Exit posts.
            this.Hide();
            matrice.Show();
        }

        private void cancelbtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Login));
            this.okbtn = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.cancelbtn = new Button();
            this.user = new TextBox();
            this.password = new TextBox();
            base.SuspendLayout();
            this.okbtn.DialogResult = DialogResult.OK;
            this.okbtn.Location = new System.Drawing.Point(91, 109);
            this.okbtn.Name = "okbtn";
            this.okbtn.Size = new System.Drawing.Size(75, 23);
            this.okbtn.TabIndex = 0;
            this.okbtn.Text = "OK";
            this.okbtn.UseVisualStyleBackColor = true;
            this.okbtn.Click += new EventHandler(this.okbtn_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(64, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Nom Utilisateur";
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(67, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(71, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Mot de passe";
            this.cancelbtn.DialogResult = DialogResult.Cancel;
            this.cancelbtn.Location = new System.Drawing.Point(183, 109);
            this.cancelbtn.Name = "cancelbtn";
            this.cancelbtn.Size = new System.Drawing.Size(75, 23);
            this.cancelbtn.TabIndex = 3;
            this.cancelbtn.Text = "Cancel";
            this.cancelbtn.UseVisualStyleBackColor = true;
            this.cancelbtn.Click += new EventHandler(this.cancelbtn_Click);
            this.user.Location = new System.Drawing.Point(157, 35);
            this.user.Name = "user";
            this.user.Size = new System.Drawing.Size(125, 20);
            this.user.TabIndex = 4;
            this.password.Location = new System.Drawing.Point(157, 65);
            this.password.Name = "password";
            this.password.PasswordChar = '*';
            this.password.Size = new System.Drawing.Size(125, 20);
            this.password.TabIndex = 5;
            base.AcceptButton = this.okbtn;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.cancelbtn;
            base.ClientSize = new System.Drawing.Size(294, 144);
            base.Controls.Add(this.password);
            base.Controls.Add(this.user);
            base.Controls.Add(this.cancelbtn);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.okbtn);
            base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            base.Name = "Login";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Authentification";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
