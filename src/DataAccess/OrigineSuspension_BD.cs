/*
 * Synchronises OrigineSuspension records from a JSON document into the local SQLite table and
 * reads them back. SaveFromJson first asks WebService_Solveren.isOnError whether the document is
 * an error and, if so, writes nothing; otherwise it converts every element, then opens one
 * transaction that saves each through save. Reads go by _id, as a whole list or as a count. The
 * static instance me holds the connection, and every database step is wrapped in
 * lock(Data.Connection).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Android.OS;
using Android.Telephony;
using WS_SOLVEREN;
using Android.Content;
using Android.Provider;
using Android.Preferences;
using Android.Widget;
using Newtonsoft.Json;
using Java.Util;

namespace DataAccess
{
	class OrigineSuspension_BD
	{
        SQLiteConnection db;
        public static OrigineSuspension_BD me;
        public static string TABLE_NAME;
        
        static OrigineSuspension_BD(){
			TABLE_NAME = "OrigineSuspension";
            me = new OrigineSuspension_BD();
        }

		public OrigineSuspension_BD()
		{
			db = Data.Connection;
		}

		public static void SaveFromJson(System.Json.JsonValue jsonDoc)
		{

			// An error document returns silently, leaving existing rows as they were.
			if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc))
			{
				return;
			}

			List<OrigineSuspension> list = new List<OrigineSuspension>();

			foreach (System.Json.JsonValue o in jsonDoc)
			{
				OrigineSuspension item = new OrigineSuspension();
				if (o.ContainsKey("id_originesuspension")) { item.id_originesuspension = (int)o["id_originesuspension"]; }
				if (o.ContainsKey("libelle")) { item.libelle = (string)o["libelle"]; }
				if (o.ContainsKey("code")) { item.code = (string)o["code"]; }
				list.Add(item);
			}

			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (OrigineSuspension item in list)
					{
						// Per-row trace in the form "Save : id / code / libelle" for each upserted
						// record.
						System.Console.WriteLine("Save : " + item.id_originesuspension + " / " + item.code + " / " + item.libelle);
						save(item);
					}
				});
			}
		}

		public static OrigineSuspension getById(int id)
		{
			// The int id is concatenated directly; for example getById(7) runs "select * from
			// OrigineSuspension where _id = 7".
			string qs = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<OrigineSuspension> it = me.db.Query<OrigineSuspension>(qs);
                if (it.Count == 0)
				{
					return null;
				}
				return it.First();
            }

		}

		public static List<OrigineSuspension> getList()
		{
			List<OrigineSuspension> liste;

			lock (Data.Connection)
			{
				liste = me.db.Table<OrigineSuspension>().Select(i => i).ToList<OrigineSuspension>();
            }
            return liste;
        }

        public static int getCount()
		{
			System.Console.WriteLine("TABLE_NAME : " + TABLE_NAME);
			string qs = "select COUNT(1) from " + TABLE_NAME;

            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(qs);
            }
        }

		/// <summary>
		/// InsertOrReplace upserts on _id; the method returns id_originesuspension as the item
		/// holds it after the call.
		/// </summary>
		public static int save(OrigineSuspension item)
		{
            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_originesuspension;
            }
        }
	}
}
