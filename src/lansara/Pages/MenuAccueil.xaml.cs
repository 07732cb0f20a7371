using System;
using System.Linq;
using DataAccess;
using lansara.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuAccueil : ContentPage
    {
        public MenuAccueil()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plays the click, then pushes the page on the UI thread without animation.
        /// </summary>
        private void Ouvrir(Page page)
        {
            DependencyService.Get<ISound>().PlayClickSound();
            Device.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(page, false));
        }

        private void ClicMessages(object sender, EventArgs e) => Ouvrir(new Messages { Title = "Mes messages" });

        private void ClicRemboursements(object sender, EventArgs e) => Ouvrir(new Remboursements { Title = "Mes remboursements" });

        private void ClicCotisations(object sender, EventArgs e) => Ouvrir(new Cotisations { Title = "Mes cotisations" });

        private void ClicProfessionnels(object sender, EventArgs e) => Ouvrir(new MoteurRechercherProfessionnel { Title = "Professionnels de santé" });

        private void ClicContact(object sender, EventArgs e) => Ouvrir(new NousContacter { Title = "Nous contacter" });

        private void ClicMonEspace(object sender, EventArgs e) => Ouvrir(new SousMenuAccueil { Title = "Mon espace" });

        private async void ClicAttestation(object sender, EventArgs e)
        {
            // The current contract is the newest active one not yet ended; its population label
            // is the action that tells the service whether the certificate is for La Métropole.
            var contrat = Contrat_BD.getListeContratsHybride(TerminalUtils.getIdUtilisateurConnecte())?
                .FirstOrDefault(c => c.date_fin_contrat == null || DateTime.Now < c.date_fin_contrat);
            if (contrat == null)
            {
                await DisplayAlert("Attestation", "Aucun contrat en cours.", "OK");
                return;
            }
            Ouvrir(new FicheAttestation(contrat.id_adhesion.ToString(), contrat.libelle_population ?? "") { Title = "Mon attestation" });
        }
    }
}
