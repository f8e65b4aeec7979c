using ActiveDirectoryHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace RespMatrice.Tests
{
    /// <summary>
    /// Runs against the directory stand-in of stubs/ldap, started by its start.sh.
    /// </summary>
    public class ApplyTests : IDisposable
    {
        private const string Admin = "cn=admin,dc=respmatrice,dc=local";

        private static readonly string[] Groups = { "G_Finance_L", "G_Finance_E", "G_RH.Paie_L", "G_RH.Paie_E" };

        private static DataTable Sheet()
        {
            DataTable table = new DataTable();
            // The sheet header is RH#Paie, yet the test expects it to fill the G_RH.Paie groups.
            foreach (string column in new[] { "Nom", "Prenom", "Utilisateur", "Finance", "RH#Paie" })
            {
                table.Columns.Add(column);
            }
            table.Rows.Add("Dupont", "Jean", "jdupont", "L", "E");
            table.Rows.Add("Martin", "Marie", "mmartin", "E", "L");
            // X is no known letter, so pdurand must join no Finance group.
            table.Rows.Add("Durand", "Paul", "pdurand", "X", "L");
            // A blank login is skipped and logged with the person's name instead.
            table.Rows.Add("Sans", "Login", "", "L", "E");
            return table;
        }

        private static Dictionary<string, string> Members()
        {
            ActiveDirectoryHlp directory = new ActiveDirectoryHlp(Admin, "admin");
            // Logins are sorted and comma-joined so each group compares as one string whatever
            // order the directory returns.
            return Groups.ToDictionary(g => g, g => string.Join(",", directory.GetUserFromGroup(g).Select(u => u.LoginName).OrderBy(l => l)));
        }

        private static string Log(MatriceExec exec)
        {
            // The file sits beside the test binaries, named after the run's logFileName.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exec.logFileName + ".txt"));
        }

        /// <summary>
        /// The stand-in closes connections idle for a second. Waiting for that ends the LDAP client's
        /// reader threads, which under Mono crash the test host when its domain unloads under them.
        /// </summary>
        public void Dispose()
        {
            Thread.Sleep(2000);
        }

        [Fact]
        public void ApplyRefillsEachGroupWithTheLoginsOfItsLetter()
        {
            ActiveDirectoryHlp directory = new ActiveDirectoryHlp(Admin, "admin");
            // slefevre is not on the sheet; its absence afterwards shows that groups are emptied
            // before refilling.
            directory.AddUserToGroup("slefevre", "G_Finance_L");
            using (Matrice form = new Matrice(Admin, "admin"))
            {
                MatriceExec exec = new MatriceExec(Sheet(), form, Admin, "admin");
                exec.applyPermission();
                Dictionary<string, string> members = Members();
                Assert.Equal("jdupont", members["G_Finance_L"]);
                Assert.Equal("mmartin", members["G_Finance_E"]);
                Assert.Equal("mmartin,pdurand", members["G_RH.Paie_L"]);
                Assert.Equal("jdupont", members["G_RH.Paie_E"]);
                Assert.Contains("ApplyPermission User empty Error:Sans Login", Log(exec));
            }
        }

        [Fact]
        public void ApplyWithAWrongPasswordChangesNothingAndLogsTheErrors()
        {
            // Read with the admin password, so the comparison shows the wrong password changed
            // nothing.
            Dictionary<string, string> before = Members();
            using (Matrice form = new Matrice(Admin, "wrong"))
            {
                MatriceExec exec = new MatriceExec(Sheet(), form, Admin, "wrong");
                exec.applyPermission();
                Assert.Equal(before, Members());
                string log = Log(exec);
                // Both the clearing and each add must fail and be logged, not stop the run.
                Assert.Contains("clearGroup Error:LdapException: (49) Invalid Credentials", log);
                Assert.Contains("Set permission Error:AddUserToGroup jdupont G_Finance_L: Invalid Credentials", log);
            }
        }
    }
}
