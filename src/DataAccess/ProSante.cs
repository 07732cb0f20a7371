/*
 * Table row for a health professional as synced from the web service. It holds identity, address,
 * contact details, profession and coordinates, plus two derived fields used for search and
 * ordering.
 */
using SQLite;

namespace DataAccess
{
    public class ProSante
    {
        [AutoIncrement, PrimaryKey, Column("_id"), Unique]
        public int idprosante { get; set; }
        public string nom { get; set; }
        public string prenom { get; set; }
        public string nom_etablissement { get; set; }
        public string adresse { get; set; }
        public string optikali { get; set; }
        public string id_pp { get; set; }
        public string civilite { get; set; }
        public string raison_sociale { get; set; }
        public string siret { get; set; }
        public string finess_site { get; set; }
        public string enseigne { get; set; }
        public string num_voie { get; set; }
        public string indice_repetition_voie { get; set; }
        public string libelle_type_voie { get; set; }
        public string libelle_voie { get; set; }
        public string mention_distribution { get; set; }
        public string bureau_cedex { get; set; }
        public string code_postal { get; set; }
        public string libelle_commune { get; set; }
        public string telephone { get; set; }
        public string telephone2 { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public string libelle_profession { get; set; }
        public string libelle_savoirfaire { get; set; }
        public string specialite_id_specialite { get; set; }
        public string tierspayant { get; set; }
        public string longitude { get; set; }
        public string latitude { get; set; }
        /// <summary>
        /// Set in ProSante_BD.SaveFromJson from libelle_savoirfaire, or from libelle_profession
        /// when that is empty; the value is trimmed and is never null there.
        /// </summary>
        public string CleRecherche { get; set; }
        /// <summary>
        /// True only when the JSON inactif value is "1"; ProSante_BD.getList leaves such rows out.
        /// </summary>
        public bool Inactif { get; set; }
        /// <summary>
        /// Set to 0 when the JSON ordre is absent or null; ProSantesRepository sorts professions by
        /// it, highest first.
        /// </summary>
        public int Ordre { get; set; }
    }
}
