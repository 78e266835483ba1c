// Stand-in for Xamarin.Auth's Account and AccountStore: accounts kept in a JSON file in the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Auth
{
	public class Account
	{
		public Account()
		{
		}

		public Account(string username)
		{
			Username = username;
		}

		public Account(string username, IDictionary<string, string> properties)
		{
			Username = username;
			Properties = new Dictionary<string, string>(properties);
		}

		public virtual string Username { get; set; }
		public virtual Dictionary<string, string> Properties { get; private set; } = new Dictionary<string, string>();
	}

	public abstract class AccountStore
	{
		public abstract IEnumerable<Account> FindAccountsForService(string serviceId);
		public abstract void Delete(Account account, string serviceId);
		public abstract void Save(Account account, string serviceId);

		/// <summary>The store file: accounts.json under Android.Content.Context.DataDirectory.</summary>
		public static AccountStore Create() => new FileAccountStore(Path.Combine(Android.Content.Context.DataDirectory, "accounts.json"));

		class StoredAccount
		{
			public string Service { get; set; }
			public string Username { get; set; }
			public Dictionary<string, string> Properties { get; set; }
		}

		class FileAccountStore : AccountStore
		{
			readonly string _file;

			public FileAccountStore(string file)
			{
				_file = file;
			}

			List<StoredAccount> Load()
			{
				return File.Exists(_file) ? JsonSerializer.Deserialize<List<StoredAccount>>(File.ReadAllText(_file)) : new List<StoredAccount>();
			}

			/// <summary>
			/// Accounts go to a JSON file in plain text, unlike Xamarin.Auth's Android store, which
			/// keeps them in a password-protected keystore file.
			/// </summary>
			void Store(List<StoredAccount> accounts)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_file));
				File.WriteAllText(_file, JsonSerializer.Serialize(accounts));
			}

			public override IEnumerable<Account> FindAccountsForService(string serviceId)
			{
				return Load().Where(a => a.Service == serviceId).Select(a => new Account(a.Username, a.Properties)).ToList();
			}

			/// <summary>Saving replaces the service's account of the same user name.</summary>
			public override void Save(Account account, string serviceId)
			{
				var accounts = Load();
				accounts.RemoveAll(a => a.Service == serviceId && a.Username == account.Username);
				accounts.Add(new StoredAccount { Service = serviceId, Username = account.Username, Properties = account.Properties });
				Store(accounts);
			}

			public override void Delete(Account account, string serviceId)
			{
				var accounts = Load();
				accounts.RemoveAll(a => a.Service == serviceId && a.Username == account.Username);
				Store(accounts);
			}
		}
	}
}
