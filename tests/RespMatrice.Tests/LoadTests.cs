using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace RespMatrice.Tests
{
    public class LoadTests
    {
        /// <summary>Matrice.LoadExcelInitial with the arguments that FichierBTN_Click gives it.</summary>
        private static DataTable Load(string path)
        {
            // Picked by its three string parameters; a signature change makes load null.
            MethodInfo load = typeof(Matrice).GetMethod("LoadExcelInitial", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string), typeof(string), typeof(string) }, null);
            return (DataTable)load.Invoke(null, new object[] { path, new FileInfo(path).Extension, "Yes" });
        }

        private static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        [Theory]
        [InlineData("Matrice.xlsx")]
        [InlineData("Matrice.xls")]
        public void LoadReadsTheMatriceSheetWithItsFirstRowAsHeaders(string name)
        {
            DataTable table = Load(Data(name));
            Assert.Equal(new[] { "Nom", "Prenom", "Utilisateur", "Finance", "RH.Paie" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "jdupont", "mmartin", "pdurand", "slefevre" }, table.Rows.Cast<DataRow>().Select(r => r["Utilisateur"].ToString()));
            Assert.Equal("E", table.Rows[0]["RH.Paie"]);
            // An empty cell comes back as DBNull, not an empty string.
            Assert.Equal(DBNull.Value, table.Rows[2]["Finance"]);
        }

        [Fact]
        public void LoadGivesNullForAWorkbookWithoutMatriceOrAnotherKindOfFile()
        {
            Assert.Null(Load(Data("SansMatrice.xlsx")));
            // The test assembly stands for a file that is no workbook.
            Assert.Null(Load(typeof(LoadTests).Assembly.Location));
        }
    }
}
