// Stand-in for Microsoft.Owin.Security, .Cookies, .OAuth and UseOAuthBearerTokens: OAuth server, in-memory bearer tokens.
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;
using Microsoft.Owin.Security.OAuth;

namespace Microsoft.Owin.Security
{
    public class AuthenticationProperties(IDictionary<string, string> dictionary)
    {
        public IDictionary<string, string> Dictionary => dictionary;
    }

    public class AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
    {
        public ClaimsIdentity Identity => identity;
        public AuthenticationProperties Properties => properties;
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public static class CookieAuthenticationDefaults
    {
        public const string AuthenticationType = "Cookies";
    }
}

namespace Microsoft.Owin.Security.OAuth
{
    public static class OAuthDefaults
    {
        public const string AuthenticationType = "Bearer";
    }

    public class OAuthAuthorizationServerOptions
    {
        public PathString TokenEndpointPath { get; set; }
        public PathString AuthorizeEndpointPath { get; set; }
        public OAuthAuthorizationServerProvider Provider { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; }
        public bool AllowInsecureHttp { get; set; }
    }

    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) => Task.CompletedTask;
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) => Task.CompletedTask;
        public virtual Task TokenEndpoint(OAuthTokenEndpointContext context) => Task.CompletedTask;
        public virtual Task ValidateClientRedirectUri(OAuthValidateClientRedirectUriContext context) => Task.CompletedTask;
    }

    public class BaseValidatingTicketContext
    {
        public IOwinContext OwinContext { get; init; }
        public OwinRequest Request => OwinContext.Request;
        public string ClientId { get; init; }
        public string UserName { get; init; }
        public string Password { get; init; }
        public string RedirectUri { get; init; }
        public AuthenticationProperties Properties { get; init; }
        public IDictionary<string, object> AdditionalResponseParameters { get; init; }
        public bool IsValidated { get; private set; }
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }
        public AuthenticationTicket Ticket { get; private set; }
        public void Validated() => IsValidated = true;
        public void Validated(AuthenticationTicket ticket) => (Ticket, IsValidated) = (ticket, true);
        public void SetError(string error, string errorDescription) => (Error, ErrorDescription, IsValidated) = (error, errorDescription, false);
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingTicketContext { }
    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingTicketContext { }
    public class OAuthValidateClientRedirectUriContext : BaseValidatingTicketContext { }
    public class OAuthTokenEndpointContext : BaseValidatingTicketContext { }
}

namespace Owin
{
    public static class OAuthAppBuilderExtensions
    {
        public static void UseOAuthBearerTokens(this IAppBuilder app, OAuthAuthorizationServerOptions options)
        {
            // Tokens exist only in this dictionary and are lost when the process ends; Katana
            // issues self-contained protected tickets that it reads back from the token itself.
            var tokens = new ConcurrentDictionary<string, (ClaimsIdentity Identity, DateTime Expires)>();
            var cookies = new ConcurrentDictionary<string, ClaimsIdentity>();
            OAuthAuthorizationServerProvider provider = options.Provider;

            Task Reply(IOwinContext context, int status, object body)
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json;charset=UTF-8";
                return context.Response.OutputStream.WriteAsync(JsonSerializer.SerializeToUtf8Bytes(body)).AsTask();
            }

            string NewKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

            Dictionary<string, object> Issue(ClaimsIdentity identity)
            {
                string token = NewKey();
                tokens[token] = (identity, DateTime.UtcNow + options.AccessTokenExpireTimeSpan);
                return new() { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds };
            }

            async Task Token(IOwinContext context)
            {
                var form = await context.Request.ReadFormAsync();
                var client = new OAuthValidateClientAuthenticationContext { OwinContext = context, ClientId = form["client_id"] };
                await provider.ValidateClientAuthentication(client);
                var grant = new OAuthGrantResourceOwnerCredentialsContext { OwinContext = context, ClientId = client.ClientId, UserName = form["username"], Password = form["password"] };
                // Only the password grant is served; Katana also handles authorization code,
                // refresh token, client credentials and custom grants through provider methods.
                if (!client.IsValidated || form["grant_type"] != "password")
                {
                    await Reply(context, 400, new { error = client.IsValidated ? "unsupported_grant_type" : "invalid_client" });
                    return;
                }
                await provider.GrantResourceOwnerCredentials(grant);
                if (!grant.IsValidated)
                {
                    await Reply(context, 400, new { error = grant.Error ?? "invalid_grant", error_description = grant.ErrorDescription });
                    return;
                }
                ClaimsIdentity signedIn = context.Authentication.SignedIn;
                if (signedIn?.AuthenticationType == CookieAuthenticationDefaults.AuthenticationType)
                {
                    // Here the token endpoint writes the cookie and keeps the identity in memory
                    // under a random key; in Katana, cookie middleware acts on the SignIn call and
                    // writes the identity, encrypted, into the cookie itself.
                    string cookie = NewKey();
                    cookies[cookie] = signedIn;
                    context.Response.AppendCookie(new Cookie(".AspNet.Cookies", cookie, "/"));
                }
                var response = Issue(grant.Ticket.Identity);
                await provider.TokenEndpoint(new OAuthTokenEndpointContext { OwinContext = context, Properties = grant.Ticket.Properties, AdditionalResponseParameters = response });
                await Reply(context, 200, response);
            }

            // Implicit grant: a token for the log-in cookie's identity, in the redirect URI
            async Task Authorize(IOwinContext context)
            {
                NameValueCollection query = context.Request.Query;
                var client = new OAuthValidateClientRedirectUriContext { OwinContext = context, ClientId = query["client_id"], RedirectUri = query["redirect_uri"] };
                await provider.ValidateClientRedirectUri(client);
                if (!client.IsValidated || query["response_type"] != "token")
                {
                    await Reply(context, 400, new { error = "invalid_request" });
                }
                else if (cookies.TryGetValue(context.Request.Cookies[".AspNet.Cookies"]?.Value ?? "", out ClaimsIdentity identity))
                {
                    // Issues the token at once for the remembered cookie identity, while Katana
                    // passes the request to the provider's AuthorizeEndpoint and issues a token
                    // only when the application signs in there.
                    context.Response.Redirect(client.RedirectUri + "#" + string.Join("&", Issue(identity).Select(x => x.Key + "=" + x.Value)));
                }
                else
                {
                    context.Response.StatusCode = 401;
                }
            }

            app.Use(async (context, next) =>
            {
                OwinRequest request = context.Request;
                if (tokens.TryGetValue(request.Headers["Authorization"]?.Replace("Bearer ", "") ?? "", out var token) && token.Expires > DateTime.UtcNow)
                {
                    request.User = new ClaimsPrincipal(token.Identity);
                }
                bool endpoint = options.AllowInsecureHttp || request.Uri.Scheme == "https";
                await (endpoint && request.Method == "POST" && request.Path == options.TokenEndpointPath.Value ? Token(context)
                    : endpoint && request.Method == "GET" && request.Path == options.AuthorizeEndpointPath?.Value ? Authorize(context) : next());
            });
        }
    }
}
