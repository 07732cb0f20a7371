/*
 * Prepares health professionals for display and pages them into an observable list of
 * ProSanteVisuel view models. The constructor loads the active rows once through
 * ProSante_BD.getList and derives the distinct profession keys and commune names. Each call to
 * LoadMoreProSantes appends up to ten more rows, walking ListeProSantes with the lastCountProsante
 * cursor up to prosanteCount, which the caller sets. Each call assigns a new collection to
 * ProSantes, so code holding the previous instance does not see the added rows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DataAccess
{
    /// <summary>
    /// Display form of a ProSante: a formatted name, address and phone strings, Tierspayant as a
    /// bool, and an optional icon.
    /// </summary>
    public class ProSanteVisuel
    {
        public int IdProsante { get; set; }
        public string CivNomPrenom { get; set; }
        public string Civilite { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string NomEtablissement { get; set; }
        public string Adresse { get; set; }
        public string Optikali { get; set; }
        public string RaisonSociale { get; set; }
        public string Siret { get; set; }
        public string FinessSite { get; set; }
        public string Enseigne { get; set; }
        public string NumVoie { get; set; }
        public string IndiceRepetitionVoie { get; set; }
        public string LibelleTypeVoie { get; set; }
        public string LibelleVoie { get; set; }
        public string MentionDistribution { get; set; }
        public string BureauCedex { get; set; }
        public string CodePostal { get; set; }
        public string LibelleCommune { get; set; }
        public string Telephone { get; set; }
        public string Telephone2 { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string LibelleProfession { get; set; }
        public string LibelleSavoirFaire { get; set; }
        public string SpecialiteIdSpecialite { get; set; }
        public bool Tierspayant { get; set; }
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public ImageSource OptikalImageSource { get; set; }
    }
    public class ProSantesRepository
    {
        public ObservableCollection<ProSanteVisuel> ProSantes { get; set; }
        /// <summary>
        /// Upper bound for paging. It stays 0 until set, so LoadMoreProSantes adds nothing before
        /// then. It must be at most ListeProSantes.Count, because rows below it are read by index.
        /// </summary>
        public int prosanteCount { get; set; }
        public List<ProSante> ListeProSantes { get; set; }
        public List<string> ListeProfession;
        public List<string> ListeCommune;
        /// <summary>
        /// Index of the next row of ListeProSantes to display.
        /// </summary>
        public int lastCountProsante { get; set; }

        public ProSantesRepository()
        {
            ProSantes = new ObservableCollection<ProSanteVisuel>();

            lastCountProsante = 0;
            ListeProSantes = ProSante_BD.getList();


            // Sorted by Ordre, highest first; because OrderBy is stable, ties keep their
            // CleRecherche order, so Ordre 5 "B" comes before Ordre 0 "A". Rows are kept when
            // libelle_profession is non-null, but the list holds their CleRecherche values.
            ListeProfession = ListeProSantes
            .Where(l => l.libelle_profession != null)
            .OrderBy(o => o.CleRecherche)
            .OrderByDescending(o => o.Ordre)
            .Select(e => e.CleRecherche).Distinct().ToList();
            ListeCommune = ListeProSantes
            .Where(l => l.libelle_commune != null)
            .Select(e => e.libelle_commune).Distinct().ToList();



        }

        /// <summary>
        /// On va remplir la derniere pour charger de nouvelle prosante
        /// </summary>
        internal void LoadMoreProSantes()
        {


            var tempCollection = new ObservableCollection<ProSanteVisuel>();

            //on charge la derniere collection , peut importqueklle fasion de filtrer ou fairte une recherche
            foreach (var prosante in ProSantes)
            {
                // Copies the items already shown, so the new collection starts with them.
                tempCollection.Add(prosante);
            }
            // on ajout 10 pro sante
            for (int i = 0; i < 10; i++)
            {
                // For example, with lastCountProsante at 20 and prosanteCount at 25, five rows are
                // added and the cursor ends at 25; later calls add nothing.
                if (lastCountProsante < prosanteCount)
                {
                    var ps = ListeProSantes[lastCountProsante];
                    // Adresse falls back to the composed address when adresse is empty.
                    // Tierspayant is true unless the text is exactly "0", so null counts as true.
                    // Phone numbers get a "Tel :" prefix, or become empty when blank. Only
                    // optikali "1" gets the icon.
                    tempCollection.Add(new ProSanteVisuel()
                    {
                        IdProsante = ps.idprosante,
                        Longitude = ps.longitude,
                        Latitude = ps.latitude,
                        Adresse = string.IsNullOrEmpty(ps.adresse) ? GetAdresseString(ps) : ps.adresse,
                        Nom = ps.nom,
                        NomEtablissement = ps.nom_etablissement,
                        Optikali = ps.optikali,
                        Prenom = ps.prenom,
                        LibelleCommune = ps.libelle_commune,
                        CodePostal = ps.code_postal,
                        Civilite = ps.civilite,
                        LibelleProfession = ps.CleRecherche,
                        SpecialiteIdSpecialite = ps.specialite_id_specialite,
                        CivNomPrenom = string.Format("{0} {1} {2}", ps.civilite, ps.nom, ps.prenom).Trim(),
                        Tierspayant = ps.tierspayant != "0",
                        Telephone = string.IsNullOrWhiteSpace(ps.telephone) ? "" : "Tel :" + ps.telephone,
                        Telephone2 = string.IsNullOrWhiteSpace(ps.telephone2) ? "" : "Tel :" + ps.telephone2,
                        OptikalImageSource = ps.optikali == "1" ? ImageSource.FromFile("oeil_optikali_40.png") : null
                    });
                    lastCountProsante++;
                }

            }



            ProSantes = tempCollection;
        }
        /// <summary>
        /// Joins the number, repetition index, way type and way name, then the postal code and
        /// commune, with single spaces. Null parts become empty and leave double spaces inside,
        /// since only the ends are trimmed. For example, 3, null, rue, V, C1 and Com give "3  rue V
        /// C1 Com".
        /// </summary>
        private static string GetAdresseString(ProSante buff_ps)
        {
            //Render adresse avec concat
            return string.Format("{0} {1} {2}", buff_ps.num_voie + " " + buff_ps.indice_repetition_voie + " " + buff_ps.libelle_type_voie + " " + buff_ps.libelle_voie, buff_ps.code_postal, buff_ps.libelle_commune).Trim();
        }
    }
}
