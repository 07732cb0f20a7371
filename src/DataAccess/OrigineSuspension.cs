/*
 * Row shape for OrigineSuspension: autoincrement _id key, libelle and code.
 */
using SQLite;

namespace DataAccess
{
	internal class OrigineSuspension
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_originesuspension { get; set; }
		public string libelle { get; set; }
        public string code { get; set; }
    }
}
