/*
 * Defines the update job base class and its subclasses, each of which fetches JSON from a web
 * service action and saves it into one local table, tracking progress in a status string. A
 * subclass's maj sets the status to running and calls CallWSGenerique or CallWSMetier. It then
 * passes the reply to its table's SaveFromJson, logging the row count before and after. Finally it
 * calls terminate, which reports the job's id and final status to the caller. A failed request
 * flips the status to error inside CallWSGenerique, and terminate keeps that error instead of
 * marking the job OK.
 */
using System;
using System.Collections.Generic;
using System.Json;
using DataAccess;
using WS_SOLVEREN;

namespace lansara.ORM
{
    public abstract class ObjetMaj
    {
        /// <summary>
        /// Id reported back to the caller by terminate. ListeObjetMaj sets it to the job's position
        /// in the list it builds.
        /// </summary>
        protected int tableau_id;

        /// <summary>
        /// Notified once per maj that reaches terminate. It must be non-null by then, and setCaller
        /// can replace it after construction.
        /// </summary>
        protected ObjetMajCallerInterface caller = null;

        /// <summary>
        /// Status goes from created, to RUN at the start of maj, to O.K. or nok when the job ends.
        /// Only the last two count as terminated.
        /// </summary>
        public const string STATUS_CREATED = "created";
        public const string STATUS_OK = "O.K.";
        public const string STATUS_ERROR = "nok";
        public const string STATUS_RUNNING = "RUN";

        /// <summary>
        /// Display label, set by each subclass constructor and null before that.
        /// </summary>
        protected string libelle = null;
        protected string status = null;

        /// <summary>
        /// The subclasses here return 1 after a run. PersonnePrincipaleMaj returns 0 when it has no
        /// user id and skips the run.
        /// </summary>
        public abstract System.Threading.Tasks.Task<int> maj();

        protected ObjetMaj(int id, ObjetMajCallerInterface caller)
        {
            this.tableau_id = id;
            this.caller = caller;

            this.status = STATUS_CREATED;
        }
        
		public string getLibelle()
		{
			return this.libelle;
		}

		public string getStatus()
		{
			return this.status;
		}

		/// <summary>
		/// CallWSGenerique sets nok as soon as a request fails. So this can report true before
		/// SaveFromJson and terminate have run for that job.
		/// </summary>
		public bool isTerminated()
		{
			return (status == STATUS_OK || status == STATUS_ERROR);
		}

		public void setCaller(ObjetMajCallerInterface caller)
		{
			this.caller = caller;
		}

        /// <summary>
        /// Status is set to OK before the caller is notified, unless the request fell back to the
        /// error JSON, which reports the error; caller must be non-null here.
        /// </summary>
        protected void terminate()
        {
            if (this.status != STATUS_ERROR) this.status = STATUS_OK;
            // tableau_id tells the caller which job ended, e.g. 11 for a ProSanteMaj built by
            // getListeMaj.
            this.caller.terminate(tableau_id, status);
        }

        /// <summary>
        /// The four overloads differ only in what they forward: the Generique ones pass
        /// is_ws_metier false, the Metier ones true, and the one-argument forms pass no parameters.
        /// </summary>
        public async System.Threading.Tasks.Task<JsonValue> CallWSGenerique(string ActionWS) 
        {
            return await this.CallWSGenerique(ActionWS, false, null);
        }

        public async System.Threading.Tasks.Task<JsonValue> CallWSGenerique(string ActionWS, Dictionary<string, string> param) 
        {
            return await this.CallWSGenerique(ActionWS, false, param);
        }

        public async System.Threading.Tasks.Task<JsonValue> CallWSMetier(string ActionWS) 
        {
            return await this.CallWSGenerique(ActionWS, true, null);
        }

        public async System.Threading.Tasks.Task<JsonValue> CallWSMetier(string ActionWS, Dictionary<string, string> param) 
        {
            return await this.CallWSGenerique(ActionWS, true, param);
        }

        /// <summary>
        /// Parsed anew on each call, so every caller gets its own object holding only status
        /// "error".
        /// </summary>
        public static JsonValue generateErrorJson() 
        {
            return JsonValue.Parse("{\"status\":\"error\"}");
        }
        
        /// <summary>
        /// Never returns null: a null reply or any exception gives the error JSON instead and puts
        /// the job in error, so callers can pass the result straight to SaveFromJson.
        /// </summary>
        public async System.Threading.Tasks.Task<JsonValue> CallWSGenerique(string ActionWS, bool is_ws_metier = false, Dictionary<string, string> param = null) 
        {
            bool etat = true;
            
            try 
            {
                if (etat == true) 
                {
                    // A WebService_Solveren is built per call and given each dictionary entry as a
                    // parameter under the same name. A null dictionary adds none.
                    WebService_Solveren interrogeWeb = new WebService_Solveren(ActionWS);
                    if (param != null)
                    {
                        foreach(string nomParam in param.Keys)
                        {
                            interrogeWeb.AddParam(nomParam, param[nomParam]);
                        }
                    }
                    JsonValue retourWS;
                    // is_ws_metier picks which of the two query methods is used. ImageMarketingMaj
                    // is the only job here that takes the Metier path.
                    if(is_ws_metier == true)
                    {
                        retourWS = await interrogeWeb.InterrogeSolverenWSMetier();
                    }
                    else
                    {
                        retourWS = await interrogeWeb.InterrogeSolverenWS();
                    }
                    
                    // A null reply is logged with the action name and treated as a failure: the
                    // job's status becomes nok even though no exception was raised.
                    if (retourWS == null)
                    {
                        System.Console.WriteLine("Action :"+ActionWS+" / resultat : NULL");
                        this.status = STATUS_ERROR;
                        return ObjetMaj.generateErrorJson();
                    }
                    else 
                    {
                        return retourWS;
                    }
                }
            }
            catch (Exception e)
            {
                // Only a fixed message and the stack trace are logged, not the exception message.
                // Control then falls through to the error return below.
                System.Console.WriteLine("probleme de lien avec le WS (ObjetMaj)");
                System.Console.WriteLine(e.StackTrace.ToString()); 
            }

            // Reached only from the catch, since the try block returns on both branches. The job
            // is marked nok just as for a null reply.
            this.status = STATUS_ERROR;
            return ObjetMaj.generateErrorJson();
        }
    }
	/// <summary>
	/// Job 11 in getListeMaj: sends action GetProSante with a P_DATE parameter and stores the reply
	/// in ProSante_BD. The other reference jobs follow the same steps.
	/// </summary>
	public class ProSanteMaj : ObjetMaj {

		public ProSanteMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "Professionnels de santé";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			// Set before the request, so a caller reading getStatus sees RUN while the service
			// call is pending.
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            // P_DATE is filled from TerminalUtils.getStringDateDerniereMaj. Every reference job
            // except ParametrageGeneralMaj sends this parameter.
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

			System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, ProSante_BD.getCount()));
			// The request is awaited before SaveFromJson runs, and the counts logged on either
			// side show its effect on the table in the console.
			ProSante_BD.SaveFromJson(await this.CallWSGenerique("GetProSante", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, ProSante_BD.getCount()));

			// Called after a failed request as well, so the caller hears about every run that gets
			// this far; such a run reports nok.
			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 10 in getListeMaj: the same steps as ProSanteMaj, with action GetSpecialite and table
	/// Specialite_BD.
	/// </summary>
	public class SpecialiteMaj : ObjetMaj {

		public SpecialiteMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "Spécialités";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, Specialite_BD.getCount()));
			Specialite_BD.SaveFromJson(await this.CallWSGenerique("GetSpecialite", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, Specialite_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 1 in getListeMaj: action GetNomContrat into NomContrat_BD, following the ProSanteMaj
	/// steps.
	/// </summary>
	public class NomContratMaj : ObjetMaj {

		public NomContratMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "NomContrat";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, NomContrat_BD.getCount()));
			NomContrat_BD.SaveFromJson(await this.CallWSGenerique("GetNomContrat", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, NomContrat_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 15, the last one run by miseAJour. It sends no P_DATE, and the action it calls is
	/// GetPlageHoraireContact.
	/// </summary>
	public class ParametrageGeneralMaj : ObjetMaj 
	{

		public ParametrageGeneralMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "ParametrageGeneral";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            // Left empty rather than null, which selects the two-argument CallWSGenerique
            // overload; the request carries no parameters.
            Dictionary<string, string> params_ws = new Dictionary<string, string>();
			
            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, ParametrageGeneralBd.GetCount()));
			ParametrageGeneralBd.SaveFromJson(await this.CallWSGenerique("GetPlageHoraireContact", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, ParametrageGeneralBd.GetCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 2 in getListeMaj: action GetContact into Contact_BD.
	/// </summary>
	public class ContactMaj : ObjetMaj {

		public ContactMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "Contact";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, Contact_BD.getCount()));
			Contact_BD.SaveFromJson(await this.CallWSGenerique("GetContact", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, Contact_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 3: action GetObjetContact into ObjetContact_BD, the table NousEcrire reads to fill its
	/// subject picker.
	/// </summary>
	public class ObjetContactMaj : ObjetMaj {

		public ObjetContactMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "ObjetContact";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, ObjetContact_BD.getCount()));
			ObjetContact_BD.SaveFromJson(await this.CallWSGenerique("GetObjetContact", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, ObjetContact_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 4: action GetOrigineSuspension into OrigineSuspension_BD.
	/// </summary>
	public class OrigineSuspensionMaj : ObjetMaj {
		
		public OrigineSuspensionMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "OrigineSuspension";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, OrigineSuspension_BD.getCount()));
			OrigineSuspension_BD.SaveFromJson(await this.CallWSGenerique("GetOrigineSuspension", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, OrigineSuspension_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 5: action GetPopulation into Population_BD.
	/// </summary>
	public class PopulationMaj : ObjetMaj {

		public PopulationMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "Population";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, Population_BD.getCount()));
			Population_BD.SaveFromJson(await this.CallWSGenerique("GetPopulation", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, Population_BD.getCount()));

			terminate();

			return 1;
		}
	}
	
	/// <summary>
	/// Job 6: action GetActe into Acte_BD.
	/// </summary>
	public class ActeMaj : ObjetMaj {

		public ActeMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "Acte";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, Acte_BD.getCount()));
			Acte_BD.SaveFromJson(await this.CallWSGenerique("GetActe", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, Acte_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 7: action GetTypePersonne into TypePersonne_BD.
	/// </summary>
	public class TypePersonneMaj : ObjetMaj 
	{
		public TypePersonneMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "TypePersonne";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, TypePersonne_BD.getCount()));
			TypePersonne_BD.SaveFromJson(await this.CallWSGenerique("GetTypePersonne", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, TypePersonne_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 8: action GetTypeFacturation into TypeFacturation_BD.
	/// </summary>
	public class TypeFacturationMaj : ObjetMaj {

		public TypeFacturationMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "TypeFacturation";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, TypeFacturation_BD.getCount()));
			TypeFacturation_BD.SaveFromJson(await this.CallWSGenerique("GetTypeFacturation", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, TypeFacturation_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 9: action GetVille into Ville_BD.
	/// </summary>
	public class VilleMaj : ObjetMaj {

		public VilleMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "Ville";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, Ville_BD.getCount()));
			Ville_BD.SaveFromJson(await this.CallWSGenerique("GetVille", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, Ville_BD.getCount()));

			terminate();

			return 1;
		}
	}
	

	
	/// <summary>
	/// Job 12: action GetTypeMouvement into TypeMouvement_BD.
	/// </summary>
	public class TypeMouvementMaj : ObjetMaj {

		public TypeMouvementMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "TypeMouvement";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, TypeMouvement_BD.getCount()));
			TypeMouvement_BD.SaveFromJson(await this.CallWSGenerique("GetTypeMouvement", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, TypeMouvement_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 13: action GetTypeContrat into TypeContrat_BD.
	/// </summary>
	public class TypeContratMaj : ObjetMaj {

		public TypeContratMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "TypeContrat";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, TypeContrat_BD.getCount()));
			TypeContrat_BD.SaveFromJson(await this.CallWSGenerique("GetTypeContrat", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, TypeContrat_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 14: action GetSituationFamiliale into SituationFamiliale_BD.
	/// </summary>
	public class SituationFamilialeMaj : ObjetMaj {

		public SituationFamilialeMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "SituationFamiliale";
		}

		public override async System.Threading.Tasks.Task<int> maj() 
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, SituationFamiliale_BD.getCount()));
			SituationFamiliale_BD.SaveFromJson(await this.CallWSGenerique("GetSituationFamiliale", params_ws));
			System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, SituationFamiliale_BD.getCount()));

			terminate();

			return 1;
		}
	}

	/// <summary>
	/// Job 0, the first one run by miseAJour. Unlike the other reference jobs, it goes through
	/// CallWSMetier, so its request takes the is_ws_metier path.
	/// </summary>
	public class ImageMarketingMaj : ObjetMaj
	{
		public ImageMarketingMaj(int id, ObjetMajCallerInterface caller) : base(id, caller)
		{
			this.libelle = "ImageMarketing";
		}

		public override async System.Threading.Tasks.Task<int> maj()
		{
			this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMaj());

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, ImageMarketing_BD.getCount()));
            ImageMarketing_BD.SaveFromJson(await this.CallWSMetier("GetImageMarketing", params_ws));
            System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, ImageMarketing_BD.getCount()));

            terminate();

            return 1;
		}
	}

    /// <summary>
    /// Job 0 of getListeMajUtilisateur. Unlike the reference jobs, it is scoped to one user id.
    /// </summary>
    public class PersonnePrincipaleMaj : ObjetMaj
    {
        /// <summary>
        /// May be null, in which case maj does nothing.
        /// </summary>
        protected string id_utilisateur;

        public PersonnePrincipaleMaj(string id_utilisateur, int id, ObjetMajCallerInterface caller) : base(id, caller)
        {
            this.libelle = "PersonnePrincipale";
            this.id_utilisateur = id_utilisateur;
        }

        public override async System.Threading.Tasks.Task<int> maj() 
        {
            // Returning before RUN is set leaves the status at created and never calls terminate.
            // The caller gets no report for this job, and isTerminated stays false.
            if (this.id_utilisateur == null)
                return 0;
            
            this.status = STATUS_RUNNING;

            Dictionary<string, string> params_ws = new Dictionary<string, string>();
            // The date comes from the per-user lookup for this id, and the id itself is also sent
            // as a parameter.
            params_ws.Add("P_DATE", TerminalUtils.getStringDateDerniereMajUtilisateur(this.id_utilisateur));
            params_ws.Add("id_utilisateur", this.id_utilisateur);

            System.Console.WriteLine(String.Format("Mise à jour : {0} / Avant = {1}", this.libelle, PersonnePrincipale_BD.getCount()));
            // SaveFromJson gets the user id as a second argument alongside the reply, and receives
            // the error JSON when the request fails.
            PersonnePrincipale_BD.SaveFromJson(await this.CallWSGenerique("GetPersonnePrincipale", params_ws), this.id_utilisateur);
            System.Console.WriteLine(String.Format("Mise à jour : {0} / Après = {1}", this.libelle, PersonnePrincipale_BD.getCount()));

            terminate();

            return 1;
        }
    }
}
