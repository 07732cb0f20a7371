/*
 * Row shape for Ville: _id key, town name and code_postal.
 */
using SQLite;

namespace DataAccess
{
	internal class Ville
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_ville { get; set; }
		public string ville { get; set; }
        public string code_postal { get; set; }
    }
}
