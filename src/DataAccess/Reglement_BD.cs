/*
 * Stores the member's payments received as web-service JSON in the local SQLite table Reglement
 * and reads them back for display. SaveFromJson turns a JSON array, or a single object, into
 * Reglement rows through jsonToObject, then writes them all in one transaction through save, which
 * upserts each row by id_reglement. The read methods keep only the given member's rows with
 * Inactif equal to 0 and date_reglement no older than twelve months before today. Every call goes
 * through the shared Data.Connection held by the static instance me and locks on that same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.Json;
using WS_SOLVEREN;

namespace DataAccess
{
    /// <summary>
    /// Gestion de la base de données -> table Reglement
    /// </summary>
    class Reglement_BD
    {
        /// <summary>
        /// Taken from Data.Connection when the instance is built; the static methods only ever use
        /// it through me.db.
        /// </summary>
        private SQLiteConnection db;

        public static Reglement_BD me;
        public static string TABLE_NAME = "Reglement";

        /// <summary>
        /// Runs once, before the first use of any static member, so me.db is already set when
        /// SaveFromJson or a read is called.
        /// </summary>
        static Reglement_BD()
        {
            me = new Reglement_BD();
        }

        //Constructeur
        public Reglement_BD()
        {
            db = Data.Connection;
        }

        /// <summary>
        /// The caller supplies id_utilisateur; dates are "yyyy-MM-dd" (date_reglement is also kept
        /// as given in date_reglement_s) and the amounts are JSON numbers.
        /// </summary>
        private static Reglement jsonToObject(JsonValue jsonDoc, string id_utilisateur)
        {
            Reglement o = new Reglement();
            // Unlike the Message mapping, no JSON key overrides the caller's id_utilisateur here,
            // so every row of a batch goes to that member.
            o.id_utilisateur = id_utilisateur;

            // A missing key leaves the field at its default: 0 for ids, amounts and flags, null
            // for dates.
            if (jsonDoc.ContainsKey("id_reglement")) { o.id_reglement = (int)jsonDoc["id_reglement"]; }
            if (jsonDoc.ContainsKey("num_reglement")) { o.num_reglement = (string)jsonDoc["num_reglement"]; }
            if (jsonDoc.ContainsKey("date_reglement"))
            {
                // The text is kept exactly as received; the save loop logs this string rather than
                // the parsed date.
                o.date_reglement_s = (string)jsonDoc["date_reglement"];
                o.date_reglement = WebService_Solveren.StringToDate(o.date_reglement_s);
            }
            if (jsonDoc.ContainsKey("date_debut_periode")) { o.date_debut_periode = WebService_Solveren.StringToDate((string)jsonDoc["date_debut_periode"]); }
            if (jsonDoc.ContainsKey("date_fin_periode")) { o.date_fin_periode = WebService_Solveren.StringToDate((string)jsonDoc["date_fin_periode"]); }
            if (jsonDoc.ContainsKey("debit")) { o.debit = (double)jsonDoc["debit"]; }
            if (jsonDoc.ContainsKey("credit")) { o.credit = (double)jsonDoc["credit"]; }
            if (jsonDoc.ContainsKey("id_typemouvement")) { o.id_typemouvement = (int)jsonDoc["id_typemouvement"]; }
            if (jsonDoc.ContainsKey("libelle_typemouvement")) { o.libelle_typemouvement = (string)jsonDoc["libelle_typemouvement"]; }
            if (jsonDoc.ContainsKey("id_adhesion")) { o.id_adhesion = (int)jsonDoc["id_adhesion"]; }
            if (jsonDoc.ContainsKey("montant_du")) { o.montant_du = (double)jsonDoc["montant_du"]; }
            if (jsonDoc.ContainsKey("date_echeance")) { o.date_echeance = WebService_Solveren.StringToDate((string)jsonDoc["date_echeance"]); }
            if (jsonDoc.ContainsKey("non_lu")) { o.non_lu = (int)jsonDoc["non_lu"]; }
            // The JSON key is lower-case "inactif"; the reads treat 0 as active and drop any other
            // value.
            if (jsonDoc.ContainsKey("inactif")) { o.Inactif = (int)jsonDoc["inactif"]; }

            return o;
        }

        /// <summary>
        /// Takes an array of payments or a single one; an error reply writes nothing.
        /// </summary>
        public static void SaveFromJson(JsonValue jsonDoc, string id_utilisateur)
        {
            // An error reply returns before anything is parsed, so the table stays as it was.
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<Reglement> list = new List<Reglement>();
            // Any value that is not an array is read as one payment object.
            if (jsonDoc.JsonType == JsonType.Array)
            {
                foreach (JsonValue x in jsonDoc)
                {
                    list.Add(jsonToObject(x, id_utilisateur));
                }
            }
            else
            {
                list.Add(jsonToObject(jsonDoc, id_utilisateur));
            }

            // save takes this same lock again inside the transaction; the Monitor lock is
            // re-entrant on the same thread, so the nested lock does not block.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (Reglement item in list)
                    {
                        System.Console.WriteLine("Save : " + item.id_reglement + " / " + item.date_reglement_s);
                        Reglement_BD.save(item);
                    }
                });
            }
        }

        /// <summary>
        /// The member's active payments dated in the last twelve months, newest first.
        /// </summary>
        public static List<Reglement> GetListeReglementsAnneeGlissante(string id_utilisateur)
        {
            // Midnight of today's date a year back, so payments made on that day still count. A
            // row whose date_reglement is null fails the >= test in SQL and is left out.
            DateTime debut = DateTime.Today.AddMonths(-12);
            lock (Data.Connection)
            {
                // sqlite-net turns the Where and OrderByDescending into SQL; ToList runs the query
                // while the lock is still held.
                return me.db.Table<Reglement>()
                    .Where(r => r.id_utilisateur == id_utilisateur && r.Inactif == 0 && r.date_reglement >= debut)
                    .OrderByDescending(r => r.date_reglement).ToList();
            }
        }

        public static int GetCountAnneeGlissante(string id_utilisateur)
        {
            // The filter must stay identical to the one in GetListeReglementsAnneeGlissante, so
            // that this count matches the length of that list.
            DateTime debut = DateTime.Today.AddMonths(-12);
            lock (Data.Connection)
            {
                return me.db.Table<Reglement>()
                    .Where(r => r.id_utilisateur == id_utilisateur && r.Inactif == 0 && r.date_reglement >= debut)
                    .Count();
            }
        }

        /// <summary>
        /// Counts every row of the table, for all members, inactive rows included.
        /// </summary>
        public static int getCount()
        {
            Console.WriteLine("TABLE_NAME : " + TABLE_NAME);
            string sql = "select COUNT(1) from " + TABLE_NAME;
            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(sql);
            }
        }

        /// <summary>
        /// Inserts, or overwrites the row with the same id_reglement.
        /// </summary>
        public static int save(Reglement item)
        {
            lock (Data.Connection)
            {
                // There is no branch for a zero id here, unlike the Message and Remboursement
                // saves, and the id returned is the one the item already carried.
                me.db.InsertOrReplace(item);
                return item.id_reglement;
            }
        }
    }
}
