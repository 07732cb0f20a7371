/*
 * Keeps the Terminal row in a LansaraDatabase opened by the single instance that the static
 * constructor creates, and table reads and writes here take that database's locker. GetTerminal
 * creates the row, with status to-do, when the table is empty. The other methods work on the
 * object cached by TerminalUtils.getTerminal and write it back with save. The class also records
 * the connected user and makes sure that user has a Utilisateur row, keeps the remember-me login
 * with its hashed password and the clear password in the Xamarin.Auth store, and asks the web
 * service for the latest parameter date.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Json;

using static DataAccess.Utilisateur_BD;

namespace DataAccess
{
    //Crée une nouvelle DATABASE LansaraDatabase
    //UN SINGLETON
    public class TerminalRepo
    {

        private LansaraDatabase db;
        protected static TerminalRepo me;

        /// <summary>
        /// Create the database connection as static and pass into the child class.
        /// </summary>
        static TerminalRepo()
        {
            me = new TerminalRepo();
        }

        /// <summary>
        /// Create the database connection as static and pass into the child class.
        /// </summary>
        protected TerminalRepo()
        {
            this.db = new LansaraDatabase(LansaraDatabase.DatabaseFilePath);
        }


        public static Terminal GetTerminal()
        {
            lock (me.db.locker)
            {
                // Only the first row is used. The rest of the code treats the table as holding a
                // single terminal.
                var theItem = me.db.Table<Terminal>().FirstOrDefault();

                if (theItem == null)
                {
                    theItem = new Terminal();
                    // A new terminal starts as to-do, and because its stable date is still unset,
                    // TerminalUtils.isMajBloquante also reports a blocking update.
                    theItem.MAJ_STATUT = Terminal.MAJ_STATUT_TODO;
                    // ID is 0 here, so save inserts. The nested lock on locker is reentrant on the
                    // same thread.
                    save(theItem);
                }

                return theItem;
            }
        }
        public static int save(Terminal item)
        {
            lock (me.db.locker)
            {
                // An ID of 0 means the row was never stored, so the item is inserted and
                // sqlite-net fills in the auto-incremented ID; any other ID is updated by primary
                // key.
                if (item.ID != 0)
                {

                    me.db.Update(item);
                    return item.ID;
                }
                else {
                    me.db.Insert(item);
                    return item.ID;
                }
            }
        }
        public static int DeleteTerminal(Terminal item)
        {
            lock (me.db.locker)
            {
                // Returns the number of rows deleted.
                return me.db.Delete<Terminal>(item.ID);
            }

        }




        public static void setUtilisateurCourant(string id_utilisateur)
        {
            // Changes the cached shared object, so every holder of getTerminal's result sees the
            // new user even before the save.
            Terminal terminal = TerminalUtils.getTerminal();
            terminal.id_utilisateur_connecte = id_utilisateur;
            save(terminal);


            // On a user's first login on this device, creates a local row with a default
            // last-update date, so later date lookups have something to send.
            if (Utilisateur_BD.getByIdUtilisateur(id_utilisateur) == null) {

                Utilisateur util = new Utilisateur();
                util.id_utilisateur = id_utilisateur;
                util.date_derniere_maj = new DateTime(2016, 1, 1);// DATE par defaut
                Utilisateur_BD.save(util);


            }


        }

        /// <summary>
        /// With remember on, stores a new salted hash and the email, or the member number when the
        /// email is empty, as login; with it off, clears both. The clear password kept in the
        /// account store under the previous hash is removed either way.
        /// </summary>
        public static void setRememberMe(bool remember, Connexion co)
        {
            Terminal terminal = TerminalUtils.getTerminal();
            terminal.remember_me = (remember) ? 1 : 0;
            save(terminal);

            // Works on the user stored by setUtilisateurCourant. If that user has no row, only the
            // terminal flag changes.
            Utilisateur util = Utilisateur_BD.getByIdUtilisateur(terminal.id_utilisateur_connecte);
            if (util != null)
            {
                // Account-store entries are filed under the previous hash as the service name, so
                // they must be deleted before that hash is replaced.
                if (!String.IsNullOrEmpty(util.password_hashed))
                {
                    Xamarin.Auth.AccountStore store = (new lansara.Droid.LansaraAccount()).store;
                    foreach (Xamarin.Auth.Account ancien in store.FindAccountsForService(util.password_hashed))
                        store.Delete(ancien, util.password_hashed);
                }
                util.only_connected_user = (remember) ? 1 : 0;
                // Each call with remember on draws a new random salt, so the hash and the store
                // key change every time.
                util.password_hashed = (remember) ? Utilisateur_BD.getHashedPassword(co.password) : "";
                // Example: with an empty email and numAdherent "123", the login is "123"; with
                // both empty, it is "".
                util.login = (remember) ? (!(String.IsNullOrEmpty(co.email)) ? co.email : ((!String.IsNullOrEmpty(co.numAdherent)) ? co.numAdherent : "")) : "";
                Utilisateur_BD.save(util);
                if (remember)
                {
                    Xamarin.Auth.Account account_auth = new Xamarin.Auth.Account();
                    account_auth.Username = util.login;
                    // The clear password is kept in the account store under the new hash, which
                    // acts as the lookup key.
                    account_auth.Properties.Add("Password", co.password);
                    (new lansara.Droid.LansaraAccount()).store.Save(account_auth, util.password_hashed);
                }
            }

        }
        /**
		 * Retourne VRAI si l'application n'est pas à jour vis à vis de son Paramétrage
		 * (il faut faire tourner une MAJ)
		 * 0 : bon
		 * 1 : à faire
		 * 2 : en cours
		 */
        public static bool isAppLockedByMaj()
        {
			// Both to-do (1) and running (2) lock the app; only 0 unlocks it.
			return TerminalUtils.getTerminal().MAJ_STATUT != Terminal.MAJ_STATUT_OK;
        }

        public static void setNewDateDerniereStable(DateTime dt)
        {
            lock (me.db.locker)
            {
                Terminal TerminalBD = TerminalUtils.getTerminal();
                // Only a later date is recorded. An equal or older date leaves both the date and
                // the status as they were, so a pending to-do remains.
                if (TerminalBD.MAJ_DERNIERE_DATE_STABLE < dt)
                {
                    TerminalBD.MAJ_DERNIERE_DATE_STABLE = dt;
                    TerminalBD.MAJ_STATUT = Terminal.MAJ_STATUT_OK;
                    save(TerminalBD);
                }
            }
        }

        public static void setMajTodoStatut(int statut)
        {
            // Any value other than 0, 1 or 2 is ignored without error.
            if (statut != Terminal.MAJ_STATUT_TODO && statut != Terminal.MAJ_STATUT_RUNNING && statut != Terminal.MAJ_STATUT_OK) return;

            lock (me.db.locker)
            {
                Terminal TerminalBD = TerminalUtils.getTerminal();
                TerminalBD.MAJ_STATUT = statut;
                save(TerminalBD);
            }
        }


        public static bool isUserConnected()
        {
            Terminal terminal = TerminalUtils.getTerminal();

            // Needs both a stored user id and remember_me equal to 1, so a user who logged in
            // without remember-me counts as not connected.
            return (terminal.id_utilisateur_connecte != null && terminal.remember_me == 1);
        }


        public async static Task<String> getDateDerniereMajWS()
        {
            try
            {
                WS_SOLVEREN.WebService_Solveren ws_solveren = new WS_SOLVEREN.WebService_Solveren("GetDateMajParam");
                JsonValue jsonDoc_distants = await ws_solveren.InterrogeSolverenWS();
                if (WS_SOLVEREN.WebService_Solveren.isOnError(jsonDoc_distants)) return null;
                
                Console.WriteLine("Resultat WS : " + jsonDoc_distants.ToString());

                //PREPARE REPONSE du WS
                string max_date_modif = "";
                // The service may answer with an array, and only its first element is read.
                if (jsonDoc_distants.JsonType == JsonType.Array && jsonDoc_distants.Count > 0) jsonDoc_distants = jsonDoc_distants[0];
                if (jsonDoc_distants.ContainsKey("max(date_modif)"))
                {
                    // If the key is missing, the result stays "", not null.
                    max_date_modif = (String)jsonDoc_distants["max(date_modif)"];
                }
                Console.WriteLine("Max DATE : " + max_date_modif);

                Console.WriteLine("Passage en mode connecté");
                // The flag is changed only on the cached terminal and is not saved here.
                TerminalUtils.getTerminal().ModeDeconnecte = false;

                return max_date_modif;
            }
            catch (Exception e)
            {
                Console.WriteLine("probleme lien avec le WS (Terminal)");
                Console.WriteLine(e.StackTrace.ToString());

                Console.WriteLine("Passage en mode déconnecté");
                TerminalUtils.getTerminal().ModeDeconnecte = true;
            }
            // Returns null on a flagged error response or on an exception. Only the exception path
            // switches to disconnected mode.
            return null;
        }
    }
}
