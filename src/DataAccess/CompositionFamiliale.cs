/*
 * Maps one row of a SQLite table of family members: each person is keyed by an auto-incremented
 * integer stored in the "_id" column, has a nullable birth date and carries a person type as both
 * id and label.
 */
using System;

namespace DataAccess
{
	class CompositionFamiliale
	{                    
        [SQLite.PrimaryKey]
        [SQLite.Unique]
        [SQLite.AutoIncrement]
        [SQLite.Column("_id")]
        public int id_personne { get; set; }
        
        public string id_utilisateur { get; set; }
        public string nom { get; set; }
        public string prenom { get; set; }
        public DateTime? date_naissance { get; set; }
        public string cless { get; set; }
        public int id_typepersonne { get; set; }
        public string libelle_typepersonne { get; set; }
        public Boolean Actif { get; set; }
    }
}
