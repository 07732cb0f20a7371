using System;
using SQLite;

namespace DataAccess
{
	/// <summary>
	/// Reimbursement paid to a member; its lines are the DetailRemboursement rows whose
	/// remboursement_id_remboursement is this id_remboursement (stored in column "_id").
	/// </summary>
	class Remboursement
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_remboursement { get; set; }
		public string id_utilisateur { get; set; }
		public DateTime? date_paiement { get; set; }
		public double rc_total { get; set; }
		public double montant_paye { get; set; }
		public string code_dossier { get; set; }
		public int non_lu { get; set; }
	}
}
