/*
 * Stores DetailRemboursement rows in the local SQLite database. SaveFromJson turns a web service
 * reply, either one object or an array, into rows via jsonToObject. It writes them through save
 * inside a single transaction, and an error reply writes nothing. getListeDetailRemboursements
 * reads the active lines of one remboursement id, joined to their Acte label. All methods are
 * static, share the connection held by the instance me, and lock on Data.Connection around each
 * database call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;

using WS_SOLVEREN;
using SQLite;
using System.Json;

namespace DataAccess
{
    class DetailRemboursement
    {

        /// <summary>
        /// Column _id. A value of 0 lets SQLite assign the key on insert; any other value makes
        /// save replace the row with that key.
        /// </summary>
        [PrimaryKey, AutoIncrement, Column("_id"), Unique]
        public int id_detailremboursement { get; set; }  //  cle interne
        public int acte_id_acte { get; set; }
        /// <summary>
        /// Held as text, so getListeDetailRemboursements compares it with the quoted string form of
        /// an int id: id 42 matches the text "42" but not "042".
        /// </summary>
        public string remboursement_id_remboursement { get; set; }
        public string nom_beneficiaire { get; set; }
        public string prenom_beneficiaire { get; set; }
        public DateTime? date_debut_soins { get; set; }
        public DateTime? date_fin_soins { get; set; }
        public int ordre { get; set; }
        public double rc { get; set; }
        public double ro { get; set; }
        public double rc_autre { get; set; }
        /// <summary>
        /// jsonToObject fills this from JSON. The list query instead takes the Acte label from the
        /// join, which is null when no Acte row matches.
        /// </summary>
        public string libelle_acte { get; set; }

        public double montant_paye { get; set; }

        /// <summary>
        /// Comes from the JSON key dr_inactif, and the list query keeps only rows where it is 0.
        /// </summary>
        public int Inactif { get; set; }
    }

    class DetailRemboursement_BD
    {

        static public string TABLE_NAME = "DetailRemboursement";
        static public DetailRemboursement_BD me = new DetailRemboursement_BD();

        private SQLiteConnection db = null;

        public DetailRemboursement_BD()
        {

            this.db = Data.Connection;

        }

        /// <summary>
        /// Copies only the keys present in the object, leaving absent fields at 0 or null. Here the
        /// id arrives as a JSON number and is cast directly.
        /// </summary>
        static DetailRemboursement jsonToObject(JsonValue jsonDoc)
        {
            DetailRemboursement element = new DetailRemboursement();

            if (jsonDoc.ContainsKey("id_detailremboursement") == true)
            {
                element.id_detailremboursement = (int)jsonDoc["id_detailremboursement"];
            }

            if (jsonDoc.ContainsKey("acte_id_acte") == true)
            {
                element.acte_id_acte = (int)jsonDoc["acte_id_acte"];
            }

            if (jsonDoc.ContainsKey("remboursement_id_remboursement") == true)
            {
                element.remboursement_id_remboursement = (string)jsonDoc["remboursement_id_remboursement"];
            }

            if (jsonDoc.ContainsKey("nom_beneficiaire") == true)
            {
                element.nom_beneficiaire = (string)jsonDoc["nom_beneficiaire"];
            }

            if (jsonDoc.ContainsKey("prenom_beneficiaire") == true)
            {
                element.prenom_beneficiaire = (string)jsonDoc["prenom_beneficiaire"];
            }

            if (jsonDoc.ContainsKey("date_debut_soins") == true)
            {
                // Date text goes through WebService_Solveren.StringToDate; both dates stay null
                // when their keys are absent.
                element.date_debut_soins = WebService_Solveren.StringToDate((string)jsonDoc["date_debut_soins"]);
            }

            if (jsonDoc.ContainsKey("date_fin_soins") == true)
            {
                element.date_fin_soins = WebService_Solveren.StringToDate((string)jsonDoc["date_fin_soins"]);
            }

            if (jsonDoc.ContainsKey("ordre") == true)
            {
                element.ordre = (int)jsonDoc["ordre"];
            }

            if (jsonDoc.ContainsKey("rc") == true)
            {
                element.rc = (double)jsonDoc["rc"];
            }

            if (jsonDoc.ContainsKey("ro") == true)
            {
                double num;
                // ro arrives as text and is parsed with the invariant culture, so the decimal
                // point is '.' on any device locale: "12.50" gives 12.5. Text that does not parse,
                // such as "12,50", leaves num at 0 and the row is still saved.
                double.TryParse((string)jsonDoc["ro"], NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num);
                element.ro = num;
            }

            if (jsonDoc.ContainsKey("rc_autre") == true)
            {
                element.rc_autre = (double)jsonDoc["rc_autre"];
            }

            if (jsonDoc.ContainsKey("libelle_acte") == true)
            {
                element.libelle_acte = (string)jsonDoc["libelle_acte"];
            }

            if (jsonDoc.ContainsKey("montant_paye") == true)
            {
                element.montant_paye = (double)jsonDoc["montant_paye"];
            }

            if (jsonDoc.ContainsKey("dr_inactif") == true)
            {
                element.Inactif = WebService_Solveren.StringToInt((string)jsonDoc["dr_inactif"]);
            }

            return element;
        }

        /// <summary>
        /// An error reply is dropped before anything is parsed. Otherwise an array gives one row
        /// per element, and any other value gives a single row.
        /// </summary>
        public static void SaveFromJson(JsonValue jsonDoc)
        {
            if (WebService_Solveren.isOnError(jsonDoc) == true)
            {
                return;
            }

            List<DetailRemboursement> liste_elements = new List<DetailRemboursement>();

            if (jsonDoc.JsonType == JsonType.Array)
            {
                foreach (JsonValue json in jsonDoc)
                {
                    DetailRemboursement elementlocal = jsonToObject(json);
                    liste_elements.Add(elementlocal);
                }
            }
            else
            {
                DetailRemboursement elementlocal = jsonToObject(jsonDoc);
                liste_elements.Add(elementlocal);
            }

            // One transaction for the whole batch, so many inserts do one commit; it is held under the
            // connection lock, which save takes again for each row.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (DetailRemboursement i in liste_elements)
                    {
                        save(i);
                    }
                });
            }
        }

        /// <summary>
        /// Decodes Base64 and reads the bytes as UTF-8; invalid Base64 throws a FormatException.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }


        /// <summary>
        /// Returns the row with that _id, or null when none exists.
        /// </summary>
        public static DetailRemboursement getById(int id)
        {
            string sql = "select * from " + DetailRemboursement_BD.TABLE_NAME + " where _id = " + id.ToString();

            lock (Data.Connection)
            {
                IList<DetailRemboursement> elements = me.db.Query<DetailRemboursement>(sql);

                if (elements.Count == 0)
                {
                    return null;
                }

                return elements.First();
            }
        }

        /// <summary>
        /// An id of 0 returns an empty list without querying.
        /// </summary>
        public static List<DetailRemboursement> getListeDetailRemboursements(int id_remboursement)
        {
            if (id_remboursement == 0)
            {
                return new List<DetailRemboursement>();
            }

            // The LEFT JOIN keeps lines whose acte_id_acte has no Acte row, with libelle_acte
            // null. The filter inactif = 0 matches the Inactif column because SQLite column names
            // ignore case. Inactif is not selected, so it reads as 0 on every returned object.
            string sql = "select " + DetailRemboursement_BD.TABLE_NAME + "._id, acte_id_acte, remboursement_id_remboursement, nom_beneficiaire, prenom_beneficiaire, date_debut_soins, date_fin_soins , ordre, rc, ro, rc_autre, montant_paye , " + Acte_BD.TABLE_NAME + ".libelle as libelle_acte " +
                                       " from " + DetailRemboursement_BD.TABLE_NAME +
                                       " LEFT JOIN " + Acte_BD.TABLE_NAME +
                                       " ON ( " + Acte_BD.TABLE_NAME + "._id = acte_id_acte ) " +
                                       " where remboursement_id_remboursement = '" + id_remboursement.ToString() + "'  and inactif = 0 " +
                                       " ORDER BY date_debut_soins DESC,ordre";

            lock (Data.Connection)
            {
                List<DetailRemboursement> elements = me.db.Query<DetailRemboursement>(sql);

                if (elements.Count == 0)
                {
                    return new List<DetailRemboursement>();
                }

                // OrderBy is stable, so this re-sorts by ordre while keeping the SQL start-date
                // order within equal ordre values. Example: SQL gives A (ordre 2, latest start), B
                // (ordre 1), C (ordre 1, earliest start); the result is B, C, A.
                return elements.OrderBy(e => e.ordre).ToList<DetailRemboursement>();
            }
        }

        /// <summary>
        /// Every row, inactive ones included, in no set order.
        /// </summary>
        public static List<DetailRemboursement> getList()
        {
            lock (Data.Connection)
            {
             
                IEnumerable<DetailRemboursement> liste =
                    from i in me.db.Table<DetailRemboursement>()
                    select i;

                return liste.ToList();
            }
        }

        /// <summary>
        /// Counts all rows, inactive ones included, after logging the table name.
        /// </summary>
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
        /// A nonzero id replaces the row with the same _id, so importing a line again overwrites
        /// it. A zero id inserts a new row, and sqlite-net writes the new key back into item before
        /// it is returned.
        /// </summary>
        static public int save(DetailRemboursement item)
        {
            lock (Data.Connection)
            {
                if (item.id_detailremboursement != 0)
                {
                    me.db.InsertOrReplace(item);
                }
                else {
                    me.db.Insert(item);
                }

                return item.id_detailremboursement;
            }
        }

    }
}
