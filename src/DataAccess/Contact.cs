/*
 * Row shape for the Contact table; id_contact lives in the autoincrement _id key column.
 */
using SQLite;

namespace DataAccess
{
	internal class Contact
	{
		[PrimaryKey, AutoIncrement, Column("_id"), Unique]
		public int id_contact { get; set; }
		public string nom { get; set; }
        public string email { get; set; }
    }
}
