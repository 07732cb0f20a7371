// Stands in for the mutual's web service: the business actions of {base}/callWScrc (accounts, mails, certificates, guarantee documents).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Solveren
{
    public static partial class SolverenServer
    {
        static JToken Metier(string action, Dictionary<string, string> p)
        {
            string P(string cle) => Param(p, cle);
            JObject a;
            switch (action)
            {
                case "GetImageMarketing":
                    var image = donnees["image_marketing"].Children<JObject>()
                        .Where(i => string.CompareOrdinal((string)i["date_publication"], DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) <= 0)
                        .OrderByDescending(i => (string)i["date_publication"], StringComparer.Ordinal).FirstOrDefault();
                    if (image == null || (!string.IsNullOrEmpty(P("P_DATE")) && string.CompareOrdinal((string)image["date_modif"], P("P_DATE")) <= 0))
                        return Erreur("Aucune nouvelle image marketing depuis le " + P("P_DATE") + ".");
                    return image.DeepClone();

                case "DOConnexion":
                    a = !string.IsNullOrEmpty(P("email")) ? ParEmail(P("email")) : ParNumero(P("numAdherent"));
                    if (!(a?["compte"] is JObject compte) || (string)compte["password"] != P("password"))
                        return Erreur("Identifiants incorrects.");
                    if (!(bool)compte["actif"])
                        return Erreur("Votre compte n'est pas encore activé : utilisez le lien reçu par e-mail.");
                    return new JObject { ["status"] = "ok", ["message"] = "Connexion réussie.", ["id_utilisateur"] = a["id_utilisateur"] };

                case "DOInscription":
                    a = ParNumero(P("numAdherent"));
                    if (a == null) return Erreur("Numéro d'adhérent inconnu : " + P("numAdherent") + ".");
                    if (!string.Equals(P("nom")?.Trim(), (string)a["personne"]["nom"], StringComparison.OrdinalIgnoreCase) || P("dateNaissance") != (string)a["personne"]["date_naissance"])
                        return Erreur("Le nom ou la date de naissance ne correspond pas à l'adhérent n° " + P("numAdherent") + ".");
                    if (a["compte"] is JObject) return Erreur("Un compte existe déjà pour ce numéro d'adhérent.");
                    if (!EmailValide(P("email"))) return Erreur("Adresse e-mail invalide.");
                    if (ParEmail(P("email")) != null) return Erreur("L'adresse e-mail " + P("email") + " est déjà utilisée par un autre compte.");
                    if (string.IsNullOrEmpty(P("password1")) || P("password1") != P("password2")) return Erreur("Les deux mots de passe saisis sont différents.");
                    a["compte"] = new JObject
                    {
                        ["email"] = P("email").Trim(), ["password"] = P("password1"), ["actif"] = false, ["telephone"] = P("numTelephone"),
                        ["optinZALTAZO"] = P("optinZALTAZO"), ["optinGroupeLANSARACourtage"] = P("optinGroupeLANSARACourtage")
                    };
                    Mail(P("email").Trim(), "Activation de votre compte LANSARA", "Bonjour " + Nom(a) + ", activez votre compte : " + urlBase + "/activation?id=" + a["id_utilisateur"]);
                    return Ok("Votre compte a été créé. Un e-mail d'activation a été envoyé à " + P("email").Trim() + ".");

                case "ForgotPassword":
                    a = ParEmail(P("email"));
                    if (a == null) return Erreur("Aucun compte n'est associé à l'adresse e-mail " + P("email") + ".");
                    Mail(Email(a), "Réinitialisation de votre mot de passe", "Bonjour " + Nom(a) + ", choisissez un nouveau mot de passe : " + urlBase + "/motdepasse?id=" + a["id_utilisateur"]);
                    return Ok("Un e-mail pour réinitialiser votre mot de passe a été envoyé à " + Email(a) + ".");

                case "ChangePassword":
                    a = Membre(P("id_crypte"));
                    if (a == null) return Erreur("Utilisateur inconnu.");
                    Mail(Email(a), "Modification de votre mot de passe", "Bonjour " + Nom(a) + ", modifiez votre mot de passe : " + urlBase + "/motdepasse?id=" + a["id_utilisateur"]);
                    return Ok("Un e-mail contenant un lien pour modifier votre mot de passe a été envoyé à " + Email(a) + ".");

                case "SendMessage":
                case "SendDemandeRappel":
                    a = Membre(P("id_crypte"));
                    if (a == null) return Erreur("Utilisateur inconnu.");
                    var objet = Trouver(Table("GetObjetContact"), "id_objetcontact", P("id_objetcontact"));
                    if (objet == null) return Erreur("Objet de la demande inconnu.");
                    var contact = Trouver(Table("GetContact"), "id_contact", objet["contact_id_contact"]);
                    string de = Nom(a) + " (adhérent n° " + a["personne"]["numparticipant"] + ", " + Email(a) + ")";
                    if (action == "SendMessage")
                    {
                        if (string.IsNullOrWhiteSpace(P("message"))) return Erreur("Le message est vide.");
                        if (P("message").Length > 500) return Erreur("Le message dépasse 500 caractères.");
                        Mail((string)contact["email"], (string)objet["objet"], "Message de " + de + " : " + P("message"));
                        return Ok("Votre message a été transmis au " + contact["nom"] + ".");
                    }
                    var plages = Table("GetPlageHoraireContact").Children<JObject>().Where(l => (string)l["code"] == "LISTE_PLAGE_HORAIRE_CONTACT_TELEPHONIQUE")
                        .SelectMany(l => Regex.Split((string)l["valeur"], @"\s+"));
                    if (string.IsNullOrWhiteSpace(P("num_appel"))) return Erreur("Le numéro à rappeler est obligatoire.");
                    if (!plages.Contains(P("heure"))) return Erreur("Créneau de rappel inconnu : " + P("heure") + ".");
                    Mail((string)contact["email"], "Demande de rappel : " + objet["objet"], "Rappeler " + de + " au " + P("num_appel") + ", créneau " + P("heure") + ".");
                    return Ok("Votre demande de rappel est enregistrée : le " + contact["nom"] + " vous rappellera au " + P("num_appel") + " (" + P("heure") + ").");

                case "VoirAttestation":
                case "SendAttestation":
                    a = Membre(P("id_crypte"));
                    if (a == null) return Erreur("Utilisateur inconnu.");
                    var contrat = a["contrats"].Children<JObject>().FirstOrDefault(c => (string)c["id_adhesion"] == P("id_adhesion") && (string)c["inactif"] != "1");
                    if (contrat == null) return Erreur("Aucun contrat en cours n° " + P("id_adhesion") + " pour cet adhérent.");
                    string fichier = "attestation_" + a["personne"]["numparticipant"] + "_" + contrat["id_adhesion"] + ".pdf";
                    string pdf = Attestation(a, contrat, P("is_metropole") == "1");
                    if (action == "VoirAttestation")
                        return new JObject { ["status"] = "ok", ["filename"] = fichier, ["pdf_base64"] = pdf, ["url"] = urlBase + "/documents/attestations/" + fichier };
                    if (!EmailValide(P("email"))) return Erreur("Adresse e-mail invalide.");
                    Mail(P("email").Trim(), "Votre attestation d'adhésion LANSARA", "Pièce jointe " + fichier + " (" + Convert.FromBase64String(pdf).Length + " octets) pour " + Nom(a) + ".");
                    return Ok("L'attestation a été envoyée à " + P("email").Trim() + ".");

                case "VoirDocGarantie":
                case "SendDocGarantie":
                    var nomContrat = Trouver(Table("GetNomContrat"), "code", P("code_contrat"));
                    if (nomContrat == null) return Erreur("Contrat inconnu : " + P("code_contrat") + ".");
                    var lignes = donnees["garanties"][P("code_contrat")] as JArray;
                    string nomFichier = "garanties_" + P("code_contrat") + ".pdf";
                    string doc = lignes == null ? "" : Pdf(lignes.Select(l => (string)l).ToList());
                    if (action == "VoirDocGarantie")
                        return new JObject { ["status"] = "ok", ["url"] = urlBase + "/documents/garanties", ["filename"] = nomFichier, ["pdf"] = doc };
                    if (doc == "") return Erreur("Le tableau des garanties du contrat " + nomContrat["libelle"] + " n'est pas encore disponible.");
                    if (!EmailValide(P("email"))) return Erreur("Adresse e-mail invalide.");
                    Mail(P("email").Trim(), "Vos garanties " + nomContrat["libelle"], "Pièce jointe " + nomFichier + " (" + Convert.FromBase64String(doc).Length + " octets).");
                    return Ok("Le tableau des garanties a été envoyé à " + P("email").Trim() + ".");

                case "GetMentionsLegales":
                    return new JObject { ["status"] = "ok", ["html"] = donnees["mentions_legales"] };
            }
            return Erreur("Action inconnue : " + action);
        }

        /// <summary>A member with an account (the pages that send id_crypte are those of a signed-in member).</summary>
        static JObject Membre(string id) => ParId(id)?["compte"] is JObject ? ParId(id) : null;

        static string Email(JObject a) => (string)a["compte"]["email"];

        static string Nom(JObject a) => a["personne"]["prenom"] + " " + a["personne"]["nom"];

        static bool EmailValide(string email) => email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        static void Mail(string destinataire, string sujet, string corps)
        {
            lock (Mails) Mails.Add("To: " + destinataire + " | Subject: " + sujet + " | " + corps.Replace('\n', ' '));
        }

        /// <summary>The member's certificate for one contract, as a PDF in base64.</summary>
        static string Attestation(JObject a, JObject contrat, bool metropole)
        {
            var pers = a["personne"];
            var nomContrat = Trouver(Table("GetNomContrat"), "id_nomcontrat", contrat["nomcontrat_id_nomcontrat"]);
            string Jour(JToken d) => DateTime.ParseExact((string)d, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            var lignes = new List<string>
            {
                "Attestation d'adhésion",
                "Mutuelle LANSARA - centre de gestion " + (metropole ? "de La Métropole" : "de La Réunion"),
                "",
                "La Mutuelle LANSARA atteste que " + ((string)pers["sexe"] == "F" ? "Madame " : "Monsieur ") + pers["prenom"] + " " + pers["nom"] +
                    ", né(e) le " + Jour(pers["date_naissance"]) + ", adhérent(e) n° " + pers["numparticipant"] + ", est garanti(e) par le contrat " +
                    nomContrat["libelle"] + " (" + nomContrat["code"] + "), adhésion n° " + contrat["id_adhesion"] + ", depuis le " + Jour(contrat["date_debut_contrat"]) +
                    (contrat["date_fin_contrat"] != null ? " et jusqu'au " + Jour(contrat["date_fin_contrat"]) : "") + ".",
                "Population : " + Trouver(Table("GetPopulation"), "id_population", contrat["population_id_population"])["libelle"],
                "",
                "Bénéficiaires couverts :"
            };
            lignes.AddRange(Membres["GetBeneficiaires"](a).Where(b => (string)b["id_adhesion"] == (string)contrat["id_adhesion"])
                .Select(b => "- " + b["prenom"] + " " + b["nom"] + " (" + b["libelle"] + ")"));
            lignes.Add("");
            lignes.Add("Fait le " + DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + ", pour servir et valoir ce que de droit.");
            return Pdf(lignes);
        }

        /// <summary>A one-page PDF (Helvetica, WinAnsi): the first line as title, the others wrapped at 90 characters.</summary>
        static string Pdf(IList<string> lignes)
        {
            string Echapper(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var texte = new StringBuilder("BT /F1 16 Tf 50 790 Td (" + Echapper(lignes[0]) + ") Tj /F1 11 Tf 0 -28 Td\n");
            foreach (var ligne in lignes.Skip(1))
                foreach (Match m in Regex.Matches(ligne.Length == 0 ? " " : ligne, @"(.{1,90})(\s+|$)"))
                    texte.Append("(" + Echapper(m.Groups[1].Value) + ") Tj 0 -15 Td\n");
            texte.Append("ET");
            var objets = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + texte.Length + " >>\nstream\n" + texte + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var positions = new List<int>();
            for (int i = 0; i < objets.Length; i++)
            {
                positions.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objets[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objets.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int pos in positions) pdf.Append(pos.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objets.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // Latin-1 is one byte per character, so the lengths and offsets counted in characters are byte counts.
            return Convert.ToBase64String(Encoding.Latin1.GetBytes(pdf.ToString()));
        }
    }
}
