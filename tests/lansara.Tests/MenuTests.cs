/*
 * Checks the home menu of a signed-in member. Each tile must push exactly its own page above the
 * menu. The certificate tile must pick the newest contract that has not ended, or warn when none
 * is left. Contract end dates are changed straight in the database and reset to null afterwards.
 * Certificate files are found through the output lines the viewer logs.
 */
using System.Text;
using DataAccess;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class MenuTests
    {
        [Fact]
        public void EachTileOfTheHomeMenuOpensItsPageOnTheNavigationStack()
        {
            // Signs in with the second test account rather than the default one.
            AppDriver.SignIn(AppDriver.JeanLucNumero, AppDriver.JeanLucPassword);
            // Each pair is a tile's text and the page type it must open.
            foreach (var (texte, type) in new[] { ("Mes messages", typeof(Pages.Messages)), ("Mes remboursements", typeof(Remboursements)),
                ("Mes cotisations", typeof(Cotisations)), ("Professionnels de santé", typeof(MoteurRechercherProfessionnel)),
                ("Nous contacter", typeof(NousContacter)), ("Mon espace", typeof(SousMenuAccueil)), ("Mon attestation", typeof(FicheAttestation)) })
            {
                AppDriver.Tap(texte);
                Assert.True(AndroidHost.WaitUntil(() => AndroidHost.CurrentPage?.GetType() == type), texte + " does not open " + type.Name);
                // The stack must hold only the menu and the new page, so a tile may not push or
                // replace anything else.
                Assert.Equal(new[] { typeof(MenuAccueil), type }, AppDriver.On(p => p.Navigation.NavigationStack.Select(x => x.GetType()).ToArray()));
                // Only the certificate page gets a content check: the PDF bytes are read as
                // Latin-1 text.
                if (type == typeof(FicheAttestation))
                    // His contract is in La Métropole: its population label makes the certificate the Métropole one.
                    Assert.Contains("centre de gestion de La Métropole", Encoding.Latin1.GetString(File.ReadAllBytes(Attestation("5201"))));
                // Pops without animation and waits for the menu before the next tile, so the next
                // tap lands on the menu.
                AppDriver.On(p => p.Navigation.PopAsync(false));
                AppDriver.WaitFor<MenuAccueil>();
            }
        }

        [Fact]
        public void TheCertificateTileTakesTheNewestContractNotEndedAndWarnsWithoutOne()
        {
            AppDriver.SignIn();
            try
            {
                // Ending contract 5102 yesterday leaves 5101 as the newest open contract.
                Terminer(5102, DateTime.Today.AddDays(-1));
                AppDriver.Tap("Mon attestation");
                AppDriver.WaitFor<FicheAttestation>();
                Assert.EndsWith("attestation_2024017_5101.pdf", Attestation("5101"));
                AppDriver.On(p => p.Navigation.PopAsync(false));
                AppDriver.WaitFor<MenuAccueil>();

                // With 5101 ended as well, no contract is open: an alert is shown and the menu
                // stays.
                Terminer(5101, DateTime.Today.AddDays(-1));
                AppDriver.Tap("Mon attestation");
                Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Contains("Alert Attestation | Aucun contrat en cours.")));
                Assert.IsType<MenuAccueil>(AndroidHost.CurrentPage);
            }
            finally
            {
                // Clears both end dates even when an assert fails, so later tests see both
                // contracts open.
                Terminer(5101, null);
                Terminer(5102, null);
            }
        }

        /// <summary>
        /// Writes the end date straight into the Contrat table under the connection's lock; null
        /// clears it.
        /// </summary>
        static void Terminer(int idAdhesion, DateTime? fin) => AndroidHost.Run(() =>
        {
            lock (Data.Connection) Data.Connection.Execute("update Contrat set date_fin_contrat = ? where _id = ?", fin, idAdhesion);
        });

        // The file the certificate viewer shows, once the one for this contract is loaded.
        static string Attestation(string idAdhesion)
        {
            string ligne = null;
            // LastOrDefault takes the newest matching line, so an earlier showing of the same
            // contract's certificate is not returned first.
            Assert.True(AndroidHost.WaitUntil(() => (ligne = AppDriver.Output().LastOrDefault(l => l.StartsWith("LoadUrl ") && l.Contains(" | file found: ") && l.EndsWith("_" + idAdhesion + ".pdf"))) != null),
                "no certificate shown for contract " + idAdhesion);
            // For a line ending in "... | file found: /d/attestation_2024017_5101.pdf", this
            // returns "/d/attestation_2024017_5101.pdf".
            return ligne.Substring(ligne.IndexOf(" | file found: ") + " | file found: ".Length);
        }
    }
}
