/*
 * End-to-end tests of app start-up: the splash page, the sixteen numbered update steps run when
 * the service date is newer than the saved one, and the fall-back to disconnected mode. Each test
 * resets the saved update date to TerminalUtils.DATE_MAJ_DEFAUT to force an update on the next
 * start. It then reads the "La maj n° " report lines that the start writes to the console,
 * captured by CaptureConsole or returned by WithServiceCutAt. Each test ends with a normal start
 * to check that the following run recovers.
 */
using DataAccess;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheAppStartedAsTheLauncherStartsItShowsTheSignInPage()
        {
            AppDriver.Start();
            AppDriver.WaitFor<LoginInscription>();
            // The splash page is logged before the sign-in page appears.
            Assert.Contains(AppDriver.Output(), l => l.StartsWith("Page SplashScreen"));
        }

        [Fact]
        public async Task AStartWithANewerServiceDateRunsTheSixteenUpdatesInOrderAndSavesTheDateTheNextOneRunsNone()
        {
            AppDriver.Start();
            string dateService = await TerminalUtils.getDateMiseAJourWebService();
            int villes = Ville_BD.getCount();
            AndroidHost.Run(() =>
            {
                // Resetting the saved date forces the next start to update, and emptying the Ville
                // table shows that the update refills it.
                TerminalUtils.saveDateMiseAJourTerminal(TerminalUtils.DATE_MAJ_DEFAUT);
                Data.Connection.DeleteAll<Ville>();
            });
            string premier = CaptureConsole(() => AppDriver.Start());
            var rapports = premier.Split('\n').Where(l => l.StartsWith("La maj n° ")).ToList();
            // All sixteen steps, numbered 0 to 15, report O.K. in order; TrimEnd removes trailing
            // whitespace such as a carriage return.
            Assert.Equal(Enumerable.Range(0, 16).Select(i => "La maj n° " + i + " s'est terminée avec le statut O.K."), rapports.Select(l => l.TrimEnd()));
            Assert.Equal(villes, Ville_BD.getCount());
            // After the update the saved date equals the date reported by the service, so the
            // second start below runs no step.
            Assert.Equal(dateService, AndroidHost.Run(() => TerminalUtils.getStringDateDerniereMaj()));
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageAccueil").IsVisible);

            string second = CaptureConsole(() => AppDriver.Start());
            Assert.DoesNotContain("La maj n° ", second);
            AppDriver.WaitFor<LoginInscription>();
        }

        [Fact]
        public void WithTheServiceDownTheAppGoesOnToTheSignInPageDisconnected()
        {
            AppDriver.Start();
            AppDriver.WithServiceDown(() =>
            {
                // Even with an outdated date, an unreachable service means no update step runs,
                // and the app continues in disconnected mode.
                AndroidHost.Run(() => TerminalUtils.saveDateMiseAJourTerminal(TerminalUtils.DATE_MAJ_DEFAUT));
                string sortie = CaptureConsole(() => AppDriver.Start());
                AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageAccueil").IsVisible);
                Assert.True(AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte));
                Assert.DoesNotContain("La maj n° ", sortie);
            });
            // Back online, the next start catches up the update it missed.
            AppDriver.Start();
            Assert.False(AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte));
            Assert.NotEqual(TerminalUtils.DATE_MAJ_DEFAUT, AndroidHost.Run(() => TerminalUtils.getStringDateDerniereMaj()));
        }

        [Fact]
        public void AFirstStartCutOffDuringItsUpdatesReportsTheFailuresStaysOnTheSplashScreenAndTheNextStartUpdatesAgain()
        {
            AppDriver.Start();
            AndroidHost.Run(() => TerminalUtils.saveDateMiseAJourTerminal(TerminalUtils.DATE_MAJ_DEFAUT));
            // The service is cut at the named point, and MainActivity is launched directly after
            // the output is cleared; the wait allows up to 60000 ms for the mandatory-update
            // exception.
            string sortie = AppDriver.WithServiceCutAt("Mise à jour : NomContrat / Avant", () =>
            {
                lock (AndroidHost.Output) AndroidHost.Output.Clear();
                AndroidHost.Launch(new lansara.Droid.MainActivity());
                Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Contains("Exception Exception: Erreur lors d'une mise à jour obligatoire de l'application."), 60000));
            });
            var rapports = sortie.Split('\n').Where(l => l.StartsWith("La maj n° ")).Select(l => l.TrimEnd()).ToList();
            // Step 0 passes, and steps 1 to 15 still each report "nok", so all sixteen reports
            // appear.
            Assert.Equal(Enumerable.Range(0, 16).Select(i => "La maj n° " + i + " s'est terminée avec le statut " + (i == 0 ? "O.K." : "nok")), rapports);
            Assert.IsType<SplashScreen>(AndroidHost.CurrentPage);
            // The saved date stays at the default, which makes the next start run the updates
            // again.
            Assert.Equal(TerminalUtils.DATE_MAJ_DEFAUT, AndroidHost.Run(() => TerminalUtils.getStringDateDerniereMaj()));

            // Back online, the next start updates again and goes on.
            AppDriver.Start();
            Assert.NotEqual(TerminalUtils.DATE_MAJ_DEFAUT, AndroidHost.Run(() => TerminalUtils.getStringDateDerniereMaj()));
        }

        /// <summary>
        /// Redirects Console.Out to a synchronized StringWriter for the duration of the action,
        /// restores the previous writer even if the action throws, and returns what was written.
        /// </summary>
        static string CaptureConsole(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(writer));
            try { action(); }
            finally { Console.SetOut(previous); }
            return writer.ToString();
        }
    }
}
