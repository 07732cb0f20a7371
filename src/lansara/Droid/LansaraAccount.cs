/*
 * Holds a Xamarin.Auth account store, created from the Forms context when the class is built.
 */
using Xamarin.Forms;
using Xamarin.Auth;
namespace lansara.Droid
{
    public class LansaraAccount
    {
        public AccountStore store { get; set; }

        public LansaraAccount()
        {
            store = AccountStore.Create(Forms.Context);
        }
    }
}
