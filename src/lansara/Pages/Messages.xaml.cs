/*
 * Loads the connected user's messages through Message_BD, builds a display item for each dated one
 * and binds them to ListeMessages. Every message that was unread is then marked read and saved, so
 * opening this page counts as reading them all.
 */
using DataAccess;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace lansara.Pages
{
    public partial class Messages : ContentPage
    {

        ObservableCollection<MessageVisuel> messages;

        class MessageVisuel
        {
            public string title { get; set; }
            public string subtitle { get; set; }
            public bool read { get; set; }
            public string date { get; set; }
            /// <summary>
            /// White for read messages and blue for unread ones, so the list can colour each row by
            /// its read state.
            /// </summary>
            public string readcolor
            {
                get
                {
                    if (read == true)
                        return "#FFFFFF";
                    else
                        return "#45B4E9";
                }
            }
            public string sujet_message { get; set; }
            public string date_message { get; set; }
            public string contenu_message { get; set; }
            public string sujet_date_message { get; set; }
        }

        public Messages()
        {
            InitializeComponent();

            messages = new ObservableCollection<MessageVisuel>();


            foreach (Message message in Message_BD.getListeMessages(TerminalUtils.getIdUtilisateurConnecte()))
            {

                // Messages without a send date are left out of the list, but the block below still
                // marks them read.
                if (message.date_envoi.HasValue)
                {
                    messages.Add(new MessageVisuel()
                    {
                        title = message.objet,
                        date = message.date_envoi.Value.ToString("dd/MM/yyyy HH:mm"),
                        date_message = message.date_envoi.Value.ToString("dd/MM/yyyy HH:mm"),
                        subtitle = message.message,
                        read = (message.non_lu == 0 ? true : false),
                        sujet_message = message.objet,
                        contenu_message = message.message,
                        sujet_date_message = message.objet.Trim() + " " + string.Format("{0:dd/MM/yyyy HH:mm}", message.date_envoi.Value)
                    });

                }

                // passage en message lu si on le consulte
                if (message.non_lu == 1)
                {
                    // Saving each message here means the next opening shows it as read.
                    message.non_lu = 0;
                    Message_BD.save(message);
                }

            }

            ListeMessages.ItemsSource = messages;
        }

    }
}
