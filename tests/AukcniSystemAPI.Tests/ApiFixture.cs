/*
 * Starts the program's Startup under OWIN on a loopback port chosen at run time, with the
 * AppDomain's DataDirectory set to a new temp folder. It gives tests helpers that work either
 * through HTTP or straight on the database. As an xUnit class fixture it is built once for the
 * test class, so the tests there share one server and one database. NewUser makes a new random
 * email on each call so that tests do not collide. Dispose stops the server.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using AukcniSystemAPI.Models;
using Microsoft.Owin.Hosting;

namespace AukcniSystemAPI.Tests
{
    /// <summary>The program's Startup on a free localhost port, with its own data folder.</summary>
    public class ApiFixture : IDisposable
    {
        private readonly IDisposable server;

        public ApiFixture()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory.CreateTempSubdirectory().FullName);
            // Port 0 lets the system pick a free port, which is read back and released so
            // WebApp.Start can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string root = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            server = WebApp.Start<Startup>(root);
            // Cookies and redirects are off so tests read Set-Cookie and Location headers
            // themselves.
            Client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }) { BaseAddress = new Uri(root) };
        }

        public HttpClient Client { get; }

        public Task<HttpResponseMessage> LogIn(string email, string password = "Heslo123") =>
            Client.PostAsync("Token", new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "password", ["username"] = email, ["password"] = password }));

        public async Task<(string Email, HttpClient Client)> NewUser(bool admin = false)
        {
            string email = Guid.NewGuid().ToString("N") + "@test.cz";
            await Client.PostAsJsonAsync("api/Account/Register", new { Email = email, Password = "Heslo123" });
            if (admin)
            {
                // The role row is added before logging in, so the token is issued after it exists.
                Save(db => db.Database.ExecuteSqlCommand("INSERT INTO AspNetUserRoles SELECT Id, '1' FROM AspNetUsers WHERE UserName = @p0", email));
            }
            var token = await (await LogIn(email)).Content.ReadFromJsonAsync<JsonNode>();
            // A separate client carries the bearer token, so the fixture's Client stays without
            // one.
            return (email, new HttpClient { BaseAddress = Client.BaseAddress, DefaultRequestHeaders = { Authorization = new("Bearer", (string)token["access_token"]) } });
        }

        /// <summary>
        /// Each call opens its own context and commits whatever the lambda changed.
        /// </summary>
        public static void Save(Action<AukcniSystemEntities> change)
        {
            using var db = new AukcniSystemEntities();
            change(db);
            db.SaveChanges();
        }

        /// <summary>
        /// A negative daysToEnd gives an auction already past its end. Single throws if an owner or
        /// bidder email is not registered. Product_ID is read after the save.
        /// </summary>
        public static int AddProduct(string owner, int daysToEnd, params (string Email, decimal Amount)[] bids)
        {
            var product = new Product { Title = "Kolo", Cost = 50, DateTimeEnd = DateTime.Now.AddDays(daysToEnd), State_FK = 1 };
            Save(db =>
            {
                product.User = db.User.Single(x => x.Email == owner);
                bids.ToList().ForEach(bid => product.Bid.Add(new Bid { Amount = bid.Amount, User = db.User.Single(x => x.Email == bid.Email), Insert = DateTime.Now }));
                db.Product.Add(product);
            });
            return product.Product_ID;
        }

        public void Dispose() => server.Dispose();
    }
}
