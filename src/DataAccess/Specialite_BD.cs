/*
 * Reads and writes Specialite rows through the shared Data.Connection, locking on that connection
 * object around each access. The static constructor sets the table name before it creates the
 * single instance, and the static methods use that instance's db field. SaveFromJson turns a
 * web-service JSON array into objects, then upserts them all in one transaction through save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess;
using Newtonsoft.Json;
using System.Json;

namespace DataAccess
{
	class Specialite_BD
	{
		private SQLite.SQLiteConnection db;
        
        public static Specialite_BD me;

        public static string TABLE_NAME;
        
        static Specialite_BD(){
            TABLE_NAME = "Specialite"; ;
            me = new Specialite_BD();
        }
        
        public Specialite_BD()
		{
			db = Data.Connection;
		}
		
		public static void SaveFromJson(JsonValue jsonDoc)
		{
            // An error response leaves the table untouched.
            if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc)) return;
            
            List<Specialite> liste = new List<Specialite>();
            Specialite noyau;
            foreach (JsonValue Value in jsonDoc)
            {
                noyau = new Specialite();
                // A key missing from an element leaves the field at its default: 0 for the id and
                // null for the strings.
                if (Value.ContainsKey("id_specialite")) noyau.id_specialite = (int)Value["id_specialite"];
                if (Value.ContainsKey("libelle")) noyau.libelle = (string)Value["libelle"];
                if (Value.ContainsKey("code")) noyau.code = (string)Value["code"];

                
                liste.Add(noyau);
            }
            
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (Specialite tmp in liste) {
                        Console.WriteLine("Save : "+tmp.id_specialite+" / "+tmp.code+" / "+tmp.libelle);
                        // save locks Data.Connection again on the same thread; C# locks are
                        // reentrant, so this nested lock does not block.
                        save(tmp);
                    }
                });
            }
		}
		
		public static Specialite getById(int id)
		{
			// id is an int, so the concatenation can only add a numeric literal to the query.
			string query = "select * from " + TABLE_NAME + " where _id = " + id;
            
            lock (Data.Connection)
            {
                IList<Specialite> list = me.db.Query<Specialite>(query);
                // _id is the primary key, so the query returns zero or one row; no match gives
                // null.
                if(list.Count == 0)
                {
                    return null;
                }
                else {
                    return list.First();
                }
            }
		}
		
        public static List<Specialite> getList()
		{
            lock (Data.Connection)
            {
                return me.db.Table<Specialite>().Select(i => i).ToList();
            }
		}
		
        public static int getCount()
		{
            Console.WriteLine("TABLE_NAME : "+TABLE_NAME);
			string query = "select COUNT(1) from " + TABLE_NAME;
            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(query);
            }
		}

        public static int save(Specialite item)
		{
            lock (Data.Connection)
            {
                
                // Uses the id taken from the service as the primary key, so a repeated import
                // overwrites the row instead of duplicating it.
                me.db.InsertOrReplace(item);
                
                return item.id_specialite;
            }
		}
    }
}
