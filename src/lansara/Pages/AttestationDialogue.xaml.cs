/*
 * A compiled-XAML content view whose code only builds its layout from the markup.
 */
using System.Json;
using DataAccess;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace lansara.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttestationDialogue : ContentView
    {

        public AttestationDialogue()
        {
            InitializeComponent();
        }
    }
}
