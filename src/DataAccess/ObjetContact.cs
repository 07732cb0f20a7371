/*
 * Row shape for ObjetContact: its own _id key plus a contact_id_contact integer.
 */
using SQLite;

namespace DataAccess
{
	internal class ObjetContact
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_objetcontact { get; set; }
		public int contact_id_contact { get; set; }
        public string objet { get; set; }
    }
}
