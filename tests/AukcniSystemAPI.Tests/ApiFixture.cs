using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Microsoft.Owin.Hosting;
using Xunit;

namespace AukcniSystemAPI.Tests
{
    /// <summary>
    /// The program's Startup served on a free localhost port, with its own data folder.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        private readonly IDisposable server;

        public ApiFixture()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory.CreateTempSubdirectory().FullName);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Root = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            server = WebApp.Start<Startup>(Root);
            Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }) { BaseAddress = new Uri(Root) };
        }

        public string Root { get; }
        public HttpClient Client { get; }

        public Task<HttpResponseMessage> Register(object body) => Client.PostAsJsonAsync("api/Account/Register", body);

        public Task<HttpResponseMessage> LogIn(string email, string password = "Heslo123") =>
            Client.PostAsync("Token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = email, ["password"] = password }));

        /// <summary>A new registered user, logged in: its email and access token.</summary>
        public async Task<(string Email, string Token)> NewUser()
        {
            string email = Guid.NewGuid().ToString("N") + "@test.cz";
            await Register(new { Email = email, Password = "Heslo123" });
            return (email, (string)JsonNode.Parse(await (await LogIn(email)).Content.ReadAsStringAsync())["access_token"]);
        }

        public Task<HttpResponseMessage> Send(HttpMethod method, string path, string token, object body = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = body == null ? null : JsonContent.Create(body) };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Client.SendAsync(request);
        }

        public async Task<JsonNode> Get(string path, string token) => JsonNode.Parse(await (await Send(HttpMethod.Get, path, token)).Content.ReadAsStringAsync());

        public void Dispose() => server.Dispose();
    }

    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture> { }
}
