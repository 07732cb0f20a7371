/*
 * Row shape for TypeFacturation: id_typefacturation in the autoincrement _id key column, with
 * libelle and code.
 */
using SQLite;

namespace DataAccess
{
	internal class TypeFacturation
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_typefacturation { get; set; }
		public string libelle { get; set; }
        public string code { get; set; }
    }
}
