/*
 * Builds and posts JSON requests to the remote member web service, and holds helpers that parse
 * the strings it returns. A request object is made per action and parameters are added to it.
 * InterrogeSolverenWS then posts them nested in a "params" array to callWS, while
 * InterrogeSolverenWSMetier flattens them into the top-level object for callWScrc. Each outcome
 * sets the terminal's ModeDeconnecte flag: false on HTTP OK, true on any other status or on an
 * exception, where null is returned.
 */
using System;
using Newtonsoft.Json;
using System.Json;  
using System.Text;
using System.Globalization;
using RestSharp;
using System.Collections.Generic;

namespace WS_SOLVEREN
{
	public class WebService_Solveren
	{
		/// <summary>
		/// Static fields initialize in textual order, so both derived URLs see the resolved base
		/// address.
		/// </summary>
		private static string URL_WEBSERVICE_DRAVERIA_LANSARA = Environment.GetEnvironmentVariable("LANSARA_WS_URL") ?? "https://adherents.example/Adherent";
		public static string URL_WEBSERVICE_DRAVERIA_LANSARA_CLASSIQUE = URL_WEBSERVICE_DRAVERIA_LANSARA + "/callWS";
		public static string URL_WEBSERVICE_DRAVERIA_LANSARA_METIER    = URL_WEBSERVICE_DRAVERIA_LANSARA + "/callWScrc";


		//Mes variables 
		private string login;
		private string password;

		//Variables de l'objet
		private string action { get; set; }  
		private List<ParamWebService_Solveren> ListParam;

		public WebService_Solveren (String p_action)
		{
			action = p_action;
			login = "LOGIN_PLACEHOLDER";
			password = "PASSWORD_PLACEHOLDER";
			ListParam = new List<ParamWebService_Solveren> ();
		}

		public void AddParams(Dictionary<string, string> parameters)
		{
			foreach (KeyValuePair<string, string> param in parameters)
			{
				AddParam (param.Key, param.Value);
			}
		}

		public void AddParam(String p_id, String p_value)
		{
			ListParam.Add( new ParamWebService_Solveren {
				id = p_id,
				value = p_value
			});
		}

		/// <summary>
		/// Example: with action X and one parameter email=a, the result is
		/// {"login":…,"pass":…,"action":"X","params":[{"id":"email","value":"a"}]}.
		/// </summary>
		private String getJsonParamsIntoOneVar()
		{
			String listparam_json = JsonConvert.SerializeObject (ListParam, Formatting.None);
			return "{\"login\":\"" + login + "\",\"pass\":\"" + password + "\",\"action\":\"" + action + "\",\"params\":" + listparam_json + "}";
		}

		/// <summary>
		/// An array, or any object without status "error", counts as success.
		/// </summary>
		public static Boolean isOnError(JsonValue json)
		{	
			return ( 
				( (json == null)
		         || ( (json.JsonType == JsonType.Object) 
		             && json.ContainsKey ("status") 
		             && ((string) json ["status"] == "error")
			         )
			    )
				);   
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException on a repeated key, so a parameter named login,
		/// pass or action, or the same name added twice, throws. action is left out only when it is
		/// the empty string.
		/// </summary>
		private String getJsonParamsAllFlat()
		{
			Dictionary<String, String> dict_param = new Dictionary<String, String> ();
			dict_param.Add("login", login);
			dict_param.Add("pass", password);
			if(action!="")
			{
				dict_param.Add("action", action);
			} 
			foreach (ParamWebService_Solveren paramWebService in ListParam) 
			{
				dict_param.Add(
					paramWebService.id, paramWebService.value
				);
			} 

			Console.WriteLine ("MON PETIT TEST : " + dict_param.Count);
			return JsonConvert.SerializeObject (dict_param);
		}

		public async System.Threading.Tasks.Task<JsonValue> InterrogeSolverenWS()
		{
			return await InterrogeSolverenWS (URL_WEBSERVICE_DRAVERIA_LANSARA_CLASSIQUE, true, "callWS");
		}

		public async System.Threading.Tasks.Task<JsonValue> InterrogeSolverenWSMetier()
		{
			return await InterrogeSolverenWS (URL_WEBSERVICE_DRAVERIA_LANSARA_METIER, false, "callWScrc");
		}

		private async System.Threading.Tasks.Task<JsonValue> InterrogeSolverenWS(String baseurl, bool params_in_var, string serviceName)
		{   
			// Récupération des paramètres de la requête
			String json_Post; 
			if (params_in_var) 
			{
				json_Post = getJsonParamsIntoOneVar();
			} else 
			{
				json_Post = getJsonParamsAllFlat();
			}


			JsonValue jsonDoc = null;
			try {
				// The client targets the base address and serviceName is appended as the resource;
				// baseurl only appears in the logs.
				RestSharp.RestClient restClient = new RestSharp.RestClient (URL_WEBSERVICE_DRAVERIA_LANSARA);
				restClient.Encoding = System.Text.Encoding.UTF8;
				RestSharp.RestRequest restRequest = new RestSharp.RestRequest (serviceName, RestSharp.Method.POST);
				restRequest.RequestFormat = RestSharp.DataFormat.Json;
				// Milliseconds: 1,000,000 ms is about 16.7 minutes.
				restRequest.Timeout = 1000000;
				restRequest.AddHeader ("Content-type", "application/json");
				// The JSON text is parsed back into an object so that AddJsonBody can serialize it
				// as the body.
				object jsonpost = RestSharp.SimpleJson.DeserializeObject (json_Post);
				restRequest.AddJsonBody (jsonpost);
				RestSharp.IRestResponse restResponse = restClient.Execute (restRequest);
				// Only status 200 reads "OK"; any other code, such as 201 Created, takes the
				// failure path.
				if (restResponse.StatusCode.ToString () == "OK") {
					jsonDoc = await System.Threading.Tasks.Task.Run (() => {
						// A body that is not valid JSON throws here and lands in the catch, which
						// returns null and marks the terminal disconnected despite the HTTP
						// success.
						return JsonValue.Parse (restResponse.Content);
					});
					Console.WriteLine ("Passage en mode connecté");
					DataAccess.TerminalUtils.getTerminal ().ModeDeconnecte = false;
					return jsonDoc;
				} else {
					Console.WriteLine ("erreur dans la requête");
					Console.WriteLine ("Requête : " + baseurl + " / " + action);
					Console.WriteLine (restResponse.StatusDescription);
					Console.WriteLine (restResponse.ErrorMessage);
					Console.WriteLine ("Passage en mode déconnecté");
					DataAccess.TerminalUtils.getTerminal ().ModeDeconnecte = true;
					return null; 
				}
			}
			catch (System.Exception ex) 
			{
				Console.WriteLine ("erreur dans la requête");
				Console.WriteLine ("Requête : " + baseurl + " / " + action);  
				if (jsonDoc != null) 
				{
					Console.WriteLine ("Résultat : " + jsonDoc);     
				} 
				Console.WriteLine (ex);
				Console.WriteLine ("Passage en mode déconnecté");
				DataAccess.TerminalUtils.getTerminal ().ModeDeconnecte = true;
				return null; 
			}

		}
		public static DateTime? StringToDateTime(string str)
		{
			// null gives null; text not in exactly this format throws FormatException.
			return str == null ? null : new DateTime?(DateTime.ParseExact(str, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
		}
		public static DateTime? StringToDate(string str)
		{
			return str == null ? null : new DateTime?(DateTime.ParseExact(str, "yyyy-MM-dd", CultureInfo.InvariantCulture));
		}

		public static double StringToDouble(string str)
		{
			double result = 0;
			if (string.IsNullOrEmpty(str))
			{
				return result;
			}

			// TryParse leaves 0 on failure. Only a decimal point is allowed, so "3.25" gives 3.25
			// but "-1.5" or "1,000" gives 0.
			Double.TryParse(str, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
			return result;
		}
		public static int StringToInt(string str)
		{
			int result = 0;
			if (string.IsNullOrEmpty(str))
			{
				return result;
			}

			// With AllowDecimalPoint, "12.0" gives 12, while "12.5" and "-3" give 0.
			Int32.TryParse(str, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result);
			return result;
		}
		public static bool StringToBoolean(string str)
		{
			if (string.IsNullOrEmpty(str)) 
			{
				return false;
			}

			// Only the exact text "1" is true; "true" or "2" give false.
			return str == "1";
		}
	}
}
