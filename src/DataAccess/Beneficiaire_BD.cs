/*
 * Stores Beneficiaire rows in the local SQLite database and reads them back. SaveFromJson takes a
 * web service reply, returns early on an error reply, and turns each object into a Beneficiaire
 * tagged with the given user id. It then writes the whole batch through save in one transaction.
 * Reads use raw SQL or sqlite-net table queries on the connection held by the static instance me.
 * Every database call locks Data.Connection, so calls from several threads run one after another
 * on that connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;

using WS_SOLVEREN;
using SQLite;
using System.Json;

namespace DataAccess
{
	class Beneficiaire
	{
        /// <summary>
        /// Stored as column _id. A value of 0 lets SQLite pick the key on insert, and save uses
        /// that to choose between Insert and InsertOrReplace.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("_id"), Unique]
        public int id_beneficiaire { get; set; }  //  cle interne

        /// <summary>
        /// Never read from JSON. SaveFromJson stamps every imported row with the caller's user id,
        /// and getListeBeneficiaires filters on it.
        /// </summary>
        public string id_utilisateur { get; set; }

        public int id_adhesion { get; set; }
        public int population_id_population { get; set; }
        public int personne_id_personne { get; set; }
        public int enveloppe_id_enveloppe { get; set; }
        public string nom { get; set; }
        public string prenom { get; set; }

        public string libelle { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Only set by the join in getListeBeneficiaires, from the matching TypePersonne label;
        /// jsonToObject leaves it null.
        /// </summary>
        public string libelle_typepersonne { get; set; }
    }

	class Beneficiaire_BD
	{

        /// <summary>
        /// Used to build raw SQL. It matches the class name, which sqlite-net uses as the table
        /// name by default, so raw queries and Table&lt;Beneficiaire&gt;() reach the same table.
        /// </summary>
        static public string TABLE_NAME = "Beneficiaire";
        /// <summary>
        /// Built when the class is first used, and the constructor copies Data.Connection at that
        /// moment, so Data.Connection must already be set by then.
        /// </summary>
        static public Beneficiaire_BD me = new Beneficiaire_BD();

        private SQLiteConnection db = null;

        public Beneficiaire_BD()
        {

            this.db = Data.Connection;

        }

        /// <summary>
        /// Copies only the keys present in the JSON object. An absent key leaves the field at 0 or
        /// null, so a partial object still produces a row.
        /// </summary>
        static Beneficiaire jsonToObject(JsonValue jsonDoc, string id_utilisateur)
        {
            Beneficiaire element = new Beneficiaire();

            element.id_utilisateur = id_utilisateur;

            if (jsonDoc.ContainsKey("personne_id_personne") == true)
            {
                element.personne_id_personne = (int)jsonDoc["personne_id_personne"];
            }

            if (jsonDoc.ContainsKey("id_beneficiaire") == true)
            {
                // The id comes as text and is read as it is: "1000" gives 1000. A text with
                // non-digits makes Convert.ToInt32 throw and stops the import.
                string id_b = (string)jsonDoc["id_beneficiaire"];
                element.id_beneficiaire = Convert.ToInt32(id_b);
            }
           
            if (jsonDoc.ContainsKey("id_adhesion") == true)
            {
                element.id_adhesion = (int)jsonDoc["id_adhesion"];
            }

            if (jsonDoc.ContainsKey("population_id_population") == true)
            {
                element.population_id_population = (int)jsonDoc["population_id_population"];
            }

            if (jsonDoc.ContainsKey("enveloppe_id_enveloppe") == true)
            {
                element.enveloppe_id_enveloppe = (int)jsonDoc["enveloppe_id_enveloppe"];
            }

            if (jsonDoc.ContainsKey("nom") == true)
            {
                element.nom = (string)jsonDoc["nom"];
            }

            if (jsonDoc.ContainsKey("prenom") == true)
            {
                element.prenom = (string)jsonDoc["prenom"];
            }

            if (jsonDoc.ContainsKey("libelle") == true)
            {
                element.libelle = (string)jsonDoc["libelle"];
            }

            if (jsonDoc.ContainsKey("code") == true)
            {
                element.code = (string)jsonDoc["code"];
            }


            return element;
        }

        /// <summary>
        /// An error reply saves nothing and returns quietly. An array yields one row per element,
        /// and any other value is treated as a single object.
        /// </summary>
        public static void SaveFromJson(JsonValue jsonDoc, string id_utilisateur)
        {
            if (WebService_Solveren.isOnError(jsonDoc) == true)
            {
                return;
            }

            List<Beneficiaire> liste_elements = new List<Beneficiaire>();

            if (jsonDoc.JsonType == JsonType.Array)
            {
                foreach (JsonValue json in jsonDoc)
                {
                    Beneficiaire elementlocal = jsonToObject(json, id_utilisateur);
                    liste_elements.Add(elementlocal);
                }
            }
            else
            {
                Beneficiaire elementlocal = jsonToObject(jsonDoc, id_utilisateur);
                liste_elements.Add(elementlocal);
            }

            // save takes this same lock again for each row; a C# lock is reentrant on the same
            // thread, so the nested call does not block.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (Beneficiaire i in liste_elements)
                    {
                        save(i);
                    }
                });
            }
        }

        /// <summary>
        /// Decodes Base64 and reads the bytes as UTF-8; invalid Base64 makes
        /// Convert.FromBase64String throw a FormatException.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }


        /// <summary>
        /// The id is an int, so putting it into the SQL text cannot alter the query. Returns null
        /// when no row matches.
        /// </summary>
        public static Beneficiaire getById(int id)
        {
            string sql = "select * from " + Beneficiaire_BD.TABLE_NAME + " where _id = " + id.ToString();

            lock (Data.Connection)
            {
                IList<Beneficiaire> elements = me.db.Query<Beneficiaire>(sql);

                if (elements.Count == 0)
                {
                    return null;
                }

                return elements.First();
            }
        }

        /// <summary>
        /// A null user gives null, while a user with no rows gives an empty list, so callers must
        /// handle both.
        /// </summary>
        public static List<Beneficiaire> getListeBeneficiaires(string id_utilisateur)
        {
            if (id_utilisateur == null)
            {
                return null;
            }

            // Both tables carry libelle and code, so the Beneficiaire columns are picked by name
            // and the type label comes back as libelle_typepersonne. The LEFT JOIN keeps
            // beneficiaries whose code has no TypePersonne match, with that label null. The user
            // id is bound as a parameter, and rows sort by nom, then prenom.
            string sql = "select " + Beneficiaire_BD.TABLE_NAME + "._id, id_utilisateur, personne_id_personne, id_adhesion, population_id_population, enveloppe_id_enveloppe, nom , prenom, " + TABLE_NAME + ".libelle as libelle, " + TABLE_NAME + ".code as code , " + 
                TypePersonne_BD.TABLE_NAME + ".libelle as libelle_typepersonne " +
                " from " + Beneficiaire_BD.TABLE_NAME +
                " LEFT JOIN " + TypePersonne_BD.TABLE_NAME +
                " ON ( " + TypePersonne_BD.TABLE_NAME + ".code = " + TABLE_NAME + ".code ) " +
                " where id_utilisateur = ? ORDER BY nom, prenom ASC";

            lock (Data.Connection)
            {
                List<Beneficiaire> elements = me.db.Query<Beneficiaire>(sql, id_utilisateur);

                if (elements.Count == 0)
                {
                    return new List<Beneficiaire>();
                }

                return elements;
            }
        }

        /// <summary>
        /// Returns every row of every user, in no set order.
        /// </summary>
        public static List<Beneficiaire> getList()
        {
            lock (Data.Connection)
            {

                IEnumerable<Beneficiaire> liste =
                    from i in me.db.Table<Beneficiaire>()
                    select i;

                return liste.ToList();
            }
        }

        public static int getCount()
        {
            System.Console.WriteLine("TABLE_NAME : " + TABLE_NAME);
            string sql = "select COUNT(1) from " + TABLE_NAME;
                       
            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(sql);
            }
        }

        /// <summary>
        /// A nonzero id replaces any row with the same _id, so importing a beneficiary again
        /// updates it instead of duplicating it. A zero id inserts a new row; sqlite-net writes the
        /// generated key back into item, so the return value is the new key.
        /// </summary>
        static public int save(Beneficiaire item)
        {
            lock (Data.Connection)
            {
                if (item.id_beneficiaire != 0)
                {
                    me.db.InsertOrReplace(item);
                }
                else {
                    me.db.Insert(item);
                }

                return item.id_beneficiaire;
            }
        }

    }
}
