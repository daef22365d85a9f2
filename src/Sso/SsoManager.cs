/*
 * Each sign-in, refresh or sign-out builds a new OidcClient for the account. A sign-in or refresh
 * fills that account's SsoCredentialManager from the claims and the identity token, then writes
 * the refresh token to the account's Preferences row in BtContentDatabase. Sign-out clears the
 * account here before it calls the provider. Init clears both accounts and then tries a silent
 * refresh for each.
 */
using System;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using MimeTor.Data;
using MimeTor.Models;

namespace MimeTor.Sso
{
    /// <summary>
    /// Signs members in to the "VGR" (events) and "GALRERA" (profile) accounts through OpenID
    /// Connect. Each account's refresh token is kept in the Preferences table, so a member stays
    /// signed in after the app restarts. SsoCredentialsChanged is raised with the account's
    /// SsoCredentialManager as its sender.
    /// </summary>
    public static class SsoManager
    {
        /// <summary>
        /// Subscribers read SsoId, Name and NameId from the sender; an empty SsoId means the
        /// account is signed out.
        /// </summary>
        public static event EventHandler SsoCredentialsChanged;

        static readonly SsoCredentialManager vgr = new SsoCredentialManager("VGR");
        static readonly SsoCredentialManager galrera = new SsoCredentialManager("GALRERA");

        // The sign-in provider; production by default, MIMETOR_SSO_AUTHORITY points a run elsewhere.
        static string Authority => Setting("MIMETOR_SSO_AUTHORITY", "https://login.mimetor.example");
        static string RedirectUri => Setting("MIMETOR_SSO_REDIRECT", "org.mimetor.app://callback");

        /// <summary>
        /// Only an unset variable gives the production value; a variable set to an empty string is
        /// used as it is.
        /// </summary>
        static string Setting(string name, string production) => Environment.GetEnvironmentVariable(name) ?? production;

        /// <summary>
        /// At the app's start: both accounts are signed in again with their stored refresh tokens.
        /// </summary>
        public static void Init()
        {
            // Clears anything held in memory first, so a refresh that fails or finds no token
            // leaves the account signed out.
            vgr.SignOut();
            galrera.SignOut();
            // UpdateLoginStatus is async void, so Init cannot wait for these refreshes. Listeners
            // learn the outcome from SsoCredentialsChanged.
            UpdateVgrLoginStatus(true);
            UpdateGalreraLoginStatus(true);
        }

        public static Task LoginVgrAsync() => LoginAsync(vgr);

        public static Task LoginGalreraAsync() => LoginAsync(galrera);

        public static Task LogoutGalreraAsync() => LogoutAsync(galrera);

        /// <summary>
        /// Raises SsoCredentialsChanged with the VGR credentials; with refresh, after signing in
        /// again with the stored refresh token.
        /// </summary>
        public static void UpdateVgrLoginStatus(bool refresh) => UpdateLoginStatus(vgr, refresh);

        public static void UpdateGalreraLoginStatus(bool refresh) => UpdateLoginStatus(galrera, refresh);

        /// <summary>
        /// Preferences row for each account: 1 for vgr, 2 for any other account, which here means
        /// galrera.
        /// </summary>
        static int TokenRow(SsoCredentialManager account) => account == vgr ? 1 : 2;

        static string ClientId(SsoCredentialManager account) => account == vgr
            ? Setting("MIMETOR_SSO_VGR_CLIENT", "mimetor-vgr")
            : Setting("MIMETOR_SSO_GALRERA_CLIENT", "mimetor-galrera");

        /// <summary>
        /// The offline_access scope is what asks the provider for a refresh token.
        /// </summary>
        static OidcClient Client(SsoCredentialManager account)
        {
            return new OidcClient(new OidcClientOptions
            {
                Authority = Authority,
                ClientId = ClientId(account),
                Scope = "openid profile offline_access",
                RedirectUri = RedirectUri,
                PostLogoutRedirectUri = RedirectUri,
                Browser = new OidcClientBrowser(),
                ResponseMode = OidcClientOptions.AuthorizeResponseMode.Redirect
            });
        }

        static async Task LoginAsync(SsoCredentialManager account)
        {
            // An account that is already signed in skips the browser and only raises the event
            // again.
            if (string.IsNullOrEmpty(account.SsoId))
            {
                var result = await Client(account).LoginAsync(new LoginRequest());
                // On error the account stays as it was, and no event is raised.
                if (result.IsError)
                {
                    App.Log.Error("Sign-in to {0} failed: {1}", account.domain, result.Error);
                    return;
                }
                account.SignIn(result.User.Claims);
                account.IdentityToken = result.IdentityToken;
                // If the reply carries no refresh token, the null passed here deletes the
                // account's stored row.
                await StoreRefreshToken(account, result.RefreshToken);
            }
            RaiseChanged(account);
        }

        /// <summary>
        /// Forgets the account here first, then ends its session at the provider.
        /// </summary>
        static async Task LogoutAsync(SsoCredentialManager account)
        {
            // Read before SignOut clears it, because the provider's logout takes it as a hint.
            var identityToken = account.IdentityToken;
            account.SignOut();
            await StoreRefreshToken(account, null);
            RaiseChanged(account);
            // Runs after the local sign-out and the event, so the member is already signed out
            // here even if this call fails.
            await Client(account).LogoutAsync(new LogoutRequest { IdTokenHint = identityToken });
        }

        static async void UpdateLoginStatus(SsoCredentialManager account, bool refresh)
        {
            if (refresh)
            {
                try
                {
                    await RefreshAsync(account);
                }
                catch (Exception e)
                {
                    // Logged and not rethrown, because an exception from async void would escape;
                    // the event below is still raised.
                    App.Log.Error(e, "Signing in to {0} again failed", account.domain);
                }
            }
            RaiseChanged(account);
        }

        static async Task RefreshAsync(SsoCredentialManager account)
        {
            var db = await BtContentDatabase.Instance;
            var row = TokenRow(account);
            var stored = await db.GetItemAsync<Preferences>(p => p.Id == row);
            // With no stored row or no token there is nothing to refresh, and the account stays as
            // it was.
            if (stored == null || string.IsNullOrEmpty(stored.RefreshToken))
                return;

            var client = Client(account);
            var tokens = await client.RefreshTokenAsync(stored.RefreshToken);
            if (tokens.IsError)
            {
                App.Log.Error("Refreshing {0} failed: {1}", account.domain, tokens.Error);
                return;
            }
            var user = await client.GetUserInfoAsync(tokens.AccessToken);
            // A failed user-info read returns without signing in or storing the new tokens.
            if (user.IsError)
                return;
            account.SignIn(user.Claims);
            account.IdentityToken = tokens.IdentityToken;
            // When the reply has no new refresh token, the stored one is written back rather than
            // deleted.
            await StoreRefreshToken(account, tokens.RefreshToken ?? stored.RefreshToken);
        }

        static async Task StoreRefreshToken(SsoCredentialManager account, string refreshToken)
        {
            var db = await BtContentDatabase.Instance;
            var row = TokenRow(account);
            if (refreshToken == null)
                await db.DeleteItemAsync<Preferences>(p => p.Id == row);
            else
                await db.SaveItemAsync(new Preferences { Id = row, RefreshToken = refreshToken }, p => p.Id == row);
        }

        static void RaiseChanged(SsoCredentialManager account)
        {
            SsoCredentialsChanged?.Invoke(account, EventArgs.Empty);
        }
    }
}
