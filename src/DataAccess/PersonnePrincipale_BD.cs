/*
 * Maps the main person records received from the web service into the PersonnePrincipale table and
 * reads them back, mostly by user id. SaveFromJson accepts either an array of JSON objects or a
 * single object. It converts each one through jsonToObject, stamping the given user id on it, and
 * writes the batch in one transaction through save. getPPConnected links the table to the
 * terminal: it takes the connected user's id from TerminalUtils.getTerminal and looks up that
 * user's person. All access locks the shared Data.Connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQLite;
using System.Json;
using WS_SOLVEREN;

namespace DataAccess
{
    /// <summary>
    /// Gestion de la base de données -> table PERSONNE_PRINCIPALE
    /// </summary>
    class PersonnePrincipale_BD
    {
        private SQLiteConnection db;

        /// <summary>
        /// Created once by the static constructor; the static methods use its db.
        /// </summary>
        public static PersonnePrincipale_BD me;
        public static string TABLE_NAME = "PersonnePrincipale";

        static PersonnePrincipale_BD()
        {
            me = new PersonnePrincipale_BD();
        }



        //Constructeur
        public PersonnePrincipale_BD()
        {
            db = Data.Connection;
        }

        #region FromJson

        /// <summary>
        /// Builds one person from a JSON object: id_personne is read as an int and every other
        /// present key as a string, and absent keys leave their fields at the default.
        /// id_utilisateur comes from the caller rather than the JSON, so every row saved in one
        /// call carries the same user id.
        /// </summary>
        private static PersonnePrincipale jsonToObject(JsonValue jsonDoc, string id_utilisateur)
        {
            //PersonnePrincipale object
            PersonnePrincipale o = new PersonnePrincipale();
            o.id_utilisateur = id_utilisateur;

            if (jsonDoc.ContainsKey("id_personne")) { o.id_personne = (int)jsonDoc["id_personne"]; } else { }
            if (jsonDoc.ContainsKey("nom")) { o.nom = (string)jsonDoc["nom"]; } else { }
            if (jsonDoc.ContainsKey("prenom")) { o.prenom = (string)jsonDoc["prenom"]; } else { }
            if (jsonDoc.ContainsKey("date_naissance")) { o.date_naissance = (string)jsonDoc["date_naissance"]; } else { }
            if (jsonDoc.ContainsKey("numparticipant")) { o.numparticipant = (string)jsonDoc["numparticipant"]; } else { }
            if (jsonDoc.ContainsKey("cless")) { o.cless = (string)jsonDoc["cless"]; } else { }
            if (jsonDoc.ContainsKey("email")) { o.email = (string)jsonDoc["email"]; } else { }
            if (jsonDoc.ContainsKey("nom_jeune_fille")) { o.nom_jeune_fille = (string)jsonDoc["nom_jeune_fille"]; } else { }
            if (jsonDoc.ContainsKey("actif")) { o.actif = (string)jsonDoc["actif"]; } else { }
            if (jsonDoc.ContainsKey("adresse")) { o.adresse = (string)jsonDoc["adresse"]; } else { }
            if (jsonDoc.ContainsKey("no_ouvrant_droit")) { o.no_ouvrant_droit = (string)jsonDoc["no_ouvrant_droit"]; } else { }
            if (jsonDoc.ContainsKey("tel_fixe")) { o.tel_fixe = (string)jsonDoc["tel_fixe"]; } else { }
            if (jsonDoc.ContainsKey("optin")) { o.optin = (string)jsonDoc["optin"]; } else { }
            if (jsonDoc.ContainsKey("tel_mobile")) { o.tel_mobile = (string)jsonDoc["tel_mobile"]; } else { }
            if (jsonDoc.ContainsKey("tel_pro")) { o.tel_pro = (string)jsonDoc["tel_pro"]; } else { }
            if (jsonDoc.ContainsKey("lieu_naissance")) { o.lieu_naissance = (string)jsonDoc["lieu_naissance"]; } else { }
            if (jsonDoc.ContainsKey("ville_id_ville")) { o.ville_id_ville = (string)jsonDoc["ville_id_ville"]; } else { }
            if (jsonDoc.ContainsKey("id_ouvrant_droit")) { o.id_ouvrant_droit = (string)jsonDoc["id_ouvrant_droit"]; } else { }
            if (jsonDoc.ContainsKey("situationfamiliale_id_situationfamiliale")) { o.situationfamiliale_id_situationfamiliale = (string)jsonDoc["situationfamiliale_id_situationfamiliale"]; } else { }
            if (jsonDoc.ContainsKey("sexe")) { o.sexe = (string)jsonDoc["sexe"]; } else { }

            return o;
        }

        public static void SaveFromJson(JsonValue jsonDoc, string id_utilisateur)
        {
            // A document flagged by isOnError is dropped without writing anything.
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<PersonnePrincipale> list = new List<PersonnePrincipale>();
            PersonnePrincipale o;
            //Plusieurs doc JSON
            if (jsonDoc.JsonType == JsonType.Array)
            {
                // An array gives one person per element.
                foreach (JsonValue x in jsonDoc)
                {
                    o = jsonToObject(x, id_utilisateur);
                    list.Add(o);
                }
            }
            else
            //Un seul doc JSON
            {
                // Any other JSON value is treated as a single person object.
                o = jsonToObject(jsonDoc, id_utilisateur);
                list.Add(o);
            }

            // The transaction is held under the connection lock, which save() takes again on each
            // item.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (PersonnePrincipale item in list)
                    {
                        System.Console.WriteLine("Save : " + item.id_personne + " / " + item.nom + " / " + item.prenom);
                        PersonnePrincipale_BD.save(item);
                    }
                });
            }

            return;
        }
        #endregion

        #region utils

        public static string Base64Decode(string base64EncodedData)
        {
            // Decodes base64 into UTF-8 text; malformed input throws FormatException.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
        #endregion

        //CRUD
        public static PersonnePrincipale getPPConnected()
        {
            Terminal terminal = TerminalUtils.getTerminal();
            // When the terminal has no connected user id, getByIdUtilisateur returns null.
            return getByIdUtilisateur(terminal.id_utilisateur_connecte);
        }

        public static PersonnePrincipale getByIdUtilisateur(string id_utilisateur)
        {

            // A null id returns null straight away, without querying.
            if (id_utilisateur == null)
                return null;

            // The id is bound as a query parameter; if several rows share it, the first one
            // returned is used.
            string sql = "select * from " + TABLE_NAME + " where id_utilisateur = ?";

            lock (Data.Connection)
            {
                IList<PersonnePrincipale> res = me.db.Query<PersonnePrincipale>(
                    sql, id_utilisateur);
                if (res.Count == 0)
                {
                    return null;
                }

                return res.First();
            }
        }

        public static PersonnePrincipale getById(int id)
        {
            // Filters on the _id column; returns null when no row has that id, otherwise the first
            // row.
            string sql = "select * from " + TABLE_NAME + " where _id = " + id;

            lock (Data.Connection)
            {
                IList<PersonnePrincipale> res = me.db.Query<PersonnePrincipale>(
                    sql);
                if (res.Count == 0)
                {
                    return null;
                }

                return res.First();
            }
        }
        //GetList
        public static List<PersonnePrincipale> getList()
        {
            lock (Data.Connection)
            {
                return me.db.Table<PersonnePrincipale>().Select(i => i).ToList();
            }
        }

        public static int getCount()
        {
            // Logs the table name, then counts every row.
            Console.WriteLine("TABLE_NAME : " + PersonnePrincipale_BD.TABLE_NAME);
            string sql = "select COUNT(1) from " + PersonnePrincipale_BD.TABLE_NAME;
            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(sql);
            }
        }
        public static int save(PersonnePrincipale item)
        {
            lock (Data.Connection)
            {
                // Replaces the row with the same primary key, otherwise inserts; returns
                // id_personne as it stands after the write.
                me.db.InsertOrReplace(item);
                return item.id_personne;
            }
        }
    }
}
