/*
 * Reads and writes TypeFacturation rows through the shared Data.Connection, taking a lock on that
 * object for each access. The static constructor sets TABLE_NAME and then builds the single
 * instance whose db the static methods use. SaveFromJson parses a service JSON array into objects
 * first, then upserts the whole list inside one transaction by calling save for each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataAccess;
using Newtonsoft.Json;
using System.Json;

namespace DataAccess
{
	class TypeFacturation_BD
	{
		private SQLite.SQLiteConnection db;
        
        public static TypeFacturation_BD me;

        public static string TABLE_NAME;
        
        static TypeFacturation_BD(){
            TABLE_NAME = "TypeFacturation"; ;
            me = new TypeFacturation_BD();
        }
        
        public TypeFacturation_BD()
		{
			db = Data.Connection;
		}
		
		public static void SaveFromJson(JsonValue jsonDoc)
		{
            // An error response leaves the table unchanged.
            if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc)) return;
            
            List<TypeFacturation> liste = new List<TypeFacturation>();
            TypeFacturation noyau;
            foreach (JsonValue Value in jsonDoc)
            {
                noyau = new TypeFacturation();
                // An element without a key keeps the default for that field: id 0 and null
                // strings.
                if (Value.ContainsKey("id_typefacturation")) noyau.id_typefacturation = (int)Value["id_typefacturation"];
                if (Value.ContainsKey("libelle")) noyau.libelle = (string)Value["libelle"];
                if (Value.ContainsKey("code")) noyau.code = (string)Value["code"];

                
                liste.Add(noyau);
            }
            
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (TypeFacturation tmp in liste) {
                        Console.WriteLine("Save : "+tmp.id_typefacturation+" / "+tmp.code+" / "+tmp.libelle);
                        // save locks the same connection again; the lock is reentrant on this
                        // thread, so it does not deadlock.
                        save(tmp);
                    }
                });
            }
		}
		
		public static TypeFacturation getById(int id)
		{
			// The int parameter means only a number can be appended to the query text.
			string query = "select * from " + TABLE_NAME + " where _id = " + id;
            
            lock (Data.Connection)
            {
                IList<TypeFacturation> list = me.db.Query<TypeFacturation>(query);
                // Because _id is the primary key, at most one row comes back; none gives null.
                if(list.Count == 0)
                {
                    return null;
                }
                else {
                    return list.First();
                }
            }
		}
		
        public static List<TypeFacturation> getList()
		{
            lock (Data.Connection)
            {
                return me.db.Table<TypeFacturation>().Select(i => i).ToList();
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

        public static int save(TypeFacturation item)
		{
            lock (Data.Connection)
            {
                
                // The primary key comes from the service data, so importing the same id again
                // replaces the earlier row.
                me.db.InsertOrReplace(item);
                
                return item.id_typefacturation;
            }
		}
    }
}
