/*
 * Stores TypeMouvement records from a JSON document in the local SQLite table and reads them back.
 * SaveFromJson leaves the table alone when WebService_Solveren.isOnError flags the document,
 * otherwise maps id_typemouvement and libelle from every element and saves all of them in one
 * transaction, logging id and libelle per row. Each write is an InsertOrReplace on _id. Every
 * method works through the static me instance, and all database calls are wrapped in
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
	class TypeMouvement_BD
	{
        SQLiteConnection db;
        public static TypeMouvement_BD me;
        public static string TABLE_NAME;
        
        static TypeMouvement_BD(){
			TABLE_NAME = "TypeMouvement";
            me = new TypeMouvement_BD();
        }

		public TypeMouvement_BD()
		{
			db = Data.Connection;
		}

		/// <summary>
		/// Parsing runs outside the lock; only the transaction holds the connection.
		/// </summary>
		public static void SaveFromJson(System.Json.JsonValue jsonDoc)
		{

			if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc))
			{
				return;
			}

			List<TypeMouvement> list = new List<TypeMouvement>();

			foreach (System.Json.JsonValue o in jsonDoc)
			{
				TypeMouvement item = new TypeMouvement();
				if (o.ContainsKey("id_typemouvement")) { item.id_typemouvement = (int)o["id_typemouvement"]; }
				if (o.ContainsKey("libelle")) { item.libelle = (string)o["libelle"]; }
				list.Add(item);
			}

			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (TypeMouvement item in list)
					{
						System.Console.WriteLine("Save : " + item.id_typemouvement + " / " + item.libelle);
						save(item);
					}
				});
			}
		}

		public static TypeMouvement getById(int id)
		{
			// For example getById(5) runs "select * from TypeMouvement where _id = 5"; the first
			// row or null is returned.
			string qs = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<TypeMouvement> it = me.db.Query<TypeMouvement>(qs);
                if (it.Count == 0)
				{
					return null;
				}
				return it.First();
            }

		}

		public static List<TypeMouvement> getList()
		{
			List<TypeMouvement> liste;

			lock (Data.Connection)
			{
				liste = me.db.Table<TypeMouvement>().Select(i => i).ToList<TypeMouvement>();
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
		/// Upserts one row by _id and returns id_typemouvement as the item then holds it.
		/// </summary>
		public static int save(TypeMouvement item)
		{
            lock (Data.Connection)
            {
                me.db.InsertOrReplace(item);
                return item.id_typemouvement;
            }
        }
	}
}
