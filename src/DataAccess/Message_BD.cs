using System;
using System.Collections.Generic;
using SQLite;
using System.Json;
using WS_SOLVEREN;

namespace DataAccess
{
    /// <summary>
    /// Gestion de la base de données -> table Message
    /// </summary>
    class Message_BD
    {
        private SQLiteConnection db;

        public static Message_BD me;
        public static string TABLE_NAME = "Message";

        static Message_BD()
        {
            me = new Message_BD();
        }

        //Constructeur
        public Message_BD()
        {
            db = Data.Connection;
        }

        /// <summary>
        /// id_utilisateur comes from the caller unless the JSON carries it; dates are
        /// "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        private static Message jsonToObject(JsonValue jsonDoc, string id_utilisateur)
        {
            Message o = new Message();
            o.id_utilisateur = id_utilisateur;

            if (jsonDoc.ContainsKey("id_message")) { o.id_message = (int)jsonDoc["id_message"]; }
            if (jsonDoc.ContainsKey("id_utilisateur")) { o.id_utilisateur = (string)jsonDoc["id_utilisateur"]; }
            if (jsonDoc.ContainsKey("objet")) { o.objet = (string)jsonDoc["objet"]; }
            if (jsonDoc.ContainsKey("message")) { o.message = (string)jsonDoc["message"]; }
            if (jsonDoc.ContainsKey("date_envoi")) { o.date_envoi = WebService_Solveren.StringToDateTime((string)jsonDoc["date_envoi"]); }
            if (jsonDoc.ContainsKey("non_lu")) { o.non_lu = (int)jsonDoc["non_lu"]; }
            if (jsonDoc.ContainsKey("date_modif")) { o.date_modif = WebService_Solveren.StringToDateTime((string)jsonDoc["date_modif"]); }

            return o;
        }

        /// <summary>
        /// Takes an array of messages or a single one; an error reply writes nothing.
        /// </summary>
        public static void SaveFromJson(JsonValue jsonDoc, string id_utilisateur)
        {
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<Message> list = new List<Message>();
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
                    foreach (Message item in list)
                    {
                        System.Console.WriteLine("Save : " + item.id_message + " / " + item.objet);
                        Message_BD.save(item);
                    }
                });
            }
        }

        /// <summary>
        /// The member's messages, newest first.
        /// </summary>
        public static List<Message> getListeMessages(string id_utilisateur)
        {
            string sql = "select * from " + TABLE_NAME + " where id_utilisateur = ? ORDER BY date_envoi DESC";

            lock (Data.Connection)
            {
                return me.db.Query<Message>(sql, id_utilisateur);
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
        public static int save(Message item)
        {
            lock (Data.Connection)
            {
                if (item.id_message != 0)
                {
                    me.db.InsertOrReplace(item);
                }
                else
                {
                    me.db.Insert(item);
                }
                return item.id_message;
            }
        }
    }
}
