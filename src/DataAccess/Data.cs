/*
 * Holds the single SQLite connection that the data classes share, and the location of its file.
 * Data.Connection opens a plain SQLiteConnection on LansaraDatabase.DatabaseFilePath the first
 * time it is read and returns that same object afterwards; callers lock on it around each access.
 * LansaraDatabase is a connection subclass: its constructor creates the tables, and purgeDatabase
 * deletes rows table by table.
 */
using System;
using SQLite;

namespace DataAccess
{
	public class Data
	{
		private static SQLiteConnection _connection;
		public static SQLiteConnection Connection { 
			get {
				if (_connection == null) {
					// The value true stores DateTime values as ticks. Because this is a plain
					// SQLiteConnection, it does not run the LansaraDatabase constructor or its
					// CreateTable calls.
					_connection = new SQLiteConnection (LansaraDatabase.DatabaseFilePath, true);
				}
				return _connection;
			}
		}
	}

	public class LansaraDatabase : SQLiteConnection
	{
		public static string DatabaseFilePath {
			get {
				string sqliteFilename = "lansara.db3";
				// The file lies in the app's Personal folder.
				return System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), sqliteFilename);
			}
		}

		public object locker = new object ();

		/// <summary>
		/// CreateTable makes a missing table and adds missing columns to an existing one, keeping
		/// its rows.
		/// </summary>
		public LansaraDatabase (string path) : base (path)
		{
			CreateTable<NomContrat> ();
			CreateTable<Contact> ();
			CreateTable<ObjetContact> ();
			CreateTable<OrigineSuspension> ();
			CreateTable<Population> ();
			CreateTable<Acte> ();
			CreateTable<TypePersonne> ();
			CreateTable<TypeFacturation> ();
			CreateTable<Ville> ();
			CreateTable<Specialite> ();
			CreateTable<ProSante> ();
			CreateTable<TypeMouvement> ();
			CreateTable<TypeContrat> ();
			CreateTable<SituationFamiliale> ();
			CreateTable<ParametrageGeneral> ();  // table ParametrageGeneral
			CreateTable<ImageMarketing> ();  // table Image marketing
			CreateTable<Terminal>();	// table Terminal
			CreateTable<PersonnePrincipale>();	// table PersonnePrincipale
			CreateTable<Message>();	// table Message
			CreateTable<Contrat>();	// table Contrat

			CreateTable<Remboursement>();	// table Remboursement
			CreateTable<DetailRemboursement>();	// table DetailRemboursement
			CreateTable<Reglement>();	// table Reglement
			CreateTable<Beneficiaire>();	// table Beneficiaire
			CreateTable<CompositionFamiliale>(); // table Compo
			CreateTable<Utilisateur>();	// table Utilisateur
		}

		/// <summary>
		/// Deletes the rows of each created table except ParametrageGeneral, one table after
		/// another and outside any transaction. The tables themselves stay.
		/// </summary>
		public void purgeDatabase()
		{
			DeleteAll<Contrat> ();
			DeleteAll<Acte> ();
			DeleteAll<Contact> ();
			DeleteAll<ImageMarketing> ();
			DeleteAll<Message> ();
			DeleteAll<NomContrat> ();
			DeleteAll<ObjetContact> ();
			DeleteAll<OrigineSuspension> ();
			DeleteAll<PersonnePrincipale> ();
			DeleteAll<Population> ();
			DeleteAll<ProSante> ();
			DeleteAll<SituationFamiliale> ();
			DeleteAll<Specialite> ();
			DeleteAll<Terminal> ();
			DeleteAll<TypeContrat> ();
			DeleteAll<TypeFacturation> ();
			DeleteAll<TypeMouvement> ();
			DeleteAll<TypePersonne> ();
			DeleteAll<Ville> ();
			DeleteAll<Remboursement> ();
			DeleteAll<DetailRemboursement> ();
			DeleteAll<Reglement> ();
			DeleteAll<Beneficiaire> ();
			DeleteAll<Utilisateur> ();
			DeleteAll<CompositionFamiliale> ();
		}
	}
}
