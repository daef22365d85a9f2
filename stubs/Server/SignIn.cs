// Part of the server stand-in: the sign-in provider of both accounts, an OpenID Connect provider
// at {base}/sso. Its authorize endpoint signs in the member of its data and answers with the code,
// the state and a session state, as a provider does (no scope); codes need their PKCE
// verifier; identity tokens are signed with a key made at start and published as its key set.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace MimeTor.Server;

static class SignIn
{
    sealed record Grant(string ClientId, string RedirectUri, string Nonce, string Challenge, JsonNode Member);

    // Refresh tokens are signed, so they still hold after the stand-in restarts.
    static readonly byte[] refreshKey = Encoding.UTF8.GetBytes("mimetor stand-in refresh tokens");

    public static void Map(WebApplication app, Data data, string issuer)
    {
        var rsa = RSA.Create(2048);
        var keyId = Data.Hash(Convert.ToBase64String(rsa.ExportRSAPublicKey()));
        var grants = new ConcurrentDictionary<string, Grant>();
        var accessTokens = new ConcurrentDictionary<string, JsonNode>();
        var sso = app.MapGroup("/sso");

        sso.MapGet("/.well-known/openid-configuration", () => Json(new JsonObject
        {
            ["issuer"] = issuer,
            ["authorization_endpoint"] = issuer + "/connect/authorize",
            ["token_endpoint"] = issuer + "/connect/token",
            ["userinfo_endpoint"] = issuer + "/connect/userinfo",
            ["end_session_endpoint"] = issuer + "/connect/endsession",
            ["jwks_uri"] = issuer + "/.well-known/jwks",
            ["response_types_supported"] = new JsonArray("code"),
            ["subject_types_supported"] = new JsonArray("public"),
            ["id_token_signing_alg_values_supported"] = new JsonArray("RS256"),
            ["code_challenge_methods_supported"] = new JsonArray("S256"),
            ["grant_types_supported"] = new JsonArray("authorization_code", "refresh_token"),
            ["scopes_supported"] = new JsonArray("openid", "profile", "offline_access")
        }));

        sso.MapGet("/.well-known/jwks", () =>
        {
            var key = rsa.ExportParameters(false);
            return Json(new JsonObject
            {
                ["keys"] = new JsonArray(new JsonObject
                {
                    ["kty"] = "RSA",
                    ["use"] = "sig",
                    ["alg"] = "RS256",
                    ["kid"] = keyId,
                    ["n"] = Base64Url(key.Modulus),
                    ["e"] = Base64Url(key.Exponent)
                })
            });
        });

        sso.MapGet("/connect/authorize", (HttpRequest request) =>
        {
            var q = request.Query;
            if (q["response_type"] != "code" || string.IsNullOrEmpty(q["redirect_uri"]) || q["code_challenge_method"] != "S256")
                return Results.BadRequest("unsupported request");
            var code = Random();
            // Signs in the first member of the data with no sign-in page, and accepts any
            // client_id and redirect_uri; a real OpenID Connect provider authenticates the user
            // and refuses redirect URIs not registered for the client.
            grants[code] = new Grant(q["client_id"], q["redirect_uri"], q["nonce"], q["code_challenge"], data.Members[0]);
            var redirect = QueryHelpers.AddQueryString(q["redirect_uri"], new Dictionary<string, string>
            {
                ["code"] = code,
                ["state"] = q["state"],
                ["session_state"] = Random()
            });
            return Results.Redirect(redirect);
        });

        sso.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var clientId = (string)form["client_id"];
            var reply = new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = 3600 };
            JsonNode member;
            if (form["grant_type"] == "authorization_code")
            {
                // Codes here never expire until they are used, whereas a real provider refuses a
                // code that is some minutes old.
                if (!grants.TryRemove((string)form["code"], out var grant) || grant.ClientId != clientId
                    || grant.RedirectUri != form["redirect_uri"] || Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes((string)form["code_verifier"] ?? ""))) != grant.Challenge)
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                member = grant.Member;
                reply["id_token"] = IdentityToken(rsa, keyId, issuer, clientId, grant.Nonce, member);
            }
            else if (form["grant_type"] == "refresh_token")
            {
                member = Refreshed(data, (string)form["refresh_token"], clientId);
                if (member == null)
                    return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
            }
            else
                return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);

            var accessToken = Random();
            accessTokens[accessToken] = member;
            reply["access_token"] = accessToken;
            reply["refresh_token"] = RefreshToken((string)member["sub"], clientId);
            return Json(reply);
        });

        sso.MapGet("/connect/userinfo", (HttpRequest request) =>
        {
            var header = (string)request.Headers.Authorization ?? "";
            if (!header.StartsWith("Bearer ") || !accessTokens.TryGetValue(header.Substring(7), out var member))
                return Results.Unauthorized();
            return Json(Claims(member));
        });

        // Ends no session and revokes no token, and does not check the redirect against registered
        // URIs, unlike a real provider, which signs the user out at this endpoint.
        sso.MapGet("/connect/endsession", (HttpRequest request) =>
        {
            var redirect = (string)request.Query["post_logout_redirect_uri"];
            if (string.IsNullOrEmpty(redirect))
                return Results.Text("signed out");
            var state = (string)request.Query["state"];
            return Results.Redirect(string.IsNullOrEmpty(state) ? redirect : QueryHelpers.AddQueryString(redirect, "state", state));
        });
    }

    static JsonObject Claims(JsonNode member) => new JsonObject
    {
        ["sub"] = (string)member["sub"],
        ["name"] = (string)member["name"],
        ["name_id"] = ((int)member["name_id"]).ToString()
    };

    static string IdentityToken(RSA rsa, string keyId, string issuer, string clientId, string nonce, JsonNode member)
    {
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var payload = Claims(member);
        payload["iss"] = issuer;
        payload["aud"] = clientId;
        payload["iat"] = now;
        payload["nbf"] = now;
        payload["exp"] = now + 3600;
        payload["auth_time"] = now;
        if (!string.IsNullOrEmpty(nonce))
            payload["nonce"] = nonce;
        var header = new JsonObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = keyId };
        var signed = Base64Url(Encoding.UTF8.GetBytes(header.ToJsonString())) + "." + Base64Url(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        var signature = rsa.SignData(Encoding.ASCII.GetBytes(signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        return signed + "." + Base64Url(signature);
    }

    static string RefreshToken(string subject, string clientId)
    {
        var body = Base64Url(Encoding.UTF8.GetBytes(subject + " " + clientId));
        return body + "." + Base64Url(HMACSHA256.HashData(refreshKey, Encoding.ASCII.GetBytes(body)));
    }

    static JsonNode Refreshed(Data data, string token, string clientId)
    {
        var parts = (token ?? "").Split('.');
        if (parts.Length != 2 || Base64Url(HMACSHA256.HashData(refreshKey, Encoding.ASCII.GetBytes(parts[0]))) != parts[1])
            return null;
        var fields = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(parts[0])).Split(' ');
        if (fields.Length != 2 || fields[1] != clientId)
            return null;
        return data.Members.FirstOrDefault(m => (string)m["sub"] == fields[0]);
    }

    static string Random() => Base64Url(RandomNumberGenerator.GetBytes(24));

    static string Base64Url(byte[] bytes) => WebEncoders.Base64UrlEncode(bytes);

    static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");
}
