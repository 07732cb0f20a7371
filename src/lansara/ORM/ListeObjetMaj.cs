/*
 * Builds two fixed lists of update jobs and runs each list in order. getListeMaj makes the shared
 * reference-data jobs, and getListeMajUtilisateur makes the jobs tied to one user id. miseAJour
 * and miseAJourUtilisateur await each job's maj before starting the next one. Every job gets the
 * same caller, which it notifies through terminate with the job's position in its list.
 * purgeDatabase opens the database file and hands the purge to it.
 */
using System;
using DataAccess;
using System.Json;
using System.Collections.Generic;

namespace lansara.ORM
{
    public class ListeObjetMaj
    {
        public ListeObjetMaj()
        {
            
        }

        /// <summary>
        /// Ids come from post-increment, so the first job gets 0 and the sixteenth gets 15. The id
        /// is the job's position in the returned list, so reordering these lines changes the ids
        /// the caller receives.
        /// </summary>
        public static List<ObjetMaj> getListeMaj(ObjetMajCallerInterface caller)
        {
            List<ObjetMaj> listObjetMaj = new List<ObjetMaj>();
            int idobjet = 0;
            
            listObjetMaj.Add(new ImageMarketingMaj(idobjet++, caller));
            listObjetMaj.Add(new NomContratMaj(idobjet++, caller));
            listObjetMaj.Add(new ContactMaj(idobjet++, caller));
            listObjetMaj.Add(new ObjetContactMaj(idobjet++, caller));
            listObjetMaj.Add(new OrigineSuspensionMaj(idobjet++, caller));
            listObjetMaj.Add(new PopulationMaj(idobjet++, caller));
            listObjetMaj.Add(new ActeMaj(idobjet++, caller));
            listObjetMaj.Add(new TypePersonneMaj(idobjet++, caller));
            listObjetMaj.Add(new TypeFacturationMaj(idobjet++, caller));
            listObjetMaj.Add(new VilleMaj(idobjet++, caller));
            listObjetMaj.Add(new SpecialiteMaj(idobjet++, caller));
            listObjetMaj.Add(new ProSanteMaj(idobjet++, caller));
            listObjetMaj.Add(new TypeMouvementMaj(idobjet++, caller));
            listObjetMaj.Add(new TypeContratMaj(idobjet++, caller));
            listObjetMaj.Add(new SituationFamilialeMaj(idobjet++, caller));
            listObjetMaj.Add(new ParametrageGeneralMaj(idobjet++, caller));
            return listObjetMaj;
        }

        /// <summary>
        /// Ids restart at 0 here, so a user job and a reference job can report the same id to one
        /// caller. The user id is handed to every job unchanged, null included.
        /// </summary>
        public static List<ObjetMaj> getListeMajUtilisateur(string id_utilisateur, ObjetMajCallerInterface caller)
        {
            List<ObjetMaj> listObjetMaj = new List<ObjetMaj>();
            int idobjet = 0;

            listObjetMaj.Add(new PersonnePrincipaleMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new NewMessagesMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new ListeContratsMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new RemboursementsMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new DetailRemboursementMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new ReglementsMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new BeneficiaireMaj(id_utilisateur, idobjet++, caller));
            listObjetMaj.Add(new CompositionFamilialeMaj(id_utilisateur, idobjet++, caller));

            return listObjetMaj;
        }

        /// <summary>
        /// Being async void, it returns to its caller at the first await, and the caller cannot
        /// await it. Completion is seen through the jobs' terminate callbacks.
        /// </summary>
        public static async void miseAJour(ObjetMajCallerInterface caller)
        {
            foreach (ObjetMaj maj in getListeMaj(caller))
            {
                await maj.maj();
            }
        }

        public static async void miseAJourUtilisateur(string id_utilisateur, ObjetMajCallerInterface caller)
        {
            foreach (ObjetMaj maj in getListeMajUtilisateur(id_utilisateur, caller))
            {
                await maj.maj();
            }
        }

        public void purgeDatabase()
        {
            LansaraDatabase db = new LansaraDatabase(LansaraDatabase.DatabaseFilePath);
            db.purgeDatabase();
        }
    }
}
