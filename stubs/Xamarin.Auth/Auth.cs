// Stand-in for Xamarin.Auth (not served by the registry): there is no browser sign-in here.
// OAuth2Authenticator.SignIn completes at once: authenticated, with an Account for SignInEmail,
// when the launcher or a test has set that e-mail; unauthenticated when it is not set.
using System;
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            Properties = new Dictionary<string, string>(properties);
        }

        public string Username { get; }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public Account Account { get; }

        public bool IsAuthenticated => Account != null;
    }

    public class OAuth2Authenticator
    {
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            ClientId = clientId;
            Scope = scope;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
        }

        /// <summary>
        /// The e-mail of the user that signs in; null means the sign-in is cancelled.
        /// </summary>
        public static string SignInEmail { get; set; }

        public string ClientId { get; }
        public string Scope { get; }
        public Uri AuthorizeUrl { get; }
        public Uri RedirectUrl { get; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public void SignIn()
        {
            var email = SignInEmail;
            var account = string.IsNullOrEmpty(email)
                ? null
                : new Account(email, new Dictionary<string, string> { ["email"] = email });
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));
        }
    }
}
