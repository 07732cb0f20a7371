using DataAccess;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class ContactTests
    {
        /// <summary>
        /// Both the call page and the call-back page must show these same opening hours.
        /// </summary>
        const string Horaires = "Du lundi au vendredi de 8h00 à 12h00 et de 13h30 à 16h30";

        [Fact]
        public void TheContactPageOpensEachOfItsThreePagesWithAClick()
        {
            OpenContact();
            // Each pair names a tile and the console line expected once its page opens, the page's
            // class name followed by its title.
            foreach (var (tile, page) in new[] { ("imageNousEcrire", "NousEcrire Votre message"), ("imageNousAppeler", "NousAppeler Nous appeler"), ("imageMeRappeler", "MeRappeler Demande de rappel") })
            {
                AppDriver.WaitFor<NousContacter>(p => p.FindByName<Image>(tile).IsVisible);
                // Counting "click" lines before and after the tap checks that one tap logs exactly
                // one click, so a tile cannot fire twice.
                var clicks = Count("click");
                AppDriver.Tap(tile);
                Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Contains("Page " + page)), "not opened: " + page);
                Assert.Equal(clicks + 1, Count("click"));
                // Going back without animation returns to the contact page. The next pass then
                // waits for its own tile to be visible before tapping.
                AppDriver.On(p => p.Navigation.PopAsync(false));
            }
        }

        [Fact]
        public void InDisconnectedModeOnlyTheCallTileIsShown()
        {
            OpenContact();
            // Disconnected mode is a flag on the shared terminal, so the finally block clears it
            // even when an assertion fails.
            AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte = true);
            try
            {
                AppDriver.Tap("imageNousAppeler");
                AppDriver.WaitFor<NousAppeler>();
                AppDriver.On(p => p.Navigation.PopAsync(false));
                // After coming back from the call page, the call tile must be visible while the
                // write and call-back tiles stay hidden.
                var page = AppDriver.WaitFor<NousContacter>(p => p.FindByName<Image>("imageNousAppeler").IsVisible);
                Assert.False(AndroidHost.Run(() => page.FindByName<Image>("imageNousEcrire").IsVisible || page.FindByName<Image>("imageMeRappeler").IsVisible));
            }
            finally { AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte = false); }
        }

        [Fact]
        public void AMemberWritesToTheMutual()
        {
            var page = Open<NousEcrire>("imageNousEcrire");
            var sujets = AndroidHost.Run(() => page.FindByName<Picker>("PickerObjetContact").Items.ToList());
            Assert.Equal(new[] { "Question sur un remboursement", "Question sur ma cotisation", "Modifier mes coordonnées", "Autre demande" }, sujets);
            AndroidHost.Run(() =>
            {
                page.FindByName<Picker>("PickerObjetContact").SelectedIndex = 1;
                page.FindByName<Editor>("EditorMessage").Text = "Bonjour, mon échéancier ?";
                // The counter shows the characters left. "Bonjour, mon échéancier ?" has 25
                // characters, so 500 − 25 = 475.
                Assert.Equal("Nombre de caractères : 475 / 500", page.FindByName<Label>("LblMessageSize").Text);
            });
            var mails = AppDriver.Mails().Length;
            AppDriver.Tap("BtnEnvoyer");
            var resultat = Result(page, "PageNousEcrireResultatTexte");
            AndroidHost.Run(() =>
            {
                Assert.Equal(("L'email a été correctement envoyé.", Color.Green), (resultat.Text, resultat.TextColor));
                Assert.Equal("", page.FindByName<Editor>("EditorMessage").Text);
                Assert.Equal(-1, page.FindByName<Picker>("PickerObjetContact").SelectedIndex);
            });
            Assert.Equal(mails + 1, AppDriver.Mails().Length);
            // Subject index 1, "Question sur ma cotisation", must route the mail to the
            // contributions address.
            Assert.Contains("cotisations@lansara.example", AppDriver.Mails().Last());
            Assert.Contains("Bonjour, mon échéancier ?", AppDriver.Mails().Last());
        }

        [Fact]
        public void TheMessageIsCappedAndASubjectAndATextAreNeededAndARefusalIsShownInRed()
        {
            var page = Open<NousEcrire>("imageNousEcrire");
            AndroidHost.Run(() =>
            {
                var editor = page.FindByName<Editor>("EditorMessage");
                var envoyer = page.FindByName<Button>("BtnEnvoyer");
                // 501 characters go in, but the editor keeps only the first 500, which leaves 0 on
                // the counter.
                editor.Text = new string('a', 500) + "b";
                Assert.Equal(new string('a', 500), editor.Text);
                Assert.Equal("Nombre de caractères : 0 / 500", page.FindByName<Label>("LblMessageSize").Text);
                // Sending needs a subject and a non-empty text. Whitespace-only text still enables
                // the button, and the refusal then comes at send time.
                Assert.False(envoyer.IsEnabled);
                page.FindByName<Picker>("PickerObjetContact").SelectedIndex = 3;
                Assert.True(envoyer.IsEnabled);
                editor.Text = "";
                Assert.False(envoyer.IsEnabled);
                editor.Text = "   ";
                Assert.True(envoyer.IsEnabled);
            });
            var mails = AppDriver.Mails().Length;
            AppDriver.Tap("BtnEnvoyer");
            var resultat = Result(page, "PageNousEcrireResultatTexte");
            AndroidHost.Run(() =>
            {
                // The refused send keeps the chosen subject, whereas a successful one resets the
                // picker to -1.
                Assert.Equal(("Le message est vide.", Color.Red), (resultat.Text, resultat.TextColor));
                Assert.Equal(3, page.FindByName<Picker>("PickerObjetContact").SelectedIndex);
            });
            // An unchanged count shows that the refused message produced no mail.
            Assert.Equal(mails, AppDriver.Mails().Length);
        }

        [Fact]
        public void AMemberCallsTheMutualInItsHours()
        {
            var page = Open<NousAppeler>("imageNousAppeler");
            Assert.Equal(Horaires, AndroidHost.Run(() => page.FindByName<Label>("LabelPlageHoraire").Text));
            AppDriver.Tap("Appeler");
            // The host records the tap on "Appeler" as an OpenUri line with a tel: address.
            Assert.Contains("OpenUri tel:0100000000", AppDriver.Output());
        }

        [Fact]
        public void AMemberAsksToBeCalledBack()
        {
            var page = Open<MeRappeler>("imageMeRappeler");
            AndroidHost.Run(() =>
            {
                Assert.Equal(4, page.FindByName<Picker>("PickerObjetContact").Items.Count);
                // Marie's call-back number comes prefilled from her own data.
                Assert.Equal("0262214567", page.FindByName<Entry>("numero_rappeler").Text);
                Assert.Equal(new[] { "8h-10h", "10h-12h", "13h30-15h", "15h-16h30" }, page.FindByName<Picker>("PickerPlageHoraire").Items);
                Assert.Equal(Horaires, page.FindByName<Label>("LabelPlageHoraire").Text);
                page.FindByName<Picker>("PickerObjetContact").SelectedIndex = 0;
                Assert.False(page.FindByName<Button>("btnRappeler").IsEnabled);
                // The button needs both a subject and a time slot. Index 2 is "13h30-15h", the
                // slot the mail must quote.
                page.FindByName<Picker>("PickerPlageHoraire").SelectedIndex = 2;
                Assert.True(page.FindByName<Button>("btnRappeler").IsEnabled);
            });
            var mails = AppDriver.Mails().Length;
            AppDriver.Tap("btnRappeler");
            var resultat = Result(page, "PageDemandeRappelResultatTexte");
            AndroidHost.Run(() => Assert.Equal(("L'email a été correctement envoyé.", Color.Green), (resultat.Text, resultat.TextColor)));
            Assert.Equal(mails + 1, AppDriver.Mails().Length);
            // Subject index 0, a question about a refund, must route the call-back mail to the
            // benefits address.
            Assert.Contains("prestations@lansara.example", AppDriver.Mails().Last());
            Assert.Contains("au 0262214567, créneau 13h30-15h", AppDriver.Mails().Last());
        }

        [Fact]
        public void TheCallBackNumberFallsBackToTheMobileIsNeededAndABlankOneIsRefused()
        {
            var page = Open<MeRappeler>("imageMeRappeler", AppDriver.JeanLucNumero, AppDriver.JeanLucPassword);
            AndroidHost.Run(() =>
            {
                var numero = page.FindByName<Entry>("numero_rappeler");
                // For Jean-Luc the number field is prefilled with this mobile number.
                Assert.Equal("0612345678", numero.Text);
                page.FindByName<Picker>("PickerObjetContact").SelectedIndex = 2;
                page.FindByName<Picker>("PickerPlageHoraire").SelectedIndex = 0;
                Assert.True(page.FindByName<Button>("btnRappeler").IsEnabled);
                numero.Text = "";
                Assert.False(page.FindByName<Button>("btnRappeler").IsEnabled);
                // A single space enables the button, but the send is then refused as a missing
                // number and no mail goes out.
                numero.Text = " ";
                Assert.True(page.FindByName<Button>("btnRappeler").IsEnabled);
            });
            var mails = AppDriver.Mails().Length;
            AppDriver.Tap("btnRappeler");
            var resultat = Result(page, "PageDemandeRappelResultatTexte");
            AndroidHost.Run(() => Assert.Equal(("Le numéro à rappeler est obligatoire.", Color.Red), (resultat.Text, resultat.TextColor)));
            Assert.Equal(mails, AppDriver.Mails().Length);
        }

        /// <summary>
        /// SignIn restarts the app through AppDriver.Start. The helper then waits for the write
        /// tile, which shows the contact page is fully built.
        /// </summary>
        static void OpenContact(string login = AppDriver.MarieEmail, string password = AppDriver.MariePassword)
        {
            AppDriver.SignIn(login, password);
            AppDriver.Tap("MenuContact");
            AppDriver.WaitFor<NousContacter>(p => p.FindByName<Image>("imageNousEcrire").IsVisible);
        }

        /// <summary>
        /// Opens the contact page as the given member, taps the tile and returns the page of type T
        /// once it is shown.
        /// </summary>
        static T Open<T>(string tile, string login = AppDriver.MarieEmail, string password = AppDriver.MariePassword) where T : Page
        {
            OpenContact(login, password);
            AppDriver.Tap(tile);
            return AppDriver.WaitFor<T>();
        }

        static Label Result(Page page, string name)
        {
            // Waits for the result label to become visible, since the send completes after the
            // tap, then reads the label on the UI thread.
            Assert.True(AndroidHost.WaitUntil(() => page.FindByName<Label>(name).IsVisible), "no result on " + page.GetType().Name);
            return AndroidHost.Run(() => page.FindByName<Label>(name));
        }

        /// <summary>
        /// Counts console lines equal to the given text exactly, not lines that merely contain it.
        /// </summary>
        static int Count(string line) => AppDriver.Output().Count(l => l == line);
    }
}
