/*
 * A Xamarin.Forms page holds the sign-in, registration, registration result and password reset
 * screens as stacked layouts and shows only one of them at a time. Each screen is reached by
 * pushing a new instance of the same page with that screen's index, and the constructor hides
 * every other layout. Sign-in sends the entered login and password to Connexion_WS, saves the
 * remember-me choice on success and replaces the main page with the news page. Registration
 * validates the form, posts it to Inscription_WS and shows the server's reply on the result
 * screen. When credentials were prefilled with remember-me on, OnAppearing signs in again, or
 * opens the news page directly in disconnected mode.
 */
using lansara.Utils;
using DataAccess;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginInscription : ContentPage
    {

        /// <summary>
        /// Last size handled by OnSizeAllocated; both start at 0, so the first real allocation
        /// always runs the layout choice.
        /// </summary>
        double width;
        double height;
        Dictionary<int, StackLayout> pages;

        /// <summary>
        /// With no index the page opens on the landing layout (-1).
        /// </summary>
        public LoginInscription() : this(-1) { }

        public LoginInscription(int accountChangement)
        {
            InitializeComponent();
            // The ClickCommand of the terms link is bound on the page itself.
            BindingContext = this;
            // -1 is the landing page with its two buttons; 1 to 4 are the internal pages.
            pages = new Dictionary<int, StackLayout> { { -1, pageAccueil }, { 1, pageConnexion }, { 2, pageInscription }, { 3, pageInscriptionResultat }, { 4, pageMotDePasseOubli } };
            // An index missing from the dictionary leaves every layout hidden.
            masqueAllPagesExcept(accountChangement);
            // The remembered member is prefilled, with the password setRememberMe kept in the
            // account store under the hashed password, so OnAppearing signs in automatically.
            Utilisateur user = TerminalRepo.isUserConnected() ? Utilisateur_BD.getUtilisateurConnecte() : null;
            if (user != null && !String.IsNullOrEmpty(user.login))
            {
                login_login.Text = user.login;
                // Each matching account overwrites the field, so the last one found wins; if none
                // is found the password stays empty and OnAppearing does not sign in.
                foreach (var compte in new lansara.Droid.LansaraAccount().store.FindAccountsForService(user.password_hashed))
                    login_password.Text = compte.Properties["Password"];
                // OnAppearing also checks this switch, so it must be on for the automatic sign-in.
                switchRememberMe.IsToggled = true;
            }
        }

        void SwitchInfoCGU_Toggled(object sender, ToggledEventArgs e)
        {
            // Registration can be submitted only while the terms switch is on.
            btnValiderInscription.IsEnabled = switchInfoCGU.IsToggled;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The constructor prefills every instance, pushed internal pages included, so this
            // check runs on any of them and on each reappearance.
            if (!String.IsNullOrEmpty(login_login.Text) && !String.IsNullOrEmpty(login_password.Text) && this.switchRememberMe.IsToggled)
            {
                var terminalRepo = TerminalUtils.getTerminal();
                if (!terminalRepo.ModeDeconnecte)
                {
                    // btnConnexion is passed as sender because clicConnexionValider casts the
                    // sender to Button.
                    this.clicConnexionValider(btnConnexion, null);
                }
                else
                {
                    this.gotoPageAccueil();
                }
            }
        }

        private void masqueAllPagesExcept(int idPage)
        {
            foreach (var kVP in pages)
            {
                kVP.Value.IsVisible = kVP.Key == idPage;
            }
        }

        /// <summary>
        /// A new instance is pushed instead of switching layouts here, so the back button returns
        /// to the previous screen.
        /// </summary>
        public async void gotoPageInterne(int idPage,string titre)
        {
            await Navigation.PushAsync(new LoginInscription(idPage) { Title = titre });
        }

        public void clicDefault(object sender, EventArgs e)
        {
            // Replacing MainPage with a fresh navigation page drops the whole stack and restarts
            // on the landing layout; the assignment is sent to the main thread.
            var navPage = new NavigationPage(new LoginInscription() { Title = "" });
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = navPage);
        }

        public void clicInscription(object sender, EventArgs e)
        {
            this.gotoPageInterne(2, "Inscription");
        }
        public async void clicInscriptionValider(object sender, EventArgs e)
        {
            if (await CheckValiditeInscriptionAsync())
            {
                // Created only after validation passes, and restored before the result layout is
                // shown.
                BoutonClicUI b = new BoutonClicUI((Button)sender, "Inscription...");

                //converstion de la date de naissance
                string[] Edt = this.inscription_datenaissance.Date.ToString("dd/MM/yyyy").Split('/');
                string NaissanceEdt = "";
                if (Edt.Length == 3)
                {
                    NaissanceEdt = Edt[2] + "-" + Edt[1] + "-" + Edt[0];
                }
                Console.WriteLine("Transformation de date : {0} => {1}", inscription_datenaissance, NaissanceEdt);

                var InscriptResult = await DataAccess.Inscription_WS.push(new DataAccess.Inscription
                {
                    numAdherent = inscription_noadherent.Text,
                    nom = inscription_nom.Text,
                    email = inscription_email.Text,
                    dateNaissance = NaissanceEdt,
                    password1 = inscription_password.Text,
                    infoCommercialZALTAZO = (switchInfoCommZALTAZO.IsToggled) ? "1" : "0",
                    infoCommercialGroupeLANSARACourtage = (switchInfoCommGroupeLANSARACourtage.IsToggled) ? "1" : "0",
                    numTelephone = inscription_numTel.Text
                });

                // The server's message is shown when present; on success it is replaced by the
                // fixed text below.
                if (InscriptResult != null && InscriptResult.ContainsKey("message"))
                    pageInscriptionResultatTexte.Text = (string)InscriptResult["message"];

                // Only a null reply or a status of "error" counts as failure. Any other reply,
                // including one without a status, is treated as a created account.
                if (InscriptResult == null || (InscriptResult.ContainsKey("status") && (String)InscriptResult["status"] == "error"))
                {
                    pageInscriptionResultatTexte.TextColor = Color.Red;
                    pageInscriptionResultatBoutonRetry.IsVisible = true;
                }
                else
                {
                    pageInscriptionResultatTexte.Text = "Félicitations, votre compte est désormais créé. \n Un e-mail de confirmation vous a été envoyé avec le lien d'activation de votre compte. \n Vous devez activer votre compte pour pouvoir vous connecter.";
                    pageInscriptionResultatTexte.TextColor = Color.Green;
                    pageInscriptionResultatBoutonRetry.IsVisible = false;
                }

                b.restore();

                // The result layout is shown on this same instance in both cases, so Retry can
                // return to the form with its entries kept.
                this.masqueAllPagesExcept(3);
            }
        }

        public void clicInscriptionRetry(object sender, EventArgs e)
        {
            this.masqueAllPagesExcept(2);
        }

        public void clicOubli(object sender, EventArgs e)
        {
            this.gotoPageInterne(4, "Mot de passe oublié");
            this.BtnOubliEnvoyer.IsEnabled = false;
            this.oubli_email.Text = "";
        }

        public void clicConnexion(object sender, EventArgs e)
        {
            this.gotoPageInterne(1, "Connexion");
        }
        public async void clicConnexionValider(object sender, EventArgs e)
        {
            BoutonClicUI b = new BoutonClicUI((Button)sender, "Connexion...");

            Connexion conx = new Connexion();
            // The returned Connexion is used in place of the empty one created just above.
            conx = Connexion_WS.assignEmailOrNumadherent(conx, login_login.Text);
            conx.password = login_password.Text;

            bool ret = await DataAccess.Connexion_WS.connect(conx);
            if (ret)
            {
                // The remember-me choice is stored only after a successful connection, using the
                // same credentials that were sent.
                DataAccess.TerminalRepo.setRememberMe(switchRememberMe.IsToggled, conx);
                this.gotoPageAccueil();
            }
            else
            {
                // On failure the page stays as it is; the button is restored below in both cases.
                await base.DisplayAlert("Echec de la connexion", "Les identifiants saisis ne correspondent pas à un compte actif. Veuillez réessayer de saisir vos identifiants et vérifier que vous êtes bien connecté(e) à Internet.", "Réessayer");
            }

            b.restore();

        }

        public void gotoPageAccueil()
        {
            // Setting MainPage discards the login navigation stack. It runs on the main thread
            // because this may be reached after an await.
            var navPage = new NavigationPage(new AvantAccueil() { Title = "Actualité" });
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage = navPage);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // OnSizeAllocated can run many times with the same size; the layout is changed only
            // when the size differs.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                Console.WriteLine($" TEST : {width} > {height * 1.3} (height : {height})");
                // Example: 1920×1080 gives 1920 > 1404 and 1920 > 1080, so the layout becomes
                // horizontal with a 50 right margin on the logo. 1080×1920 stays vertical.
                if (width > (height * 1.3) && width > 1080)
                {
                    this.pageInner.Orientation = StackOrientation.Horizontal;
                    this.logo.Margin = new Thickness(0, 0, 50, 0);
                }
                else
                {
                    this.pageInner.Orientation = StackOrientation.Vertical;
                    this.logo.Margin = new Thickness(0);
                }
            }
        }

        private async void BtnOubliEnvoyer_OnClicked(object sender, EventArgs e)
        {
            var oubliResult = await MotDePasseOubliWs.Push(new DataAccess.MotDePasse
            {
                Email = oubli_email.Text
            });

            // Same reply handling as registration: show any message, and treat a null reply or
            // status "error" as failure.
            if (oubliResult != null && oubliResult.ContainsKey("message"))
                PageMotDePasseOubliResultTexte.Text = (string)oubliResult["message"];

            // On failure the red message appears and the form stays for another try. On success
            // the field and send button are hidden, and the cancel button becomes a sign-in link.
            if (oubliResult == null || (oubliResult.ContainsKey("status") && (String)oubliResult["status"] == "error"))
            {
                PageMotDePasseOubliResultTexte.TextColor = Color.Red;
                PageMotDePasseOubliResultTexte.IsVisible = true;
            }
            else
            {
                PageMotDePasseOubliResultTexte.TextColor = Color.Green;
                oubli_email.IsVisible = false;
                BtnOubliEnvoyer.IsVisible = false;
                BtnAnnulerOubliMotDePasse.Text = "Se connecter";
            }
        }

        private void Oubli_email_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Sending is possible only while the text passes IsValidEmailAddress.
            BtnOubliEnvoyer.IsEnabled = oubli_email.Text.IsValidEmailAddress();
        }

        public ICommand ClickCommand
        {
            get
            {
                // A new Command is built on each read. Its parameter is the URL string given by
                // the binding, and that URL is opened with Device.OpenUri.
                return new Command<string>((url) =>
                {
                    Device.OpenUri(new Uri(url));
                });

            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which shows an alert, focuses the
        /// field and returns false. True means every field passed.
        /// </summary>
        public async Task<bool> CheckValiditeInscriptionAsync()
        {
            string title = "Inscription LANSARA";
            if (String.IsNullOrEmpty(inscription_noadherent.Text))
            {
                await DisplayAlert(title, "Le numéro d'adhérent est obligatoire", "OK");
                inscription_noadherent.Focus();
                return false;
            }
            if (String.IsNullOrEmpty(inscription_nom.Text))
            {
                await DisplayAlert(title, "Le nom de l'adhérent est obligatoire", "OK");
                inscription_nom.Focus();
                return false;
            }
            //Y a t'il une date de naissance non rensignée : valeur par défaut = today
            if (inscription_datenaissance.Date.Equals(DateTime.Today))
            {
                //Pas de valeur de date saisie
                await DisplayAlert(title, "La date de naissance est obligatoire", "OK");
                inscription_datenaissance.Focus();
                return false;
            }
            if (inscription_email.Text.IsValidEmailAddress() == false)
            {
                await DisplayAlert(title, "Une adresse email est obligatoire", "OK");
                inscription_email.Focus();
                return false;
            }
            if (String.IsNullOrEmpty(inscription_password.Text))
            {
                await DisplayAlert(title, "Le mot de passe est obligatoire", "OK");
                inscription_password.Focus();
                return false;
            }
            if (String.IsNullOrEmpty(inscription_password2.Text))
            {
                await DisplayAlert(title, "Le mot de passe de contrôle est obligatoire", "OK");
                inscription_password2.Focus();
                return false;
            }
            // The two passwords must match exactly, case included.
            if (!inscription_password.Text.Equals(inscription_password2.Text))
            {
                await DisplayAlert(title, "Le mot de passe de contrôle est différent du mot de passe saisi en premier", "OK");
                inscription_password2.Focus();
                return false;
            }

            return true;
        }
    }
}
