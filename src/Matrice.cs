/*
 * Lets the operator pick an Excel workbook, loads its worksheet named Matrice into a grid, and on
 * request hands that table to MatriceExec on a worker thread to apply group memberships. The
 * loaded table in initialData is shared by the grid and the worker, so the grid is made read-only
 * while the worker runs. The worker reports progress through UpdateUI, which posts label changes
 * back to the UI thread through the SynchronizationContext captured at construction. Closing this
 * window ends the application.
 */
using ActiveDirectoryHelper;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RespMatrice
{
    public class Matrice:Form
    {
        private string _user = "";

        private string _password = "";

        private DataTable initialData;

        /// <summary>
        /// Used to marshal progress updates from the worker thread onto the thread that created
        /// this form.
        /// </summary>
        private readonly SynchronizationContext _SynchronizationContext;

        private IContainer components;

        private Button FichierBTN;

        private TextBox sourceFile;

        private Label label1;

        private DataGridView matriceData;

        private Button Executer;

        private Button ApproposBTN;

        private Label progressLabel;

        /// <summary>
        /// Time of the last progress update that was posted; UpdateUI compares against it to
        /// throttle updates.
        /// </summary>
        private DateTime previousTime = DateTime.Now;

        public Matrice()
        {
            this.InitializeComponent();
            // Read after InitializeComponent because creating the first control installs the
            // Windows Forms context on this thread, so Current is already set even before a
            // message loop runs.
            this._SynchronizationContext = SynchronizationContext.Current;
        }

        public Matrice(string user, string password)
        {
            this.InitializeComponent();
            this._SynchronizationContext = SynchronizationContext.Current;
            this._user = user;
            this._password = password;
        }

        private void FichierBTN_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.DefaultExt = "xlsx";
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.Filter = "Excel files 2007 (*.xlsx)|*.xlsx|Excel files 2003 (*.xls)|*.xls|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 1;
                openFileDialog.RestoreDirectory = true;
                openFileDialog.ReadOnlyChecked = true;
                openFileDialog.ShowReadOnly = true;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string fileName = openFileDialog.FileName;
                    this.sourceFile.Text = fileName;
                    // The header flag "Yes" makes the first row supply column names such as
                    // Utilisateur, which MatriceExec looks up by name. If loading fails, null
                    // comes back, the grid is cleared, and Executer_Click then reports an empty
                    // matrix.
                    this.initialData = Matrice.LoadExcelInitial(fileName, (new FileInfo(fileName)).Extension, "Yes");
                    this.matriceData.DataSource = this.initialData;
                    this.matriceData.Refresh();
                }
            }
            catch (Exception exception)
            {
                // Errors from the dialog or from grid binding are only logged, so the form stays
                // usable.
                LogWriter.LogWrite(string.Concat("load configuration:", exception.Message));
            }
        }

        /// <summary>
        /// Always reads the worksheet named Matrice.
        /// </summary>
        private static DataTable LoadExcelInitial(string path, string Extension, string isHDR)
        {
            return Matrice.LoadExcelInitial(path, Extension, isHDR, "Matrice");
        }

        /// <summary>
        /// Picks a connection string template from application configuration by extension (.xls or
        /// .xlsx, compared case-insensitively), fills {0} with the file path and {1} with the
        /// header flag, then fills a new table with every row of the sheet. Any other extension
        /// leaves the string empty, so opening fails and the method logs and returns null instead
        /// of throwing.
        /// </summary>
        private static DataTable LoadExcelInitial(string FilePath, string Extension, string isHDR, string SheetName)
        {
            string connectionString = "";
            DataTable dataTable = new DataTable();
            string lowerCaseExtension = Extension?.ToLowerInvariant();
            if (lowerCaseExtension != null)
            {
                if (lowerCaseExtension == ".xls")
                {
                    connectionString = ConfigurationManager.ConnectionStrings["Excel03ConString"].ConnectionString;
                }
                else
                {
                    if (lowerCaseExtension == ".xlsx")
                    {
                        connectionString = ConfigurationManager.ConnectionStrings["Excel07ConString"].ConnectionString;
                    }
                }
            }
            try
            {
                connectionString = string.Format(connectionString, FilePath, isHDR);
                using (OleDbConnection oleDbConnection = new OleDbConnection(connectionString))
                using (OleDbCommand oleDbCommand = new OleDbCommand())
                {
                    OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter();
                    oleDbCommand.Connection = oleDbConnection;
                    oleDbConnection.Open();
                    // With the OLE DB Excel provider, a $ after the name addresses a whole
                    // worksheet; for example, SheetName Matrice gives SELECT * From [Matrice$].
                    oleDbCommand.CommandText = string.Format("SELECT * From [{0}$]", SheetName);
                    oleDbDataAdapter.SelectCommand = oleDbCommand;
                    oleDbDataAdapter.Fill(dataTable);
                    oleDbConnection.Close();
                }
            }
            catch (Exception exception)
            {
                LogWriter.LogWrite(string.Format("{0}{1}    \n{2}", exception, SheetName, connectionString));
                return null;
            }
            return dataTable;
        }

        private async void Executer_Click(object sender, EventArgs e)
        {
            if (this.initialData == null)
            {
                MessageBox.Show("Matrice vide", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                // Disabling the button stops a second run from starting while one is in progress.
                // Read-only keeps edits out of initialData while the worker reads it.
                this.Executer.Enabled = false;
                this.matriceData.ReadOnly = true;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // Runs on a thread-pool thread so the window keeps responding. The worker touches
                // this form only through UpdateUI.
                await Task.Run(() =>
                {
                    MatriceExec matriceExec = new MatriceExec(this.initialData, this, this._user, this._password);
                    matriceExec.applyPermission();
                });
                // Elapsed time uses whole minutes by integer division; for example, 119000 ms
                // shows as 1 and anything under 60000 ms shows as 0.
                MessageBox.Show(string.Concat("Exécution terminé avec succès time: ", (stopwatch.ElapsedMilliseconds / 60000L).ToString(), " minutes"), "Execution des permissions", MessageBoxButtons.OK);
                this.matriceData.ReadOnly = false;
                this.Executer.Enabled = true;
            }
        }

        private void ApproposBTN_Click(object sender, EventArgs e)
        {
            Appropos appropos = new Appropos()
            {
                StartPosition = FormStartPosition.CenterParent
            };
            appropos.ShowDialog();
        }

        /// <summary>
        /// Called from the worker thread. A call arriving 50 ms or less after the last posted one
        /// is dropped, so after a post at 0 ms, calls at 30 and 50 ms are skipped and a call at 60
        /// ms is posted. The posted delegate runs on the UI thread and receives value as its state
        /// argument.
        /// </summary>
        public void UpdateUI(string value)
        {
            DateTime now = DateTime.Now;
            if ((now - this.previousTime).TotalMilliseconds <= 50)
            {
                return;
            }
            this._SynchronizationContext.Post((object o) =>
            {
                this.matriceData.ClearSelection();
                this.progressLabel.Text = string.Concat("Encour : ", (string)o);
            }, value);
            this.previousTime = now;
        }

        private void Matrice_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Application.Exit raises FormClosing again on every open form, this one included.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                Application.Exit();
            }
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
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Matrice));
            this.FichierBTN = new Button();
            this.sourceFile = new TextBox();
            this.label1 = new Label();
            this.matriceData = new DataGridView();
            this.Executer = new Button();
            this.ApproposBTN = new Button();
            this.progressLabel = new Label();
            ((ISupportInitialize)this.matriceData).BeginInit();
            base.SuspendLayout();
            this.FichierBTN.Location = new System.Drawing.Point(420, 25);
            this.FichierBTN.Name = "FichierBTN";
            this.FichierBTN.Size = new System.Drawing.Size(75, 23);
            this.FichierBTN.TabIndex = 0;
            this.FichierBTN.Text = "...";
            this.FichierBTN.UseVisualStyleBackColor = true;
            this.FichierBTN.Click += new EventHandler(this.FichierBTN_Click);
            this.sourceFile.Location = new System.Drawing.Point(139, 28);
            this.sourceFile.Name = "sourceFile";
            this.sourceFile.Size = new System.Drawing.Size(275, 20);
            this.sourceFile.TabIndex = 1;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(121, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Fichier des permissions :";
            this.matriceData.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.matriceData.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.matriceData.Location = new System.Drawing.Point(3, 79);
            this.matriceData.Name = "matriceData";
            this.matriceData.Size = new System.Drawing.Size(585, 275);
            this.matriceData.TabIndex = 3;
            this.Executer.Location = new System.Drawing.Point(420, 50);
            this.Executer.Name = "Executer";
            this.Executer.Size = new System.Drawing.Size(75, 23);
            this.Executer.TabIndex = 4;
            this.Executer.Text = "Appliqué";
            this.Executer.UseVisualStyleBackColor = true;
            this.Executer.Click += new EventHandler(this.Executer_Click);
            this.ApproposBTN.Location = new System.Drawing.Point(501, 25);
            this.ApproposBTN.Name = "ApproposBTN";
            this.ApproposBTN.Size = new System.Drawing.Size(75, 23);
            this.ApproposBTN.TabIndex = 5;
            this.ApproposBTN.Text = "Appropos";
            this.ApproposBTN.UseVisualStyleBackColor = true;
            this.ApproposBTN.Click += new EventHandler(this.ApproposBTN_Click);
            this.progressLabel.AutoSize = true;
            this.progressLabel.Location = new System.Drawing.Point(139, 55);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(52, 13);
            this.progressLabel.TabIndex = 6;
            this.progressLabel.Text = "En cours:";
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(600, 366);
            base.Controls.Add(this.progressLabel);
            base.Controls.Add(this.ApproposBTN);
            base.Controls.Add(this.Executer);
            base.Controls.Add(this.matriceData);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.sourceFile);
            base.Controls.Add(this.FichierBTN);
            base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
            base.Name = "Matrice";
            this.Text = "Matrice des responsabilities";
            base.FormClosing += new FormClosingEventHandler(this.Matrice_FormClosing);
            ((ISupportInitialize)this.matriceData).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
