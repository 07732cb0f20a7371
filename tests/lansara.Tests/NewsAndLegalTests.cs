/*
 * Checks what follows sign-in. The news page stores the marketing image and runs the member's data
 * updates. The test checks how the updates end when the service is cut midway, and that with no
 * stored image the menu opens at once. It also checks that legal notices come from the service,
 * that acceptance is recorded on the member, and that refusing signs out. Update progress is read
 * from console lines that start with "Terminate : ".
 */
using DataAccess;
using lansara.Pages;
using lansara.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class NewsAndLegalTests
    {
        [Fact]
        public async Task TheNewsPageShowsTheMarketingImageUpdatesTheMemberThenOpensTheOfferAndTheMenu()
        {
            AppDriver.Start();
            // The service's reference date is read before sign-in, to compare with the date stored
            // afterwards.
            string dateReference = await TerminalUtils.getDateMiseAJourWebService();
            AndroidHost.Run(() =>
            {
                // The member's data is older than the service's, so the 8 updates run.
                var membre = Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId);
                if (membre != null) { membre.date_derniere_maj = new DateTime(2016, 1, 1); Utilisateur_BD.save(membre); }
            });
            var sortie = new StringWriter();
            var console = Console.Out;
            // The console is captured during sign-in only and restored even when sign-in fails.
            Console.SetOut(TextWriter.Synchronized(sortie));
            AvantAccueil page;
            try { page = SeConnecter(); }
            finally { Console.SetOut(console); }

            // Expects one line per update, 0 to 7 in order, each O.K.; TrimEnd drops any carriage
            // return left by splitting on '\n'.
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "Terminate : " + i + " § O.K."), sortie.ToString().Split('\n').Where(l => l.StartsWith("Terminate : ")).Select(l => l.TrimEnd()));
            string dateMembre = await Utilisateur_BD.getDateDerniereMajWS(AppDriver.MarieId);
            var image = ImageMarketing_BD.get();
            AndroidHost.Run(() =>
            {
                // After a full update, the member's stored date equals the service's date for that
                // member.
                Assert.Equal(dateMembre, TerminalUtils.getStringDateDerniereMajUtilisateur(AppDriver.MarieId));
                Assert.Equal(dateReference, TerminalUtils.getStringDateDerniereMaj());
                string chemin = DependencyService.Get<ISaveAndLoad>().GetImagePath("image_1.png");
                // The saved image file holds exactly the decoded base64_1 data of the stored
                // marketing image.
                Assert.Equal(Convert.FromBase64String(image.base64_1), File.ReadAllBytes(chemin));
                // The news web view points at that saved file.
                Assert.Contains("<img src=" + chemin + " ", ((HtmlWebViewSource)page.FindByName<WebView>("WebviewImage").Source).Html);
                Assert.False(page.FindByName<StackLayout>("PageLoading").IsVisible);
            });
            AppDriver.Tap("Découvrir l'offre");
            // The offer button opens the stored image's full URL.
            Assert.Contains("OpenUri " + image.UrlComplete, AppDriver.Output());
            AppDriver.Tap("Accéder à mon espace");
            AppDriver.WaitFor<MenuAccueil>();
            AppDriver.Tap("MenuMessages");
            Assert.Contains("click", AppDriver.Output());
        }

        [Fact]
        public void AMemberUpdateCutOffMidwayReportsTheFailuresAndKeepsTheMembersDateForTheNextOne()
        {
            AppDriver.Start();
            AndroidHost.Run(() =>
            {
                var membre = Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId);
                if (membre != null) { membre.date_derniere_maj = new DateTime(2016, 1, 1); Utilisateur_BD.save(membre); }
            });
            // The service is cut at the contracts update step; the output logged meanwhile is
            // returned.
            string sortie = AppDriver.WithServiceCutAt("Mise à jour : ListeContrats / Avant", () => SeConnecter());
            // Updates 0 and 1 succeed, and 2 to 7 report "nok".
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "Terminate : " + i + " § " + (i < 2 ? "O.K." : "nok")), sortie.Split('\n').Where(l => l.StartsWith("Terminate : ")).Select(l => l.TrimEnd()));
            // The member keeps the default date, so the next sign-in runs every update again.
            Assert.Equal(TerminalUtils.DATE_MAJ_DEFAUT, AndroidHost.Run(() => TerminalUtils.getStringDateDerniereMajUtilisateur(AppDriver.MarieId)));
        }

        [Fact]
        public void WithoutAMarketingImageTheMenuOpensAtOnce()
        {
            // Signs in once so the notices are accepted, then restarts at the sign-in page.
            AppDriver.SignIn(); // the legal notices accepted
            AppDriver.Start();
            var image = ImageMarketing_BD.get();
            // Deletes every marketing image; the one read before is saved back in the finally
            // block.
            Data.Connection.DeleteAll<ImageMarketing>();
            try
            {
                AppDriver.EnterCredentials(AppDriver.MarieEmail, AppDriver.MariePassword);
                AppDriver.WaitFor<MenuAccueil>();
                // Half a second later the menu is still current, and the news page never appeared
                // in the log.
                Thread.Sleep(500);
                AppDriver.WaitFor<MenuAccueil>();
                Assert.DoesNotContain(AppDriver.Output(), l => l.StartsWith("Page AvantAccueil"));
            }
            finally { ImageMarketing_BD.save(image); }
        }

        [Fact]
        public void TheLegalNoticesComeFromTheServiceAndAcceptingThemIsRecordedOnTheMember()
        {
            AppDriver.Start();
            AndroidHost.Run(() =>
            {
                var membre = Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId);
                // Clears acceptance so the notices page is shown at sign-in.
                if (membre != null) { membre.MentionsLegalesAccepte = false; Utilisateur_BD.save(membre); }
            });
            AppDriver.EnterCredentials(AppDriver.MarieEmail, AppDriver.MariePassword);
            // The accept button is enabled once the notices are loaded; the long timeout covers a
            // slow service.
            var page = AppDriver.WaitFor<MentionLegal>(p => p.FindByName<Button>("BtnAccpeter").IsEnabled, 60000);
            Assert.StartsWith("<html><body><h1>Mentions légales</h1>", AndroidHost.Run(() => ((HtmlWebViewSource)page.FindByName<WebView>("WebViewMentionsLegales").Source).Html));
            // Taken before accepting, so the stored acceptance time must fall between this moment
            // (less a second) and now.
            var avant = DateTime.Now;
            AppDriver.Tap("J'accepte");
            AppDriver.WaitFor<AvantAccueil>(p => p.FindByName<StackLayout>("PageAction").IsVisible, 60000);
            var membre = Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId);
            Assert.True(membre.MentionsLegalesAccepte);
            Assert.InRange(membre.MentionsLegalesDate.Value, avant.AddSeconds(-1), DateTime.Now);
        }

        [Fact]
        public void WithTheServiceDownOnlyRefusalIsOfferedAndItSignsOutToTheSignInPage()
        {
            AppDriver.Start();
            SeConnecter();
            // With the service down, the notices page opens with the accept button disabled,
            // leaving refusal as the only choice.
            AppDriver.WithServiceDown(() =>
            {
                AppDriver.On(p => ((AvantAccueil)p).gotoPageMentionsLegales());
                var page = AppDriver.WaitFor<MentionLegal>(p => p.FindByName<StackLayout>("PageAcceptMentionsLegales").IsVisible);
                Assert.False(AndroidHost.Run(() => page.FindByName<Button>("BtnAccpeter").IsEnabled));
            });
            // Refusing signs out: the sign-in fields show and no user is stored as connected.
            AppDriver.Tap("Je refuse");
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<Entry>("login_login").IsVisible);
            Assert.Contains("Alert Info ! | En refusant les mentions légales, vous ne pouvez utiliser l'application", AppDriver.Output());
            Assert.Equal("", AndroidHost.Run(() => TerminalUtils.getIdUtilisateurConnecte()));
            Assert.Null(AndroidHost.Run(() => Utilisateur_BD.getUtilisateurConnecte()));
        }

        /// <summary>
        /// Enters the default member's credentials and returns the news page that follows.
        /// </summary>
        static AvantAccueil SeConnecter()
        {
            AppDriver.EnterCredentials(AppDriver.MarieEmail, AppDriver.MariePassword);
            return AppDriver.NewsPage();
        }
    }
}
