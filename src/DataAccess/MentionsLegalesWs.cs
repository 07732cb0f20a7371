/*
 * Calls the remote web service action GetMentionsLegales, sending MentionsLegales.IdCrypte as
 * id_crypte. Push builds the parameter map. MakeWsCallAndGetJson creates a WebService_Solveren for
 * the action, adds the parameters and awaits the reply. It logs URL, action and reply (or "null")
 * to the console and returns the JSON unchecked, so callers must handle a null or error reply.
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
    class MentionsLegales
    {
        public string IdCrypte;
    }
   
    class MentionsLegalesWS
    {
        public static async Task<JsonValue> Push(MentionsLegales obj)
        {

            Dictionary<string, string> parameters = new Dictionary<string, string>() {
                    { "id_crypte", obj.IdCrypte },
                };

            return await MakeWsCallAndGetJson(
                   "GetMentionsLegales", parameters);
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

}
