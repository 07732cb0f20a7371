/*
 * Table row for a contract name: an auto-increment key stored as _id, plus a label and a code.
 */
using SQLite;

namespace DataAccess
{
    class NomContrat
    {
        [PrimaryKey, AutoIncrement, Column("_id"), Unique]
        public int id_nomcontrat { get; set; }
        public string libelle { get; set; }
        public string code { get; set; }
    }

}
