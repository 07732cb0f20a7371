/*
 * Shows the connected user's reimbursements for a rolling year in a DevExpress grid. The
 * constructor loads the records, numbers them into periods by payment month, clears their unread
 * flags in storage, and wraps each one in a display item. These items go into a repository
 * collection that becomes the grid's source. Tapping a row opens the detail page for that
 * reimbursement. A tap counter, reset in OnAppearing, lets only the first tap through each time
 * the page is shown.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using DataAccess;
using lansara.Utils;

namespace lansara.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Remboursements : ContentPage
    {

        ObservableCollection<RemboursementVisuel> remboursements;

        /// <summary>
        /// Counts row taps since the page last appeared. Handle_RowTap acts only while this is
        /// zero, so several quick taps push just one detail page.
        /// </summary>
        private int NbRowTap { get; set; }

        public Remboursements()
        {
            InitializeComponent();
            NbRowTap = 0;
            this.remboursements = new ObservableCollection<RemboursementVisuel>();
            RemboursementsRepository remboursementsRepository = new RemboursementsRepository();
            int i = 1;
            // Every record needs a payment date, because date_paiement.Value is read
            // unconditionally below.
            List<DataAccess.Remboursement> listeRemb = DataAccess.Remboursement_BD.GetListeRemboursementsAnneeGlissante(TerminalUtils.getIdUtilisateurConnecte());

            if (listeRemb.Count > 0)
            {
                // The period number i starts at 1 and goes up whenever the month differs from the
                // previous record's month. Months 03, 03, 02, 03 give periods 1, 1, 2, 3. Only the
                // month number is compared, so March of two different years that sit next to each
                // other share a period.
                string moisPrec = listeRemb[0].date_paiement.Value.ToString("MM");
                foreach (var remb in listeRemb)
                {
                    if (moisPrec != remb.date_paiement.Value.ToString("MM"))
                    {
                        moisPrec = remb.date_paiement.Value.ToString("MM");
                        i++;
                    }

                    // Clearing the unread flag and saving here means opening the screen marks
                    // every listed reimbursement as read; the visual item below still shows it
                    // unread this once.
                    bool lu = remb.non_lu == 0;
                    if (remb.non_lu == 1)
                    {
                        remb.non_lu = 0;
                        DataAccess.Remboursement_BD.save(remb);
                    }

                    // Amounts use the current culture's number format plus a euro sign. The
                    // periode text joins the period number with the month name and year, for
                    // example "2 - March-2024" under an English culture.
                    remboursementsRepository.ListeRemboursement.Add(new RemboursementVisuel
                    {
                        IdRemboursement = remb.id_remboursement
                        ,
                        MontantFacture = remb.rc_total.ToString() + " €"
                        ,
                        MontantPaye = remb.montant_paye.ToString() + " €"
                        ,
                        date = remb.date_paiement.Value.ToString("dd/MM/yyyy")
                        ,
                        codeDossier = remb.code_dossier
                        ,
                        read = lu
                        ,
                        periode = string.Format("{0} - {1}", i, remb.date_paiement.Value.ToString("MMMM-yyyy"))
                        ,
                        image_apercu = ImageSource.FromFile("ic_action_overflow.png")

                    });
                }
            }

            grid.ItemsSource = remboursementsRepository.ListeRemboursement;



            SolverenThemes.SetTheme();


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resetting here enables row taps again when the user comes back from the detail page.
            NbRowTap = 0;
        }

        void Handle_RowTap(object sender, DevExpress.Mobile.DataGrid.RowTapEventArgs e)
        {
            if (this.NbRowTap == 0)
            {
                NbRowTap++;
                DependencyService.Get<ISound>().PlayClickSound();
                // The click sound plays at once, while the row lookup and navigation are queued on
                // the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var item = this.grid.GetRow(e.RowHandle).DataObject as RemboursementVisuel;
                    // If the row holds no RemboursementVisuel, nothing opens, and the counter
                    // stays at 1 until the page appears again.
                    if (item != null)
                    {
                        Console.WriteLine("Remboursez le détail de " + item.IdRemboursement);
                        var page = new DetailRemboursements(item.IdRemboursement)
                        {
                            Title = "Détail de mon remboursement"
                        };
                        // Pushes the page without animation and does not await it.
                        Navigation.PushAsync(page,false);
                    }


                });
            }

           
        }

        public class RemboursementVisuel
        {

            public int IdRemboursement { get; set; }

            public string title { get; set; }
            public string subtitle { get; set; }
            public bool read { get; set; }
            public string periode { get; set; }
            public string date { get; set; }
            /// <summary>
            /// Returns white for read items and blue for unread ones, as hex strings for the view
            /// to bind to.
            /// </summary>
            public string readcolor
            {
                get
                {
                    if (read)
                    {
                        return "#FFFFFF";
                    }
                    else
                    {
                        return "#45B4E9";
                    }
                }
            }
            public string codeDossier { get; set; }
            public string MontantFacture { get; set; }
            public string MontantPaye { get; set; }
            public ImageSource image_apercu { get; set; }
        }
        public class RemboursementsRepository
        {


            /// <summary>
            /// The readonly field fixes which collection instance is used, but items can still be
            /// added to it.
            /// </summary>
            readonly ObservableCollection<RemboursementVisuel> listeRemboursement;
            public RemboursementsRepository()
            {
                this.listeRemboursement = new ObservableCollection<RemboursementVisuel>();
            }

            public ObservableCollection<RemboursementVisuel> ListeRemboursement
            {
                get { return listeRemboursement; }
            }
        }

    }


}
