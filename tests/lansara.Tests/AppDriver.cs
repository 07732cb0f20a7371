using DataAccess;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    /// <summary>
    /// Starts the app as the launcher does (MainActivity on the host's UI thread, against the
    /// web-service stand-in) and plays a member's input through Xamarin.Forms' own entry points.
    /// </summary>
    public static class AppDriver
    {
        public const string MarieEmail = "marie.payet@example.re", MariePassword = "Soleil974!", MarieId = "7f3c9a1e52b84d0c";
        public const string JeanLucNumero = "2031158", JeanLucPassword = "Volcan2025", JeanLucId = "c41d8e06a9f2473b";
        static readonly object gate = new object();
        static bool environmentReady;

        /// <summary>The app's start: the personal folder under a fresh HOME, the service stand-in, then MainActivity.</summary>
        public static void Start(bool signedOut = true)
        {
            lock (gate)
            {
                if (!environmentReady)
                {
                    var home = Path.Combine(Path.GetTempPath(), "lansara-tests-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(home);
                    Environment.SetEnvironmentVariable("HOME", home);
                    Environment.SetEnvironmentVariable("LANSARA_WS_URL", Solveren.SolverenServer.Start());
                    environmentReady = true;
                }
            }
            if (signedOut && File.Exists(LansaraDatabase.DatabaseFilePath))
                AndroidHost.Run(() =>
                {
                    Utilisateur_BD.disconnectAll();
                    TerminalRepo.setUtilisateurCourant("");
                    TerminalUtils.getTerminal().id_utilisateur_connecte = "";
                });
            lock (AndroidHost.Output) AndroidHost.Output.Clear();
            AndroidHost.AlertAnswer = (title, message, accept, cancel) => accept != null;
            AndroidHost.Launch(new lansara.Droid.MainActivity());
            Assert.True(AndroidHost.WaitUntil(() => !(AndroidHost.CurrentPage is SplashScreen), 60000), "the splash screen stays");
        }

        /// <summary>Signs in from the landing page and continues from the news page to the home menu.</summary>
        public static MenuAccueil SignIn(string login = MarieEmail, string password = MariePassword)
        {
            Start();
            EnterCredentials(login, password);
            NewsPage();
            Tap("Accéder à mon espace");
            return WaitFor<MenuAccueil>();
        }

        /// <summary>From the landing page: the sign-in form filled and sent.</summary>
        public static void EnterCredentials(string login, string password, bool rememberMe = false)
        {
            Tap("Se connecter");
            WaitFor<LoginInscription>(p => p.FindByName<Entry>("login_login").IsVisible && p.Title == "Connexion");
            On(p =>
            {
                p.FindByName<Entry>("login_login").Text = login;
                p.FindByName<Entry>("login_password").Text = password;
                p.FindByName<Switch>("switchRememberMe").IsToggled = rememberMe;
            });
            Tap("btnConnexion");
        }

        /// <summary>Waits for the news page once its updates are done, accepting the legal notices on the way when they come first.</summary>
        public static AvantAccueil NewsPage()
        {
            Assert.True(AndroidHost.WaitUntil(() => AndroidHost.CurrentPage is AvantAccueil || AndroidHost.CurrentPage is MentionLegal, 60000));
            if (On(p => p is MentionLegal))
            {
                WaitFor<MentionLegal>(p => p.FindByName<Button>("BtnAccpeter").IsEnabled);
                Tap("BtnAccpeter");
            }
            return WaitFor<AvantAccueil>(p => p.FindByName<StackLayout>("PageAction").IsVisible, 60000);
        }

        public static T WaitFor<T>(Func<T, bool> condition = null, int timeoutMs = 30000) where T : Page
        {
            Assert.True(AndroidHost.WaitUntil(() => AndroidHost.CurrentPage is T p && (condition == null || condition(p)), timeoutMs),
                "expected " + typeof(T).Name + ", shown: " + AndroidHost.Run(() => AndroidHost.CurrentPage?.GetType().Name));
            return AndroidHost.Run(() => (T)AndroidHost.CurrentPage);
        }

        public static void On(Action<Page> action) => AndroidHost.Run(() => action(AndroidHost.CurrentPage));
        public static TResult On<TResult>(Func<Page, TResult> f) => AndroidHost.Run(() => f(AndroidHost.CurrentPage));

        /// <summary>Taps the visible element of the shown page named so (x:Name) or reading so (button or label text).</summary>
        public static void Tap(string nameOrText) => On(page =>
        {
            var element = page.FindByName<Element>(nameOrText) ?? Descendants(page).FirstOrDefault(e =>
                (e is Button b && b.Text == nameOrText || e is Label l && l.Text == nameOrText) && Shown((VisualElement)e));
            Assert.True(element != null, nameOrText + " is not on " + page.GetType().Name);
            Tap(element);
        });

        public static void Tap(Element element)
        {
            if (element is Button button) { ((IButtonController)button).SendClicked(); return; }
            for (var e = element; e != null; e = e.Parent)
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(v);
                    return;
                }
            Assert.Fail(element + " takes no tap");
        }

        static bool Shown(VisualElement e)
        {
            for (Element x = e; x != null; x = x.Parent)
                if (x is VisualElement v && !v.IsVisible) return false;
            return true;
        }

        public static IEnumerable<Element> Descendants(Element root) =>
            ((IElementController)root).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>Runs the action with the web-service stand-in stopped, then starts it again on the same base URL, with its data as shipped.</summary>
        public static void WithServiceDown(Action action)
        {
            string url = Environment.GetEnvironmentVariable("LANSARA_WS_URL");
            Solveren.SolverenServer.Stop();
            try { action(); }
            finally { Assert.Equal(url, Solveren.SolverenServer.Start(new Uri(url).Port)); }
        }

        /// <summary>Runs the action with the web-service stand-in stopped as soon as the console shows a line starting so, as a connection lost midway;
        /// then starts it again on the same base URL, with its data as shipped. Gives what the console showed.</summary>
        public static string WithServiceCutAt(string line, Action action)
        {
            string url = Environment.GetEnvironmentVariable("LANSARA_WS_URL");
            var (previous, console) = (Console.Out, new CutAt(line));
            Console.SetOut(TextWriter.Synchronized(console));
            try { action(); }
            finally
            {
                Console.SetOut(previous);
                Assert.Equal(url, Solveren.SolverenServer.Start(new Uri(url).Port));
            }
            return console.ToString();
        }

        class CutAt : StringWriter
        {
            readonly string line;
            public CutAt(string line) { this.line = line; }
            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                if (value != null && value.StartsWith(line)) Solveren.SolverenServer.Stop();
            }
        }

        public static string[] Mails()
        {
            lock (Solveren.SolverenServer.Mails) return Solveren.SolverenServer.Mails.ToArray();
        }

        public static string[] Output()
        {
            lock (AndroidHost.Output) return AndroidHost.Output.ToArray();
        }

        /// <summary>The line of the PDF viewer (pdf.js in the app's assets) opening this saved PDF, both found.</summary>
        public static string PdfViewer(string pdf) => "LoadUrl file:///android_asset/pdfjs/web/viewer.html?file=file:///" + System.Net.WebUtility.UrlEncode(pdf)
            + " | page found: " + Path.Combine(AppContext.BaseDirectory, "Assets", "pdfjs/web/viewer.html") + " | file found: " + pdf;
    }
}
