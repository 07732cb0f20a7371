/*
 * Shows the connected user's household members in a list page: the constructor fetches their
 * records, turns each into a display row and adds it to a collection already bound to the list.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara
{
    public partial class ListeCompositionFamiliale : ContentPage
    {

        public ListeCompositionFamiliale()
        {
            InitializeComponent();
            compositionfamiliale = new ObservableCollection<CompositionFamilialeVisuel>();
            // Binding the empty collection before filling it lets the list pick up each added row
            // through the collection's change notifications.
            listeCompositionFamiliale.ItemsSource = compositionfamiliale;

            foreach (var compfam in DataAccess.CompositionFamiliale_BD.getListeCompositionFamiliales(DataAccess.TerminalUtils.getIdUtilisateurConnecte()))
            {
                // A missing birth date becomes an empty string; otherwise 5 March 1990 shows as
                // "05/03/1990".
                compositionfamiliale.Add(new CompositionFamilialeVisuel
                {
                    id_personne = compfam.id_personne,
                    nom = compfam.nom,
                    prenom = compfam.prenom,
                    date_naissance = compfam.date_naissance == null ? "" : compfam.date_naissance.Value.ToString("dd/MM/yyyy"),
                    statut = compfam.libelle_typepersonne
                });
            }
        }

        class CompositionFamilialeVisuel
        {
            public int id_personne { get; set; }
            /// <summary>
            /// Filled from the person type's label, not from a code.
            /// </summary>
            public string statut { get; set; }
            public string nom { get; set; }
            public string prenom { get; set; }
            public string date_naissance { get; set; }
        }

        ObservableCollection<CompositionFamilialeVisuel> compositionfamiliale;
    }
}
