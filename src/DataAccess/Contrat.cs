/*
 * Keeps membership contracts in the local SQLite database. Contrat is the table row and carries
 * date checks for suspension and end of contract; ContratJoined receives a query that resolves the
 * row's reference ids into labels. Contrat_BD turns web service JSON into rows (SaveFromJson, then
 * jsonToObject, then save, inside one transaction). It reads rows back for a user, keeping inactif
 * = 0 and putting the newest start date first. Each database access locks Data.Connection, the
 * shared connection that the singleton me also holds.
 */
using System;   
using SQLite;

using System.Linq;
using System.Collections.Generic;
using System.Json; 
using WS_SOLVEREN;

namespace DataAccess
{ 
	internal class Contrat
	{        
		/// <summary>
		/// Maps to column _id, which every raw query here uses; save keeps a nonzero server id
		/// through InsertOrReplace.
		/// </summary>
		[Column("_id"), Unique, AutoIncrement, PrimaryKey]
		public int id_adhesion { get; set; }
		public string id_utilisateur {get; set;}
		public int population_id_population {get; set;}
        public int enveloppe_id_enveloppe {get; set;}
		public int nomcontrat_id_nomcontrat {get; set;}
		public DateTime? date_debut_contrat {get; set;}
		public DateTime? date_fin_contrat {get; set;}
		public int typefacturation_id_typefacturation {get; set;}
		public int typecontrat_id_typecontrat {get; set;}
		public string info_complementaires {get; set;}
		public string ccfi {get; set;}
		public int entreprise_id_entreprise {get; set;} 
		public DateTime? date_debut_suspension {get; set;}
		public DateTime? date_fin_suspension {get; set;}
		public int originesuspension_id_originesuspension {get; set;}
		public int typesuspension_idtypesuspension {get; set;}
		public int Inactif {get; set;}


        /// <summary>
        /// True only when both suspension dates are set and now lies strictly between them; a
        /// suspension with no end date never counts.
        /// </summary>
        public bool EstSuspendu ()
		{
			bool retour = false;
 
            // Local time is compared with date-only values at midnight. So a suspension starting
            // today is already active after midnight, and one ending today has already stopped.
            DateTime Now = System.DateTime.Now;

			if (this.date_debut_suspension != null) 
			{
				if ( System.DateTime.Compare(Now, (DateTime)this.date_debut_suspension) > 0) 
				{
					if (this.date_fin_suspension != null) 
					{
						if ( System.DateTime.Compare(Now, (DateTime)this.date_fin_suspension) < 0) 
						{
							retour = true;
						}
					}  
				}
			}

			return retour;
		}
	
 
		/// <summary>
		/// True when the end date is set and now is past it; false when no end date is known. With
		/// a date-only end, the contract counts as ended from just after midnight on its last day.
		/// </summary>
		public bool EstEnFinDeContrat ()
		{
			bool retour = false;

            DateTime Now = System.DateTime.Now;
			if (this.date_fin_contrat != null) 
			{
				if ( System.DateTime.Compare(Now, (DateTime)this.date_fin_contrat) <= 0) 
				{
					return false;
				}

				if (this.date_fin_contrat != null) 
				{
					if ( System.DateTime.Compare(Now, (DateTime)this.date_fin_contrat) >= 0) 
					{
						retour = true;
					}
				}
			}

			return retour;
		}

   
	}

	/// <summary>
	/// Target of getListeContratsHybride; its property names match that query's column aliases,
	/// which is how the rows are mapped.
	/// </summary>
	public class ContratJoined
	{
		public int id_adhesion {get; set;}
		public string info_complementaires {get; set;}
		public string ccfi {get; set;} 
		public DateTime? date_debut_contrat {get; set;}
		public DateTime? date_fin_contrat {get; set;}  
		public DateTime? date_debut_suspension {get; set;}
		public DateTime? date_fin_suspension {get; set;} 
		public int typesuspension_idtypesuspension {get; set;}
		public string libelle_population {get; set;}
		public string libelle_nomcontrat {get; set;}
		public string libelle_typefacturation {get; set;} 
		public string libelle_typecontrat {get; set;}
		public string libelle_originesuspension {get; set;}
	}

	internal class Contrat_BD
	{
		private SQLite.SQLiteConnection db;
		/// <summary>
		/// Shared instance created with the class; its db field is the Data.Connection instance.
		/// </summary>
		public static Contrat_BD me = new Contrat_BD ();
		public static string TABLE_NAME = "Contrat";


		public Contrat_BD ()
		{
			db = Data.Connection;
		}
 
        /// <summary>
        /// Returns null when the JSON names another user in id_crypte, so a contract for someone
        /// else is dropped. Missing keys leave the defaults: 0 for numbers, null for text and
        /// dates.
        /// </summary>
        private static Contrat jsonToObject(System.Json.JsonValue jsonDoc, string id_utilisateur)
		{
			Contrat item = new Contrat();
			item.id_utilisateur = id_utilisateur;
            if (jsonDoc.ContainsKey ("id_crypte")) 
            {
                if ((string) jsonDoc  ["id_crypte"] != id_utilisateur) 
                {
                    // il se passe quelque chose de pas normal !
                    return null;
                } else {
                    item.id_utilisateur = (string) jsonDoc  ["id_crypte"];
                }
            }


            if (jsonDoc.ContainsKey ("id_adhesion")) { item.id_adhesion = (int) jsonDoc  ["id_adhesion"]; }

			if (jsonDoc.ContainsKey ("population_id_population")) 
			{
				// JSON null entries are skipped, so the int field keeps 0 rather than failing on
				// the cast.
				if (jsonDoc  ["population_id_population"] != null)
				{
					item.population_id_population = (int) jsonDoc  ["population_id_population"];
				}
			}

			if (jsonDoc.ContainsKey ("enveloppe_id_enveloppe")) 
			{
				if (jsonDoc  ["enveloppe_id_enveloppe"] != null)
				{
					item.enveloppe_id_enveloppe = (int) jsonDoc  ["enveloppe_id_enveloppe"];
				}
			}

			if (jsonDoc.ContainsKey ("nomcontrat_id_nomcontrat")) 
			{
				if (jsonDoc  ["nomcontrat_id_nomcontrat"] != null)
				{
					item.nomcontrat_id_nomcontrat = (int) jsonDoc  ["nomcontrat_id_nomcontrat"];
				}
			}

			if (jsonDoc.ContainsKey ("typefacturation_id_typefacturation")) 
			{
				if (jsonDoc  ["typefacturation_id_typefacturation"] != null)
				{
					item.typefacturation_id_typefacturation = (int) jsonDoc  ["typefacturation_id_typefacturation"];
				}
			}

			if (jsonDoc.ContainsKey ("typecontrat_id_typecontrat")) 
			{
				if (jsonDoc  ["typecontrat_id_typecontrat"] != null)
				{
					item.typecontrat_id_typecontrat = (int) jsonDoc  ["typecontrat_id_typecontrat"];
				}
			}

			if (jsonDoc.ContainsKey ("info_complementaires")) { item.info_complementaires = (string) jsonDoc  ["info_complementaires"]; }
			if (jsonDoc.ContainsKey ("ccfi")) { item.ccfi = (string) jsonDoc  ["ccfi"]; }

			if (jsonDoc.ContainsKey ("entreprise_id_entreprise")) 
			{
				if (jsonDoc  ["entreprise_id_entreprise"] != null)
				{
					item.entreprise_id_entreprise = (int) jsonDoc  ["entreprise_id_entreprise"];
				}
			}

			if (jsonDoc.ContainsKey ("originesuspension_id_originesuspension")) 
			{
				if (jsonDoc  ["originesuspension_id_originesuspension"] != null)
				{
					item.originesuspension_id_originesuspension = (int) jsonDoc  ["originesuspension_id_originesuspension"];
				}
			}

			if (jsonDoc.ContainsKey ("typesuspension_idtypesuspension")) 
			{
				if (jsonDoc  ["typesuspension_idtypesuspension"] != null)
				{
					item.typesuspension_idtypesuspension = (int) jsonDoc  ["typesuspension_idtypesuspension"];
				}
			}

			// Dates must read "yyyy-MM-dd"; any other text makes ParseExact throw and stops the
			// whole conversion.
			if (jsonDoc.ContainsKey ("date_debut_contrat")) {item.date_debut_contrat = WebService_Solveren.StringToDate((string) jsonDoc  ["date_debut_contrat"]); }
			if (jsonDoc.ContainsKey ("date_fin_contrat")) {item.date_fin_contrat = WebService_Solveren.StringToDate((string) jsonDoc  ["date_fin_contrat"]); }
			if (jsonDoc.ContainsKey ("date_debut_suspension")) {item.date_debut_suspension = WebService_Solveren.StringToDate((string) jsonDoc  ["date_debut_suspension"]); }
			if (jsonDoc.ContainsKey ("date_fin_suspension")) {item.date_fin_suspension = WebService_Solveren.StringToDate((string) jsonDoc  ["date_fin_suspension"]); }
			// Read as text and converted with StringToInt, so empty text gives 0, which the list
			// queries treat as active.
			if (jsonDoc.ContainsKey ("inactif")) {item.Inactif = WebService_Solveren.StringToInt((string) jsonDoc  ["inactif"]); }

            return item;
        }

		/// <summary>
		/// Accepts one contract object or an array of them; error replies are ignored and nothing
		/// is written.
		/// </summary>
		public static void SaveFromJson (System.Json.JsonValue jsonDoc, string id_utilisateur)
		{
			if (WebService_Solveren.isOnError (jsonDoc)) 
			{
				return;
			}
 
			List<Contrat> retourlist = new List<Contrat>();
            Contrat item;

			if (jsonDoc.JsonType == JsonType.Array) 
			{
				
				foreach (System.Json.JsonValue o in jsonDoc) 
				{
                    item = Contrat_BD.jsonToObject(o, id_utilisateur);
                    // A null from jsonToObject (another member's contract) is not saved.
                    if (item != null) retourlist.Add(item);
				}
			}
			else
			{
                item = Contrat_BD.jsonToObject(jsonDoc, id_utilisateur);
				if (item != null) retourlist.Add(item);
			}

			// The lock is held for the whole transaction, so readers here wait. save takes the
			// same lock again, which C# allows on the same thread.
			lock (Data.Connection)
			{
				// A failed row rolls the whole batch back and its error is thrown again.
				me.db.RunInTransaction(() =>
				{
					foreach (Contrat c in retourlist) 
					{
						Console.WriteLine ("Save : " + c.id_adhesion.ToString() + " / " + c.typecontrat_id_typecontrat.ToString() + " / " + c.nomcontrat_id_nomcontrat.ToString());
				        Contrat_BD.save(c);
					}   
				});
			}
		}      

        public static string Base64Decode(string base64EncodedData) 
        { 
            // Throws FormatException on text that is not valid Base64; the bytes are read as
            // UTF-8.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData); 
			return System.Text.Encoding.UTF8.GetString(base64EncodedBytes); 
        }

		public static Contrat getById (int id)
		{ 
			// id is an int, so the concatenated SQL holds only digits. Returns null when no row
			// has that _id.
			String sqlCommand = "select * from " + TABLE_NAME + " where _id = " + id;
			lock (Data.Connection)
			{
				IList<Contrat> list = me.db.Query<Contrat> (sqlCommand);
				if (list.Count == 0)
				{
					return null;
				}
				return list.First();
			}
		}
 

		public static List<Contrat> getListeContrats(string id_utilisateur)
		{
			// A null user gives null, while a user with no active contracts gives an empty list,
			// so callers must handle both.
			if (id_utilisateur == null) 
			{
				return null;
			}
			String sqlCommand = "select * from " + TABLE_NAME + " where id_utilisateur = ? "
				+ " and inactif = 0 " 
				+ " ORDER BY date_debut_contrat DESC";
			lock (Data.Connection)
			{
				List<Contrat> list = me.db.Query<Contrat> (sqlCommand, id_utilisateur);
				if (list.Count == 0)
				{
					return new List<Contrat>();
				}
				return list;
			}
		}

        public static List<ContratJoined> getListeContratsHybride(string id_utilisateur)
        {
            if (id_utilisateur == null)
            {
                return null;
            }
			// LEFT JOINs keep a contract whose reference rows are missing, with null labels.
			// libelle_nomcontrat takes the code column of the contract-name table, not a libelle.
			String sqlCommand = "SELECT " + TABLE_NAME + "._id as id_adhesion, " 
				+ "date_debut_contrat, date_fin_contrat, info_complementaires, ccfi, "
				+ "date_debut_suspension, date_fin_suspension, inactif , typesuspension_idtypesuspension, "
				+ Population_BD.TABLE_NAME + ".libelle as libelle_population, " 
				+ NomContrat_BD.TABLE_NAME + ".code as libelle_nomcontrat, "
				+ TypeFacturation_BD.TABLE_NAME + ".libelle as libelle_typefacturation, "  
				+ TypeContrat_BD.TABLE_NAME + ".libelle as libelle_typecontrat, "  
				+ OrigineSuspension_BD.TABLE_NAME + ".libelle as libelle_originesuspension "
				+ " FROM " + TABLE_NAME
				+ " LEFT JOIN " + Population_BD.TABLE_NAME 
				+ " ON ( " + Population_BD.TABLE_NAME + "._id = population_id_population )" 
				+ " LEFT JOIN " + NomContrat_BD.TABLE_NAME 
				+ " ON ( " + NomContrat_BD.TABLE_NAME + "._id = nomcontrat_id_nomcontrat )" 
				+ " LEFT JOIN " + TypeFacturation_BD.TABLE_NAME 
				+ " ON ( " + TypeFacturation_BD.TABLE_NAME + "._id = typefacturation_id_typefacturation )" 
				+ " LEFT JOIN " + TypeContrat_BD.TABLE_NAME 
				+ " ON ( " + TypeContrat_BD.TABLE_NAME + "._id = typecontrat_id_typecontrat )" 
				+ " LEFT JOIN " + OrigineSuspension_BD.TABLE_NAME 
				+ " ON ( " + OrigineSuspension_BD.TABLE_NAME + "._id = originesuspension_id_originesuspension )" 
				+ " WHERE id_utilisateur = ? "
				+ " and " + TABLE_NAME + ".inactif = 0 " 
				+ " ORDER BY date_debut_contrat DESC";
			lock (Data.Connection)
			{
				List<ContratJoined> list = me.db.Query<ContratJoined> (sqlCommand, id_utilisateur);
				if (list.Count == 0)
				{
					return new List<ContratJoined>();
				}
				return list;
			}
        }

		public static List<Contrat> getList ()
		{
			lock (Data.Connection)
			{
				// Every row, including inactive ones and those of all users.
				return me.db.Table<Contrat> ().Select (i => i).ToList ();
			}
		}

		public static int getCount ()
		{
			System.Console.WriteLine ("TABLE_NAME : " + TABLE_NAME);
			// Counts the active contracts of all users.
			String sqlCommand = "select COUNT(1) from " + TABLE_NAME + " where inactif = 0";
			lock (Data.Connection)
			{
				return me.db.ExecuteScalar<int> (sqlCommand);
			}
		} 

		public static int getNbContratsNonLus ()
		{
			// Uses the connected user's id.
			return getNbContratsNonLus (TerminalUtils.getIdUtilisateurConnecte()); 
		}

		public static int getNbContratsNonLus (string id_utilisateur)
		{
			System.Console.WriteLine ("TABLE_NAME : " + TABLE_NAME);
			// Adds up non_lu over the user's active contracts.
			String sqlCommand = "select SUM(non_lu) from " + TABLE_NAME + " where id_utilisateur = ? "
				+ " and inactif = 0 " ;
			lock (Data.Connection)
			{
				return me.db.ExecuteScalar<int> (sqlCommand, id_utilisateur);
			}
		} 

        public static int save (Contrat item)
        {
			lock (Data.Connection)
			{
				// A nonzero id replaces any row with that _id, so saving the same server contract
				// twice keeps one row. With 0, Insert lets SQLite assign the key, which sqlite-net
				// writes back into id_adhesion for an AutoIncrement key before it is returned.
				if (item.id_adhesion!=0)
				{
					me.db.InsertOrReplace (item);
				}
				else
				{
					me.db.Insert (item);
				}
				return item.id_adhesion;
			}
        }


	}
}
