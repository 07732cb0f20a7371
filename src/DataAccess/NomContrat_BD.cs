/*
 * Mirrors NomContrat records from a JSON document into the local SQLite table and reads them back.
 * SaveFromJson skips documents flagged by WebService_Solveren.isOnError, maps id_nomcontrat,
 * libelle and code from each element, then saves the list in a single transaction. Each public
 * method is static and works through the shared instance me, whose db is the connection taken from
 * Data.Connection when the class is first used, and all database work runs under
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
	class NomContrat_BD
	{
        SQLiteConnection db;
        public static NomContrat_BD me;
        public static string TABLE_NAME;
        
        static NomContrat_BD(){
			TABLE_NAME = "NomContrat";
            me = new NomContrat_BD();
        }

		public NomContrat_BD()
		{
			db = Data.Connection;
		}

		public static void SaveFromJson(System.Json.JsonValue jsonDoc)
		{

			if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc))
			{
				return;
			}

			// The list is fully built before the lock and transaction, so a failing conversion
			// throws before anything is written.
			List<NomContrat> list = new List<NomContrat>();

			foreach (System.Json.JsonValue o in jsonDoc)
			{
				NomContrat item = new NomContrat();
				if (o.ContainsKey("id_nomcontrat")) { item.id_nomcontrat = (int)o["id_nomcontrat"]; }
                if (o.ContainsKey("libelle")) { item.libelle = (string)o["libelle"]; }
                if (o.ContainsKey("code")) { item.code = (string)o["code"]; }
				list.Add(item);
			}

			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (NomContrat item in list)
					{
						System.Console.WriteLine("Save : " + item.id_nomcontrat + " / " + item.code + " / " + item.libelle);
						save(item);
					}
				});
			}
		}

		public static NomContrat getById(int id)
		{
			string qs = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<NomContrat> it = me.db.Query<NomContrat>(qs);
                if (it.Count == 0)
				{
					return null;
				}
				return it.First();
            }

		}

		public static List<NomContrat> getList()
		{
			List<NomContrat> liste;

			lock (Data.Connection)
			{
				// Table<NomContrat>() is a deferred query; ToList inside the lock makes it execute
				// while the connection is held, and Select(i => i) leaves items unchanged.
				liste = me.db.Table<NomContrat>().Select(i => i).ToList<NomContrat>();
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
		/// InsertOrReplace replaces any row with the same _id; the value returned is whatever
		/// id_nomcontrat holds after the write.
		/// </summary>
		public static int save(NomContrat item)
		{
            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_nomcontrat;
            }
        }
	}
}
