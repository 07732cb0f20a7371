/*
 * Drives the member space. It covers the contracts grid, viewing and emailing guarantee PDFs,
 * importing beneficiaries and contracts from JSON, and the family list. It also covers the
 * address-change page, password change and sign-out. The helpers chain: Contrats calls MonEspace,
 * which signs in first unless login is null. A null login lets a test continue from the page it is
 * already on. Tests that change stored data or the terminal state put it back in a finally block.
 */
using DataAccess;
using DevExpress.Mobile.DataGrid;
using lansara.Pages;
using lansara.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class MySpaceTests
    {
        /// <summary>
        /// A null login skips sign-in, so the current page must already show the member-space tile.
        /// </summary>
        static void MonEspace(string login = AppDriver.MarieEmail, string password = AppDriver.MariePassword)
        {
            if (login != null) AppDriver.SignIn(login, password);
            AppDriver.Tap("Mon espace");
            AppDriver.WaitFor<SousMenuAccueil>();
        }

        /// <summary>
        /// With a null login the contract tile is tapped on the current page, which must be the
        /// member-space menu.
        /// </summary>
        static GridControl Contrats(string login = AppDriver.MarieEmail, string password = AppDriver.MariePassword)
        {
            if (login != null) MonEspace(login, password);
            AppDriver.Tap("ImageMenuContrat");
            return AppDriver.WaitFor<ListeContrats>().FindByName<GridControl>("gridListeDesContrats");
        }

        /// <summary>
        /// The device's personal folder, where the guarantee PDFs are expected to be written.
        /// </summary>
        static string Dossier => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Taps the guarantee image cell of each given row in order, all within one call on the
        /// app.
        /// </summary>
        static void Taper(GridControl g, params int[] lignes) => AndroidHost.Run(() => { foreach (int l in lignes) g.TapCell(l, "image_garantie"); });

        /// <summary>
        /// Waits for a guarantee page whose layout holds a web view showing exactly this URI: a
        /// local PDF path or a service URL.
        /// </summary>
        static VoirDocGarantie Vue(string uri) =>
            AppDriver.WaitFor<VoirDocGarantie>(p => p.FindByName<StackLayout>("PageGarantie").Children.OfType<CustomWebView>().Any(w => w.Uri == uri));

        /// <summary>
        /// Opens the send page, types the address, presses send and returns the page once fin
        /// holds.
        /// </summary>
        static EnvoyerDocGarantie Envoyer(string email, Func<EnvoyerDocGarantie, bool> fin)
        {
            AppDriver.Tap("Envoyer par mail");
            AppDriver.WaitFor<EnvoyerDocGarantie>();
            AppDriver.On(p => p.FindByName<Entry>("EntryMail").Text = email);
            AppDriver.Tap("BtnEnvoyer");
            return AppDriver.WaitFor(fin);
        }

        static Label Resultat(Page p) => p.FindByName<Label>("LblEnvoiDocGarantieResulText");

        [Fact]
        public void ContractsListedGuaranteePdfShownAndSent()
        {
            var grille = Contrats();
            AndroidHost.Run(() =>
            {
                // Row 0 is the funeral contract and row 1 the health contract; later taps depend
                // on this order.
                Assert.Equal(new object[] { "OBSEQUES", "CONFORT" }, new[] { 0, 1 }.Select(l => grille.GetCellValue(l, "contrat_code")));
                Assert.Equal("PAYET Emma (Enfant),PAYET Lucas (Enfant),PAYET Thierry (Conjoint)", grille.GetCellValue(1, "beneficiaires"));
                Assert.Equal("01/01/2019 00:00", grille.GetCellValue(1, "date"));
            });
            string pdf = Path.Combine(Dossier, "garanties_CONFORT.pdf");
            // Tapping row 1's guarantee writes garanties_CONFORT.pdf to the folder and shows it
            // from there.
            Taper(grille, 1);
            Vue(pdf);
            Assert.Contains("Lansara Santé Confort", File.ReadAllText(pdf, System.Text.Encoding.Latin1));
            Assert.Contains(AppDriver.PdfViewer(pdf), AppDriver.Output());
            // The first address is expected to leave the send button disabled; the second, typed
            // on the same page, is sent.
            Envoyer("marie.payet@example", p => !p.FindByName<Button>("BtnEnvoyer").IsEnabled);
            AppDriver.On(p => p.FindByName<Entry>("EntryMail").Text = "marie.garanties@example.re");
            AppDriver.Tap("BtnEnvoyer");
            AppDriver.WaitFor<EnvoyerDocGarantie>(p => Resultat(p).Text == "L'email a été correctement envoyé.");
            Assert.Contains(AppDriver.Mails(), m => m.StartsWith("To: marie.garanties@example.re | Subject: Vos garanties Lansara Santé Confort"));
        }

        [Fact]
        public void AContractWithoutStartDateIsListedWithAnEmptyDate()
        {
            AppDriver.SignIn();
            // Keeps the start date of contract 5101 and clears it; the finally block restores it.
            var debut = AndroidHost.Run(() => { var c = Contrat_BD.getById(5101); var d = c.date_debut_contrat; c.date_debut_contrat = null; Contrat_BD.save(c); return d; });
            try
            {
                // SignIn leaves the app on the menu, so both helpers are called with null to
                // navigate from there.
                MonEspace(null);
                var grille = Contrats(null);
                // A contract without a start date shows an empty date cell instead of failing the
                // row.
                Assert.Equal(("CONFORT", ""), AndroidHost.Run(() => (grille.GetCellValue(1, "contrat_code"), grille.GetCellValue(1, "date"))));
            }
            finally { AndroidHost.Run(() => { var c = Contrat_BD.getById(5101); c.date_debut_contrat = debut; Contrat_BD.save(c); }); }
        }

        [Fact]
        public void ImportKeepsBeneficiaryIdsAsSentAndSkipsAContractOfAnotherMember()
        {
            // Starts the app without signing in; only the import methods and the store are used.
            AppDriver.Start();
            const string m = "import-membre";
            try
            {
                var (beneficiaires, contrat, autre, transaction) = AndroidHost.Run(() =>
                {
                    // Beneficiary ids come as strings; "1" and "1000" must be stored as the
                    // numbers 1 and 1000, sorted numerically.
                    Beneficiaire_BD.SaveFromJson(System.Json.JsonValue.Parse("[{\"id_beneficiaire\": \"1000\", \"id_adhesion\": 990001}, {\"id_beneficiaire\": \"1\", \"id_adhesion\": 990001}]"), m);
                    // Only the contract whose id_crypte matches the member is saved; the other
                    // member's contract must not be stored.
                    Contrat_BD.SaveFromJson(System.Json.JsonValue.Parse("[{\"id_crypte\": \"autre-membre\", \"id_adhesion\": 990002}, {\"id_crypte\": \"" + m + "\", \"id_adhesion\": 990001}]"), m);
                    // IsInTransaction is read after both imports, so false shows no transaction is
                    // left open.
                    return (Beneficiaire_BD.getListeBeneficiaires(m).Select(b => b.id_beneficiaire).OrderBy(i => i).ToList(), Contrat_BD.getById(990001), Contrat_BD.getById(990002), Data.Connection.IsInTransaction);
                });
                Assert.Equal(new[] { 1, 1000 }, beneficiaires);
                Assert.Equal((m, (Contrat)null, false), (contrat.id_utilisateur, autre, transaction));
            }
            finally
            {
                AndroidHost.Run(() =>
                {
                    lock (Data.Connection)
                    {
                        // Removes the imported rows; 990002 is not deleted because it must not
                        // have been stored.
                        Data.Connection.Delete<Beneficiaire>(1); Data.Connection.Delete<Beneficiaire>(1000); Data.Connection.Delete<Contrat>(990001);
                    }
                });
            }
        }

        [Fact]
        public void GuaranteeWithoutPdfShowsInfoAndUrlSendRefusedInRed()
        {
            // Row 0's guarantee has no PDF, so the page shows the service URL instead of a local
            // file.
            Taper(Contrats(), 0);
            Vue(Environment.GetEnvironmentVariable("LANSARA_WS_URL") + "/documents/garanties/garanties_OBSEQUES.pdf");
            Assert.Contains(AppDriver.Output(), l => l.StartsWith("Alert Info ! | Ce document sera disponible très prochainement"));
            // Sending is refused in red with a message naming the contract, and the send button
            // stays visible.
            var page = Envoyer("marie.payet@example.re", p => Resultat(p).TextColor == Color.Red);
            Assert.Equal("Le tableau des garanties du contrat Lansara Prévoyance Obsèques n'est pas encore disponible.", Resultat(page).Text);
            Assert.True(page.FindByName<Button>("BtnEnvoyer").IsVisible);
        }

        [Fact]
        public void GuaranteeTapInertDisconnectedOncePerPageNotBlockedByOtherColumns()
        {
            var grille = Contrats();
            try
            {
                // In disconnected mode a guarantee tap must not open a page; after half a second
                // the contracts list is still current.
                AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte = true);
                Taper(grille, 1);
                Thread.Sleep(500);
                AppDriver.WaitFor<ListeContrats>();
            }
            finally { AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte = false); }
            // Back to the member-space menu with the terminal reconnected, then the list is
            // reopened.
            AppDriver.On(p => p.Navigation.PopAsync(false));
            AppDriver.WaitFor<SousMenuAccueil>();
            grille = Contrats(null);
            // A tap in another column must not stop the next guarantee tap from working.
            AndroidHost.Run(() => grille.TapCell(0, "contrat_code"));
            // Two guarantee taps in one call must open only one page, the one for row 1.
            Taper(grille, 1, 0);
            var page = Vue(Path.Combine(Dossier, "garanties_CONFORT.pdf"));
            Assert.Single(AndroidHost.Run(() => page.Navigation.NavigationStack.OfType<VoirDocGarantie>().ToList()));
        }

        [Fact]
        public void GuaranteeNameLeadingOutsideTheFolderIsRefused()
        {
            // The second account's row 1 carries a guarantee name that leads outside the folder.
            var grille = Contrats(AppDriver.JeanLucNumero, AppDriver.JeanLucPassword);
            // The path such a name would reach if combined as given.
            string dehors = Path.GetFullPath(Path.Combine(Dossier, "garanties_../../../EVASION.pdf"));
            var (previous, console) = (Console.Out, new StringWriter());
            // Console output is captured to see the action logged; the writer is synchronized
            // because the app may write from another thread.
            Console.SetOut(TextWriter.Synchronized(console));
            try
            {
                Taper(grille, 1);
                Assert.True(AndroidHost.WaitUntil(() => console.ToString().Contains("Action : VoirDocGarantie")));
            }
            finally { Console.SetOut(previous); }
            var page = AppDriver.WaitFor<VoirDocGarantie>();
            // The combined path must not stay inside the folder, and no file may have been written
            // there.
            Assert.False(dehors.StartsWith(Dossier) || File.Exists(dehors));
            // Nothing written nor shown: the page keeps its first view.
            Assert.Contains(page.FindByName<View>("GarantieWebView"), AndroidHost.Run(() => page.FindByName<StackLayout>("PageGarantie").Children));
        }

        [Fact]
        public void FamilyListedWithStatusAndBirthDate()
        {
            MonEspace();
            AppDriver.Tap("ImageMenuFamille");
            var page = AppDriver.WaitFor<ListeCompositionFamiliale>();
            var lignes = AndroidHost.Run(() => page.FindByName<ListView>("listeCompositionFamiliale").ItemsSource.Cast<object>()
                .Select(o => string.Join(" ", new[] { "nom", "prenom", "statut", "date_naissance" }.Select(n => o.GetType().GetProperty(n).GetValue(o)))).ToList());
            Assert.Equal(new[] { "PAYET Emma Enfant 09/08/2014", "PAYET Lucas Enfant 21/03/2010", "PAYET Marie Adhérent 14/06/1982", "PAYET Thierry Conjoint 02/11/1979" }, lignes);
        }

        [Fact]
        public void ChangeOfAddressTextAndMailto()
        {
            MonEspace();
            AppDriver.Tap("ImageMenuAdresse");
            var page = AppDriver.WaitFor<ChangementAdresse>();
            Assert.Contains("Justificatif d'adresse", page.FindByName<Label>("LabelEndMessage").Text);
            // Tapping the link must open a mailto URI.
            AppDriver.Tap("LabelLink");
            Assert.Contains("OpenUri mailto:service.clients@entreprise.example", AppDriver.Output());
        }

        [Fact]
        public void PasswordChangeConfirmedSendsLinkThenSignsOut()
        {
            MonEspace();
            AppDriver.Tap("ImageMenuPassword");
            AppDriver.WaitFor<lansara.Pages.MotDePasse>();
            // Opening the password page asks for confirmation, and the log shows it was accepted.
            Assert.Contains("Alert Question? | Voulez-vous vraiment modifier votre mot de passe ?", AppDriver.Output());
            // Accepting sends the reset-link mail to the member's address.
            Assert.Contains(AppDriver.Mails(), m => m.StartsWith("To: marie.payet@example.re | Subject: Modification de votre mot de passe"));
            AppDriver.Tap("Retour à la connexion");
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageConnexion").IsVisible);
            // After going back to sign-in, no user id remains stored as connected.
            Assert.Equal("", AndroidHost.Run(() => TerminalUtils.getIdUtilisateurConnecte()));
        }

        [Fact]
        public void PasswordChangeNotConfirmedOrRefused()
        {
            MonEspace();
            // Counts mails already sent, so only new ones are compared.
            int mails = AppDriver.Mails().Length;
            var accepter = AndroidHost.AlertAnswer;
            // Every alert is now answered no, so the confirmation is declined and no mail may
            // follow within half a second.
            AndroidHost.AlertAnswer = (t, m, a, c) => false;
            AppDriver.Tap("ImageMenuPassword");
            Thread.Sleep(500);
            Assert.Equal(mails, AppDriver.Mails().Length);
            AndroidHost.AlertAnswer = accepter;
            try
            {
                // With an unknown connected id, confirming ends in an error alert; the real id is
                // put back in the finally block.
                AndroidHost.Run(() => TerminalUtils.getTerminal().id_utilisateur_connecte = "inconnu");
                AppDriver.Tap("ImageMenuPassword");
                Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Contains("Alert Erreur !  | Utilisateur inconnu.")));
            }
            finally { AndroidHost.Run(() => TerminalUtils.getTerminal().id_utilisateur_connecte = AppDriver.MarieId); }
            AppDriver.WaitFor<SousMenuAccueil>();
        }

        [Fact]
        public void SignOutThenNextStartDoesNotSignIn()
        {
            AppDriver.Start();
            // Signs in with remember-me on, so the following restart would sign in again if
            // sign-out did not undo it.
            AppDriver.EnterCredentials(AppDriver.MarieEmail, AppDriver.MariePassword, rememberMe: true);
            AppDriver.NewsPage();
            AppDriver.Tap("Accéder à mon espace");
            AppDriver.WaitFor<MenuAccueil>();
            MonEspace(null);
            AppDriver.Tap("ImageMenuDeconnexion");
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageConnexion").IsVisible);
            Assert.Contains("Alert Question? | Voulez-vous vraiment vous déconnecter ?", AppDriver.Output());

            // Restarts with signedOut set to false; a second later the sign-in page is still
            // current and remember-me is off.
            AppDriver.Start(signedOut: false);
            var page = AppDriver.WaitFor<LoginInscription>();
            Thread.Sleep(1000);
            Assert.IsType<LoginInscription>(AndroidHost.CurrentPage);
            Assert.False(AndroidHost.Run(() => page.FindByName<Switch>("switchRememberMe").IsToggled));
        }
    }
}
