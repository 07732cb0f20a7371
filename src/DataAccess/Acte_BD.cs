/*
 * Copies Acte records from a JSON document into the local SQLite table and reads them back.
 * SaveFromJson turns each element of jsonDoc into an Acte, then writes the whole list in one
 * transaction through save, which uses InsertOrReplace keyed on _id. Every database call goes
 * through the static instance me and sits inside lock(Data.Connection), so threads take turns on
 * the shared connection.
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
	class Acte_BD
	{
        SQLiteConnection db;
        public static Acte_BD me;
        public static string TABLE_NAME;
        
        /// <summary>
        /// Runs on first use of the class: sets TABLE_NAME, then builds me, whose constructor reads
        /// Data.Connection once and keeps it.
        /// </summary>
        static Acte_BD(){
			TABLE_NAME = "Acte";
            me = new Acte_BD();
        }

		public Acte_BD()
		{
			db = Data.Connection;
		}

		public static void SaveFromJson(System.Json.JsonValue jsonDoc)
		{

			if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc))
			{
				return;
			}

			List<Acte> list = new List<Acte>();

			// An element without a key leaves that field at its default (0 for id_acte, null for
			// strings); all parsing ends before any write, so a parse exception leaves the table
			// untouched.
			foreach (System.Json.JsonValue o in jsonDoc)
			{
				Acte item = new Acte();
				if (o.ContainsKey("id_acte")) { item.id_acte = (int)o["id_acte"]; }
				if (o.ContainsKey("libelle")) { item.libelle = (string)o["libelle"]; }
				if (o.ContainsKey("type")) { item.type = (string)o["type"]; }
				if (o.ContainsKey("code")) { item.code = (string)o["code"]; }
				list.Add(item);
			}

			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (Acte item in list)
					{
						save(item);
					}
				});
			}
		}

		public static Acte getById(int id)
		{
			string qs = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<Acte> it = me.db.Query<Acte>(qs);
                if (it.Count == 0)
				{
					return null;
				}
				return it.First();
            }

		}

		public static List<Acte> getList()
		{
			List<Acte> liste;

			lock (Data.Connection)
			{
				liste = me.db.Table<Acte>().Select(i => i).ToList<Acte>();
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

		public static int save(Acte item)
		{
            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_acte;
            }
        }
	}
}
