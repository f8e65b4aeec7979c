using System.ComponentModel;
using System.Windows.Forms;

namespace RespMatrice
{
    /// <summary>
    /// About box: the program's name and version.
    /// </summary>
    public class Appropos : Form
    {
        private IContainer components;

        private Label label1;

        private Button okbtn;

        public Appropos()
        {
            this.InitializeComponent();
            // Name and version come from the assembly attributes, so the label follows the build
            // instead of designer text.
            this.label1.Text = string.Concat(Application.ProductName, " ", Application.ProductVersion);
        }

        protected override void Dispose(bool disposing)
        {
            // components stays null while the designer has added no container-held components.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.okbtn = new Button();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 24);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.okbtn.DialogResult = DialogResult.OK;
            this.okbtn.Location = new System.Drawing.Point(110, 64);
            this.okbtn.Name = "okbtn";
            this.okbtn.Size = new System.Drawing.Size(75, 23);
            this.okbtn.TabIndex = 1;
            this.okbtn.Text = "OK";
            this.okbtn.UseVisualStyleBackColor = true;
            base.AcceptButton = this.okbtn;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(294, 100);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.okbtn);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Appropos";
            this.Text = "Appropos";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
