/*
 * Row shape for the Population table, keyed by autoincrement _id.
 */
using SQLite;

namespace DataAccess
{
	internal class Population
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_population { get; set; }
		public string libelle { get; set; }
        public string code { get; set; }
    }
}
