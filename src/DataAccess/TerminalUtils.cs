/*
 * Gives process-wide access to the Terminal row, loaded once through TerminalRepo and cached in a
 * static field that later reads and writes share. Formats stored dates in the "yyyy-MM-dd
 * HH:mm:ss" text used for service dates, falling back to a fixed default, and decides whether a
 * parameter update is needed, blocking or pending. Date comparisons are plain string comparisons,
 * which order correctly because the format is fixed-width and puts the largest unit first.
 */
using System;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Json;

namespace DataAccess
{
    //Class static pour récupèrer facilement les paramètres du terminal
    public sealed class TerminalUtils
    {

        /// <summary>
        /// Set once and never cleared here, so every caller reads and changes the same Terminal
        /// object.
        /// </summary>
        static Terminal instance_terminal = null;
        static readonly object padlock = new object();

        public static string DATE_FORMAT_MAJ = "yyyy-MM-dd HH:mm:ss";
        public static string DATE_MAJ_DEFAUT = "2016-01-01 00:00:00";

        public static Terminal getTerminal()
        {
            //toujours le verrou après le if null,
            if (instance_terminal == null)
            {
                lock (padlock)
                {
                    // Tested again inside the lock, so two threads that both passed the outer
                    // check load the row only once.
                    if (instance_terminal == null)
                    {
                        instance_terminal = TerminalRepo.GetTerminal();
                    }
                    return instance_terminal;
                }
            }
            else {
                return instance_terminal;
            }
        }

        public static string getStringDate(DateTime date_maj)
        {
            string date_maj_utilisateur = TerminalUtils.DATE_MAJ_DEFAUT;
            // new DateTime() equals DateTime.MinValue, the value of an unset field. That value
            // gives DATE_MAJ_DEFAUT instead of a year-one string.
            if (date_maj != new DateTime())
            {
                date_maj_utilisateur = date_maj.ToString(TerminalUtils.DATE_FORMAT_MAJ);
            }
            return date_maj_utilisateur;
        }


        //renvoi l'utilisateur courant
        public static string getIdUtilisateurConnecte()
        {
            if (getTerminal() == null) return null;
            return getTerminal().id_utilisateur_connecte;

        }

        public static string getStringDateDerniereMaj()
        {
            return TerminalUtils.getStringDate(getTerminal().MAJ_DERNIERE_DATE_STABLE);
        }

        public static string getStringDateDerniereMajUtilisateur()
        {
            return TerminalUtils.getStringDateDerniereMajUtilisateur(getTerminal().id_utilisateur_connecte);
        }

        public static string getStringDateDerniereMajUtilisateur(string id_utilisateur)
        {
            Utilisateur util = Utilisateur_BD.getByIdUtilisateur(id_utilisateur);
            if (util != null)
            {
                // A missing user or a null date both give DATE_MAJ_DEFAUT.
                if (util.date_derniere_maj != null)
                {
                    return TerminalUtils.getStringDate(util.date_derniere_maj.Value);
                }
            }
            return TerminalUtils.DATE_MAJ_DEFAUT;
        }

        //est ce que la maj est bloquante ?
        public static Boolean isMajBloquante()
        {
            Terminal term = TerminalUtils.getTerminal();
            // Blocking while an update is running, or when no stable date has been recorded yet.
            return (term.MAJ_STATUT == Terminal.MAJ_STATUT_RUNNING || term.MAJ_DERNIERE_DATE_STABLE == new DateTime());
        }

        //est ce qu'il y a des maj de paramétrage à faire (car le statut TODO (modif en local de la date MAJ_DERNIERE_DATE_STABLE))
        public static Boolean isMajTodo()
        {
            int statut_maj = TerminalUtils.getTerminal().MAJ_STATUT;
            return (statut_maj == Terminal.MAJ_STATUT_RUNNING || statut_maj == Terminal.MAJ_STATUT_TODO);
        }

        public static void saveDateMiseAJourTerminal(string date_maj)
        {
            lock (padlock)
            {
                // ParseExact throws FormatException unless the text matches DATE_FORMAT_MAJ
                // exactly. The cached terminal is used directly, so getTerminal must have been
                // called first.
                instance_terminal.MAJ_DERNIERE_DATE_STABLE = DateTime.ParseExact(date_maj, TerminalUtils.DATE_FORMAT_MAJ, System.Globalization.CultureInfo.InvariantCulture);
                TerminalRepo.save(instance_terminal);
            }
        }

        public async static Task<Boolean> VerifMiseAJourWebService()
        {
            // A failed service call yields null. String.Compare ranks null below any string, so a
            // failed call is reported as no update needed.
            return TerminalUtils.compareMiseAJourParametrage(await TerminalUtils.getDateMiseAJourWebService());
        }
        public async static Task<string> getDateMiseAJourWebService()
        {
            return await TerminalRepo.getDateDerniereMajWS();

        }

        public async static Task<string> getDateMiseAJourUtilisateur()
        {
            return await TerminalUtils.getDateMiseAJourUtilisateur(getIdUtilisateurConnecte());
        }

        public async static Task<string> getDateMiseAJourUtilisateur(string id_utilisateur)
        {
            // With no connected user, returns the default date without calling the service.
            if (id_utilisateur == null) return TerminalUtils.DATE_MAJ_DEFAUT;

            return await Utilisateur_BD.getDateDerniereMajWS(id_utilisateur);

        }




        //Compare la date de Mise à jours du params avec celle stockee dans le telephone
        //return true si mise à jour necessaire
        public static Boolean compareMiseAJourParametrage(string ws_date)
		{
			
            string bd_date = TerminalUtils.getTerminal().MAJ_DERNIERE_DATE_STABLE.ToString(TerminalUtils.DATE_FORMAT_MAJ);

            // A negative result means the stored date is earlier than the service date. An empty
            // service date ranks below any stored date, so it gives false.
            if (String.Compare(bd_date, ws_date) < 0)
            {
                // A status that is already to-do or running is left alone, so a running update is
                // not pushed back to to-do.
                if (!TerminalUtils.isMajTodo())
                {
                    lock (padlock)
                    {
                        instance_terminal.MAJ_STATUT = Terminal.MAJ_STATUT_TODO;
                        TerminalRepo.save(instance_terminal);
                    }
                }

                return true;
            }

            return false;
        }


        //Compare la date de Mise à jours de l'utilsiateur avec celle stockee dans le telephone
        //return true si mise à jour necessaire
        public static Boolean compareMiseAJourUtilisateur(string ws_date)
        {
            Utilisateur util = Utilisateur_BD.getUtilisateurConnecte();
            // A user with no stored date always needs an update.
            if (util.date_derniere_maj != null)
            {
                string bd_date = util.date_derniere_maj.Value.ToString(TerminalUtils.DATE_FORMAT_MAJ);
                return (String.Compare(bd_date, ws_date) < 0);
            }
            return true;
        }

        public static string getChaineOkForSql(string str)
        {
            if (str == null) str = "";
            // Keeps ASCII letters, digits, spaces and characters from À to ÿ and removes
            // everything else; for example "l'été-2" becomes "lété2". Null becomes "".
            Regex rgx = new Regex("([^a-zA-ZÀ-ÿ0-9\\ ]+)");
            return rgx.Replace(str, "");
        }


    }


}
