/*
 * Holds the device's settings row: the last stable parameter-update date, the connected user, the
 * remember-me flag, a disconnected-mode flag and an update status, which callers compare against
 * the constants 0 (ok), 1 (to do) and 2 (running).
 */
using System;

namespace DataAccess
{
    public class Terminal
    {

        public const int MAJ_STATUT_OK = 0;
        public const int MAJ_STATUT_TODO = 1;
        public const int MAJ_STATUT_RUNNING = 2;


        [SQLite.PrimaryKey]
        [SQLite.Unique]
        [SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int ID { get; set; }

        public DateTime MAJ_DERNIERE_DATE_STABLE { get; set; }

        public DateTime MAJ_DERNIERE_DATE_UTILISATEUR { get; set; }


        public string id_utilisateur_connecte { get; set; }
        public int remember_me { get; set; }

        [SQLite.MaxLength(1)]
        public int MAJ_STATUT { get; set; }

        public Boolean ModeDeconnecte { get; set; }
        
       


    }
}
