/*
 * Row shape for the TypeContrat table, keyed by autoincrement _id.
 */
using SQLite;

namespace DataAccess
{
	internal class TypeContrat
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_typecontrat { get; set; }
		public string libelle { get; set; }
        public string code { get; set; }
    }
}
