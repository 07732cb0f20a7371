/*
 * Loads the connected user's contracts once, when the page is built, into a grid with one row per
 * contract, including its joined beneficiaries. Tapping a row's guarantee icon opens a guarantee
 * summary page for that contract. NbRowTap is shared by the tap handler and OnDisappearing, so
 * only one navigation happens per visit to the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DataAccess;
using DevExpress.Mobile.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListeContrats : ContentPage
    {

		ObservableCollection<ContratVisuel> contrats;
        private int NbRowTap { get; set; }

        public ListeContrats ()
		{
			InitializeComponent ();

		    NbRowTap = 0;
			
			this.contrats = new ObservableCollection<ContratVisuel>();

			// The source is bound before it is filled, so rows added in the loop reach the grid
			// through the collection's change notifications.
			gridListeDesContrats.ItemsSource = this.contrats;

			foreach (var ligne in Contrat_BD.getListeContratsHybride(TerminalUtils.getIdUtilisateurConnecte()))
			{
			    // The beneficiary list is re-read for every contract and keeps entries with the
			    // same adhesion whose code is not "A"; two matches give "Nom1 Prenom1 (lib1),Nom2
			    // Prenom2 (lib2)", and none gives an empty string.
			    var listeBenef =
			        (from l in Beneficiaire_BD.getListeBeneficiaires(TerminalUtils.getIdUtilisateurConnecte())
			            where l.id_adhesion.Equals(ligne.id_adhesion) && l.code != "A"
			            select new { benf = String.Format("{0} {1} ({2})", l.nom, l.prenom, l.libelle) }).ToList();
				// A missing start or end date becomes an empty string, and a row is marked read
				// only when its suspension type id is 0.
				this.contrats.Add(new ContratVisuel
				{
					id_adhesion = ligne.id_adhesion.ToString(),
					date = (ligne.date_debut_contrat != null) ? ligne.date_debut_contrat.Value.ToString("dd/MM/yyyy HH:mm") : "",
					subtitle = ligne.libelle_nomcontrat + " / " +
						ligne.libelle_typecontrat + " / " +
						ligne.libelle_population + " / " +
						ligne.libelle_typefacturation + " / " +
						ligne.libelle_originesuspension,
					read = (ligne.typesuspension_idtypesuspension == 0),
					contrat_code = ligne.libelle_nomcontrat,
					image_garantie = ImageSource.FromFile("icone_garantie.png"),
					contrat_type = ligne.libelle_typecontrat,
					contrat_date_ouverture = (ligne.date_debut_contrat != null) ? ligne.date_debut_contrat.Value.ToString("dd/MM/yyyy") : "",
					contrat_date_fin = (ligne.date_fin_contrat != null) ? ligne.date_fin_contrat.Value.ToString("dd/MM/yyyy") : "",
					contrat_suspension = ligne.libelle_originesuspension,
					beneficiaires = String.Join(",", listeBenef.Select(e => e.benf))
				});
			}
		}		
		
		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();

		    // Clearing the counter here lets a tap open a guarantee again after returning to this
		    // page.
		    NbRowTap = 0;
		}		

		async void Handle_RowTap(object sender, DevExpress.Mobile.DataGrid.RowTapEventArgs e)
		{
			// Only the first tap that opens a guarantee counts: the counter stays at 1 while the page
			// is shown, so later taps are ignored until OnDisappearing resets it.
			if (NbRowTap == 0) 
			{
				NbRowTap++;

				// A tap on any other column gives back its count, so only the guarantee column can
				// open a page.
				if (e.FieldName.Equals("image_garantie")) 
				{
					if (TerminalUtils.getTerminal().ModeDeconnecte)
					{
						//Navigation disponible uniquement en mode connecté
						NbRowTap--;
					}
					else {
						System.Console.WriteLine("Clic clic clic. Garantie !!");

						// Stays null when no row is selected, and then nothing is opened and later taps
						// still count.
						var contratSelectionne = gridListeDesContrats.SelectedDataObject as ContratVisuel;
						if (contratSelectionne != null)
						{
							await Navigation.PushAsync(new VoirDocGarantie(contratSelectionne.contrat_code) {Title = String.Format("Résumé de garanties : {0}", contratSelectionne.contrat_code)});
						}
						else NbRowTap--;

					}

				}
				else 
				{
					NbRowTap--;
				}

			}
			else 
			{
				//Double tap : ne rien faire
			}
		}		
    }
}
