/*
 * Builds a page listing the detail lines of one reimbursement. The constructor loads the lines for
 * the given id from DetailRemboursement_BD. It converts each line into a row object whose fields
 * are all preformatted strings. It then adds the rows to an observable collection that the grid
 * uses as its item source.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using lansara;
using DataAccess;

namespace lansara
{
    public partial class DetailRemboursements : ContentPage
    {
        /// <summary>
        /// Display-only row in which every value is already text, so dates and amounts reach the
        /// grid exactly as formatted below.
        /// </summary>
        private class DetailRemboursementVisuel
        {
            public string LibelleActe { get; set; }
            public string NomBeneficiaire { get; set; }
            public string PrenomBeneficiaire { get; set; }
            public string NomPrenomBeneficiaire { get; set; }
            public string DateDebutSoins { get; set; }
            public string DateFinSoins { get; set; }
            public string Ordre { get; set; }
            public string Rc { get; set; }
            public string Ro { get; set; }
            public string MontantPaye { get; set; }
            public string RcAutre { get; set; }
        }

        /// <summary>
        /// InitializeComponent must run first so GridDetailRemboursement exists before its source
        /// is set.
        /// </summary>
        public DetailRemboursements(int idRemboursement)
        {
            InitializeComponent();

            ObservableCollection<DetailRemboursementVisuel> detailRemboursements = new ObservableCollection<DetailRemboursementVisuel>();
            GridDetailRemboursement.ItemsSource = detailRemboursements;

            foreach (DataAccess.DetailRemboursement currentDetailRemboursement in DetailRemboursement_BD.getListeDetailRemboursements(idRemboursement))
            {
                // Names are trimmed before joining, so "X " and " Y" give "X Y", and a null name
                // throws here. A missing date becomes "". Amounts get " €" appended using
                // current-culture number formatting.
                detailRemboursements.Add(new DetailRemboursementVisuel()
                {
                    LibelleActe = currentDetailRemboursement.libelle_acte,
                    NomBeneficiaire = currentDetailRemboursement.nom_beneficiaire,
                    PrenomBeneficiaire = currentDetailRemboursement.prenom_beneficiaire,
                    NomPrenomBeneficiaire = currentDetailRemboursement.nom_beneficiaire.Trim() + " " + currentDetailRemboursement.prenom_beneficiaire.Trim(),
                    DateDebutSoins = currentDetailRemboursement.date_debut_soins?.ToString("dd/MM/yyyy") ?? "",
                    DateFinSoins = currentDetailRemboursement.date_fin_soins?.ToString("dd/MM/yyyy") ?? "",
                    Ordre = currentDetailRemboursement.ordre.ToString(),
                    Rc = string.Format("{0} €", currentDetailRemboursement.rc),
                    Ro = string.Format("{0} €", currentDetailRemboursement.ro),
                    RcAutre = string.Format("{0} €", currentDetailRemboursement.rc_autre),
                    MontantPaye = string.Format("{0} €", currentDetailRemboursement.montant_paye)
                });
            }

            // The page and the grid share one collection instance.
            BindingContext = detailRemboursements;

            // Turns off automatic column sizing on the grid.
            GridDetailRemboursement.ColumnsAutoWidth = false;
        }
    }
}
