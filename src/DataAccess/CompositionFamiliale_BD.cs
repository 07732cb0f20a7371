/*
 * Stores the family members of a user, received as JSON from the web service, in the local SQLite
 * table and reads them back. SaveFromJson turns each JSON person into a CompositionFamiliale
 * through jsonToObject, tagging it with the caller's id_utilisateur. It then writes the whole
 * batch through save inside one transaction. Every static method works through the single instance
 * me, built by the static constructor. Each one locks Data.Connection for the duration of its
 * query.
 */
using System;
using System.Collections.Generic;
using SQLite;
using System.Json;
using WS_SOLVEREN;

namespace DataAccess
{
    /// <summary>
    /// Gestion de la base de données -> table CompositionFamiliale
    /// </summary>
    class CompositionFamiliale_BD
    {
        private SQLiteConnection db;

        /// <summary>
        /// Single instance whose db connection all the static methods use.
        /// </summary>
        public static CompositionFamiliale_BD me;
        public static string TABLE_NAME = "CompositionFamiliale";

        static CompositionFamiliale_BD()
        {
            me = new CompositionFamiliale_BD();
        }

        //Constructeur
        public CompositionFamiliale_BD()
        {
            // db refers to the same Data.Connection object that every method locks on, so the lock
            // also guards this connection.
            db = Data.Connection;
        }

        /// <summary>
        /// The caller supplies id_utilisateur; date_naissance is "yyyy-MM-dd" and actif is "1" for
        /// an active person.
        /// </summary>
        private static CompositionFamiliale jsonToObject(JsonValue jsonDoc, string id_utilisateur)
        {
            CompositionFamiliale o = new CompositionFamiliale();
            // Set before the keys are read, because the persons in the JSON do not carry the user
            // id.
            o.id_utilisateur = id_utilisateur;

            // A missing key leaves the default value. A missing id_personne stays 0, so save
            // inserts the row and the database assigns the id.
            if (jsonDoc.ContainsKey("id_personne")) { o.id_personne = (int)jsonDoc["id_personne"]; }
            if (jsonDoc.ContainsKey("nom")) { o.nom = (string)jsonDoc["nom"]; }
            if (jsonDoc.ContainsKey("prenom")) { o.prenom = (string)jsonDoc["prenom"]; }
            if (jsonDoc.ContainsKey("date_naissance")) { o.date_naissance = WebService_Solveren.StringToDate((string)jsonDoc["date_naissance"]); }
            if (jsonDoc.ContainsKey("cless")) { o.cless = (string)jsonDoc["cless"]; }
            if (jsonDoc.ContainsKey("id_typepersonne")) { o.id_typepersonne = (int)jsonDoc["id_typepersonne"]; }
            if (jsonDoc.ContainsKey("libelle_typepersonne")) { o.libelle_typepersonne = (string)jsonDoc["libelle_typepersonne"]; }
            if (jsonDoc.ContainsKey("actif")) { o.Actif = WebService_Solveren.StringToBoolean((string)jsonDoc["actif"]); }

            return o;
        }

        /// <summary>
        /// Takes an array of persons or a single one; an error reply writes nothing.
        /// </summary>
        public static void SaveFromJson(JsonValue jsonDoc, string id_utilisateur)
        {
            // The check runs before any parsing, so an error reply never reaches jsonToObject.
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<CompositionFamiliale> list = new List<CompositionFamiliale>();
            // A single object and a one-element array give the same one-item list.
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

            // save takes this same lock again inside the transaction. C# locks are re-entrant on
            // the same thread, and RunInTransaction runs the action synchronously, so the call
            // does not block.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (CompositionFamiliale item in list)
                    {
                        System.Console.WriteLine("Save : " + item.id_personne + " / " + item.nom + " / " + item.prenom);
                        CompositionFamiliale_BD.save(item);
                    }
                });
            }
        }

        /// <summary>
        /// The member's family, by name.
        /// </summary>
        public static List<CompositionFamiliale> getListeCompositionFamiliales(string id_utilisateur)
        {
            // The ? placeholder is bound to id_utilisateur as a parameter, and nom then prenom
            // give the order.
            string sql = "select * from " + TABLE_NAME + " where id_utilisateur = ? ORDER BY nom, prenom ASC";

            lock (Data.Connection)
            {
                return me.db.Query<CompositionFamiliale>(sql, id_utilisateur);
            }
        }

        public static int getCount()
        {
            Console.WriteLine("TABLE_NAME : " + TABLE_NAME);
            // Counts the rows of all users, not only the connected one.
            string sql = "select COUNT(1) from " + TABLE_NAME;
            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(sql);
            }
        }

        /// <summary>
        /// A non-zero id replaces the stored row with that id; 0 lets the database assign one.
        /// </summary>
        public static int save(CompositionFamiliale item)
        {
            lock (Data.Connection)
            {
                // An id of 2, for example, overwrites row 2, while an id of 0 inserts a new row.
                if (item.id_personne != 0)
                {
                    me.db.InsertOrReplace(item);
                }
                else
                {
                    me.db.Insert(item);
                }
                return item.id_personne;
            }
        }
    }
}
