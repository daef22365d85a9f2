/*
 * Implements the OidcClient browser by sending the sign-in or sign-out URL to the platform web
 * authenticator and turning its reply into a BrowserResult. InvokeAsync maps a cancelled
 * authenticator to UserCancel and returns end-session requests unparsed. For any other request it
 * rebuilds a redirect URL from the returned properties through ParseAuthenticatorResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Xamarin.Essentials;

namespace MimeTor.Sso
{
    public class OidcClientBrowser : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            App.Log.Information("callbackUrl? {0}, {1}", options.StartUrl, options.EndUrl);
            WebAuthenticatorResult result;
            try
            {
                result = await WebAuthenticator.AuthenticateAsync(new Uri(options.StartUrl), new Uri(options.EndUrl));
            }
            catch (TaskCanceledException)
            {
                // The member closed the browser before the sign-in came back.
                return new BrowserResult { ResultType = BrowserResultType.UserCancel };
            }
            // Sign-out is recognised by "endsession" in the start URL, and the start URL itself is
            // returned as the response.
            if (options.StartUrl.Contains("endsession"))
            {
                return new BrowserResult { ResultType = BrowserResultType.Success, Response = options.StartUrl };
            }
            var response = new IdentityModel.Client.AuthorizeResponse(ParseAuthenticatorResult(result, options.EndUrl));
            Console.WriteLine(response);
            // The token is checked only after the authenticator has returned, so a cancel during
            // the wait yields Timeout and does not end the wait.
            if (cancellationToken.IsCancellationRequested)
            {
                return new BrowserResult { ResultType = BrowserResultType.Timeout };
            }
            else
            {
                return new BrowserResult { ResultType = BrowserResultType.Success, Response = ParseAuthenticatorResult(result, options.EndUrl) };
            }
        }

        /// <summary>
        /// A key missing from the returned properties, or a null result, yields an empty value; an
        /// error the provider returned is passed on, so the login ends with that error.
        /// </summary>
        private string ParseAuthenticatorResult(WebAuthenticatorResult result, string redirect)
        {
            string code = result?.Get("code");
            string scope = result?.Get("scope");
            string state = result?.Get("state");
            string sessionState = result?.Get("session_state");
            string error = result?.Get("error");
            return redirect + "#code=" + code + "&scope=" + scope + "&state=" + state + "&session_state=" + sessionState + (error == null ? "" : "&error=" + error);
        }
    }
}
