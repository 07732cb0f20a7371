/*
 * End-to-end tests of sign-in, account creation and password recovery on the LoginInscription
 * page. The tests drive the app through AppDriver taps and field writes, then read its logged
 * output ("Page", "Alert" and "Exception" lines), the mails it sends, and the stored user and
 * account-store records. Several tests reuse state from earlier steps within the same test. For
 * example, the sign-up refusals keep the fields entered before, and the remember-me test reads the
 * password hash before signing in again. The Inscription helper opens the sign-up form from a
 * fresh start. The Resultat helper waits for a sign-up request to finish before returning its
 * result label.
 */
using DataAccess;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class SignInTests
    {
        [Fact]
        public void AMemberSignsInByEmailAndReachesTheHomeMenu()
        {
            AppDriver.SignIn();
            // Reaching the home menu is checked through the page line the app logs.
            Assert.Contains(AppDriver.Output(), l => l.StartsWith("Page MenuAccueil"));
        }

        [Fact]
        public void ARefusedSignInShowsTheAlertAndAMemberNumberSignsIn()
        {
            AppDriver.Start();
            // A wrong password with "remember me" off must be refused.
            AppDriver.EnterCredentials(AppDriver.MarieEmail, "Volcan2025", false);
            Assert.True(AndroidHost.WaitUntil(() => AppDriver.Output().Any(l => l.StartsWith("Alert Echec de la connexion | Les identifiants saisis"))));
            // Waiting until the button is enabled again with its normal text ensures the first
            // attempt is over before the second one starts.
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<Button>("btnConnexion").IsEnabled && p.FindByName<Button>("btnConnexion").Text == "Se connecter");
            AppDriver.On(p =>
            {
                // The member number is entered as the login instead of an e-mail address.
                p.FindByName<Entry>("login_login").Text = AppDriver.JeanLucNumero;
                p.FindByName<Entry>("login_password").Text = AppDriver.JeanLucPassword;
            });
            AppDriver.Tap("btnConnexion");
            AppDriver.NewsPage();
            Assert.Equal(AppDriver.JeanLucId, AndroidHost.Run(() => TerminalUtils.getIdUtilisateurConnecte()));
        }

        [Fact]
        public void RememberMeSignsInByItselfOnTheNextStartAndOpensTheNewsPageDirectlyWhenDisconnected()
        {
            AppDriver.Start();
            // This time "remember me" is on.
            AppDriver.EnterCredentials(AppDriver.MarieEmail, AppDriver.MariePassword, true);
            AppDriver.NewsPage();
            AndroidHost.Run(() =>
            {
                var membre = Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId);
                Assert.Equal(AppDriver.MarieEmail, membre.login);
                // The stored password is only a hash, checked with comparePassword. The clear
                // password sits in the account store, in the single account whose service name is
                // that hash.
                Assert.True(Utilisateur_BD.comparePassword(AppDriver.MariePassword, membre.password_hashed));
                var compte = Assert.Single(new lansara.Droid.LansaraAccount().store.FindAccountsForService(membre.password_hashed));
                Assert.Equal(AppDriver.MariePassword, compte.Properties["Password"]);
            });
            // Starting without signing out must reach the news page with no credentials entered.
            AppDriver.Start(signedOut: false);
            AppDriver.NewsPage();

            // With the service unreachable, the stored sign-in still reaches the news page, and
            // the terminal switches to disconnected mode instead of showing an alert.
            AppDriver.WithServiceDown(() =>
            {
                AppDriver.Start(signedOut: false);
                AppDriver.NewsPage();
                Assert.True(AndroidHost.Run(() => TerminalUtils.getTerminal().ModeDeconnecte));
            });
            Assert.DoesNotContain(AppDriver.Output(), l => l.StartsWith("Alert"));

            // Signed out through the app, the next start fills nothing in.
            AppDriver.Tap("Accéder à mon espace");
            AppDriver.WaitFor<MenuAccueil>();
            AppDriver.Tap("MenuMonEspace");
            AppDriver.WaitFor<SousMenuAccueil>();
            AppDriver.Tap("ImageMenuDeconnexion");
            AppDriver.WaitFor<LoginInscription>();
            // After an explicit sign-out, a restart shows the home panel with an empty login
            // field.
            AppDriver.Start(signedOut: false);
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageAccueil").IsVisible && p.FindByName<Entry>("login_login").Text == null);

            // Signed in again with "remember me" off, the account store keeps no clear password.
            string hash = AndroidHost.Run(() => Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId).password_hashed);
            Assert.Single(AndroidHost.Run(() => new lansara.Droid.LansaraAccount().store.FindAccountsForService(hash)));
            AppDriver.EnterCredentials(AppDriver.MarieEmail, AppDriver.MariePassword, false);
            AppDriver.NewsPage();
            AndroidHost.Run(() =>
            {
                // With "remember me" off, password_hashed is stored as an empty string and the
                // account for the old hash no longer exists.
                Assert.Equal("", Utilisateur_BD.getByIdUtilisateur(AppDriver.MarieId).password_hashed);
                Assert.Empty(new lansara.Droid.LansaraAccount().store.FindAccountsForService(hash));
            });
        }

        [Fact]
        public void ASignUpWithTheTermsAcceptedShowsTheCongratulationInGreen()
        {
            var page = Inscription();
            AppDriver.On(p =>
            {
                // The name is entered in lower case with surrounding spaces, and the sign-up still
                // succeeds for member 2045590 born 30/09/1990.
                foreach (var (champ, valeur) in new[] { ("noadherent", "2045590"), ("nom", " grondin "), ("email", "sophie.grondin@example.re"), ("password", "Cilaos2026"), ("password2", "Cilaos2026") })
                    p.FindByName<Entry>("inscription_" + champ).Text = valeur;
                p.FindByName<DatePicker>("inscription_datenaissance").Date = new DateTime(1990, 9, 30);
                p.FindByName<Switch>("switchInfoCGU").IsToggled = true;
            });
            AppDriver.Tap("btnValiderInscription");
            var texte = Resultat(page);
            AndroidHost.Run(() =>
            {
                Assert.StartsWith("Félicitations, votre compte est désormais créé.", texte.Text);
                Assert.Equal(Color.Green, texte.TextColor);
                // On success the result is green and the retry button stays hidden.
                Assert.False(page.FindByName<Button>("pageInscriptionResultatBoutonRetry").IsVisible);
            });
            // A successful sign-up also sends an activation mail to the entered address.
            Assert.Contains(AppDriver.Mails(), m => m.StartsWith("To: sophie.grondin@example.re | Subject: Activation de votre compte"));
        }

        [Fact]
        public void TheSignUpChecksRunInOrderAndARefusalShowsTheServiceMessageWithRetry()
        {
            var page = Inscription();
            var focus = new List<string>();
            AndroidHost.Run(() =>
            {
                // Records, in order, the StyleId of each sign-up field that asks for focus, so
                // every refused check shows which field it points to.
                foreach (var e in AppDriver.Descendants(page).OfType<VisualElement>().Where(e => e.StyleId?.StartsWith("inscription_") == true))
                    e.FocusChangeRequested += (s, a) => focus.Add(e.StyleId);
            });
            // With the terms switch off, the first tap gives no field focus within 300 ms.
            AppDriver.Tap("btnValiderInscription");
            Thread.Sleep(300);
            Assert.Empty(focus);
            AppDriver.On(p => p.FindByName<Switch>("switchInfoCGU").IsToggled = true);
            Action<string, string> saisie = (champ, valeur) => AppDriver.On(p => p.FindByName<Entry>("inscription_" + champ).Text = valeur);
            // Each step adds one more field, then names the message and the field expected to get
            // focus. password2 appears twice: first for being empty, then for differing from
            // password.
            var etapes = new (Action saisie, string message, string champ)[]
            {
                (() => { }, "Le numéro d'adhérent est obligatoire", "noadherent"),
                (() => saisie("noadherent", "9999999"), "Le nom de l'adhérent est obligatoire", "nom"),
                (() => saisie("nom", "GRONDIN"), "La date de naissance est obligatoire", "datenaissance"),
                (() => AppDriver.On(p => p.FindByName<DatePicker>("inscription_datenaissance").Date = new DateTime(1979, 11, 23)), "Une adresse email est obligatoire", "email"),
                (() => saisie("email", "sophie.grondin@example.re"), "Le mot de passe est obligatoire", "password"),
                (() => saisie("password", "Cilaos2026"), "Le mot de passe de contrôle est obligatoire", "password2"),
                (() => saisie("password2", "Cilaos2025"), "Le mot de passe de contrôle est différent du mot de passe saisi en premier", "password2"),
            };
            for (int i = 0; i < etapes.Length; i++)
            {
                etapes[i].saisie();
                AppDriver.Tap("btnValiderInscription");
                // Waiting for exactly i + 1 focus requests shows that each tap focuses one field;
                // the message is the failure text if none comes.
                Assert.True(AndroidHost.WaitUntil(() => focus.Count == i + 1), etapes[i].message);
                Assert.Equal("inscription_" + etapes[i].champ, focus[i]);
                // Each check also raises an alert titled "Inscription LANSARA" whose text is the
                // step's message.
                Assert.Equal("Alert Inscription LANSARA | " + etapes[i].message, AppDriver.Output().Last(l => l.StartsWith("Alert")));
            }

            // With all checks passed, the request reaches the service, which refuses the unknown
            // number 9999999 in red.
            saisie("password2", "Cilaos2026");
            AppDriver.Tap("btnValiderInscription");
            var texte = Resultat(page);
            Assert.Equal(("Numéro d'adhérent inconnu : 9999999.", Color.Red), AndroidHost.Run(() => (texte.Text, texte.TextColor)));
            AppDriver.Tap("pageInscriptionResultatBoutonRetry");
            // Retry returns to the form with the result panel hidden. The entered values stay in
            // place, and the refusals below rely on them.
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageInscription").IsVisible && !p.FindByName<StackLayout>("pageInscriptionResultat").IsVisible);

            // A member without an account (the service restarted with its data as shipped): another
            // birth date, then another name, then an e-mail that another account already has.
            AppDriver.WithServiceDown(() => { });
            // The name GRONDIN and the date 23/11/1979 are still filled in from the steps above,
            // which gives the first refusal.
            saisie("noadherent", "2045590");
            saisie("email", AppDriver.MarieEmail);
            // The first refusal comes from the wrong date. The second has the right date but the
            // name GRONDIN-PAYET. The third has a matching name and date but an e-mail address
            // already used by another account.
            var refus = new (Action saisie, string message)[]
            {
                (() => { }, "Le nom ou la date de naissance ne correspond pas à l'adhérent n° 2045590."),
                (() => AppDriver.On(p => { p.FindByName<DatePicker>("inscription_datenaissance").Date = new DateTime(1990, 9, 30); p.FindByName<Entry>("inscription_nom").Text = "GRONDIN-PAYET"; }), "Le nom ou la date de naissance ne correspond pas à l'adhérent n° 2045590."),
                (() => saisie("nom", "GRONDIN"), "L'adresse e-mail " + AppDriver.MarieEmail + " est déjà utilisée par un autre compte."),
            };
            foreach (var (changement, message) in refus)
            {
                changement();
                AppDriver.Tap("btnValiderInscription");
                texte = Resultat(page);
                Assert.Equal((message, Color.Red), AndroidHost.Run(() => (texte.Text, texte.TextColor)));
                AppDriver.Tap("pageInscriptionResultatBoutonRetry");
                AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageInscription").IsVisible);
            }
            // None of the refused attempts sends an activation mail.
            Assert.DoesNotContain(AppDriver.Mails(), m => m.Contains("Activation"));
        }

        [Fact]
        public void AForgottenPasswordIsSentOnlyForAValidEmailAndTheServiceAnswerIsShown()
        {
            AppDriver.Start();
            AppDriver.Tap("Se connecter");
            AppDriver.WaitFor<LoginInscription>(p => p.Title == "Connexion");
            AppDriver.Tap("Mot de passe oublié ?");
            var page = AppDriver.WaitFor<LoginInscription>(p => p.Title == "Mot de passe oublié" && p.FindByName<Entry>("oubli_email").IsVisible);
            // Writes an address into the field and returns whether the send button became enabled
            // for it.
            Func<string, bool> envoiPossible = email => AppDriver.On(p =>
            {
                p.FindByName<Entry>("oubli_email").Text = email;
                return p.FindByName<Button>("BtnOubliEnvoyer").IsEnabled;
            });
            // A domain without a dot and an address with a space both keep sending disabled.
            Assert.False(envoiPossible("marie.payet@example") || envoiPossible("marie payet@example.re"));
            // A top-level domain of more than four letters is valid too.
            Assert.True(envoiPossible("marie.payet@lansara.mutuelle"));
            // An address in a valid format is accepted even when no account has it; the refusal
            // then comes from the service in red, and the form stays open.
            Assert.True(envoiPossible("inconnu@example.re"));
            AppDriver.Tap("BtnOubliEnvoyer");
            var texte = page.FindByName<Label>("PageMotDePasseOubliResultTexte");
            Assert.True(AndroidHost.WaitUntil(() => texte.Text == "Aucun compte n'est associé à l'adresse e-mail inconnu@example.re." && texte.TextColor == Color.Red));
            Assert.True(AndroidHost.Run(() => page.FindByName<Entry>("oubli_email").IsVisible && page.FindByName<Button>("BtnAnnulerOubliMotDePasse").Text == "Annuler"));

            Assert.True(envoiPossible(AppDriver.MarieEmail));
            AppDriver.Tap("BtnOubliEnvoyer");
            // For a known address the confirmation is green, and both the field and the send
            // button are hidden.
            Assert.True(AndroidHost.WaitUntil(() => texte.Text == "Un e-mail pour réinitialiser votre mot de passe a été envoyé à " + AppDriver.MarieEmail + "." && texte.TextColor == Color.Green));
            Assert.False(AndroidHost.Run(() => page.FindByName<Entry>("oubli_email").IsVisible || page.FindByName<Button>("BtnOubliEnvoyer").IsVisible));
            Assert.Contains(AppDriver.Mails(), m => m.StartsWith("To: " + AppDriver.MarieEmail + " | Subject: Réinitialisation de votre mot de passe"));
            // "Se connecter" on the result leads back to the home panel.
            AppDriver.Tap("Se connecter");
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageAccueil").IsVisible);
        }

        /// <summary>
        /// Starts the app, opens "Créer mon compte" and waits for the sign-up panel under the
        /// "Inscription" title.
        /// </summary>
        static LoginInscription Inscription()
        {
            AppDriver.Start();
            AppDriver.Tap("Créer mon compte");
            return AppDriver.WaitFor<LoginInscription>(p => p.Title == "Inscription" && p.FindByName<StackLayout>("pageInscription").IsVisible);
        }

        /// <summary>
        /// The result panel being visible and the validate button enabled again together mark the
        /// end of the sign-up request; only then is the result label returned.
        /// </summary>
        static Label Resultat(LoginInscription page)
        {
            AppDriver.WaitFor<LoginInscription>(p => p.FindByName<StackLayout>("pageInscriptionResultat").IsVisible && p.FindByName<Button>("btnValiderInscription").IsEnabled);
            return page.FindByName<Label>("pageInscriptionResultatTexte");
        }
    }
}
