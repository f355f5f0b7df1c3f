using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AukcniSystemAPI.Models;
using AukcniSystemAPI.Repository;
using Xunit;

namespace AukcniSystemAPI.Tests
{
    [Collection("Api")]
    public class ApiTests(ApiFixture api)
    {
        // Register and log in

        [Fact]
        public async Task RegisteredUserLogsInWithRoleUser()
        {
            string email = Guid.NewGuid().ToString("N") + "@test.cz";
            Assert.Equal(HttpStatusCode.OK, (await api.Client.PostAsJsonAsync("api/Account/Register", new { Email = email, Password = "Heslo123" })).StatusCode);
            var token = await (await api.LogIn(email)).Content.ReadFromJsonAsync<JsonNode>();
            Assert.NotEmpty((string)token["access_token"]);
            Assert.Equal(email, (string)token["userName"]);
            Assert.Equal("User", (string)token["roles"]);
        }

        [Fact]
        public async Task WrongPasswordIsInvalidGrant()
        {
            var response = await api.LogIn((await api.NewUser()).Email, "jine");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("\"invalid_grant\"", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task RegisterWithoutEmailIsBadRequest()
        {
            Assert.Equal(HttpStatusCode.BadRequest, (await api.Client.PostAsJsonAsync("api/Account/Register", new { Password = "Heslo123" })).StatusCode);
        }

        // The signed-in user's jobs

        [Fact]
        public async Task DataShowsOwnProductAtHighestBidAndEveryBid()
        {
            var owner = await api.NewUser();
            var bidder = await api.NewUser();
            ApiFixture.AddProduct(owner.Email, DateTime.Now.AddDays(1), (bidder.Email, 100), (bidder.Email, 250));
            Assert.Equal(250, (decimal)(await owner.Client.GetFromJsonAsync<JsonNode>("api/User/Data"))["OwnProducts"][0]["cost"]);
            var data = await bidder.Client.GetFromJsonAsync<JsonNode>("api/User/Data");
            Assert.Equal(2, data["Bids"].AsArray().Count);
            Assert.Single(data["BidProduct"].AsArray());
        }

        [Fact]
        public async Task RequestWithoutTokenIsUnauthorized()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await api.Client.GetAsync("api/User/Data")).StatusCode);
        }

        [Fact]
        public async Task NotificationsAreListedCountedAndMarkedRead()
        {
            var user = await api.NewUser();
            int product = ApiFixture.AddProduct(user.Email, DateTime.Now.AddDays(1));
            ApiFixture.Save(db =>
            {
                var notifications = db.User.Single(x => x.Email == user.Email).Notification;
                notifications.Add(new Notification { NotificationMessage = "Přečtená", Read = true, Insert = DateTime.Now, Product_FK = product });
                notifications.Add(new Notification { NotificationMessage = "Nová", Insert = DateTime.Now, Product_FK = product });
            });
            Assert.Equal(2, (await user.Client.GetFromJsonAsync<Notification[]>("api/User/Notification")).Length);
            Assert.Equal(1, await user.Client.GetFromJsonAsync<int>("api/User/NewNotification"));
            await user.Client.PostAsync("api/User/ReadNotification", null);
            Assert.Equal(0, await user.Client.GetFromJsonAsync<int>("api/User/NewNotification"));
        }

        [Fact]
        public async Task MessagesShowUnreadReceivedMessage()
        {
            var sender = await api.NewUser();
            var recipient = await api.NewUser();
            ApiFixture.Save(db => db.Message.Add(new Message
            {
                Message1 = "Ahoj", Insert = DateTime.Now, User = db.User.Single(x => x.Email == sender.Email), User1 = db.User.Single(x => x.Email == recipient.Email)
            }));
            Assert.Equal("Ahoj", (await recipient.Client.GetFromJsonAsync<Message[]>("api/User/Messages")).Single().Message1);
        }

        [Fact]
        public async Task ScoreIsSavedAndReadBack()
        {
            var rater = await api.NewUser();
            string rated = (await api.NewUser()).Email;
            await rater.Client.PostAsJsonAsync("api/User/Score", new { user = rated, text = "Super", score = 5 });
            var score = (await rater.Client.GetFromJsonAsync<JsonNode>("api/User/Score?email=" + rated))[0];
            Assert.Equal(5, (int)score["Stars"]);
            Assert.Equal(rater.Email, (string)score["User1"]["Email"]);
        }

        [Fact]
        public async Task FavoriteProductIsSaved()
        {
            var user = await api.NewUser();
            int product = ApiFixture.AddProduct(user.Email, DateTime.Now.AddDays(1));
            await user.Client.PostAsync("api/User/Favorite/" + product, null);
            using var db = new AukcniSystemEntities();
            Assert.Equal(product, db.User.Single(x => x.Email == user.Email).FavoriteProduct.Single().Product_ID);
        }

        [Fact]
        public async Task BanedWordInOtherCaseIsFoundOnce()
        {
            ApiFixture.Save(db => db.BanedWords.Add(new BanedWords { Word = "blbec" }));
            Assert.Equal(["blbec"], await (await api.NewUser()).Client.GetFromJsonAsync<string[]>("api/BanedWords?text=Ty BLBEC, blbec!"));
        }

        // Admin jobs

        [Fact]
        public async Task AdminListsUsersAndDeletesOwnerOfProductWithBidsNoticesAndMessage()
        {
            var admin = await api.NewUser(true);
            var owner = await api.NewUser();
            var other = await api.NewUser();
            int product = ApiFixture.AddProduct(owner.Email, DateTime.Now.AddDays(1), (other.Email, 100));
            ApiFixture.AddProduct(other.Email, DateTime.Now.AddDays(1), (owner.Email, 100));
            ApiFixture.Save(db =>
            {
                var user = db.User.Single(x => x.Email == owner.Email);
                user.Notification.Add(new Notification { NotificationMessage = "Nová", Insert = DateTime.Now, Product_FK = product });
                user.Message.Add(new Message { Message1 = "Ahoj", Insert = DateTime.Now, User = db.User.Single(x => x.Email == other.Email) });
            });
            int id = (await admin.Client.GetFromJsonAsync<UserData[]>("api/User")).Single(x => x.Email == owner.Email).User_ID;
            Assert.Equal(HttpStatusCode.OK, (await admin.Client.DeleteAsync("api/User/" + id)).StatusCode);

            using var db = new AukcniSystemEntities();
            Assert.Null(db.User.Find(id));
            Assert.Null(db.Product.Find(product));
            Assert.Empty(db.Bid.Where(x => x.Product_FK == product || x.User_FK == id));
            Assert.Single(db.User.Single(x => x.Email == other.Email).Product);
            int users = db.User.Count();
            Assert.Equal(HttpStatusCode.OK, (await admin.Client.DeleteAsync("api/User/0")).StatusCode);
            Assert.Equal(users, db.User.Count());
        }

        [Fact]
        public async Task UserWithoutAdminRoleIsRefusedListAndDelete()
        {
            var user = await api.NewUser();
            Assert.Equal(HttpStatusCode.Unauthorized, (await user.Client.GetAsync("api/User")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await user.Client.DeleteAsync("api/User/1")).StatusCode);
        }

        // End of auctions

        [Fact]
        public async Task SendNotificationEndsPastAuctionAndNotifiesEachBidderOnce()
        {
            var owner = await api.NewUser();
            var winner = await api.NewUser();
            var other = await api.NewUser();
            int ended = ApiFixture.AddProduct(owner.Email, DateTime.Now.AddMinutes(-1), (winner.Email, 100), (other.Email, 150), (winner.Email, 200));
            int running = ApiFixture.AddProduct(owner.Email, DateTime.Now.AddDays(1), (other.Email, 100));
            ShareRepository.SendNotification();
            ShareRepository.SendNotification();

            using var db = new AukcniSystemEntities();
            Assert.Equal("Konec", db.Product.Find(ended).State.Nazev);
            Assert.Equal("Aktivní", db.Product.Find(running).State.Nazev);
            string[] Notices(string email) => db.User.Single(x => x.Email == email).Notification.Select(x => x.NotificationMessage.Substring(0, 11)).Order().ToArray();
            Assert.Equal(["Gratulujeme", "Konec aukce"], Notices(winner.Email));
            Assert.Equal(["Konec aukce"], Notices(other.Email));
            Assert.Equal(["Gratulujem,"], Notices(owner.Email));
        }
    }
}
