/*
 * Copies Ville records from a JSON document into SQLite and reads them back. SaveFromJson returns
 * early when WebService_Solveren.isOnError flags the document, otherwise builds a Ville per
 * element from id_ville, ville and code_postal, and saves the list in one transaction. save
 * upserts by _id through InsertOrReplace. All methods go through the static me instance, and every
 * database call sits inside lock(Data.Connection).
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
	class Ville_BD
	{
        SQLiteConnection db;
        public static Ville_BD me;
        public static string TABLE_NAME;
        
        /// <summary>
        /// Runs on first use; TABLE_NAME is set before me captures Data.Connection.
        /// </summary>
        static Ville_BD(){
			TABLE_NAME = "Ville";
            me = new Ville_BD();
        }

		public Ville_BD()
		{
			db = Data.Connection;
		}

		public static void SaveFromJson(System.Json.JsonValue jsonDoc)
		{

			if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc))
			{
				return;
			}

			List<Ville> list = new List<Ville>();

			foreach (System.Json.JsonValue o in jsonDoc)
			{
				Ville item = new Ville();
				// An element without id_ville keeps 0 as its key; missing strings stay null.
				if (o.ContainsKey("id_ville")) { item.id_ville = (int)o["id_ville"]; }
				if (o.ContainsKey("ville")) { item.ville = (string)o["ville"]; }
				if (o.ContainsKey("code_postal")) { item.code_postal = (string)o["code_postal"]; }
				list.Add(item);
			}

			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (Ville item in list)
					{
						System.Console.WriteLine("Save : " + item.id_ville + " / " + item.code_postal + " / " + item.ville);
						save(item);
					}
				});
			}
		}

		public static Ville getById(int id)
		{
			string qs = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<Ville> it = me.db.Query<Ville>(qs);
                if (it.Count == 0)
				{
					return null;
				}
				return it.First();
            }

		}

		public static List<Ville> getList()
		{
			List<Ville> liste;

			lock (Data.Connection)
			{
				// ToList executes the deferred query inside the lock; Select(i => i) leaves items
				// unchanged.
				liste = me.db.Table<Ville>().Select(i => i).ToList<Ville>();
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

		public static int save(Ville item)
		{
            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_ville;
            }
        }
	}
}
