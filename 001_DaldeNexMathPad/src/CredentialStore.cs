/*
 * Persists login details in the Xamarin.Auth account store under the application name given to the
 * constructor. A login is saved either as a password login or as an external-provider login, and
 * each save writes a new Account that holds one of the two properties. Each read property opens
 * the store again and looks only at the first account found for that name, returning null when
 * there is none.
 */
using System.Linq;
using Xamarin.Auth;

namespace DaldeNex.MathPad
{
    class CredentialStore
    {
        readonly string _applicationName;

        public CredentialStore(string applicationName)
        {
            _applicationName = applicationName;
        }

        public void SaveCredentials(string userName, string password)
        {
            // A null or blank user name or password is ignored, so nothing is written and no
            // exception is raised.
            if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password))
            {
                var account = new Account(userName);
                account.Properties.Add("Password", password);
                account.Properties.Remove("Provider");
                AccountStore.Create().Save(account, _applicationName);
            }
        }

        public void DeleteCredentials(string userName)
        {
            // userName only has to be non-blank; the account deleted is the first one stored under
            // the application name, whatever its user name.
            if (!string.IsNullOrWhiteSpace(userName))
            {
                var account = AccountStore.Create().FindAccountsForService(_applicationName).FirstOrDefault();
                if (account != null)
                {
                    AccountStore.Create().Delete(account, _applicationName);
                }
            }
        }

        public void SaveExternalLogin(string userName, string provider)
        {
            if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(provider))
            {
                var account = new Account(userName);
                account.Properties.Add("Provider", provider);
                account.Properties.Remove("Password");
                AccountStore.Create().Save(account, _applicationName);
            }
        }

        public string LastUserName
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(_applicationName).FirstOrDefault();
                return account?.Username;
            }
        }

        public string LastPassword
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(_applicationName).FirstOrDefault();
                // Returns null when no account exists, and also when the first account came from
                // SaveExternalLogin, which stores no Password property.
                return account != null && account.Properties.TryGetValue("Password", out string password) ? password : null;
            }
        }

        public string LastExternalProvider
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(_applicationName).FirstOrDefault();
                return account != null && account.Properties.TryGetValue("Provider", out string provider) ? provider : null;
            }
        }
    }
}
