using Xamarin.Forms;

namespace lansara.Pages
{
    /// <summary>
    /// Classe permettant de recharger le rendu du picker, suite à un changement d'index utilisateur
    /// </summary>
    public class MyPicker : Picker
    {
        /// <summary>
        /// Without remeasuring, the picker keeps the size of the previous selection's text.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == Picker.SelectedIndexProperty.PropertyName)
            {
                this.InvalidateMeasure();
            }
        }
    }
}
