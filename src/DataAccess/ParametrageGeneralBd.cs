/*
 * Keeps the general settings table in SQLite in step with the web service and answers lookups on
 * it. SaveFromJson turns an array of JSON objects into ParametrageGeneral rows and writes them in
 * one transaction through Save. Save keeps each id from the JSON, so an incoming row replaces the
 * stored row with the same id. Readers fetch by id, as a full list or as a count, and two helpers
 * read the telephone contact time slots by their setting codes. Every access locks
 * Data.Connection, which the other table classes share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Json;
using SQLite;
using WS_SOLVEREN;

namespace DataAccess
{
    /// <summary>
    /// Gestion du paramétrage général
    /// </summary>
    class ParametrageGeneralBd
    {
        private SQLiteConnection db;

        /// <summary>
        /// Created once by the static constructor; the static methods use its connection.
        /// </summary>
        public static ParametrageGeneralBd me;
        public static string TABLE_NAME = "ParametrageGeneral";



        static ParametrageGeneralBd()
        {
            me = new ParametrageGeneralBd();
        }


        //Constructeur
        public ParametrageGeneralBd()
        {
            db = Data.Connection;
        }

        #region FromJson
        public static void SaveFromJson(JsonValue jsonDoc)
        {
            // Nothing is written when isOnError flags the document.
            if (WebService_Solveren.isOnError(jsonDoc)) return;
            List<ParametrageGeneral> liste = new List<ParametrageGeneral>();
            //Plusieurs doc JSON
            foreach (JsonValue x in jsonDoc)
            {
                // jsonDoc is walked as an array and each element becomes one row. Absent keys stay
                // null, or 0 for the id.
                ParametrageGeneral parametre = new ParametrageGeneral();
                if (x.ContainsKey("id_parametrage_general")) { parametre.IdParametrageGeneral = (int)x["id_parametrage_general"]; } else { }
                if (x.ContainsKey("libelle")) { parametre.Libelle = (string)x["libelle"]; } else { }
                if (x.ContainsKey("code")) { parametre.Code = (string)x["code"]; } else { }
                if (x.ContainsKey("valeur")) { parametre.Valeur = (string)x["valeur"]; } else { }
                liste.Add(parametre);
            }

            // Same pattern as the other tables: the transaction wraps them all under the connection
            // lock, which Save takes again per item.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (ParametrageGeneral item in liste)
                    {
                        System.Console.WriteLine(string.Format("Save : {0} / {1} /{2}", item.IdParametrageGeneral,item.Code,item.Valeur));
                        Save(item);
                    }
                });
            }

            return;
        }
        #endregion

        //CRUD
        public static ParametrageGeneral GetById(int id)
        {
            // The int id is formatted into the SQL; the method returns null when no row has that
            // _id, otherwise the first row.
            var sql = string.Format("select * from {0} where _id = {1}", TABLE_NAME, id);
            lock (Data.Connection)
            {
                var res = me.db.Query<ParametrageGeneral>(
                    sql);
                if (res.Count == 0)
                {
                    return null;
                }

                return res.First();
            }
        }

        //GetList

        public static List<ParametrageGeneral> GetList()
        {
            lock (Data.Connection)
            {
                return me.db.Table<ParametrageGeneral>().Select(i => i).ToList();
            }
        }

        public static string GetPlageHoraireContact()
        {
            // Starts out empty, so a missing setting returns an empty string, while a setting
            // whose Valeur is null returns null.
            var valueResponse = string.Empty;
            lock (Data.Connection)
            {
                // If several rows share this code, only the first one returned is used.
                var parametreGeneral = me.db
                    .Table<ParametrageGeneral>()
                    .Where(i => i.Code == "PLAGE_HORAIRE_CONTACT_TELEPHONIQUE")
                    .FirstOrDefault();

                if (parametreGeneral != null)
                {
                    valueResponse =  parametreGeneral.Valeur;
                }  
                
            }
            return valueResponse;
        }

        /// <summary>
        /// Empty list when the setting is absent or has no value.
        /// </summary>
        public static List<string> GetListPlageHoraireContact()
        {
            var listeHoraireContact = new List<string>();
            lock (Data.Connection)
            {
                var parametreGeneral = me.db
                    .Table<ParametrageGeneral>()
                    .Where(i => i.Code == "LISTE_PLAGE_HORAIRE_CONTACT_TELEPHONIQUE")
                    .FirstOrDefault();

                if (parametreGeneral != null && parametreGeneral.Valeur != null)
                {
                    // Slots are separated by any run of whitespace. For example, "8h-12h  14h-18h"
                    // gives ["8h-12h","14h-18h"]. A leading space yields an empty first entry; a
                    // setting stored without a value gives the empty list.
                    listeHoraireContact = System.Text.RegularExpressions.Regex.Split(parametreGeneral.Valeur, @"\s+").ToList();
                }

            }
            return listeHoraireContact;
        }

        public static int GetCount()
        {
            // Logs the table name, then counts every row.
            Console.WriteLine("TABLE_NAME : " + TABLE_NAME);
            var sql = "select COUNT(1) from " + TABLE_NAME;

            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(sql);
            }
        }

        public static int Save(ParametrageGeneral item)
        {
            lock (Data.Connection)
            {
                // Replaces any row with the same _id, otherwise inserts a new one; returns the
                // item's id after the write.
                me.db.InsertOrReplace(item);
                return item.IdParametrageGeneral;
            }
        }
    }
}
