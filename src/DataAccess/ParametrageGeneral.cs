/*
 * Table row for one general setting, looked up by Code, with a label and a string value.
 */
using SQLite;

namespace DataAccess
{
    class ParametrageGeneral
    {
        [PrimaryKey,AutoIncrement,Column("_id"),Unique]
        public int IdParametrageGeneral { get; set; }
        public string Code { get; set; }
        public string Libelle { get; set; }
        public string Valeur { get; set; }
    }
}
