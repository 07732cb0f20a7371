/*
 * Fetches and shows a contract's guarantee document, with a button that opens the mail-sending
 * page for the same contract code. The constructor builds the page, then starts the download
 * without waiting for it. When the web service returns "url", "pdf" and "filename", the document
 * path is taken from the URL when "pdf" is empty; otherwise the base64 "pdf" is decoded into a
 * file in the personal folder. The page content is then replaced by a web view of that path, with
 * the button placed after it. A "status" of "error" with a "message" is shown as an alert.
 */
using DataAccess;
using lansara.Utils;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace lansara.Pages
{
    public partial class VoirDocGarantie : ContentPage
    {
        private String CodeContrat { get; set; }

        private Button BtnEnvoyer { get; }

        public VoirDocGarantie(string codeContrat)
        {
            InitializeComponent();
            CodeContrat = codeContrat;
            BtnEnvoyer = new Button { Text = "Envoyer par mail" };
            BtnEnvoyer.Clicked += BtnEnvoyerOnClicked;
            PageGarantie.Children.Add(BtnEnvoyer);
            // Not awaited, so the page appears with only the button until the response arrives.
            TelechargerGarantie();
        }

        void BtnEnvoyerOnClicked(object sender, EventArgs e)
        {
            Console.WriteLine("Demande d'envoi de doc garantie.");
            this.Navigation.PushAsync(new EnvoyerDocGarantie(CodeContrat) { Title = "Doc Garantie / Envoi par mail" });
        }
        private async void TelechargerGarantie()
        {
            var result = await VoirDocGarantieWs.Push(new VoirGarantie { CodeContrat = CodeContrat });

            // Si la requête est un succès
            if (result != null && result.ContainsKey("url") && result.ContainsKey("pdf") && result.ContainsKey("filename"))
            {
                string url = (string)result["url"];
                string filename = (string)result["filename"];
                string pdf = (string)result["pdf"];
                string documentsPath = null;
                // Si le serveur ne renvoi pas le pdf, on l'affiche depuis l'url.
                if(String.IsNullOrEmpty(pdf))
                {
                    // With no PDF content, the path is built from the server URL and filename, and
                    // an "available soon" alert is shown before the view is set.
                    documentsPath = Path.Combine(url, filename);
                    await DisplayAlert("Info !", "Ce document sera disponible très prochainement ! \nMerci de votre compréhension.", "OK");
                } else
                {
                    // Sinon on stocke sur le téléphone pour l'afficher.
                    string path = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    // GetFullPath resolves ".." segments, so for folder /d/files and filename
                    // "../x.pdf" the path becomes /d/x.pdf; it fails the prefix check and the
                    // method returns with nothing shown.
                    documentsPath = Path.GetFullPath(Path.Combine(path, (string)result["filename"]));
                    // The trailing separator keeps a sibling folder such as /d/files2 from passing
                    // the prefix check.
                    string dossierBase = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!documentsPath.StartsWith(dossierBase, StringComparison.Ordinal))
                        return;

                    if (File.Exists(documentsPath))
                        File.Delete(documentsPath);
                    using (var writer = File.Create(documentsPath))
                    {
                        byte[] b = Convert.FromBase64String(pdf);
                        writer.Write(b, 0, b.Length);
                    }
                }
                GarantieWebView.Source = documentsPath;
                // Clearing also removes the button, so it is added back after the web view.
                PageGarantie.Children.Clear();
                PageGarantie.Children.Add(new CustomWebView()
                {
                    Uri = documentsPath,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                });
                PageGarantie.Children.Add(BtnEnvoyer);
            }
            // Checked independently of the document branch, so a response can both show a document
            // and raise an alert.
            if (result != null && result.ContainsKey("status"))
            {
                string status = (string)result["status"];

                switch (status)
                {
                    case "error":
                        if (result.ContainsKey("message")) await DisplayAlert("Erreur ! ", result["message"], "OK");
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
