/*
 * Collects an email address and asks the web service to send the guarantee document for the
 * contract code given to the constructor. The send button is enabled only while the text matches
 * IsValidEmailAddress. The reply then fills the result label, red on error and green on success.
 */
using DataAccess;
using System;
using System.Json;
using lansara.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoyerDocGarantie : ContentPage 
    {
        private string CodeContrat { get; set; }

        public EnvoyerDocGarantie(string codeContrat)
        {
            InitializeComponent();
            CodeContrat = codeContrat;
        }

        private void EntryMail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rechecked on every keystroke, so a partly typed address disables the button again.
            BtnEnvoyer.IsEnabled = EntryMail.Text.IsValidEmailAddress() ;
        }

        private async void BtnEnvoyer_OnClicked(object sender, EventArgs e)
        {
            JsonValue jv = await DataAccess.SendDocGarantieWs.Push(new DataAccess.SendGarantie() { CodeContrat= CodeContrat, Email= EntryMail.Text });

            // A server message, when present, is placed in the label first and stays there on
            // error.
            if (jv != null && jv.ContainsKey("message"))
            {
                LblEnvoiDocGarantieResulText.Text = (string)jv["message"];
            }

            // A null reply counts as an error. A reply without a status counts as success, which
            // replaces any message with the fixed text and hides the button.
            if (jv == null || (jv.ContainsKey("status") && (string)jv["status"] == "error"))
            {
                LblEnvoiDocGarantieResulText.TextColor = Color.Red;
                LblEnvoiDocGarantieResulText.IsVisible = true;
            }
            else
            {
                LblEnvoiDocGarantieResulText.Text = "L'email a été correctement envoyé.";
                LblEnvoiDocGarantieResulText.TextColor = Color.Green;
                PageEnvoiDocGarantieResult.IsVisible = true;
                BtnEnvoyer.IsVisible = false;
            }

        }
    }
}
