/*
 * Manages local user rows through a separate LansaraDatabase connection, under its locker, plus
 * the password hashing used to remember logins. Only one row should carry only_connected_user = 1.
 * save and setConnectedUser clear the flag on every row first, and getUtilisateurConnecte clears
 * all flags when it finds several. Passwords are stored as Base64 of a 16-byte random salt
 * followed by a 20-byte PBKDF2 hash, and comparePassword re-derives the hash with the stored salt.
 * The file also holds the sign-up form and its web-service call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using System.Json;
using DataAccess;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace DataAccess
{
    class Utilisateur_BD
    {
        private LansaraDatabase db;



        public static Utilisateur_BD me;

        public static string TABLE_NAME;

        static Utilisateur_BD()
        {
            TABLE_NAME = "Utilisateur";
            me = new Utilisateur_BD();
        }

        public Utilisateur_BD()
        {
            // Opens the same file path that TerminalRepo uses, through its own connection object.
            db = new LansaraDatabase(LansaraDatabase.DatabaseFilePath);
        }
        //renvoi le User avec id_utilisateur = id
        public static Utilisateur getByIdUtilisateur(string id)
        {
            string query = "select * from " + TABLE_NAME + " where id_utilisateur = ?";
            lock (me.db.locker)
            {
                // The id is bound as a parameter. A null id matches nothing, because "= NULL" is
                // never true in SQL.
                List<Utilisateur> list = me.db.Query<Utilisateur>(query, id);
                if (list.Count == 0)
                {
                    return null;
                }
                else {
                    // If several rows share the id, only the first is returned.
                    return list.First();
                }
            }
        }
        //renvoi le User avec _id = id
        public static Utilisateur getById(int id)
        {
            string query = "select * from " + TABLE_NAME + " where _id = " + id;
            lock (me.db.locker)
            {
                List<Utilisateur> list = me.db.Query<Utilisateur>(query);
                if (list.Count == 0)
                {
                    return null;
                }
                else {
                    return list.First();
                }
            }
        }

        public static Utilisateur getUtilisateurConnecte()
        {
            string query = "select * from " + TABLE_NAME + " where only_connected_user = 1 ";
            lock (me.db.locker)
            {
                IEnumerable<Utilisateur> list = me.db.Query<Utilisateur>(query);
                if (list.Count() > 1)
                {
                    // Several flagged rows are a conflict: every flag is cleared and no user is
                    // returned.
                    Utilisateur_BD.disconnectAll();
                    return null;
                }
                else if (list.Count() == 1)
                {
                    return list.First();
                }
                else {

                    // With no flagged row, falls back to the user id stored on the Terminal. The
                    // nested locker acquisition is reentrant.
                    return getByIdUtilisateur(TerminalUtils.getIdUtilisateurConnecte());
                }
            }
        }


        public static List<Utilisateur> getListeUtilisateurs(string id_utilisateur)
        {
            // A null id gives null, while an id with no rows gives an empty list.
            if (id_utilisateur == null) return null;
            string query = "select * from " + TABLE_NAME + " where id_utilisateur = ?";
            lock (me.db.locker)
            {
                List<Utilisateur> list = me.db.Query<Utilisateur>(query, id_utilisateur);
                if (list.Count == 0)
                {
                    return new List<Utilisateur>();
                }
                else {
                    return list;
                }
            }
        }

        public static List<Utilisateur> getList()
        {
            lock (me.db.locker)
            {
                return me.db.Table<Utilisateur>().Select(i => i).ToList();
            }
        }

        public static int getCount()
        {
            Console.WriteLine("TABLE_NAME : " + TABLE_NAME);
            string query = "select COUNT(1) from " + TABLE_NAME;
            lock (me.db.locker)
            {
                return me.db.ExecuteScalar<int>(query);
            }
        }

        private static int saveWithoutDisconnection(Utilisateur item)
        {
            lock (me.db.locker)
            {
                // Looks up by primary key; a new item with ID 0 normally finds no row and goes to
                // the insert branch.
                Utilisateur user = getById(item.ID);
                if (user != null)
                {
                    item.ID = user.ID;
                    me.db.Update(item);
                    return item.ID;
                }
                else {
                    // An empty-string account id is never inserted, and 0 is returned.
                    if (item.id_utilisateur == "") return 0;
                    me.db.Insert(item);
                    return item.ID;
                }
            }
        }


        //disconnecte tout le monde en vue d'une reconnection
        public static void disconnectAll()
        {
            string query = "UPDATE " + TABLE_NAME + " SET only_connected_user=0";
            lock (me.db.locker)
            {
                me.db.Execute(query);
            }
        }

        //connecte le user en vue
        public static void setConnectedUser(Utilisateur user)
        {
            // Clears every flag first, so the user saved next is the only flagged one.
            disconnectAll();
            if (user != null)
            {
                user.only_connected_user = 1;
                // Uses the saving path that does not clear flags, since they were just cleared.
                saveWithoutDisconnection(user);
            }
        }

        public static void setConnectedUser(int id_user)
        {
            // A zero or negative id only disconnects everyone.
            if (id_user > 0)
            {
                setConnectedUser(getById(id_user));
            }
            else {
                disconnectAll();
            }
        }

        public static Utilisateur GetUserByLogin(string login_p, string password_p)
        {
            // Matches the account id, not the login field, case-insensitively. Only the stored
            // side is trimmed, so a login_p with spaces around it finds no row.
            string query = "select * from " + TABLE_NAME + " where trim(upper(id_utilisateur)) = ? ";
            Console.WriteLine(query);
            lock (me.db.locker)
            {
                // login_p must not be null, since ToUpper is called on it.
                IEnumerable<Utilisateur> list = me.db.Query<Utilisateur>(query, login_p.ToUpper());
                if (list.Count() >= 1)
                {
                    foreach (Utilisateur user in list)
                    {


                        // The first row whose hash matches wins. A row with an empty hash never
                        // matches: getSaltFromPass fails on it, returns null, and a fresh salt is
                        // used, so the hashes differ.
                        if (comparePassword(password_p, user.password_hashed))
                        {
                            Console.WriteLine("GetUserByLogin : Premier utilisateur/mdp trouvé : " + user.id_utilisateur);
                            return user;
                        }

                    }
                    Console.WriteLine("GetUserByLogin : Mot de passe erroné");
                    return null;
                }
                else {
                    // getCount takes the same locker again on this thread, which the reentrant
                    // lock allows.
                    Console.WriteLine("GetUserByLogin : Pas d'utilisateur trouvé pour " + login_p + " dans les " + Utilisateur_BD.getCount() + " utilisateurs en base");
                    return null;
                }
            }
        }


        public static int save(Utilisateur item)
        {
            // Saving a flagged user clears all other flags first.
            if (item.only_connected_user == 1) { disconnectAll(); };
            return saveWithoutDisconnection(item);
        }


        public async static Task<string> getDateDerniereMajWS(string id_utilisateur)
        {
            try
            {

                WS_SOLVEREN.WebService_Solveren ws_solveren = new WS_SOLVEREN.WebService_Solveren("GetDateMajMetier");
                // Asks the service for the latest business-data date for this one user. Unlike
                // TerminalRepo's version, this does not change disconnected mode.
                ws_solveren.AddParam("id_utilisateur", id_utilisateur);
                JsonValue jsonDoc_distants = await ws_solveren.InterrogeSolverenWS();
                if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc_distants)) return null;
                Console.WriteLine("Resultat WS : " + jsonDoc_distants.ToString());

                //PREPARE REPONSE du WS
                string max_date_modif = "";
                // Only the first element of an array answer is read; a missing key gives "".
                if (jsonDoc_distants.JsonType == JsonType.Array && jsonDoc_distants.Count > 0) jsonDoc_distants = jsonDoc_distants[0];
                if (jsonDoc_distants.ContainsKey("max(date_modif)"))
                {
                    max_date_modif = (String)jsonDoc_distants["max(date_modif)"];
                }
                Console.WriteLine("Max DATE : " + max_date_modif);


                return max_date_modif;
            }
            catch (Exception e)
            {
                Console.WriteLine("probleme lien avec le WS (Terminal)");
                Console.WriteLine(e.StackTrace.ToString());

            }
            // Returns null on an error response or an exception.
            return null;
        }



        private static byte[] createSalt()
        {
            // Uses a cryptographic random generator, so every hash gets an unpredictable salt.
            var rng = new RNGCryptoServiceProvider();
            var salt = new byte[16];
            rng.GetBytes(salt);
            return salt;
        }


        private static byte[] getSaltFromPass(string password_in_db)
        {
            try
            {
                // Text that is not Base64, or decodes to fewer than 16 bytes, throws; the
                // exception is caught and null is returned.
                var dest_bytes = Convert.FromBase64String(password_in_db);
                var tmp_res = new byte[16];

                System.Array.Copy(dest_bytes, 0, tmp_res, 0, 16);
                return tmp_res;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Password inidentifiable");
            }
            return null;
        }
        private static byte[] getBytePassword(string password, byte[] salt)
        {
            // PBKDF2 with 19999 iterations and 20 output bytes. Changing either value would make
            // every stored hash fail to compare.
            var rfcDeriveBytes = new Rfc2898DeriveBytes(password, salt, 19999);
            return rfcDeriveBytes.GetBytes(20);
        }

        public static string getHashedPassword(string password)
        {

            var salt = createSalt();
            return getHashedPassword(password, salt);
        }

        public static string getHashedPassword(string password, byte[] salt16)
        {
            // A missing or wrong-size salt is replaced by a fresh random one, so the result cannot
            // match an existing stored hash.
            if (salt16 == null || salt16.Length != 16) salt16 = createSalt();
            var secretBytes = getBytePassword(password, salt16);

            // 16 salt bytes plus 20 hash bytes make 36 bytes, which encode to 48 Base64
            // characters, within password_hashed's MaxLength of 255.
            var resultBytes = new byte[36];
            System.Array.Copy(salt16, 0, resultBytes, 0, 16);
            System.Array.Copy(secretBytes, 0, resultBytes, 16, 20);

            return Convert.ToBase64String(resultBytes);
        }

        public static Boolean comparePassword(string password_clear, string password_hashed_salted)
        {
            var salt = getSaltFromPass(password_hashed_salted);
            // Re-hashing with the same salt and the same password reproduces the same Base64 text,
            // so plain string equality is the whole check.
            return (password_hashed_salted == getHashedPassword(password_clear, salt));
        }

        /// <summary>
        /// Returns the first row whose code_utilisateur matches the given code, or null if there is
        /// none.
        /// </summary>
        public static Utilisateur getGroupeForCorrComm(string code_utilisateur_projet)
        {
            string query = "select * from utilisateur where code_utilisateur = ?";
            lock (me.db.locker)
            {
                IEnumerable<Utilisateur> list = me.db.Query<Utilisateur>(query, code_utilisateur_projet);
                if (list.Count() >= 1)
                {
                    return list.First();
                }
                else {
                    return null;
                }
            }

        }

        public static string getCodeUtilisateurConnecte()
        {
            // Returns null when no user is connected.
            Utilisateur user = getUtilisateurConnecte();

            if (user != null)
            {
                return user.id_utilisateur;
            }
            return null;
        }

    }

    /// <summary>
    /// Holds the sign-up form fields that push sends under its parameter names.
    /// </summary>
    class Inscription
    {
        public string numAdherent;
        public string nom;
        public string email;
        public string dateNaissance;
        public string password1;
        public string infoCommercialZALTAZO;
        public string infoCommercialGroupeLANSARACourtage;
        public string numTelephone;
    }

    class Inscription_WS
    {
        public static async Task<JsonValue> push(Inscription obj)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("numAdherent", obj.numAdherent);
            parameters.Add("nom", obj.nom);
            parameters.Add("email", obj.email);
            parameters.Add("dateNaissance", obj.dateNaissance);
            parameters.Add("password1", obj.password1);
            // password2 is filled from password1, so the service always receives a matching
            // confirmation.
            parameters.Add("password2", obj.password1);
            parameters.Add("optinZALTAZO", obj.infoCommercialZALTAZO);
            parameters.Add("optinGroupeLANSARACourtage", obj.infoCommercialGroupeLANSARACourtage);
            parameters.Add("numTelephone", obj.numTelephone);
            return await makeWSCallAndGetJson("DOInscription", parameters);
        }

        /// <summary>
        /// Calls the business endpoint with all parameters and returns its JSON unchanged. A null
        /// result is logged as "null" and returned.
        /// </summary>
        protected static async Task<JsonValue> makeWSCallAndGetJson(String ActionWS, Dictionary<string, string> parameters)
        {
            WS_SOLVEREN.WebService_Solveren connection_ws = new WS_SOLVEREN.WebService_Solveren(ActionWS);
            connection_ws.AddParams(parameters);
            JsonValue _value = await connection_ws.InterrogeSolverenWSMetier();
            Console.WriteLine("URL : " + WS_SOLVEREN.WebService_Solveren.URL_WEBSERVICE_DRAVERIA_LANSARA_METIER + " / Action : " + ActionWS + " / resultat " + (_value == null ? "null" : _value.ToString()));
            return _value;
        }
    }
}
