// Stand-in for Microsoft.Identity.Client (the Microsoft sign-in service can't be had here):
// the members the program calls. The interactive sign-in signs an account in at once, without
// a window; a silent token is given only for an account signed in here. Every token is new.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public interface IAccount
    {
        string Username { get; }
    }

    public class AuthenticationResult
    {
        public string AccessToken { get; set; }
    }

    public class AcquireTokenSilentParameterBuilder
    {
        private readonly Func<AuthenticationResult> acquire;

        internal AcquireTokenSilentParameterBuilder(Func<AuthenticationResult> acquire)
        {
            this.acquire = acquire;
        }

        /// <summary>
        /// forceRefresh is ignored, since every token here is new; MSAL gives a cached token unless
        /// a refresh is forced or it has expired.
        /// </summary>
        public AcquireTokenSilentParameterBuilder WithForceRefresh(bool forceRefresh)
        {
            return this;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.Run(acquire);
        }
    }

    public class AcquireTokenInteractiveParameterBuilder
    {
        private readonly Func<AuthenticationResult> acquire;

        internal AcquireTokenInteractiveParameterBuilder(Func<AuthenticationResult> acquire)
        {
            this.acquire = acquire;
        }

        public Task<AuthenticationResult> ExecuteAsync()
        {
            return Task.Run(acquire);
        }
    }

    public interface IPublicClientApplication
    {
        Task<IEnumerable<IAccount>> GetAccountsAsync();
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes);
        AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account);
    }

    public class PublicClientApplicationBuilder
    {
        private string clientId;

        public static PublicClientApplicationBuilder Create(string clientId)
        {
            return new PublicClientApplicationBuilder { clientId = clientId };
        }

        public IPublicClientApplication Build()
        {
            return new PublicClientApplication(clientId);
        }
    }

    internal class Account : IAccount
    {
        public string Username { get; set; }
    }

    internal class PublicClientApplication : IPublicClientApplication
    {
        private readonly string clientId;
        private readonly List<IAccount> accounts = new List<IAccount>();

        public PublicClientApplication(string clientId)
        {
            this.clientId = clientId;
        }

        public Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            lock (accounts)
                return Task.FromResult<IEnumerable<IAccount>>(accounts.ToArray());
        }

        /// <summary>
        /// The scopes are ignored, and the first interactive call signs in the current Windows user
        /// without a window.
        /// </summary>
        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive(IEnumerable<string> scopes)
        {
            return new AcquireTokenInteractiveParameterBuilder(() =>
            {
                lock (accounts)
                    if (accounts.Count == 0)
                        accounts.Add(new Account { Username = Environment.UserName });
                return NewToken();
            });
        }

        public AcquireTokenSilentParameterBuilder AcquireTokenSilent(IEnumerable<string> scopes, IAccount account)
        {
            return new AcquireTokenSilentParameterBuilder(() =>
            {
                lock (accounts)
                    if (account == null || !accounts.Contains(account))
                        throw new InvalidOperationException("No account is signed in; an interactive sign-in is needed.");
                return NewToken();
            });
        }

        private AuthenticationResult NewToken()
        {
            return new AuthenticationResult { AccessToken = clientId + "." + Guid.NewGuid().ToString("N") };
        }
    }
}
