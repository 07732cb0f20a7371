/*
 * Checks the messages page. Setup marks one stored message unread and adds one with no send date.
 * The test then checks that the list shows dated messages newest first and colours unread ones
 * blue. It also checks that opening the page saves every message as read, so a second opening
 * shows them all white. The added message is deleted in a finally block.
 */
using DataAccess;
using lansara.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace lansara.Tests
{
    public class MessagesTests
    {
        /// <summary>
        /// The values the list items expose as readcolor: blue for unread, white for read.
        /// </summary>
        const string Bleu = "#45B4E9", Blanc = "#FFFFFF";

        [Fact]
        public void TheMessagesAreListedNewestFirstUnreadMarkedAndSavedReadOnceShown()
        {
            AppDriver.SignIn();
            // Sets up the store, then records the colour each dated message should have, in the
            // store's order.
            var avant = AndroidHost.Run(() =>
            {
                // A new message, and one with no send date.
                var m = Message_BD.getListeMessages(AppDriver.MarieId)[0];
                m.non_lu = 1;
                Message_BD.save(m);
                Message_BD.save(new Message { id_message = 9199, id_utilisateur = AppDriver.MarieId, objet = "Sans date", message = "-", non_lu = 1 });
                // The page lists only dated messages, so the undated one is left out of the
                // expected colours.
                return Message_BD.getListeMessages(AppDriver.MarieId).Where(m => m.date_envoi.HasValue).Select(m => m.non_lu == 1 ? Bleu : Blanc).ToList();
            });
            try
            {
                var lignes = Ouvrir();
                Assert.Equal(new[] { "Nouvelle attestation disponible", "Votre remboursement optique", "Bienvenue dans votre espace client" },
                    lignes.Select(l => Valeur(l, "sujet_message")));
                Assert.Equal(DateTime.Today.AddDays(-3).ToString("dd/MM/yyyy") + " 16:40", Valeur(lignes[0], "date_message"));
                // The message marked unread must be first and blue, so the check is not met by an
                // all-white list.
                Assert.Equal(Bleu, avant[0]);
                Assert.Equal(avant, lignes.Select(l => Valeur(l, "readcolor")));
                // Every stored message, including the undated one that is not listed, must be
                // saved as read.
                Assert.All(AndroidHost.Run(() => Message_BD.getListeMessages(AppDriver.MarieId)), m => Assert.Equal(0, m.non_lu));

                AppDriver.On(p => p.Navigation.PopAsync(false));
                AppDriver.WaitFor<MenuAccueil>();
                // Once read, a second opening shows every listed message white.
                Assert.All(Ouvrir(), l => Assert.Equal(Blanc, Valeur(l, "readcolor")));
            }
            finally
            {
                // Removes the added message so the store returns to its seeded rows.
                AndroidHost.Run(() => { lock (Data.Connection) Data.Connection.Delete<Message>(9199); });
            }
        }

        static List<object> Ouvrir()
        {
            AppDriver.Tap("Mes messages");
            var page = AppDriver.WaitFor<Pages.Messages>();
            // The list's items are read as plain objects; Valeur gets their fields by reflection.
            return AndroidHost.Run(() => page.FindByName<ListView>("ListeMessages").ItemsSource.Cast<object>().ToList());
        }

        /// <summary>
        /// Reads a string property by name; a missing property or a non-string value throws.
        /// </summary>
        static string Valeur(object ligne, string nom) => (string)ligne.GetType().GetProperty(nom).GetValue(ligne);
    }
}
