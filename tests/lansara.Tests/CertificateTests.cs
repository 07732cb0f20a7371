using System.Reflection;
using DataAccess;
using lansara.Pages;
using lansara.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class CertificateTests
    {
        /// <summary>
        /// Waits until the page holds a CustomWebView whose Uri is the saved file, and checks the
        /// console shows the viewer opening it. It then moves on to the send page and returns the
        /// PDF read as Latin-1, so callers can search it for the management centre's name.
        /// </summary>
        static string Attestation(string login, string password, string fichier)
        {
            AppDriver.SignIn(login, password);
            AppDriver.Tap("Mon attestation");
            string pdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fichier);
            AppDriver.WaitFor<FicheAttestation>(p => p.FindByName<StackLayout>("PageAttestation").Children.OfType<CustomWebView>().Any(w => w.Uri == pdf));
            Assert.Contains(AppDriver.PdfViewer(pdf), AppDriver.Output());
            AppDriver.Tap("Envoyer par mail");
            AppDriver.WaitFor<EnvoyerAttestation>();
            return File.ReadAllText(pdf, System.Text.Encoding.Latin1);
        }

        /// <summary>
        /// Taps send and waits until the caller's condition on the result label holds, because the
        /// send finishes after the tap returns. It gives back that label.
        /// </summary>
        static Label Resultat(Func<Label, bool> fin)
        {
            AppDriver.Tap("BtnEnvoyer");
            return AppDriver.WaitFor<EnvoyerAttestation>(p => fin(p.FindByName<Label>("LblEnvoiAttestationResulText"))).FindByName<Label>("LblEnvoiAttestationResulText");
        }

        [Fact]
        public void MetropoleCertificateShownThenSent()
        {
            Assert.Contains("centre de gestion de La Métropole", Attestation(AppDriver.JeanLucNumero, AppDriver.JeanLucPassword, "attestation_2031158_5201.pdf"));
            AppDriver.On(p =>
            {
                // An address with no dot after the @ must leave the send button disabled. The
                // second, dotted address is the one the mail must reach.
                p.FindByName<Entry>("EntryMail").Text = "jl.hoarau@example";
                Assert.False(p.FindByName<Button>("BtnEnvoyer").IsEnabled);
                p.FindByName<Entry>("EntryMail").Text = "jl.attestation@example.fr";
            });
            Resultat(l => l.Text == "L'email a été correctement envoyé.");
            Assert.Contains(AppDriver.Mails(), m => m.StartsWith("To: jl.attestation@example.fr | Subject: Votre attestation d'adhésion LANSARA | Pièce jointe attestation_2031158_5201.pdf"));
        }

        [Fact]
        public void ReunionCertificateAndSendRefusedInRed()
        {
            Assert.Contains("centre de gestion de La Réunion", Attestation(AppDriver.MarieEmail, AppDriver.MariePassword, "attestation_2024017_5102.pdf"));
            AppDriver.On(p => p.FindByName<Entry>("EntryMail").Text = "marie.payet@example.re");
            try
            {
                // Swaps the connected user id for one with no member behind it, so the send is
                // refused. The finally block puts Marie's id back because the terminal object
                // outlives this test and later tests reuse it.
                AndroidHost.Run(() => TerminalUtils.getTerminal().id_utilisateur_connecte = "inconnu");
                Assert.Equal("Utilisateur inconnu.", Resultat(l => l.TextColor == Color.Red).Text);
            }
            finally { AndroidHost.Run(() => TerminalUtils.getTerminal().id_utilisateur_connecte = AppDriver.MarieId); }
        }

        [Fact]
        public void CertificateNameLeadingOutsideTheFolderIsRefused()
        {
            // Reaches the private static CheminDansDossier(folder, name). "a/../a/attestation.pdf"
            // collapses to a path inside /data/docs. "../x.pdf", the absolute "/etc/x.pdf" and
            // "../docs2/x.pdf" all give null, and the last one is a sibling folder whose name
            // merely starts with "docs".
            var chemin = typeof(FicheAttestation).GetMethod("CheminDansDossier", BindingFlags.NonPublic | BindingFlags.Static);
            string Dans(string nom) => (string)chemin.Invoke(null, new object[] { "/data/docs", nom });
            Assert.Equal("/data/docs/a/attestation.pdf", Dans("a/../a/attestation.pdf"));
            Assert.Null(Dans("../x.pdf"));
            Assert.Null(Dans("/etc/x.pdf"));
            Assert.Null(Dans("../docs2/x.pdf"));
        }
    }
}
