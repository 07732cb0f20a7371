using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataAccess;
using lansara.ORM;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreen : ContentPageMaj {
        /// <summary>
        /// Filled only when the server's date differs from the stored one; otherwise it stays empty
        /// and the loop below does nothing.
        /// </summary>
        List<ObjetMaj> ListeObjets;
        public String date_mise_a_jour_courante;
        private static ProgressBar ProgressBarSplash { get;  set; }

        public SplashScreen() {
            InitializeComponent();
            // Static, so a second SplashScreen replaces the bar that the first instance's loop is
            // updating.
            ProgressBarSplash = new ProgressBar() {
                Scale = 2
            };
            PageLoading.Children.Add(ProgressBarSplash);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Console.WriteLine("**********************");
            Console.WriteLine("* Avant mise à jour. *");
            Console.WriteLine("**********************");
            // Mise a jour des parametres 
            await DoMiseAJourParametrage();
            Console.WriteLine("**********************");
            Console.WriteLine("* Après mise à jour. *");
            Console.WriteLine("**********************");
            goNext();
        }

        public async Task DoMiseAJourParametrage() {
            bool bloquant = false;
            int erreur = 0;
            // récupération de la date de mise à jour
            date_mise_a_jour_courante = await TerminalUtils.getDateMiseAJourWebService();
            ListeObjets = new List<ObjetMaj>();

            // si la date n'a jamais été définie en local, c'est que l'appli a besoin d'une mise a jour
            if (TerminalUtils.getStringDateDerniereMaj() == TerminalUtils.DATE_MAJ_DEFAUT)
            {
                bloquant = true;
            }
            // Si une mise à jour a choisir ou une mise a jour bloquante du serveur est requise.
            if (TerminalUtils.compareMiseAJourParametrage(date_mise_a_jour_courante))
            {
                ListeObjets = ListeObjetMaj.getListeMaj(new ObjetMajCaller(this));
            }
            int counter = 0;
            foreach (ObjetMaj e in ListeObjets)
            {
                // mise a jour de la progress bar.
                ProgressBarSplash.Progress = (double)counter / ListeObjets.Count;
                await e.maj();
                if (e.getStatus() == ObjetMaj.STATUS_ERROR) erreur++;
                counter++;
            }
            // A failed item of a first update stops the start here.
            if (erreur > 0 && bloquant)
            {
                throw new Exception("Erreur lors d'une mise à jour obligatoire de l'application.");
            }
        }
        /// <summary>
        /// Called back through ObjetMajCaller; the date is saved only when every item reports
        /// isTerminated() without error, so a partial or failed update keeps the old date and
        /// triggers another update on the next start.
        /// </summary>
        public override void terminate(int id, string status)
        {
            if (status == ObjetMaj.STATUS_OK ) {}
            // On verifie que toutes les actions de mise à jour sont terminées.
            Boolean isAllTerminated = true;
            foreach (ObjetMaj od in this.ListeObjets) if (!od.isTerminated() || od.getStatus() == ObjetMaj.STATUS_ERROR) { isAllTerminated = false; break; }
            if (isAllTerminated) {
                TerminalUtils.saveDateMiseAJourTerminal(date_mise_a_jour_courante);
            }
        }

        private void goNext()
        {
            var navPage = new NavigationPage(new LoginInscription
            {
                Title = "Espace Client LANSARA"
            });
            // Replacing MainPage must happen on the UI thread, since OnAppearing may resume on
            // another thread after the awaits.
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = navPage;
            });
        }
    }
}
