/*
 * Signs a member in against the web service. assignEmailOrNumadherent decides whether one typed
 * value is an email or a membership number and fills the matching field of a Connexion. connect
 * sends both fields and the password as action DOConnexion. On a reply that is not an error, it
 * stores the returned id_utilisateur as the current user through TerminalRepo.
 */
using System.Text.RegularExpressions;
using System.Json; 
using System.Security.Cryptography; 
using System;
using WS_SOLVEREN;
using System.Collections.Generic;
using lansara;
using System.Threading.Tasks;

namespace DataAccess
{ 
	public class Connexion
	{ 
        public string email; 
		public string numAdherent;
		public string password;
	}

	internal class Connexion_WS
	{ 
		/// <summary>
		/// The pattern needs at least one character, an @, and at least one more character. So
		/// "@.fr" and "mbl@" become membership numbers, while "test@example@com" counts as an
		/// email. The regex runs before the null check, so a null value throws even when co is
		/// null.
		/// </summary>
		public static Connexion assignEmailOrNumadherent(Connexion co, string champMystere)
		{
			// vérification de mail format x@y
			Regex rx = new Regex(@"^.+\@.+$", RegexOptions.IgnoreCase);
			MatchCollection matches = rx.Matches(champMystere);   
			if (co == null)
			{
				return null;
			}

            if (matches.Count == 1)
			{
				co.email = champMystere;
			} 
			else 
			{
				co.numAdherent = champMystere;
			}
			return co;
		}

		public static void test()
		{
			// pas @
			assignEmailOrNumadherent (null, @"");
			// pas @
			assignEmailOrNumadherent (null, @"'é_çàhà&àn_&f");
            // pas @ but
			assignEmailOrNumadherent (null, @"@.fr");
			// pas x ni y ni z
			assignEmailOrNumadherent (null, @"mbl@");
			// bon email
			assignEmailOrNumadherent (null, @"test@example.com");
			// deux @
			assignEmailOrNumadherent (null, @"test@example@com");
			// pas @
			assignEmailOrNumadherent (null, @"test.example.com");
		}

		public static async Task<bool> connect(Connexion obj)
		{
            var parameters = new Dictionary<string, string>();
            // Both keys are always sent, with an empty string in place of a null or empty value.
            parameters.Add("numAdherent",  (string.IsNullOrEmpty(obj.numAdherent)? "":obj.numAdherent));
            parameters.Add("email",        (string.IsNullOrEmpty(obj.email      )? "":obj.email));
            parameters.Add("password",     obj.password);
         
			JsonValue jsonDoc = await makeWSCallAndGetJson ("DOConnexion", parameters);
			// Covers both a failed call, which gives a null reply, and a reply whose status is
			// "error".
			if (WebService_Solveren.isOnError(jsonDoc))
			{
				return false;
			}
            System.Console.WriteLine(jsonDoc.ToString());
            if(jsonDoc.ContainsKey("id_utilisateur")) {
                TerminalRepo.setUtilisateurCourant((string)jsonDoc["id_utilisateur"]); 
            }
  
			return true;
		}

        protected static async Task<JsonValue> makeWSCallAndGetJson(String ActionWS, Dictionary<string, string> parameters)
		{
			WebService_Solveren webserviceCall = new WebService_Solveren (ActionWS);
			webserviceCall.AddParams (parameters);
			JsonValue jsonDoc = await webserviceCall.InterrogeSolverenWSMetier ();
			Console.WriteLine ("URL : " + WebService_Solveren.URL_WEBSERVICE_DRAVERIA_LANSARA_METIER + " / Action : " + ActionWS + " / resultat " + ( jsonDoc != null ? jsonDoc.ToString():"null"));
			return jsonDoc;
		}
	}
}
