using System;
using SQLite;

namespace DataAccess
{
	/// <summary>
	/// Message sent to a member. id_message is stored in column "_id"; non_lu is 1 while unread.
	/// </summary>
	class Message
	{
		[PrimaryKey, AutoIncrement, Unique, Column("_id")]
		public int id_message { get; set; }
		public string id_utilisateur { get; set; }
		public string objet { get; set; }
		public string message { get; set; }
		public DateTime? date_envoi { get; set; }
		public int non_lu { get; set; }
		public DateTime? date_modif { get; set; }
	}
}
