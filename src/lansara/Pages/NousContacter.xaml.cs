/*
 * Shows a contact page with three tappable images, each of which opens its own page. OnAppearing
 * resets the images on the main thread and shows two of them only when the terminal's
 * ModeDeconnecte flag is off. Each click handler plays a click sound through DependencyService,
 * then pushes a new page without animation from the main thread.
 */
using DataAccess;
using lansara.Utils;
using System;
using System.Json;
using Xamarin.Forms;

namespace lansara.Pages
{
    public partial class NousContacter : ContentPage
    {
        class NousContacterVisuel
        {
            public Image imageSource { get; set; }
            public String textContact { get; set; }
        }

        public NousContacter()
        {
            InitializeComponent();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            Device.BeginInvokeOnMainThread(delegate {
                // The images are hidden and their sources reassigned before visibility is set
                // again, so every appearance ends in the same state whatever was shown before.
                imageMeRappeler.IsVisible = false;
                imageNousAppeler.IsVisible = false;
                imageNousEcrire.IsVisible = false;
                imageMeRappeler.Source = "menu_etre_rappele.png";
                imageNousAppeler.Source = "menu_nous_appeler.png";
                imageNousEcrire.Source = "menu_nousecrire.png";
                // ModeDeconnecte is read on every appearance, so a change in terminal mode shows
                // up the next time the page appears.
                imageMeRappeler.IsVisible = !TerminalUtils.getTerminal().ModeDeconnecte;
                imageNousAppeler.IsVisible = true;
                imageNousEcrire.IsVisible = !TerminalUtils.getTerminal().ModeDeconnecte;

            });
        }

        public void ClicMessages(System.Object sender, System.EventArgs e)
        {
            DependencyService.Get<ISound>().PlayClickSound();
            Device.BeginInvokeOnMainThread(async delegate {
                Page classePage = new NousEcrire { Title = "Votre message" };
                // Passing false turns off the push animation; a new page instance is built on
                // every click.
                await Navigation.PushAsync(classePage, false);
            });
        }

        public void ClicNousAppeler(System.Object sender, System.EventArgs args)
        {
            DependencyService.Get<ISound>().PlayClickSound();
            Device.BeginInvokeOnMainThread(async delegate {
                Page classePage = new NousAppeler { Title = "Nous appeler" };
                await Navigation.PushAsync(classePage, false);
            });

        }

        public void ClicMeRappeler(System.Object sender, System.EventArgs args)
        {
            DependencyService.Get<ISound>().PlayClickSound();
            Device.BeginInvokeOnMainThread(async delegate {
                Page classePage = new MeRappeler { Title = "Demande de rappel" };
                await Navigation.PushAsync(classePage, false);
            });
        }
    }
}
