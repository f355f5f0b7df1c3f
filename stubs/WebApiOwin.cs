// Stand-in for Microsoft.AspNet.WebApi.Owin: each request goes to Web API's HttpServer with its user as principal.
using System.Web.Http;
using System.Web.Http.Controllers;
using Microsoft.Owin;

namespace Owin
{
    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            var server = new HttpMessageInvoker(new HttpServer(configuration));
            // Never calls next, so later middleware never runs; the real adapter passes
            // unmatched-route 404s on.
            return app.Use(async (context, next) =>
            {
                OwinRequest request = context.Request;
                var message = new HttpRequestMessage(new HttpMethod(request.Method), request.Uri) { Content = new StreamContent(request.Body) };
                foreach (string name in request.Headers)
                {
                    _ = message.Headers.TryAddWithoutValidation(name, request.Headers[name]) || message.Content.Headers.TryAddWithoutValidation(name, request.Headers[name]);
                }
                message.Properties["MS_OwinContext"] = context;
                message.SetRequestContext(new HttpRequestContext { Principal = request.User, Configuration = configuration });

                HttpResponseMessage response = await server.SendAsync(message, CancellationToken.None);
                context.Response.StatusCode = (int)response.StatusCode;
                foreach (var header in response.Headers)
                {
                    context.Response.AddHeader(header.Key, string.Join(",", header.Value));
                }
                // Only Content-Type is copied from the response content headers; the real adapter
                // copies them all.
                context.Response.ContentType = response.Content?.Headers.ContentType?.ToString();
                await (response.Content?.CopyToAsync(context.Response.OutputStream) ?? Task.CompletedTask);
            });
        }
    }
}

namespace System.Net.Http
{
    public static class OwinHttpRequestMessageExtensions
    {
        public static IOwinContext GetOwinContext(this HttpRequestMessage request) => (IOwinContext)request.Properties["MS_OwinContext"];
    }
}
