/*
 * Page showing how to request a postal address change by email; tapping the address label plays a
 * click sound and opens a mailto link built from that label's text.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using lansara.Utils;

namespace lansara.Pages {
	public partial class ChangementAdresse : ContentPage {
		public ChangementAdresse () {
			InitializeComponent ();
			LabelBeginMessage.Text = "Pour modifier votre adresse postale, merci d'envoyer votre demande par email à l'adresse ";
			LabelLink.GestureRecognizers.Add (LinkGestureRecognizer);
			LabelEndMessage.Text = "avec les pièces suivantes :\n- Pièce d'identité \n- Justificatif d'adresse";
		}
		void LinkGestureRecognizer_OnTapped (object sender, EventArgs e) {
			DependencyService.Get<ISound> ().PlayClickSound ();
			// Commas are stripped from the label text before it is appended to the mailto URI.
			Device.OpenUri (new Uri ("mailto:" + LabelLink.Text.Replace (",", string.Empty)));
		}
	}
}
