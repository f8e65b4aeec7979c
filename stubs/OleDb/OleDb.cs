// Stand-in for the Excel OLE DB provider (Jet, ACE), compiled into the program off Windows, where
// Mono's System.Data.OleDb is not implemented. It holds only what Matrice.LoadExcelInitial calls
// and reads the workbook with the ExcelDataReader package.
using ExcelDataReader;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        private readonly DbConnectionStringBuilder settings;

        private Stream workbook;

        public OleDbConnection(string connectionString)
        {
            this.settings = new DbConnectionStringBuilder() { ConnectionString = connectionString };
        }

        public void Open()
        {
            this.workbook = File.OpenRead((string)this.settings["Data Source"]);
        }

        public void Close()
        {
            this.workbook.Dispose();
        }

        public void Dispose()
        {
            this.workbook?.Dispose();
        }

        /// <summary>
        /// With HDR=Yes the first row names the columns, else they are F1, F2, ... Empty cells are
        /// DBNull.
        /// </summary>
        internal int Read(string sheet, DataTable dataTable)
        {
            bool header = Regex.IsMatch((string)this.settings["Extended Properties"], @"HDR\s*=\s*Yes", RegexOptions.IgnoreCase);
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(this.workbook))
            {
                while (reader.Name != sheet)
                {
                    if (!reader.NextResult())
                    {
                        throw new ArgumentException(string.Concat("No sheet ", sheet, " in the workbook"));
                    }
                }
                bool named = header && reader.Read();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    dataTable.Columns.Add(named ? Convert.ToString(reader.GetValue(i)) : string.Concat("F", i + 1));
                }
                while (reader.Read())
                {
                    DataRow row = dataTable.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    }
                    dataTable.Rows.Add(row);
                }
            }
            return dataTable.Rows.Count;
        }
    }

    public class OleDbCommand : IDisposable
    {
        /// <summary>Holds nothing of its own: the connection holds the workbook.</summary>
        public void Dispose()
        {
        }

        public OleDbConnection Connection { get; set; }

        public string CommandText { get; set; }
    }

    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// Reads the sheet that the command names as [Name$].
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            string sheet = Regex.Match(this.SelectCommand.CommandText, @"\[(.+)\$\]").Groups[1].Value;
            return this.SelectCommand.Connection.Read(sheet, dataTable);
        }
    }
}
