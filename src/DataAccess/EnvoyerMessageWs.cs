/*
 * Sends a message through the remote web service action SendMessage. Push maps the three fields of
 * EnvoyerMessage to the id_crypte, id_objetcontact and message parameters. MakeWsCallAndGetJson
 * creates a WebService_Solveren for the action, adds them and awaits the reply. It logs URL,
 * action and reply to the console and returns the JSON unchecked; a null reply is logged as "null"
 * and returned as null.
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
    class EnvoyerMessage
    {
        public string IdCrypte;
        public string IdObjetcontact;
        public string Message;
    }

  
    class EnvoyerMessageWs
    {
        public static async Task<JsonValue> Push(EnvoyerMessage obj)
        {

            Dictionary<string, string> parameters = new Dictionary<string, string>() {
                    { "id_crypte", obj.IdCrypte },
                    { "id_objetcontact", obj.IdObjetcontact },
                    { "message", obj.Message },
                };

            return await MakeWsCallAndGetJson(
                   "SendMessage", parameters);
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
