/*
 * Keeps SituationFamiliale records in step with a JSON document and reads them back. SaveFromJson
 * returns without writing when WebService_Solveren.isOnError flags the document; otherwise it
 * reads id_situationfamiliale and libelle from each element, collects them, and saves them in one
 * transaction, logging each to the console. Lookups go by _id, whole-table lists or a row count,
 * all through the static me instance's connection and always under lock(Data.Connection), so
 * writes and reads from several threads take turns.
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
	class SituationFamiliale_BD
	{
        SQLiteConnection db;
        public static SituationFamiliale_BD me;
        public static string TABLE_NAME;
        
        static SituationFamiliale_BD(){
			TABLE_NAME = "SituationFamiliale";
            me = new SituationFamiliale_BD();
        }

		public SituationFamiliale_BD()
		{
			db = Data.Connection;
		}

		public static void SaveFromJson(System.Json.JsonValue jsonDoc)
		{

			if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc))
			{
				return;
			}

			// Built before any write; an element lacking id_situationfamiliale gets 0 as its key.
			List<SituationFamiliale> list = new List<SituationFamiliale>();

			foreach (System.Json.JsonValue o in jsonDoc)
			{
				SituationFamiliale item = new SituationFamiliale();
				if (o.ContainsKey("id_situationfamiliale")) { item.id_situationfamiliale = (int)o["id_situationfamiliale"]; }
				if (o.ContainsKey("libelle")) { item.libelle = (string)o["libelle"]; }
				list.Add(item);
			}

			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (SituationFamiliale item in list)
					{
						System.Console.WriteLine("Save : " + item.id_situationfamiliale + " / " + "" + " / " + item.libelle);
						save(item);
					}
				});
			}
		}

		public static SituationFamiliale getById(int id)
		{
			// For example getById(3) builds "select * from SituationFamiliale where _id = 3"; no
			// row gives null.
			string qs = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<SituationFamiliale> it = me.db.Query<SituationFamiliale>(qs);
                if (it.Count == 0)
				{
					return null;
				}
				return it.First();
            }

		}

		public static List<SituationFamiliale> getList()
		{
			List<SituationFamiliale> liste;

			lock (Data.Connection)
			{
				// ToList makes the deferred Table query execute while the lock is still held.
				liste = me.db.Table<SituationFamiliale>().Select(i => i).ToList<SituationFamiliale>();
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

		public static int save(SituationFamiliale item)
		{
            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_situationfamiliale;
            }
        }
	}
}
