/*
 * Row shape for TypeMouvement: _id key and libelle only.
 */
using SQLite;

namespace DataAccess
{
	internal class TypeMouvement
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_typemouvement { get; set; }
		public string libelle { get; set; }
    }
}
