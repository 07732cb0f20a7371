// Stands in for Xamarin.Auth: accounts kept per service in a JSON file of the personal folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        readonly string file;

        AccountStore(string file) { this.file = file; }

        /// <summary>
        /// The context is ignored; on Android the real store keeps accounts in a keystore file, not
        /// in a JSON file.
        /// </summary>
        public static AccountStore Create(global::Android.Content.Context context) =>
            new AccountStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), ".xamarin-auth-accounts.json"));

        public IEnumerable<Account> FindAccountsForService(string serviceId) =>
            Load().Where(e => e.ServiceId == serviceId).Select(e => ToAccount(e)).ToList();

        // An account saved again for the same service and user name replaces the one kept.
        public void Save(Account account, string serviceId)
        {
            var entries = Load();
            entries.RemoveAll(e => e.ServiceId == serviceId && e.Username == account.Username);
            entries.Add(new Entry { ServiceId = serviceId, Username = account.Username, Properties = new Dictionary<string, string>(account.Properties) });
            File.WriteAllText(file, JsonSerializer.Serialize(entries));
        }

        public void Delete(Account account, string serviceId)
        {
            var entries = Load();
            entries.RemoveAll(e => e.ServiceId == serviceId && e.Username == account.Username);
            File.WriteAllText(file, JsonSerializer.Serialize(entries));
        }

        List<Entry> Load() => File.Exists(file) ? JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file)) : new List<Entry>();

        static Account ToAccount(Entry e)
        {
            var account = new Account { Username = e.Username };
            foreach (var p in e.Properties)
                account.Properties.Add(p.Key, p.Value);
            return account;
        }

        class Entry
        {
            public string ServiceId { get; set; }
            public string Username { get; set; }
            public Dictionary<string, string> Properties { get; set; }
        }
    }
}
