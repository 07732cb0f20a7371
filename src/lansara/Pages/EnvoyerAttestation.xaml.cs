/*
 * Lets the user send an attestation by email. The constructor keeps the membership id and action
 * passed by the caller, and the send button is enabled only while the typed address passes
 * IsValidEmailAddress. A click pushes the connected user's id, that id and action, and the address
 * to SendAttestationWs. The reply's "message" is shown in red on failure, and success replaces it
 * with a green text.
 */
using System;
using lansara.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    public partial class EnvoyerAttestation : ContentPage
    {
        public string IdAdhesion { get; set; }
        public string Action { get; set; }

        public EnvoyerAttestation(string idAdhesion, string action)
        {
            InitializeComponent();
            IdAdhesion = idAdhesion;
            Action = action;
        }
        
        private void EntryMail_TextChanged(object sender, EventArgs e)
        {
            // Runs on every text change, so the button always reflects the current text.
            BtnEnvoyer.IsEnabled = EntryMail.Text.IsValidEmailAddress();
        }
        
        private async void BtnEnvoyer_OnClicked(object sender, EventArgs e)
        {
            var result = await DataAccess.SendAttestationWs.Push(new DataAccess.SendAttestation
            {
                IdCrypte = DataAccess.TerminalUtils.getIdUtilisateurConnecte(),
                IdAdhesion = IdAdhesion,
                Email = EntryMail.Text,
                Action = Action
            });

            if (result != null && result.ContainsKey("message"))
            {
                LblEnvoiAttestationResulText.Text = result["message"];
            }
                
            // Because && binds tighter than ||, a reply that has no "status" key counts as
            // success.
            if(result == null || result.ContainsKey("status") && result["status"] == "error")
            {
                LblEnvoiAttestationResulText.TextColor = Color.Red;
                // On error the button stays visible, so the user can send again.
                LblEnvoiAttestationResulText.IsVisible = true;
            }
            else
            {
                // Overwrites any server message that was set above.
                LblEnvoiAttestationResulText.Text = "L'email a été correctement envoyé.";
                LblEnvoiAttestationResulText.TextColor = Color.Green;
                PageEnvoiAttestationResult.IsVisible = true;
                BtnEnvoyer.IsVisible = false;
            }
        }
    }
}
