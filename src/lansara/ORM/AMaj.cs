/*
 * Seven update tasks, each derived from ObjetMaj, fetch one kind of user data from a web service
 * and save it to a local table. When no user id is set, maj returns 0 and does nothing. Otherwise
 * it sets the status to running and sends P_DATE and id_utilisateur to CallWSGenerique with an
 * operation name. It then passes the JSON reply to the matching _BD SaveFromJson, logs the table
 * counts before and after, calls the inherited terminate() and returns 1. ObjetMajCaller forwards
 * completion reports to whichever of the two start pages was given to it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataAccess;
using lansara.Pages;

namespace lansara.ORM
{
    /// <summary>
    /// Fetches new messages through GetNewMessages and stores them in Message_BD for the user.
    /// </summary>
    public class NewMessagesMaj : ObjetMaj
    {
        protected string id_utilisateur;
        /// <summary>
        /// The id and caller go to the ObjetMaj base. A null id_utilisateur is kept as is and makes
        /// maj return 0.
        /// </summary>
        public NewMessagesMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "NewMessages";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            // With no user, no request is made, the status stays unchanged and terminate() is not
            // called on this path.
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            // P_DATE is the last-update date string that TerminalUtils holds for this user.
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            // Comparing this count with the one logged after the save shows the net change in
            // stored messages.
            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, Message_BD.getCount());

            // The service call is awaited before saving. If it throws, the save, the second log
            // and terminate() are skipped, and the status stays running.
            Message_BD.SaveFromJson(await this.CallWSGenerique("GetNewMessages", parameters), id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, Message_BD.getCount());
            
            // Called only after the save, so completion is reported once the data is stored.
            terminate();

            return 1;
        }
    }

    /// <summary>
    /// Same sequence as NewMessagesMaj, using GetListeContrats and Contrat_BD.
    /// </summary>
    public class ListeContratsMaj : ObjetMaj
    {
        protected string id_utilisateur;
        public ListeContratsMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "ListeContrats";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, Contrat_BD.getCount());

            Contrat_BD.SaveFromJson(await this.CallWSGenerique("GetListeContrats", parameters), id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, Contrat_BD.getCount());

            terminate();

            return 1;
        }
    }


    /// <summary>
    /// Same sequence as NewMessagesMaj, using GetRemboursements and Remboursement_BD.
    /// </summary>
    public class RemboursementsMaj : ObjetMaj
    {
        protected string id_utilisateur;
        public RemboursementsMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "Remboursements";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, Remboursement_BD.getCount());

            Remboursement_BD.SaveFromJson(await this.CallWSGenerique("GetRemboursements", parameters), id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, Remboursement_BD.getCount());

            terminate();

            return 1;
        }
    }


    /// <summary>
    /// Same sequence as NewMessagesMaj, using GetDetailRemboursement and DetailRemboursement_BD.
    /// </summary>
    public class DetailRemboursementMaj : ObjetMaj
    {
        protected string id_utilisateur;
        public DetailRemboursementMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "DetailRemboursement";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, DetailRemboursement_BD.getCount());

            // Unlike the other tasks, the save is not given id_utilisateur, although the id is
            // still sent to the service.
            DetailRemboursement_BD.SaveFromJson(await this.CallWSGenerique("GetDetailRemboursement", parameters));

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, DetailRemboursement_BD.getCount());

            terminate();

            return 1;
        }
    }


    /// <summary>
    /// Same sequence as NewMessagesMaj, using GetReglements and Reglement_BD.
    /// </summary>
    public class ReglementsMaj : ObjetMaj
    {
        protected string id_utilisateur;
        public ReglementsMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "Reglements";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, Reglement_BD.getCount());

            Reglement_BD.SaveFromJson(await this.CallWSGenerique("GetReglements", parameters), id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, Reglement_BD.getCount());

            terminate();

            return 1;
        }
    }


    /// <summary>
    /// Same sequence as NewMessagesMaj, using GetBeneficiaires and Beneficiaire_BD.
    /// </summary>
    public class BeneficiaireMaj : ObjetMaj
    {
        protected string id_utilisateur;
        public BeneficiaireMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "Beneficiaire";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, Beneficiaire_BD.getCount());

            Beneficiaire_BD.SaveFromJson(await this.CallWSGenerique("GetBeneficiaires", parameters), id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, Beneficiaire_BD.getCount());

            terminate();

            return 1;
        }
    }


    /// <summary>
    /// Same sequence as NewMessagesMaj, using GetCompositionFamiliale and CompositionFamiliale_BD.
    /// </summary>
    public class CompositionFamilialeMaj : ObjetMaj
    {
        protected string id_utilisateur;
        public CompositionFamilialeMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "CompositionFamiliale";
            this.id_utilisateur = id_utilisateur;
        }

        public override async Task<int> maj()
        {
            if (id_utilisateur == null)
            {
                return 0;
            }

            status = ObjetMaj.STATUS_RUNNING;


            System.Collections.Generic.Dictionary<string, string> parameters =
                new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(id_utilisateur));
            parameters.Add("id_utilisateur", id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Avant = {1}", libelle, CompositionFamiliale_BD.getCount());

            CompositionFamiliale_BD.SaveFromJson(await this.CallWSGenerique("GetCompositionFamiliale", parameters), id_utilisateur);

            System.Console.WriteLine("Mise à jour : {0} / Après = {1}", libelle, CompositionFamiliale_BD.getCount());

            terminate();

            return 1;
        }
    }


    /// <summary>
    /// Connects ObjetMajCallerInterface to the two pages that can start updates, SplashScreen and
    /// AvantAccueil, each kept in its own field.
    /// </summary>
    class ObjetMajCaller : ObjetMajCallerInterface
    {
        protected lansara.Pages.AvantAccueil callerUser;
        protected lansara.Pages.SplashScreen caller;

        public ObjetMajCaller(SplashScreen caller)
        {
            setCaller(caller);
        }

        public ObjetMajCaller(AvantAccueil caller)
        {
            setCaller(caller);
        }

        /// <summary>
        /// The overload is chosen by the argument's static type. Setting one page never clears the
        /// other, so both can be set and both notified.
        /// </summary>
        public void setCaller(SplashScreen caller)
        {
            this.caller = caller;
        }

        public void setCaller(AvantAccueil caller)
        {
            this.callerUser = caller;
        }

        /// <summary>
        /// Passes the task id and status to each page that is set, SplashScreen first, then logs.
        /// If neither page is set, it only logs.
        /// </summary>
        public void terminate(int id, string status)
        {
            if (caller != null)
                caller.terminate(id, status);
            if (callerUser != null)
                callerUser.terminate(id, status);

            System.Console.WriteLine("La maj n° {0} s'est terminée avec le statut {1}", id, status);
        }

    }
};
