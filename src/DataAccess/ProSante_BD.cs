/*
 * Saves health professionals from the web service into the ProSante table and reads them back.
 * SaveFromJson walks an array of JSON objects, copies each present key and derives CleRecherche,
 * Inactif and Ordre. It then writes the whole list in one transaction through save, which replaces
 * any row with the same idprosante. getList returns only rows not marked inactive and is the list
 * ProSantesRepository loads, while getCount counts every row, inactive ones included. All access
 * locks the shared Data.Connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Json;
using SQLite;
using WS_SOLVEREN;

namespace DataAccess
{
    class ProSante_BD

    {
        private SQLiteConnection db;

        /// <summary>
        /// Created once by the static constructor; the static methods use its connection.
        /// </summary>
        public static ProSante_BD me;
        public static string TABLE_NAME = "ProSante";

        static ProSante_BD()
        {
            me = new ProSante_BD();
        }



        //Constructeur
        public ProSante_BD()
        {
            db = Data.Connection;
        }

        //CRUD
        public static ProSante getById(string id)
        {
            // The string id is bound as a parameter against _id; returns null when no row matches,
            // otherwise the first row.
            string sql = "select * from " + ProSante_BD.TABLE_NAME + " where _id = ?";

            lock (Data.Connection)
            {
                IList<ProSante> res = me.db.Query<ProSante>(
                    sql, id);
                if (res.Count == 0)
                {
                    return null;
                }

                return res.First();
            }
        }

        //GetList
        public static List<ProSante> getList()
        {
            lock (Data.Connection)
            {
                // Keeps only rows whose Inactif is false, so a row marked inactive by a later sync
                // drops out of this list.
                return me.db.Table<ProSante>()
                    .Where(i => i.Inactif.Equals(false))
                    .Distinct().ToList();
            }
        }

        //GetCount
        public static int getCount()
        {

            
            Console.WriteLine("TABLE_NAME : " + ProSante_BD.TABLE_NAME);
            // Counts all rows, inactive ones included, so the result can be larger than
            // getList().Count.
            var sql = "select COUNT(1) from " + ProSante_BD.TABLE_NAME;

            lock (Data.Connection)
            {
                return me.db.ExecuteScalar<int>(
                    sql);
            }
        }

        //Save or update
        public static int save(ProSante item)
        {
            lock (Data.Connection)
            {
                // Replaces the row with the same _id, otherwise inserts; returns idprosante after
                // the write.
                me.db.InsertOrReplace(item);
                return item.idprosante;
            }
        }

        public static void SaveFromJson(JsonValue jsonDoc)
        {
            // A document flagged by isOnError is dropped before any row is built.
            if (WebService_Solveren.isOnError(jsonDoc)) return;

            List<ProSante> list = new List<ProSante>();

            //Plusieurs doc JSON
            foreach (JsonValue data in jsonDoc)
            {
                // One ProSante per array element; absent keys leave strings null and idprosante at
                // 0.
                ProSante obj = new ProSante();

                if (data.ContainsKey("idprosante")) { obj.idprosante = (int)data["idprosante"]; } else { }
                if (data.ContainsKey("nom")) { obj.nom = (string)data["nom"]; } else { }
                if (data.ContainsKey("prenom")) { obj.prenom = (string)data["prenom"]; } else { }
                if (data.ContainsKey("nom_etablissement")) { obj.nom_etablissement = (string)data["nom_etablissement"]; } else { }
                if (data.ContainsKey("adresse")) { obj.adresse = (string)data["adresse"]; } else { }
                if (data.ContainsKey("optikali")) { obj.optikali = (string)data["optikali"]; } else { }

                if (data.ContainsKey("id_pp")) { obj.id_pp = (string)data["id_pp"]; } else { }
                if (data.ContainsKey("civilite")) { obj.civilite = (string)data["civilite"]; } else { }
                if (data.ContainsKey("raison_sociale")) { obj.raison_sociale = (string)data["raison_sociale"]; } else { }
                if (data.ContainsKey("siret")) { obj.siret = (string)data["siret"]; } else { }
                if (data.ContainsKey("finess_site")) { obj.finess_site = (string)data["finess_site"]; } else { }
                if (data.ContainsKey("enseigne")) { obj.enseigne = (string)data["enseigne"]; } else { }
                if (data.ContainsKey("num_voie")) { obj.num_voie = (string)data["num_voie"]; } else { }
                if (data.ContainsKey("indice_repetition_voie")) { obj.indice_repetition_voie = (string)data["indice_repetition_voie"]; } else { }
                if (data.ContainsKey("libelle_type_voie")) { obj.libelle_type_voie = (string)data["libelle_type_voie"]; } else { }
                if (data.ContainsKey("libelle_voie")) { obj.libelle_voie = (string)data["libelle_voie"]; } else { }
                if (data.ContainsKey("mention_distribution")) { obj.mention_distribution = (string)data["mention_distribution"]; } else { }
                if (data.ContainsKey("bureau_cedex")) { obj.bureau_cedex = (string)data["bureau_cedex"]; } else { }
                if (data.ContainsKey("code_postal")) { obj.code_postal = (string)data["code_postal"]; } else { }
                if (data.ContainsKey("libelle_commune")) { obj.libelle_commune = (string)data["libelle_commune"]; } else { }
                if (data.ContainsKey("telephone")) { obj.telephone = (string)data["telephone"]; } else { }
                if (data.ContainsKey("telephone2")) { obj.telephone2 = (string)data["telephone2"]; } else { }
                if (data.ContainsKey("fax")) { obj.fax = (string)data["fax"]; } else { }
                if (data.ContainsKey("email")) { obj.email = (string)data["email"]; } else { }
                if (data.ContainsKey("libelle_profession")) { obj.libelle_profession = (string)data["libelle_profession"]; } else { }
                if (data.ContainsKey("libelle_savoirfaire")) { obj.libelle_savoirfaire = (string)data["libelle_savoirfaire"]; } else { }
                if (data.ContainsKey("specialite_id_specialite")) { obj.specialite_id_specialite = (string)data["specialite_id_specialite"]; } else { }
                if (data.ContainsKey("tierspayant")) { obj.tierspayant = (string)data["tierspayant"]; } else { }
                if (data.ContainsKey("longitude")) { obj.longitude = (string)data["longitude"]; } else { }
                if (data.ContainsKey("latitude")) { obj.latitude = (string)data["latitude"]; } else { }
                // Search key: the trimmed libelle_savoirfaire when it has text, otherwise the
                // trimmed libelle_profession, and "" when both are null. For example, a
                // savoir-faire of "" with a profession of " Dentiste " gives "Dentiste". A
                // savoir-faire made only of spaces does not count as empty, so it gives "".
                obj.CleRecherche = (string.IsNullOrEmpty(obj.libelle_savoirfaire) ? obj.libelle_profession?.Trim() : obj.libelle_savoirfaire.Trim()) ?? "";
                // Only the string "1" marks a row inactive; any other value, or a missing key,
                // leaves it active.
                if (data.ContainsKey("inactif"))
                {
                    if ((string)data["inactif"] == "1") { obj.Inactif = true; } else { obj.Inactif = false; }
                }
                else { obj.Inactif = false; }

                // A present but null ordre, or no ordre key, gives 0; otherwise the value is read
                // as an int.
                if (data.ContainsKey("ordre"))
                {
                    if (data["ordre"] != null) { obj.Ordre = (int)data["ordre"]; } else { obj.Ordre = 0; }
                }
                else { obj.Ordre = 0; }

                list.Add(obj);
            }

            // This transaction can cover thousands of rows and holds the connection lock throughout;
            // each save takes it again.
            lock (Data.Connection)
            {
                // A failed row rolls the whole batch back and its error is thrown again.
                me.db.RunInTransaction(() =>
                {
                    foreach (ProSante item in list)
                    {
                        System.Console.WriteLine("Save : " + item.idprosante);
                        ProSante_BD.save(item);
                    }
                });
            }

            return;
        }
    }
}
