/*
 * Calls the remote business web service for attestations. Push on VoirAttestationWs or
 * SendAttestationWs turns the request object into named string parameters and hands them to a
 * private helper. The helper builds a WebService_Solveren request for the action, posts it through
 * InterrogeSolverenWSMetier, writes the URL, action and reply to the console, and returns the
 * parsed JSON. The caller gets null when the call failed, because the web service class returns
 * null on any non-OK status or exception.
 */
using System; 
using System.Json;
using WS_SOLVEREN;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataAccess
{ 
    class Attestation
    {
    }

    class VoirAttestation
    {
		public String IdCrypte;
		public String IdAdhesion; 
        public String Action;
    }

	class SendAttestation
	{
		public String IdCrypte;
		public String IdAdhesion;
		public String Email;
        public String Action;
	}
 

	internal static class VoirAttestationWs
	{
        public static async Task<JsonValue> Push(VoirAttestation obj)
		{
            // Action must not be null, since Equals is called on it. The comparison is exact and
            // case-sensitive, so "La Métropole" gives is_metropole "1" and "la métropole" gives
            // "0".
            var parameters = new Dictionary<string, string>
            {
                { "id_crypte", obj.IdCrypte },
                { "id_adhesion", obj.IdAdhesion },
                { "is_metropole", ( obj.Action.Equals("La Métropole") ? "1" : "0" ) },
            };
            return await MakeWsCallAndGetJson ("VoirAttestation", parameters);
		}

        private static async Task<JsonValue> MakeWsCallAndGetJson(string actionWs, Dictionary<string, string> parameters)
		{
            var webserviceCall = new WebService_Solveren(actionWs);
			webserviceCall.AddParams(parameters);
			var jsonDoc = await webserviceCall.InterrogeSolverenWSMetier ();
			Console.WriteLine("URL : " + WebService_Solveren.URL_WEBSERVICE_DRAVERIA_LANSARA_METIER + " / Action : " + actionWs
				+ " / resultat " + (jsonDoc != null ? jsonDoc.ToString() : "null"));
			return jsonDoc;
		}


	}


	internal static class SendAttestationWs
	{
        public static async Task<JsonValue> Push(SendAttestation obj)
		{
            // Same mapping as the view request, with the email added; Action again must not be
            // null.
            var parameters = new Dictionary<string, string>
            {
                { "id_crypte", obj.IdCrypte },
                { "id_adhesion", obj.IdAdhesion },
                { "email", obj.Email },
                { "is_metropole", ( obj.Action.Equals("La Métropole") ? "1" : "0" ) },
            };
            return await MakeWsCallAndGetJson ("SendAttestation", parameters);
		}

        private static async Task<JsonValue> MakeWsCallAndGetJson(string actionWs, Dictionary<string, string> parameters)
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
