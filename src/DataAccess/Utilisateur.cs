/*
 * Maps a local user row: the account id, its last business-data update date, the remembered login
 * with its salted password hash, the connected-user flag and legal-notice acceptance with its
 * date.
 */
using System;

namespace DataAccess
{
    class Utilisateur
    {

        [SQLite.PrimaryKey]
        [SQLite.Unique]
        [SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int ID { get; set; }

        public string id_utilisateur { get; set; }
        public DateTime? date_derniere_maj { get; set; }

        [SQLite.MaxLength(255)]
        public string password_hashed { get; set; }
        public int only_connected_user { get; set; }
        public string login { get; set; }

        public Boolean MentionsLegalesAccepte { get; set; }
        public DateTime? MentionsLegalesDate { get; set; }
    }
}
