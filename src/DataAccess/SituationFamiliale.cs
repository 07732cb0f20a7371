/*
 * Row shape for SituationFamiliale: _id key and libelle only.
 */
using SQLite;

namespace DataAccess
{
	internal class SituationFamiliale
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_situationfamiliale { get; set; }
        public string libelle { get; set; }
    }
}
