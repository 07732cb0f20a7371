/*
 * A Xamarin.Forms menu page whose tap handlers either open another page (contracts, family
 * composition, address change, password) or log the user out. On resize, OnSizeAllocated switches
 * its grid between a two-row, three-column landscape layout and a three-row, two-column portrait
 * layout. The password handler asks for confirmation and calls a web service with the connected
 * user's id. It opens the password page only if the call returns a non-null result with no error
 * status. Logout clears the stored user state and replaces the app's root page instead of pushing
 * a new page.
 */
using System;
using System.Collections.Generic;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SousMenuAccueil : ContentPage
    {
        /// <summary>
        /// Last size used for the layout. Both start at 0, so the first real size allocation always
        /// builds the grid.
        /// </summary>
        private double _width = 0;
        private double _height = 0;

        public SousMenuAccueil()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes this page off the navigation stack with RemovePage rather than popping it.
        /// </summary>
        private void ClicRetour(object sender, EventArgs e)
        {
            Navigation.RemovePage(this);
        }

        private void ClicContrats(object sender, EventArgs e)
        {
            // The push is queued on the main thread, and the false argument turns off the
            // transition animation.
            Device.BeginInvokeOnMainThread(() => {
                ContentPage contratPage = new ListeContrats
                {
                    Title = "Mes contrats / Mes garanties",
                };
                this.Navigation.PushAsync(contratPage, false);
            });
        }

        async private void ClicFamille(object sender, EventArgs e)
        {
            ContentPage famillePage = new ListeCompositionFamiliale
            {
                Title = "Ma composition familiale",
            };
            await Navigation.PushAsync(famillePage);
        }

        async private void ClicPassword(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Question?", "Voulez-vous vraiment modifier votre mot de passe ?", "Oui", "Non");
            if (answer)
            {
                // The connected user's id is read from the terminal record and sent as IdCrypte.
                string idCrypte = DataAccess.TerminalUtils.getTerminal().id_utilisateur_connecte;

                var result = await DataAccess.ChangeMotDePasseWs.Push(new DataAccess.ChangeMotDePasse { IdCrypte = idCrypte });

                // A null result or a status of "error" counts as failure. Only a non-null result
                // has a message to show, so a null result fails with no alert.
                if ((result == null) || (result.ContainsKey("status") && result["status"] == "error"))
                {
                    if (result != null)
                        await DisplayAlert("Erreur ! ", result["message"], "OK");
                }
                else
                {
                    ContentPage motDePassePage = new MotDePasse
                    {
                        Title = "Mot de passe oublié / Modification mot de passe",
                    };
                    await Navigation.PushAsync(motDePassePage);
                }
            }
        }

        async private void ClicDeconnexion(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Question?", "Voulez-vous vraiment vous déconnecter ?", "Oui", "Non");
            if (answer)
            {
                // Clears the user at three levels in turn: all stored users, the stored current
                // user, then the in-memory id on the terminal.
                DataAccess.Utilisateur_BD.disconnectAll();
                DataAccess.TerminalRepo.setUtilisateurCourant("");
                DataAccess.TerminalUtils.getTerminal().id_utilisateur_connecte = "";

                // The login page gets a new NavigationPage, and setting it as MainPage drops the
                // whole current stack, so Back cannot return to this page.
                NavigationPage navPage = new NavigationPage(new LoginInscription(accountChangement: 1) { Title = "Espace client LANSARA" });

                Device.BeginInvokeOnMainThread(() =>
                {
                    Xamarin.Forms.Application.Current.MainPage = navPage;
                });
            }
        }

        async private void ClicAdresse(object sender, EventArgs e)
        {
            ContentPage adressePage = new ChangementAdresse
            {
                Title = "Changement d'adresse"
            };
            await Navigation.PushAsync(adressePage);
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Rebuilds only when the size really changes, because OnSizeAllocated can be called
            // again with the same values.
            if (width.CompareTo(_width) != 0 || height.CompareTo(_height) != 0)
            {
                _width = width;
                _height = height;

                // For example, 800 by 480 is landscape: two rows by three columns, with password
                // at column 2, row 0 and logout at column 2, row 1. Only these two images are
                // moved.
                if (width > height)
                {
                    GridAccueil.RowDefinitions.Clear();
                    GridAccueil.ColumnDefinitions.Clear();

                    GridAccueil.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    GridAccueil.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    GridAccueil.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    GridAccueil.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    GridAccueil.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // Each image is removed before it is added again so it never sits in the grid
                    // twice. Children.Add takes the column first, then the row.
                    GridAccueil.Children.Remove(ImageMenuPassword);
                    GridAccueil.Children.Remove(ImageMenuDeconnexion);

                    GridAccueil.Children.Add(ImageMenuPassword, 2, 0);
                    GridAccueil.Children.Add(ImageMenuDeconnexion, 2, 1);
                }
                else
                {
                    GridAccueil.RowDefinitions.Clear();
                    GridAccueil.ColumnDefinitions.Clear();

                    GridAccueil.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    GridAccueil.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    GridAccueil.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    GridAccueil.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    GridAccueil.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                    GridAccueil.Children.Remove(ImageMenuPassword);
                    GridAccueil.Children.Remove(ImageMenuDeconnexion);

                    // Portrait puts both images on the third row: password in column 0, logout in
                    // column 1.
                    GridAccueil.Children.Add(ImageMenuPassword, 0, 2);
                    GridAccueil.Children.Add(ImageMenuDeconnexion, 1, 2);

                }
            }

        }
    }
}
