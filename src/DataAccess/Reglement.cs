/*
 * Row type for Reglement records in the local SQLite database; it holds columns only and has no
 * behavior.
 */
using System;

using SQLite;

namespace DataAccess
{
    public class Reglement
    {
        /// <summary>
        /// Unlike the Beneficiaire and DetailRemboursement rows, this key has no AutoIncrement, so
        /// every id must be supplied. Two plain inserts with the same id, 0 included, collide on
        /// the unique _id column.
        /// </summary>
        [PrimaryKey, Column("_id"), Unique]
        public int id_reglement { get; set; }  //  cle interne

        public string id_utilisateur { get; set; }

        public string num_reglement { get; set; }
        public DateTime? date_reglement { get; set; }

        public string date_reglement_s { get; set; }
        public DateTime? date_debut_periode { get; set; }
        public DateTime? date_fin_periode { get; set; }
        public double debit { get; set; } 
        public double credit { get; set; }

        public int id_typemouvement { get; set; }
        public string libelle_typemouvement { get; set; }

        public int id_adhesion { get; set; }

        public double montant_du { get; set; }
        public DateTime? date_echeance { get; set; }
        public int non_lu { get; set; }
        public int Inactif { get; set; }
    }

   
}
