/*
 * Maps a SQLite row with a label and code, keyed by an auto-incremented integer in "_id".
 */
namespace DataAccess
{
	class TypePersonne
	{
        [SQLite.PrimaryKey]
        [SQLite.Unique]
        [SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int id_typepersonne { get; set; }

        public string libelle { get; set; }
        public string code { get; set; }
	}
}
