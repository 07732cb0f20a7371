/*
 * Calls two remote web service actions: VoirDocGarantie with a code_contrat parameter, and
 * SendDocGarantie with code_contrat and email. Each action has its own class, whose Push fills the
 * parameter map from VoirGarantie or SendGarantie and hands it to that class's helper. The helper
 * creates a WebService_Solveren for the action, adds the parameters and awaits the reply. It logs
 * URL, action and reply (or "null") to the console and returns the JSON without checking it for an
 * error.
 */
using System;
using System.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Numerics;

using WS_SOLVEREN;

namespace DataAccess
{
    class Garantie
    {

    }

    class VoirGarantie
    {
        public string CodeContrat;
    }

    class SendGarantie
    {
        public string CodeContrat;
        public string Email;
    }

    class VoirDocGarantieWs
    {
        public static async Task<JsonValue> Push(VoirGarantie obj)
        {

            Dictionary<string, string> parameters = new Dictionary<string, string>() {
                    { "code_contrat", obj.CodeContrat },
                };

            return await MakeWsCallAndGetJson(
                   "VoirDocGarantie", parameters);
        }

        protected static async Task<JsonValue> MakeWsCallAndGetJson(string actionWs, Dictionary<string, string> parameters)
        {
            WebService_Solveren extWS = new WebService_Solveren(actionWs);

            extWS.AddParams(parameters);

            JsonValue retour = await extWS.InterrogeSolverenWSMetier();

            Console.WriteLine("URL : " + WebService_Solveren.URL_WEBSERVICE_DRAVERIA_LANSARA_METIER + " / Action : " + actionWs + " / resultat " + (retour != null ? retour.ToString() : "null"));

            return retour;
        }
    }

    /// <summary>
    /// Follows the same path as VoirDocGarantieWs, but it is static and has its own private copy of
    /// the helper, so a change to one helper does not reach the other.
    /// </summary>
    static class SendDocGarantieWs
    {
        public static async Task<JsonValue> Push(SendGarantie obj)
        {

            // A null CodeContrat or Email is still placed in the map, because a Dictionary accepts
            // null values; nothing here checks them before the call.
            Dictionary<string, string> parameters = new Dictionary<string, string>() {
                    { "code_contrat", obj.CodeContrat },
                    { "email", obj.Email },
                };

            return await MakeWsCallAndGetJson(
                   "SendDocGarantie", parameters);
        }

        private static async Task<JsonValue> MakeWsCallAndGetJson(string actionWs, Dictionary<string, string> parameters)
        {
            WebService_Solveren extWS = new WebService_Solveren(actionWs);

            extWS.AddParams(parameters);

            JsonValue retour = await extWS.InterrogeSolverenWSMetier();

            Console.WriteLine("URL : " + WebService_Solveren.URL_WEBSERVICE_DRAVERIA_LANSARA_METIER + " / Action : " + actionWs + " / resultat " + (retour != null ? retour.ToString() : "null"));

            return retour;
        }
    }
}
