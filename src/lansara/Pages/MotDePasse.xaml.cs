/*
 * Tells the user a password-change mail was sent, and its button logs the user out and reopens the
 * login page.
 */
using DataAccess;
using System;
using Xamarin.Forms;

namespace lansara.Pages
{
    public partial class MotDePasse : ContentPage
    {
        public MotDePasse()
        {
            InitializeComponent();
            LabelMessage.Text = "Un mail contenant un lien pour modifier votre mot de passe vous a été envoyé. \n Merci de bien vouloir consulter votre messagerie";
        }

        void Button_OnClicked(object sender, EventArgs e)
        {
            // Logs users out and blanks the terminal's connected user id before the new root page
            // is built.
            Utilisateur_BD.disconnectAll();
            TerminalUtils.getTerminal().id_utilisateur_connecte = "";

            System.Console.WriteLine("Déconnexion !");
            NavigationPage navPage = new NavigationPage(new LoginInscription(1)
            {
                Title = "Espace client LANSARA"
            });
            // Setting MainPage replaces the whole navigation stack, so Back cannot return here.
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = navPage;
            });
        }
    }
}
