/*
 * Shows a locally stored marketing image, runs the connected member's data update, then lets the
 * member go on to the home menu or open the offer link. The constructor decodes the stored image
 * pair into files and shows the first one through inline HTML. If no image is stored, it posts a
 * switch to the home menu instead. OnAppearing sends a member who has not accepted the legal
 * notices to MentionLegal. Otherwise it runs doMiseAJourUtilisateur off the UI thread and then
 * shows the actions. terminate scans ListeObjets, which doMiseAJourUtilisateur fills before any
 * update object runs.
 */
using DataAccess;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using lansara.Utils;
using lansara.ORM;
using System.Collections.Generic;

namespace lansara.Pages
{
    public partial class AvantAccueil : ContentPageMaj
    {
        /// <summary>
        /// Null when no marketing image is stored locally. The constructor then heads straight for
        /// the home menu.
        /// </summary>
        private ImageMarketing MyImage { get; set; }
        /// <summary>
        /// Set by doMiseAJourUtilisateur only when the server date calls for an update. terminate
        /// walks it to see whether every object has finished.
        /// </summary>
        private List<ObjetMaj> ListeObjets;
        /// <summary>
        /// The server's update date for the member, as text in TerminalUtils.DATE_FORMAT_MAJ. It is
        /// parsed and stored as the member's date only after a run with no failed item.
        /// </summary>
        public string date_mise_a_jour_courante;

        public AvantAccueil()
        {
            InitializeComponent();
            SizeChanged += OnSizeChanged;
            // The loading panel stays up until the update started in OnAppearing finishes.
            PageLoading.IsVisible = true;
            PageAction.IsVisible = false;
            this.MyImage = ImageMarketing_BD.get();

            if (this.MyImage != null)
            {
                // Both images are decoded and written as files so the WebView can load one from a
                // local path. Only the first one is displayed here.
                byte[] dataJpegImage1 = Convert.FromBase64String(this.MyImage.base64_1);
                DependencyService.Get<ISaveAndLoad>().SaveImage("image_1.png", dataJpegImage1);
                byte[] dataJpegImage2 = Convert.FromBase64String(this.MyImage.base64_2);
                DependencyService.Get<ISaveAndLoad>().SaveImage("image_2.png", dataJpegImage2);


                String json_image_path_portrait = DependencyService.Get<ISaveAndLoad>().GetImagePath("image_1.png");
                HtmlWebViewSource htmlSource = new HtmlWebViewSource();
                // The saved file path goes straight into the img src, scaled to the page width.
                htmlSource.Html = @"<html> 
                                    <body>                                      
                                         <img src=" + json_image_path_portrait + " style='width:100%;'/></body></html>";
                WebviewImage.Source = htmlSource;

                

            }
            else
            {
                // Posted, so that it comes after the caller's own change of MainPage to this page.
                Device.BeginInvokeOnMainThread(gotoPageAccueil);

            }

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // The legal notices are shown until the connected member has accepted them.
            if (AcceptMentionsLegales())
            {
                // Sync runs off the UI thread; the loading panel is swapped for the actions on the
                // main thread once it finishes. Unwrap awaits the sync itself, so its error comes
                // back here.
                await Task.Factory.StartNew(async () =>
                {
                    Console.WriteLine("**********************");
                    Console.WriteLine("* Avant mise à jour. *");
                    Console.WriteLine("**********************");
                    await doMiseAJourUtilisateur();


                    Console.WriteLine("**********************");
                    Console.WriteLine("* Après mise à jour. *");
                    Console.WriteLine("**********************");

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        PageLoading.IsVisible = false;
                        PageAction.IsVisible = true;

                    });

                }).Unwrap();
            }
            else
            {
                gotoPageMentionsLegales();
            }
        }

        public void gotoPageMentionsLegales()
        {
            var pageMentionsLegales = new MentionLegal()
            {
                Title = "Mentions légales LANSARA"
            };
            var navPage = new NavigationPage(pageMentionsLegales);
            Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      Application.Current.MainPage = navPage;
                  });
        }

        private bool AcceptMentionsLegales()
        {
            // Reads the flag from the locally stored connected member. MentionLegal's accept
            // button is what sets it.
            return Utilisateur_BD.getUtilisateurConnecte().MentionsLegalesAccepte;
        }

        public async Task doMiseAJourUtilisateur()
        {
            Console.WriteLine("Maj UTilisateur");
            string id_utilisateur = TerminalUtils.getTerminal().id_utilisateur_connecte;
            bool bloquant = false;
            int erreur = 0;
            // Asks the server for the member's current update date. compareMiseAJourUtilisateur
            // then decides whether it calls for a run.
            date_mise_a_jour_courante = await TerminalUtils.getDateMiseAJourUtilisateur(id_utilisateur);
            // The terminal still holding the default last-sync date means no sync has completed
            // yet. This makes a failed item fatal below.
            if (TerminalUtils.getStringDateDerniereMaj() == TerminalUtils.DATE_MAJ_DEFAUT)
            {
                //mise a jour de synchro pas encore fait
                bloquant = true;
            }
            if (TerminalUtils.compareMiseAJourUtilisateur(date_mise_a_jour_courante))
            {

                ListeObjets = ListeObjetMaj.getListeMajUtilisateur(id_utilisateur, new ObjetMajCaller(this));
                // Objects run one after another, each awaited, and a failed one does not stop the
                // loop. Example: three objects with one ending in STATUS_ERROR give erreur = 1, so
                // the member's date is not saved.
                foreach (ObjetMaj objetCourant in ListeObjets)
                {
                    await objetCourant.maj();
                    if (objetCourant.getStatus() == ObjetMaj.STATUS_ERROR) erreur++;
                }
                // A failed item keeps the member's old date, so the next update asks again.
                if (erreur == 0)
                {
                    Utilisateur user = Utilisateur_BD.getUtilisateurConnecte();
                    user.date_derniere_maj = DateTime.ParseExact(date_mise_a_jour_courante, TerminalUtils.DATE_FORMAT_MAJ, CultureInfo.InvariantCulture);
                    Utilisateur_BD.save(user);
                }

            }

            // A failed item of a first update stops here.
            if (erreur > 0 & bloquant)
            {
                // When erreur is above zero but bloquant is false, the method ends normally and
                // the member keeps the old date.
                throw new Exception("Erreur lors d'une mise à jour obligatoire de l'application.");
            }
            Console.WriteLine("Maj UTilisateur : FINI ");
        }

        /// <summary>
        /// Handler overload for the page's controls; it ignores its arguments and delegates to the
        /// parameterless version.
        /// </summary>
        public void gotoPageAccueil(object sender, EventArgs e)
        {
            gotoPageAccueil();
        }

        public void gotoPageAccueil()
        {

            var pageAccueil = new MenuAccueil()
            {
                Title = ""
            };

            var navPage = new NavigationPage(pageAccueil);
            // Only on iOS does the navigation bar text take the app's blue.
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                navPage.BarTextColor = Color.FromRgb(69, 180, 233);
            }
            // The main page is replaced on the UI thread, then the new stack is popped to its root
            // without animation.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Application.Current.MainPage = navPage;
                await navPage.PopToRootAsync(false);
            }
                  );
        }

        public void ClicOffre(object sender, EventArgs e) {
        
            ClicOffre();
        }

        public void ClicOffre()  
        {
            // Opens the marketing image's full URL with the device's default handler.
            Device.OpenUri(new Uri(this.MyImage.UrlComplete));
        }

        /// <summary>
        /// Called as each update object finishes. The member's date is saved by doMiseAJourUtilisateur;
        /// the terminal's date is the reference data's, which only SplashScreen saves.
        /// </summary>
        public override void terminate(int id, String status)
        {
            Console.WriteLine("Terminate : " + id + " § " + status);

            // Stays true only if every object in ListeObjets reports isTerminated. The first
            // unfinished one stops the scan, and the result is only logged.
            bool tout_a_ete_traite = true;
            foreach (ObjetMaj object_maj in ListeObjets)
            {
                if (!object_maj.isTerminated())
                {
                    tout_a_ete_traite = false;
                    break;
                }
            }
            if (tout_a_ete_traite)
            {
                Console.WriteLine("Maj UTilisateur : toutes les mises à jour ont répondu");
            }
        }

        public void OnSizeChanged(object sender, EventArgs e)
        {
            if (this.MyImage != null)
            {
                // Portrait takes base64_1 and landscape base64_2. For example, a 400 by 800 page
                // is taller than wide, so it takes base64_1.
                if (Height > Width)
                {
                    byte[] dataJpegImage = Convert.FromBase64String(this.MyImage.base64_1);
                }
                else
                {
                    byte[] dataJpegImage = Convert.FromBase64String(this.MyImage.base64_2);
                }
            }
        }
    }
}
