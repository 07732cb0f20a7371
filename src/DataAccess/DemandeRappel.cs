/*
 * Sends a callback request. Push maps a DemandeRappel onto id_crypte, id_objetcontact, num_appel
 * and heure, and posts them as action SendDemandeRappel through the business web service. It
 * returns the parsed reply, or null when the call failed.
 */
using System;
using System.Json;
using WS_SOLVEREN;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataAccess
{ 
    class DemandeRappel
    {
		public String IdCrypte;
		public String IdObjetcontact;
        public String NumAppel;
		public String PlageHoraire;
    }

 
	internal class DemandeRappelWs
	{
        public static async Task<JsonValue> Push(DemandeRappel obj)
		{
            // PlageHoraire travels under the key heure; a null field is sent as a JSON null value.
            var parameters = new Dictionary<string, string>
            {
                { "id_crypte", obj.IdCrypte },
                { "id_objetcontact", obj.IdObjetcontact },
                { "num_appel", obj.NumAppel },
                { "heure", obj.PlageHoraire },
            };
            return await MakeWsCallAndGetJson ("SendDemandeRappel", parameters);
		}

        protected static async Task<JsonValue> MakeWsCallAndGetJson(string actionWs, Dictionary<string, string> parameters)
		{
            var webserviceCall = new WebService_Solveren(actionWs);
			webserviceCall.AddParams(parameters);
			var jsonDoc = await webserviceCall.InterrogeSolverenWSMetier ();
			Console.WriteLine("URL : " + WebService_Solveren.URL_WEBSERVICE_DRAVERIA_LANSARA_METIER + " / Action : " + actionWs
				+ " / resultat " + (jsonDoc != null ? jsonDoc.ToString() : "null"));
			return jsonDoc;
		}
	}
}
