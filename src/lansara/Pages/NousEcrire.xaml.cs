/*
 * Code-behind for a contact form. The subject picker is filled from the objet texts in
 * ObjetContact_BD. The message editor is capped at 500 characters, shows how many remain, and
 * grows by one line height per newline. The send button is enabled only while a subject is chosen
 * and the text is non-empty. Sending builds an EnvoyerMessage with the connected user's id, the
 * text and the matching subject id, pushes it, and shows the reply: red on error, or a green
 * confirmation that resets the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Json;
using DataAccess;

namespace lansara.Pages
{
    public partial class NousEcrire : ContentPage
    {
        /// <summary>
        /// Cap enforced in OnTextChanged and shown as the total in the remaining-characters label.
        /// </summary>
        private readonly int _restrictCount = 500;

        public NousEcrire()
        {
            this.InitializeComponent();

            // Subscribed in code, so the cap and counter apply to every change, including the
            // reset after a successful send.
            EditorMessage.TextChanged += OnTextChanged;

            foreach(ObjetContact o in ObjetContact_BD.getList())
            {
                PickerObjetContact.Items.Add(o.objet);
            }
        }

        private bool IsValid()
        {
            // SelectedIndex -1 means no subject is chosen. Whitespace-only text still counts as
            // valid.
            return PickerObjetContact.SelectedIndex != -1 && ! string.IsNullOrEmpty(EditorMessage.Text);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            Editor editor = sender as Editor;
            string text = editor?.Text;
            // length is null when the editor or its text is null. A null length compared with the
            // cap is false, so nothing is trimmed.
            int? length = text?.Length;

            if (length > _restrictCount)
            {
                // Everything past the cap is dropped at once, so a paste several characters over
                // it is trimmed in one pass; setting Text raises TextChanged again, which finds
                // the text within the cap.
                text = text.Remove(_restrictCount);
                editor.Text = text;
            }

            if (text != null)
            {
                if(!LblMessageSize.IsVisible)
                {
                    LblMessageSize.IsVisible = true;
                }

                // Shows the characters left before the cap: e.g. 120 typed gives "380 / 500".
                LblMessageSize.Text = String.Format("Nombre de caractères : {0} / {1}", _restrictCount - text.Length, _restrictCount);
            }

            BtnEnvoyer.IsEnabled = IsValid();

            // A lineHeight of 0 skips the resize entirely.
            if(EditorMessage.lineHeight != 0)
            {
                int nbLigne = EditorMessage.Text.Count(c => c == '\n');
                double newHeight;
                // With no newline the height is still one line rather than zero; two newlines give
                // three times lineHeight.
                if (nbLigne == 0)
                {
                    newHeight = EditorMessage.lineHeight;
                }
                else
                {
                    newHeight = EditorMessage.lineHeight * (nbLigne + 1);
                }

                // Compares against the laid-out Height, so HeightRequest is set only when the
                // rendered size differs.
                if (EditorMessage.Height != newHeight)
                {
                    EditorMessage.HeightRequest = newHeight;
                }
            }
        }

        void Handle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            BtnEnvoyer.IsEnabled = IsValid();
        }

        void Handle_AnnulerClicked(object sender, System.EventArgs e)
        {
            Console.WriteLine("J'annulle envoyer un message !!");
            Navigation.RemovePage(this);
        }

        async void Handle_EnvoyerMessageClicked(object sender, System.EventArgs e)
        {
            EnvoyerMessage message = new EnvoyerMessage();
            message.IdCrypte = TerminalUtils.getIdUtilisateurConnecte();
            message.Message = EditorMessage.Text;
            // Matches the picked text back to its record, taking the first if two subjects share a
            // text. This relies on the button being enabled only while IsValid holds, since
            // Items[-1] would throw.
            ObjetContact o = ObjetContact_BD.getList().FirstOrDefault(d => d.objet.Equals(PickerObjetContact.Items[PickerObjetContact.SelectedIndex]));
            if(o != null)
            {
                message.IdObjetcontact = o.id_objetcontact.ToString();
            }
            JsonValue retour = await EnvoyerMessageWs.Push(message);

            // Any server message is shown, even on error. If the reply has none, the label keeps
            // its previous text.
            if (retour != null && retour.ContainsKey("message"))
            {
                PageNousEcrireResultatTexte.Text = (string)retour["message"];
            }

            if (retour == null || (retour.ContainsKey("status") && (string)retour["status"] == "error"))
            {
                PageNousEcrireResultatTexte.TextColor = Xamarin.Forms.Color.Red;
                PageNousEcrireResultatTexte.IsVisible = true;
            }
            else 
            {
                // Success replaces the server message. Clearing the editor fires OnTextChanged,
                // which resets the counter to 500 and leaves the button disabled.
                PageNousEcrireResultatTexte.Text = "L'email a été correctement envoyé.";
                PageNousEcrireResultatTexte.TextColor = Xamarin.Forms.Color.Green;
                PageNousEcrireResultatTexte.IsVisible = true;
                BtnEnvoyer.IsVisible = false;
                EditorMessage.Text = "";
                PickerObjetContact.SelectedIndex = -1;
            }
        }

        void EditorMessage_OnTextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
