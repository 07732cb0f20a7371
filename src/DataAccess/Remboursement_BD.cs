using System;
using System.Collections.Generic;
using SQLite;
using System.Json;
using WS_SOLVEREN;

namespace DataAccess
{
    /// <summary>
    /// Gestion de la base de données -> table Remboursement
    /// </summary>
    class Remboursement_BD
    {
        private SQLiteConnection db;

        public static Remboursement_BD me;
        public static string TABLE_NAME = "Remboursement";

        static Remboursement_BD()
        {
            me = new Remboursement_BD();
        }

        //Constructeur
        public Remboursement_BD()
        {
            db = Data.Connection;
        }

        /// <summary>
        /// The caller supplies id_utilisateur; date_paiement is "yyyy-MM-dd" and the amounts are
        /// JSON numbers.
        /// </summary>
        private static Remboursement jsonToObject(JsonValue jsonDoc, string id_utilisateur)
        {
            Remboursement o = new Remboursement();
            o.id_utilisateur = id_utilisateur;

            if (jsonDoc.ContainsKey("id_remboursement")) { o.id_remboursement = (int)jsonDoc["id_remboursement"]; }
            if (jsonDoc.ContainsKey("date_paiement")) { o.date_paiement = WebService_Solveren.StringToDate((string)jsonDoc["date_paiement"]); }
            if (jsonDoc.ContainsKey("rc_total")) { o.rc_total = (double)jsonDoc["rc_total"]; }
            if (jsonDoc.ContainsKey("montant_paye")) { o.montant_paye = (double)jsonDoc["montant_paye"]; }
            if (jsonDoc.ContainsKey("code_dossier")) { o.code_dossier = (string)jsonDoc["code_dossier"]; }
            if (jsonDoc.ContainsKey("non_lu")) { o.non_lu = (int)jsonDoc["non_lu"]; }

            return o;
        }

        /// <summary>
        /// Takes an array of reimbursements or a single one; an error reply writes nothing.
        /// </summary>
        public static void SaveFromJson(JsonValue jsonDoc, string id_utilisateur)
        {
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<Remboursement> list = new List<Remboursement>();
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

            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (Remboursement item in list)
                    {
                        System.Console.WriteLine("Save : " + item.id_remboursement + " / " + item.code_dossier);
                        Remboursement_BD.save(item);
                    }
                });
            }
        }

        /// <summary>
        /// The member's reimbursements paid in the last twelve months, newest first.
        /// </summary>
        public static List<Remboursement> GetListeRemboursementsAnneeGlissante(string id_utilisateur)
        {
            string sql = "select * from " + TABLE_NAME + " where id_utilisateur = ? and date_paiement >= ? ORDER BY date_paiement DESC";

            lock (Data.Connection)
            {
                return me.db.Query<Remboursement>(sql, id_utilisateur, DateTime.Today.AddMonths(-12));
            }
        }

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
        /// A non-zero id replaces the stored row with that id; 0 lets the database assign one.
        /// </summary>
        public static int save(Remboursement item)
        {
            lock (Data.Connection)
            {
                if (item.id_remboursement != 0)
                {
                    me.db.InsertOrReplace(item);
                }
                else
                {
                    me.db.Insert(item);
                }
                return item.id_remboursement;
            }
        }
    }
}
