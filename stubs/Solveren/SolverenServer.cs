// Stands in for the mutual's web service (Solveren, {base}/callWS and {base}/callWScrc), served on 127.0.0.1 from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Solveren
{
    public static partial class SolverenServer
    {
        const string FormatDate = "yyyy-MM-dd HH:mm:ss";
        static readonly object verrou = new object();
        static HttpListener ecoute;
        static string urlBase;
        static JObject donnees;

        /// <summary>The mails the service would have sent, one line each: "To: ... | Subject: ... | ...".</summary>
        public static List<string> Mails { get; } = new List<string>();

        /// <summary>Starts listening on 127.0.0.1 (port 0: a free port) with a fresh copy of data.json; returns the base URL.</summary>
        public static string Start(int port = 0)
        {
            lock (verrou)
            {
                if (ecoute != null) return urlBase;
                donnees = Charger(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
                lock (Mails) Mails.Clear();
                for (int essai = 1; ; essai++)
                {
                    int p = port != 0 ? port : PortLibre();
                    var l = new HttpListener();
                    l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                    try { l.Start(); }
                    catch (HttpListenerException) when (port == 0 && essai < 5) { continue; }
                    ecoute = l;
                    urlBase = "http://127.0.0.1:" + p + "/Adherent";
                    break;
                }
                new Thread(Boucle) { IsBackground = true, Name = "Solveren" }.Start(ecoute);
                return urlBase;
            }
        }

        public static void Stop()
        {
            lock (verrou)
            {
                ecoute?.Close();
                ecoute = null;
                urlBase = null;
            }
        }

        static int PortLibre()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        static void Boucle(object o)
        {
            var l = (HttpListener)o;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Traiter(ctx));
            }
        }

        static void Traiter(HttpListenerContext ctx)
        {
            int code = 200;
            JToken reponse;
            try
            {
                string chemin = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                bool classique = chemin == "/Adherent/callWS", metier = chemin == "/Adherent/callWScrc";
                if (ctx.Request.HttpMethod != "POST" || !(classique || metier))
                {
                    code = 404;
                    reponse = Erreur("Service inconnu : " + ctx.Request.HttpMethod + " " + chemin);
                }
                else
                {
                    string corps;
                    using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) corps = r.ReadToEnd();
                    reponse = Repondre(Lire(corps) as JObject ?? new JObject(), classique);
                }
            }
            catch (JsonException e) { code = 400; reponse = Erreur("Requête illisible : " + e.Message); }
            catch (Exception e) { code = 500; reponse = Erreur(e.GetType().Name + " : " + e.Message); }
            byte[] octets = new UTF8Encoding(false).GetBytes(reponse.ToString(Formatting.None));
            try
            {
                ctx.Response.StatusCode = code;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = octets.Length;
                ctx.Response.OutputStream.Write(octets, 0, octets.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        /// <summary>Reads JSON leaving dates as the strings they are.</summary>
        static JToken Lire(string json)
        {
            using (var r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(r);
        }

        /// <summary>Loads the data file; "J-40" / "J-40 08:00:00" stand for dates counted in days from today.</summary>
        static JObject Charger(string json)
        {
            var racine = (JObject)Lire(json);
            var relative = new Regex(@"^J([+-]\d+)( \d\d:\d\d:\d\d)?$");
            foreach (var v in racine.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var m = relative.Match((string)v.Value);
                if (m.Success)
                    v.Value = DateTime.Today.AddDays(int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + m.Groups[2].Value;
            }
            return racine;
        }

        static JToken Repondre(JObject requete, bool classique)
        {
            var service = (JObject)donnees["service"];
            if ((string)requete["login"] != (string)service["login"] || (string)requete["pass"] != (string)service["pass"])
                return Erreur("Accès au service refusé : identifiant ou mot de passe du service incorrect.");
            string action = (string)requete["action"] ?? "";
            var p = new Dictionary<string, string>();
            if (classique)
            {
                foreach (var x in requete["params"] as JArray ?? new JArray())
                    p[(string)x["id"] ?? ""] = (string)(x["value"] as JValue);
            }
            else
            {
                foreach (var kv in requete)
                    if (kv.Key != "login" && kv.Key != "pass" && kv.Key != "action") p[kv.Key] = (string)(kv.Value as JValue);
            }
            lock (verrou)
            {
                return classique ? Classique(action, p) : Metier(action, p);
            }
        }

        static JToken Classique(string action, Dictionary<string, string> p)
        {
            string pdate = Param(p, "P_DATE");
            if (!string.IsNullOrEmpty(pdate) && !DateTime.TryParseExact(pdate, FormatDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                return Erreur("P_DATE doit être au format " + FormatDate + " : " + pdate);
            if (action == "GetDateMajParam")
                return MaxDateModif(((JObject)donnees["tables"]).Properties().SelectMany(t => t.Value.Children<JObject>()).Concat(donnees["image_marketing"].Children<JObject>()));
            if (donnees["tables"][action] is JArray table)
                return Apres(table.Children<JObject>(), pdate);
            if (action != "GetDateMajMetier" && !Membres.ContainsKey(action))
                return Erreur("Action inconnue : " + action);
            var a = ParId(Param(p, "id_utilisateur"));
            if (a == null)
                return Erreur("Utilisateur inconnu : " + Param(p, "id_utilisateur"));
            if (action == "GetDateMajMetier")
                return MaxDateModif(Membres.Values.SelectMany(f => f(a)));
            return Apres(Membres[action](a), pdate);
        }

        /// <summary>A member's rows per action, as the app's parsers read them, with the joins the service makes.</summary>
        static readonly Dictionary<string, Func<JObject, IEnumerable<JObject>>> Membres = new Dictionary<string, Func<JObject, IEnumerable<JObject>>>
        {
            ["GetPersonnePrincipale"] = a => new[] { Ligne(a, a["personne"]) },
            ["GetNewMessages"] = a => Lignes(a, "messages"),
            ["GetListeContrats"] = a => Lignes(a, "contrats").Select(c => Avec(c, "id_crypte", a["id_utilisateur"])),
            ["GetRemboursements"] = a => Lignes(a, "remboursements").Select(r =>
            {
                var details = ((JArray)r["details"]).Children<JObject>().ToList();
                r.Remove("details");
                r["rc_total"] = Math.Round(details.Sum(d => (double)d["rc"]), 2);
                r["montant_paye"] = Math.Round(details.Sum(d => (double)d["montant_paye"]), 2);
                return r;
            }),
            ["GetDetailRemboursement"] = a => a["remboursements"].Children<JObject>().SelectMany(r => r["details"].Children<JObject>().Select(d =>
            {
                var l = Ligne(a, d);
                var personne = Trouver(a["famille"], "id_personne", l["id_personne"]);
                l.Remove("id_personne");
                l["remboursement_id_remboursement"] = (string)r["id_remboursement"];
                l["nom_beneficiaire"] = personne["nom"];
                l["prenom_beneficiaire"] = personne["prenom"];
                l["libelle_acte"] = Trouver(Table("GetActe"), "id_acte", l["acte_id_acte"])["libelle"];
                l["date_modif"] = r["date_modif"];
                return l;
            })),
            ["GetReglements"] = a => Lignes(a, "reglements").Select(r =>
                Avec(r, "libelle_typemouvement", Trouver(Table("GetTypeMouvement"), "id_typemouvement", r["id_typemouvement"])["libelle"])),
            ["GetBeneficiaires"] = a => Lignes(a, "beneficiaires").Select(b =>
            {
                var personne = Trouver(a["famille"], "id_personne", b["personne_id_personne"]);
                var contrat = Trouver(a["contrats"], "id_adhesion", b["id_adhesion"]);
                b["nom"] = personne["nom"];
                b["prenom"] = personne["prenom"];
                b["libelle"] = Trouver(Table("GetTypePersonne"), "code", b["code"])["libelle"];
                b["population_id_population"] = contrat["population_id_population"];
                b["enveloppe_id_enveloppe"] = contrat["enveloppe_id_enveloppe"];
                return b;
            }),
            ["GetCompositionFamiliale"] = a => Lignes(a, "famille").Select(f =>
                Avec(f, "libelle_typepersonne", Trouver(Table("GetTypePersonne"), "id_typepersonne", f["id_typepersonne"])["libelle"])),
        };

        static JObject Ligne(JObject a, JToken ligne) => Avec((JObject)ligne.DeepClone(), "id_utilisateur", a["id_utilisateur"]);

        static IEnumerable<JObject> Lignes(JObject a, string cle) => a[cle].Children<JObject>().Select(l => Ligne(a, l)).ToList();

        static JObject Avec(JObject o, string cle, JToken valeur)
        {
            o[cle] = valeur?.DeepClone();
            return o;
        }

        static JArray Table(string action) => (JArray)donnees["tables"][action];

        static JObject Trouver(JToken lignes, string cle, JToken valeur) =>
            lignes.Children<JObject>().FirstOrDefault(l => l[cle] is JValue v && valeur is JValue w && Convert.ToString(v.Value, CultureInfo.InvariantCulture) == Convert.ToString(w.Value, CultureInfo.InvariantCulture));

        /// <summary>The rows modified after P_DATE (all of them without P_DATE).</summary>
        static JArray Apres(IEnumerable<JObject> lignes, string pdate) =>
            new JArray(lignes.Where(l => string.IsNullOrEmpty(pdate) || string.CompareOrdinal((string)l["date_modif"], pdate) > 0).Select(l => l.DeepClone()));

        static JArray MaxDateModif(IEnumerable<JObject> lignes) =>
            new JArray(new JObject { ["max(date_modif)"] = lignes.Select(l => (string)l["date_modif"]).Max(StringComparer.Ordinal) });

        static JObject ParId(string id) => donnees["adherents"].Children<JObject>().FirstOrDefault(a => id != null && (string)a["id_utilisateur"] == id);

        static JObject ParNumero(string numero) => donnees["adherents"].Children<JObject>().FirstOrDefault(a => numero != null && (string)a["personne"]["numparticipant"] == numero.Trim());

        static JObject ParEmail(string email) => donnees["adherents"].Children<JObject>().FirstOrDefault(a =>
            a["compte"] is JObject c && email != null && string.Equals((string)c["email"], email.Trim(), StringComparison.OrdinalIgnoreCase));

        static string Param(Dictionary<string, string> p, string cle) => p.TryGetValue(cle, out var v) ? v : null;

        static JObject Erreur(string message) => new JObject { ["status"] = "error", ["message"] = message };

        static JObject Ok(string message) => new JObject { ["status"] = "ok", ["message"] = message };
    }
}
