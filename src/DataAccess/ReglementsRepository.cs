using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DataAccess
{
    /// <summary>
    /// Display form of a Reglement for the contributions grid; the property names are the grid's
    /// FieldNames. libelle is the movement type's label, nom_contrat the contract's name.
    /// </summary>
    public class ReglementVisuel
    {
        public string date { get; set; }
        public string libelle { get; set; }
        public string nom_contrat { get; set; }
        public string debit { get; set; }
        public string credit { get; set; }
    }

    /// <summary>
    /// The connected member's payments of the last twelve months, shown 10 at a time.
    /// </summary>
    public class ReglementsRepository
    {
        public ObservableCollection<ReglementVisuel> Reglements { get; set; }
        private List<Reglement> listeReglements;
        /// <summary>
        /// Index in listeReglements of the next payment to display.
        /// </summary>
        private int lastCountReglement;

        public ReglementsRepository()
        {
            Reglements = new ObservableCollection<ReglementVisuel>();
            lastCountReglement = 0;
            listeReglements = Reglement_BD.GetListeReglementsAnneeGlissante(TerminalUtils.getIdUtilisateurConnecte());
            // The first 10 are shown at once; the grid's load-more adds the next ones.
            LoadMoreReglements();
        }

        /// <summary>
        /// Copies the current collection and adds the next 10 payments to it.
        /// </summary>
        public void LoadMoreReglements()
        {
            var tempCollection = new ObservableCollection<ReglementVisuel>();
            foreach (var reglement in Reglements)
            {
                tempCollection.Add(reglement);
            }
            for (int i = 0; i < 10 && lastCountReglement < listeReglements.Count; i++)
            {
                Reglement r = listeReglements[lastCountReglement];
                Contrat contrat = Contrat_BD.getById(r.id_adhesion);
                NomContrat nomContrat = contrat == null ? null : NomContrat_BD.getById(contrat.nomcontrat_id_nomcontrat);
                tempCollection.Add(new ReglementVisuel()
                {
                    date = r.date_reglement.Value.ToString("dd/MM/yyyy"),
                    libelle = r.libelle_typemouvement,
                    nom_contrat = nomContrat?.libelle,
                    debit = r.debit.ToString() + " €",
                    credit = r.credit.ToString() + " €"
                });
                lastCountReglement++;
            }
            Reglements = tempCollection;
        }
    }
}
