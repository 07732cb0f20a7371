/*
 * Downloads an attestation PDF, writes it to a local file and shows it. The constructor stores the
 * id and action, adds a mail button to PageAttestation and starts TelechargerAttestation without
 * awaiting it. That method asks VoirAttestationWs for the document. When the reply has filename,
 * pdf_base64 and url, it decodes the base64 into a file whose path CheminDansDossier keeps inside
 * a per-platform folder. It then rebuilds the layout with a CustomWebView on that path, followed
 * by the same button. The button opens EnvoyerAttestation with the same id and action.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Android.Content.Res;
using System.Json;
using lansara.Utils;




namespace lansara.Pages
{
    public partial class FicheAttestation : ContentPage
    {
        
        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        private string IdAdhesion { get; }
        private string Action { get; set; }
        
        private Button BtnEnvoyer { get; }

        public FicheAttestation(string idAdhesion, string action)
        {
            InitializeComponent();
            IdAdhesion = idAdhesion;
            Action = action;
            BtnEnvoyer = new Button { Text = "Envoyer par mail" };
            BtnEnvoyer.Clicked += BtnEnvoyerOnClicked;
            PageAttestation.Children.Add(BtnEnvoyer);
            // The call returns at its first await, so the page is built first and its layout is
            // replaced once the reply arrives.
            TelechargerAttestation();
        }
        
        private void BtnEnvoyerOnClicked(object sender, EventArgs eventArgs)
        {
            Console.WriteLine("Demande d'envoi d'attestation.");
            
            Navigation.PushAsync(new EnvoyerAttestation(IdAdhesion, Action)
            {
                Title = "Attestation / Envoi par mail"
            });
        }

        /// <summary>
        /// Returns the full path of nomFichier resolved inside dossier, or null if it would leave
        /// it. A null or empty folder means the current directory. For example, "/data" with
        /// "a.pdf" gives "/data/a.pdf", while "/data" with "../x.pdf" resolves to "/x.pdf", which
        /// fails the prefix test and gives null.
        /// </summary>
        private static string CheminDansDossier(string dossier, string nomFichier)
        {
            var baseComplete = Path.GetFullPath(string.IsNullOrEmpty(dossier) ? "." : dossier);
            // Ends the base with exactly one separator, so a sibling such as "/data2/a.pdf" does
            // not match the prefix "/data".
            baseComplete = baseComplete.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var chemin = Path.GetFullPath(Path.Combine(baseComplete, nomFichier));
            // The ordinal comparison is case-sensitive.
            return chemin.StartsWith(baseComplete, StringComparison.Ordinal) ? chemin : null;
        }

        private async void TelechargerAttestation()
        {
            var result = await DataAccess.VoirAttestationWs.Push(new DataAccess.VoirAttestation
            {
                IdCrypte = DataAccess.TerminalUtils.getIdUtilisateurConnecte(),
                IdAdhesion = IdAdhesion,
                Action = Action
            });
            
            /*
             *  Si OK alors on affiche le PDF
             */
            if (result != null && result.ContainsKey("filename") && result.ContainsKey("pdf_base64") && result.ContainsKey("url"))
            {
                string path;
                // iOS writes under MyDocuments and other platforms under Personal. Both branches
                // then do the same thing.
                if (Device.RuntimePlatform.Equals(Device.iOS))
                {
                    path = CheminDansDossier(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),  result["filename"]);
                    if (path == null)
                    {
                        // Leaving here also skips the status check below, so no error alert is
                        // shown.
                        return;
                    }
                    // Removes a previous copy that has the same name.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    var contenu_pdf = result["pdf_base64"];
                    using (var stream = File.Create(path))
                    {
                        var pdf = Convert.FromBase64String(contenu_pdf);
                        stream.Write(pdf, 0, pdf.Length);
                    }
                }
                else
                {
                    var filename = result["filename"];

                    var pathdownload = CheminDansDossier(
                        Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
                    if (pathdownload == null)
                    {
                        return;
                    }
                    if (File.Exists(pathdownload))
                    {
                        File.Delete(pathdownload);
                    }
                    
                    var contenu_pdf = result["pdf_base64"];
                    using (var stream = File.Create(pathdownload))
                    {
                        var pdf = Convert.FromBase64String(contenu_pdf);
                        stream.Write(pdf, 0, pdf.Length);
                    }

                    path = pathdownload;
                }
                
                /*
                 *  Affichage du PDF
                 */
                ViewAttestation.Uri = path;
                // Clearing also removes the button that the constructor added, which is why the
                // button is added again after the view.
                PageAttestation.Children.Clear();
                PageAttestation.Children.Add(
                    new CustomWebView
                    {
                        Uri = path, 
                        HorizontalOptions = LayoutOptions.FillAndExpand, 
                        VerticalOptions = LayoutOptions.FillAndExpand
                    }
                );
                // The same Button instance is reused, so its Clicked handler is still attached.
                PageAttestation.Children.Add(BtnEnvoyer);
            }
            
            // This runs independently of the PDF branch. An alert appears only for status "error"
            // together with a message, and a null reply shows nothing.
            if (result != null && result.ContainsKey("status"))
            {
                bool error = result["status"] == "error";
                if (error && result.ContainsKey("message")) await DisplayAlert("Erreur ! ", result["message"], "OK");
            }
        }
    }
}
