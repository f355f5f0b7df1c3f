// Stand-in for Owin, Microsoft.Owin, .Hosting and .Host.HttpListener: the pipeline, served by HttpListener.
using System.Collections.Specialized;
using System.Net;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using Microsoft.Owin;
using Owin;

namespace Owin
{
    public interface IAppBuilder
    {
        IAppBuilder Use(Func<IOwinContext, Func<Task>, Task> handler);
    }
}

namespace Microsoft.Owin
{
    public interface IOwinContext
    {
        OwinRequest Request { get; }
        HttpListenerResponse Response { get; }
        Security.AuthenticationManager Authentication { get; }
        T Get<T>(string key);
        void Set<T>(string key, T value);
    }

    public class OwinContext(HttpListenerContext context) : IOwinContext
    {
        private readonly Dictionary<string, object> environment = new();
        private OwinRequest request;

        public OwinRequest Request => request ??= new OwinRequest(context.Request, this);
        public HttpListenerResponse Response => context.Response;
        public Security.AuthenticationManager Authentication { get; } = new();
        public T Get<T>(string key) => environment.TryGetValue(key, out object value) ? (T)value : default;
        public void Set<T>(string key, T value) => environment[key] = value;
    }

    public class OwinRequest(HttpListenerRequest request, IOwinContext context)
    {
        public IOwinContext Context => context;
        public string Method => request.HttpMethod;
        public Uri Uri => request.Url;
        public string Path => request.Url.AbsolutePath;
        public NameValueCollection Query => request.QueryString;
        public NameValueCollection Headers => request.Headers;
        public CookieCollection Cookies => request.Cookies;
        public Stream Body => request.InputStream;
        public IPrincipal User { get; set; }
        /// <summary>
        /// Reads the body again on each call, so a second call gets an empty form; Katana caches
        /// the first parsed form.
        /// </summary>
        public async Task<NameValueCollection> ReadFormAsync() => HttpUtility.ParseQueryString(await new StreamReader(Body).ReadToEndAsync());
    }

    public class PathString(string value)
    {
        public string Value => value;
    }
}

namespace Microsoft.Owin.Security
{
    public class AuthenticationManager
    {
        public ClaimsIdentity SignedIn { get; private set; }
        /// <summary>
        /// Keeps only the first identity and throws on an empty call, whereas Katana keeps all the
        /// identities in its sign-in grant.
        /// </summary>
        public void SignIn(params ClaimsIdentity[] identities) => SignedIn = identities[0];
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        // Serves what TStartup.Configuration builds until the result is disposed
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new AppBuilder();
            typeof(TStartup).GetMethod("Configuration").Invoke(Activator.CreateInstance<TStartup>(), new object[] { app });
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () => { while (true) _ = app.Invoke(await listener.GetContextAsync()); });
            return listener;
        }

        private class AppBuilder : IAppBuilder
        {
            private readonly List<Func<IOwinContext, Func<Task>, Task>> handlers = new();

            public IAppBuilder Use(Func<IOwinContext, Func<Task>, Task> handler) { handlers.Add(handler); return this; }

            private Task Run(IOwinContext context, int index) =>
                index < handlers.Count ? handlers[index](context, () => Run(context, index + 1)) : Task.CompletedTask;

            public async Task Invoke(HttpListenerContext context)
            {
                try
                {
                    await Run(new OwinContext(context), 0);
                }
                catch
                {
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }
    }
}
