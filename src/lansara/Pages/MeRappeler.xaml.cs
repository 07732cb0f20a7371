/*
 * Builds a callback request form: the constructor fills two pickers from DataAccess lists and
 * pre-fills the number from the connected user's record. Both picker handlers re-run IsValid to
 * enable or disable btnRappeler. Handle_Clicked reads the form into a DemandeRappel, awaits
 * DemandeRappelWs.Push and shows the outcome in PageDemandeRappelResultatTexte, hiding the button
 * and clearing the pickers on success.
 */
using System;
using Xamarin.Forms;
using DataAccess;
using System.Collections.Generic;
using System.Linq;
using System.Json;

namespace lansara.Pages
{
    public partial class MeRappeler : ContentPage
    {
        List<string> PlageHoraire { get; set; }

        private void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnRappeler.IsEnabled = IsValid();

        }

        bool IsValid()
        {
            // All three inputs must be set: an index of -1 means no picker item is selected, and a
            // null or empty number also fails.
            return (PickerObjetContact.SelectedIndex != -1 && !String.IsNullOrEmpty(numero_rappeler.Text) && PickerPlageHoraire.SelectedIndex != -1);

        }

        public MeRappeler()
        {
            InitializeComponent();

            List<ObjetContact> plageObjetContacts = ObjetContact_BD.getList();

            foreach (ObjetContact objetContact in plageObjetContacts)
            {
                PickerObjetContact.Items.Add(objetContact.objet);
            }

            PersonnePrincipale pers = DataAccess.PersonnePrincipale_BD.getByIdUtilisateur(TerminalUtils.getTerminal().id_utilisateur_connecte);
            // Takes the first non-empty number in the order fixed, mobile, pro, and falls back to
            // an empty string, which keeps IsValid false until a number is typed.
            numero_rappeler.Text = !string.IsNullOrEmpty(pers.tel_fixe) ? pers.tel_fixe :
                                   !string.IsNullOrEmpty(pers.tel_mobile) ? pers.tel_mobile :
                                   !string.IsNullOrEmpty(pers.tel_pro) ? pers.tel_pro : "";


            PlageHoraire = DataAccess.ParametrageGeneralBd.GetListPlageHoraireContact();
            foreach (String plage in PlageHoraire)
            {
                PickerPlageHoraire.Items.Add(plage);
            }

            string strHoraire = ParametrageGeneralBd.GetPlageHoraireContact();
            if (!string.IsNullOrEmpty(strHoraire))
            {
                LabelPlageHoraire.Text = strHoraire;
            }

        }
        //connexion wb

        public async void Handle_Clicked(object sender, EventArgs e)
        {
            DemandeRappel demande = new DemandeRappel();


            demande.IdCrypte = TerminalUtils.getIdUtilisateurConnecte();
            demande.NumAppel = numero_rappeler.Text;


            // Finds the selected label's record again by comparing text, so with duplicate labels
            // the first record wins, and with no match IdObjetcontact stays unset.
            ObjetContact Objet = DataAccess.ObjetContact_BD.getList().FirstOrDefault(d => d.objet.Equals(PickerObjetContact.Items[PickerObjetContact.SelectedIndex]));
            if (Objet != null)
                demande.IdObjetcontact = Objet.id_objetcontact.ToString();

            demande.PlageHoraire = PickerPlageHoraire.Items[PickerPlageHoraire.SelectedIndex];



            JsonValue result = await DataAccess.DemandeRappelWs.Push(demande);
            if (result != null && result.ContainsKey("message"))
                this.PageDemandeRappelResultatTexte.Text = (string)result["message"];


            // && binds before ||, so this is an error when there is no response at all or when
            // status is "error"; an error keeps any server message set above.
            if (result == null || result.ContainsKey("status") && (string)result["status"] == "error")
            {
                this.PageDemandeRappelResultatTexte.TextColor = Color.Red;
                PageDemandeRappelResultatTexte.IsVisible = true;
            }
            else
            {
                // On success, any server message set above is overwritten by this fixed text.
                this.PageDemandeRappelResultatTexte.Text = "L'email a été correctement envoyé.";
                this.PageDemandeRappelResultatTexte.TextColor = Color.Green;
                PageDemandeRappelResultatTexte.IsVisible = true;
                btnRappeler.IsVisible = false;
                PickerObjetContact.SelectedIndex = -1;
                PickerPlageHoraire.SelectedIndex = -1;

            }


        }




        void HandlePlageHoraire_SelectedIndexChanged(object sender, EventArgs e)
        {

            btnRappeler.IsEnabled = IsValid();
        }

    }
}
