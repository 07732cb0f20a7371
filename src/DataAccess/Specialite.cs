/*
 * Maps a SQLite row holding a label and a code, keyed by an auto-incremented integer in column
 * "_id".
 */
namespace DataAccess
{
	class Specialite
	{
        [SQLite.PrimaryKey]
        [SQLite.Unique]
        [SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int id_specialite { get; set; }

        public string libelle { get; set; }
        public string code { get; set; }
	}
}
