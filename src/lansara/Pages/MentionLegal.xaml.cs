/*
 * Shows the legal notices fetched for the connected member and records the member's answer. The
 * constructor starts the load without awaiting it. On Android the HTML goes into the WebView
 * inline; on iOS it goes through a UTF-8 file in the personal folder. Accepting stores the flag
 * and date on the member and opens AvantAccueil. Refusing disconnects every member and returns to
 * the login page.
 */
using System;
using System.IO;
using System.Json;
using System.Text;
using DataAccess;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    public partial class MentionLegal : ContentPage
    {
        public MentionLegal()

        {
            InitializeComponent();
            LoadMentionsLegales();

            
        }

        private async void LoadMentionsLegales()
        {
            // Sends the connected member's id. A null reply, or one without html, leaves Accept
            // disabled.
            JsonValue jv = await MentionsLegalesWS.Push(new MentionsLegales() { IdCrypte = TerminalUtils.getIdUtilisateurConnecte() });

            if (jv != null && jv.ContainsKey("html"))
            {
                string uri=string.Empty;
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        var htmlSource = new HtmlWebViewSource();
                        uri = (string)jv["html"];
                        htmlSource.Html = $"<html><body>{uri}</body></html>";
                        WebViewMentionsLegales.Source = htmlSource;
                        break;
                    case Device.iOS:
                        uri = (string)jv["html"];
                        // On iOS any earlier copy of the file is deleted first. The HTML is
                        // written behind a UTF-8 meta tag so the WebView decodes the bytes as
                        // UTF-8, and the file path becomes the source.
                        string htmlFilename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MentionsLegale.htm");
                        if (File.Exists(htmlFilename))
                        {
                            File.Delete(htmlFilename);
                        }
                        UTF8Encoding encoding = new UTF8Encoding();
                        byte[] writeByteArray;
                        using (FileStream fs = File.Create(htmlFilename))
                        {
                            writeByteArray = encoding.GetBytes($"<meta charset='UTF-8' /> {uri}");
                            fs.Write(writeByteArray, 0, writeByteArray.Length);
                        }
                        uri = htmlFilename;
                        WebViewMentionsLegales.Source = uri;
                        break;
                }
                BtnAccpeter.IsEnabled=true;
            }

            // Refuse and the panel appear whatever the reply was, so the member can always leave.
            BtnRefuser.IsEnabled = true;
            
            PageAcceptMentionsLegales.IsVisible = true;
        }

        private async void BtnRefuser_OnClicked(object sender, EventArgs e)

        {
            await  DisplayAlert("Info !", "En refusant les mentions légales, vous ne pouvez utiliser l'application", "OK");
            // Every stored member is disconnected and the terminal's connected id cleared before
            // the login page replaces the main page.
            Utilisateur_BD.disconnectAll();
            TerminalUtils.getTerminal().id_utilisateur_connecte = "";
            System.Console.WriteLine("Déconnexion !");
            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
            var pageConnexion = new LoginInscription(1)
            {
                Title = "Espace client LANSARA"
            };
            var navPage = new NavigationPage(pageConnexion);
            Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      Application.Current.MainPage = navPage;
                  });

        }

        private void BtnAccpeter_OnClicked(object sender, EventArgs e)
        {
            Utilisateur user = Utilisateur_BD.getUtilisateurConnecte();
            user.MentionsLegalesAccepte = true;
            // The acceptance date is taken from local device time.
            user.MentionsLegalesDate = DateTime.Now;
            Utilisateur_BD.save(user);
            
            var pageAvantAccueil = new AvantAccueil()
            {
                Title = "Actualité"
            };
            var navPage = new NavigationPage(pageAvantAccueil);
            Device.BeginInvokeOnMainThread(
                  () =>
                  {
                      Application.Current.MainPage = navPage;
                  });
         

        }
    }
}
