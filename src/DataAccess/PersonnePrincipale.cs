using SQLite;

namespace DataAccess
{
	/// <summary>
	/// Connected member's own person row. id_personne is stored in column "_id", which is the
	/// column getById filters on; id_utilisateur ties the row to the account.
	/// </summary>
	class PersonnePrincipale
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_personne { get; set; }
		public string id_utilisateur { get; set; }
		public string nom { get; set; }
		public string prenom { get; set; }
		public string date_naissance { get; set; }
		public string numparticipant { get; set; }
		public string cless { get; set; }
		public string email { get; set; }
		public string nom_jeune_fille { get; set; }
		public string actif { get; set; }
		public string adresse { get; set; }
		public string no_ouvrant_droit { get; set; }
		public string tel_fixe { get; set; }
		public string optin { get; set; }
		public string tel_mobile { get; set; }
		public string tel_pro { get; set; }
		public string lieu_naissance { get; set; }
		public string ville_id_ville { get; set; }
		public string id_ouvrant_droit { get; set; }
		public string situationfamiliale_id_situationfamiliale { get; set; }
		public string sexe { get; set; }
	}
}
