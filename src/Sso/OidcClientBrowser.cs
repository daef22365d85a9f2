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
            WebAuthenticatorResult result = await WebAuthenticator.AuthenticateAsync(new Uri(options.StartUrl), new Uri(options.EndUrl));
            // Logout needs no callback parsing; the start URL itself is returned as the success
            // response.
            if (options.StartUrl.Contains("endsession"))
            {
                return new BrowserResult { ResultType = BrowserResultType.Success, Response = options.StartUrl };
            }
            var response = new IdentityModel.Client.AuthorizeResponse(ParseAuthenticatorResult(result, options.EndUrl));
            Console.WriteLine(response);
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
        /// Each key must be present in the returned properties; a null result yields empty values.
        /// </summary>
        private string ParseAuthenticatorResult(WebAuthenticatorResult result, string redirect)
        {
            string code = result?.Properties["code"];
            string scope = result?.Properties["scope"];
            string state = result?.Properties["state"];
            string sessionState = result?.Properties["session_state"];
            return redirect + "#code=" + code + "&scope=" + scope + "&state=" + state + "&session_state=" + sessionState;
        }
    }
}
