using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RespMatrice.Tests
{
    public class FormsTests
    {
        private static T Field<T>(object owner, string name)
        {
            // Private designer fields are read by name; renaming one fails here at run time.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Clicks the button and closes, and gives back, the modal windows that it opens.</summary>
        private static List<Form> Click(Button button)
        {
            List<Form> modals = new List<Form>();
            // A Windows Forms timer ticks on the UI thread, inside the modal dialog's own message
            // loop, while PerformClick is still blocked.
            using (Timer timer = new Timer() { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Copied first because closing a form changes OpenForms.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        modals.Add(form);
                        form.Close();
                    }
                };
                timer.Start();
                button.PerformClick();
            }
            return modals;
        }

        private static List<Matrice> OpenMatrices()
        {
            return Application.OpenForms.OfType<Matrice>().ToList();
        }

        [Fact]
        public void SignInOpensTheMainWindowWithTheCredentialsOnlyWhenBothAreGiven()
        {
            using (Login login = new Login())
            {
                login.Show();
                Field<TextBox>(login, "user").Text = "cn=admin";
                // Only the user is filled, so one dialog must appear and no main window.
                List<Form> modals = Click(Field<Button>(login, "okbtn"));
                Assert.Single(modals);
                Assert.Empty(OpenMatrices());

                Field<TextBox>(login, "password").Text = "secret";
                // With both filled no dialog may appear.
                Assert.Empty(Click(Field<Button>(login, "okbtn")));
                Matrice matrice = Assert.Single(OpenMatrices());
                Assert.Equal("cn=admin", Field<string>(matrice, "_user"));
                Assert.Equal("secret", Field<string>(matrice, "_password"));
                // The main window is not in the using block, so it is disposed by hand.
                matrice.Dispose();
            }
        }

        [Fact]
        public void ClosingTheMainWindowClosesTheHiddenSignIn()
        {
            // Not in a using block: closing the main window must close this one too.
            Login login = new Login();
            login.Show();
            Field<TextBox>(login, "user").Text = "cn=admin";
            Field<TextBox>(login, "password").Text = "secret";
            Field<Button>(login, "okbtn").PerformClick();
            Assert.Single(OpenMatrices()).Close();
            Assert.Empty(Application.OpenForms);
            // Takes the quit message that Application.Exit posted, which would end the next dialog.
            Application.DoEvents();
        }

        [Fact]
        public void ApproposButtonOpensTheAboutDialog()
        {
            using (Matrice matrice = new Matrice("user", "password"))
            {
                matrice.Show();
                Assert.IsType<Appropos>(Assert.Single(Click(Field<Button>(matrice, "ApproposBTN"))));
            }
        }

        [Fact]
        public void ApplyWithNothingLoadedSaysMatriceVide()
        {
            using (Matrice matrice = new Matrice("user", "password"))
            {
                matrice.Show();
                // The dialog is told apart by its caption.
                Assert.Equal("Error", Assert.Single(Click(Field<Button>(matrice, "Executer"))).Text);
            }
        }
    }
}
