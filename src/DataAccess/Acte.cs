/*
 * Row shape for the Acte table; id_acte is stored in the autoincrement _id key column.
 */
using SQLite;

namespace DataAccess
{
	internal class Acte
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_acte { get; set; }
		public string libelle { get; set; }
		public string type { get; set; }
        public string code { get; set; }
    }
}
