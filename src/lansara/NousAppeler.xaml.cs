/*
 * Code-behind for a contact page. Its button dials a tel: URI on the device, and its constructor
 * shows the contact time range read from the general settings.
 */
using System;
using Xamarin.Forms;

namespace lansara
{
    public partial class NousAppeler : ContentPage
    {
        void Handle_Clicked(object sender, System.EventArgs e)
        {
            Device.OpenUri(new Uri("tel:0100000000"));
        }

        public NousAppeler()
        {
            InitializeComponent();
            var plageHoraireRecherche = DataAccess.ParametrageGeneralBd.GetPlageHoraireContact();
            // When the stored range is null or empty, the label keeps the text set in markup.
            if(!string.IsNullOrEmpty(plageHoraireRecherche))
            {
                LabelPlageHoraire.Text = plageHoraireRecherche;
            }
       }
   }
}
