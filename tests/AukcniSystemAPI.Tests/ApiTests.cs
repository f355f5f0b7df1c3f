/*
 * Exercises the API end to end over HTTP against the shared fixture server. Each test makes its
 * own users with NewUser and seeds rows straight into the database through Save and AddProduct,
 * then checks responses or reads rows back with a fresh context. Since the class shares one
 * database, checks are tied to the users and products each test creates, while the banned word
 * added in one test stays for the rest.
 */
using static System.Net.HttpStatusCode;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AukcniSystemAPI.Models;
using AukcniSystemAPI.Repository;
using Xunit;

namespace AukcniSystemAPI.Tests
{
    public class ApiTests(ApiFixture api) : IClassFixture<ApiFixture>
    {
        [Fact]
        public async Task RegisterAndLogInAnswerTokenWithRoleUserOrBadRequest()
        {
            string email = (await api.NewUser()).Email;
            var token = await (await api.LogIn(email)).Content.ReadFromJsonAsync<JsonNode>();
            Assert.Equal(email, (string)token["userName"]);
            // A newly registered user gets the role User, read from the token response as one
            // string.
            Assert.Equal("User", (string)token["roles"]);
            // A wrong password gives 400 with the OAuth error invalid_grant, and registering
            // without an email gives 400.
            var response = await api.LogIn(email, "jine");
            Assert.Equal(BadRequest, response.StatusCode);
            Assert.Contains("\"invalid_grant\"", await response.Content.ReadAsStringAsync());
            Assert.Equal(BadRequest, (await api.Client.PostAsJsonAsync("api/Account/Register", new { Password = "Heslo123" })).StatusCode);
        }

        [Fact]
        public async Task DataShowsOwnProductAtHighestBidAndEveryBid()
        {
            var owner = await api.NewUser();
            var bidder = await api.NewUser();
            ApiFixture.AddProduct(owner.Email, 1, (bidder.Email, 100), (bidder.Email, 250));
            // The product was stored with Cost 50, but the owner sees 250, the highest of the bids
            // 100 and 250.
            Assert.Equal(250, (decimal)(await owner.Client.GetFromJsonAsync<JsonNode>("api/User/Data"))["OwnProducts"][0]["cost"]);
            var data = await bidder.Client.GetFromJsonAsync<JsonNode>("api/User/Data");
            // Both of the bidder's bids are listed, while the product they share appears only once
            // in BidProduct.
            Assert.Equal(2, data["Bids"].AsArray().Count);
            Assert.Single(data["BidProduct"].AsArray());
            // The fixture's own client has no token.
            Assert.Equal(Unauthorized, (await api.Client.GetAsync("api/User/Data")).StatusCode);
        }

        [Fact]
        public async Task NotificationsAreListedCountedAndMarkedRead()
        {
            var user = await api.NewUser();
            int product = ApiFixture.AddProduct(user.Email, 1);
            // Replaces the user's notifications with one read and one unread, so the list has 2
            // and the unread count is 1, then 0 after ReadNotification.
            ApiFixture.Save(db => db.User.Single(x => x.Email == user.Email).Notification =
            [
                new Notification { NotificationMessage = "Přečtená", Read = true, Insert = DateTime.Now, Product_FK = product },
                new Notification { NotificationMessage = "Nová", Insert = DateTime.Now, Product_FK = product }
            ]);
            Assert.Equal(2, (await user.Client.GetFromJsonAsync<Notification[]>("api/User/Notification")).Length);
            Assert.Equal(1, await user.Client.GetFromJsonAsync<int>("api/User/NewNotification"));
            await user.Client.PostAsync("api/User/ReadNotification", null);
            Assert.Equal(0, await user.Client.GetFromJsonAsync<int>("api/User/NewNotification"));
        }

        [Fact]
        public async Task MessagesShowUnreadReceivedMessage()
        {
            string sender = (await api.NewUser()).Email;
            var recipient = await api.NewUser();
            // The message goes into the recipient's collection with User set to the sender, and
            // Read is left at its default.
            ApiFixture.Save(db => db.User.Single(x => x.Email == recipient.Email).Message.Add(
                new Message { Message1 = "Ahoj", Insert = DateTime.Now, User = db.User.Single(x => x.Email == sender) }));
            Assert.Equal("Ahoj", (await recipient.Client.GetFromJsonAsync<Message[]>("api/User/Messages")).Single().Message1);
        }

        [Fact]
        public async Task ScoreIsSavedAndReadBack()
        {
            var rater = await api.NewUser();
            string rated = (await api.NewUser()).Email;
            await rater.Client.PostAsJsonAsync("api/User/Score", new { user = rated, text = "Super", score = 5 });
            // Read back by the rated email, User1 holds the rater, not the rated user.
            var score = (await rater.Client.GetFromJsonAsync<JsonNode>("api/User/Score?email=" + rated))[0];
            Assert.Equal(5, (int)score["Stars"]);
            Assert.Equal(rater.Email, (string)score["User1"]["Email"]);
        }

        [Fact]
        public async Task FavoriteProductIsSaved()
        {
            var user = await api.NewUser();
            int product = ApiFixture.AddProduct(user.Email, 1);
            // The product id goes in the path with no body, and the result is checked in the
            // database rather than through the API.
            await user.Client.PostAsync("api/User/Favorite/" + product, null);
            using var db = new AukcniSystemEntities();
            Assert.Equal(product, db.User.Single(x => x.Email == user.Email).FavoriteProduct.Single().Product_ID);
        }

        [Fact]
        public async Task BanedWordInOtherCaseIsFoundOnce()
        {
            ApiFixture.Save(db => db.BanedWords.Add(new BanedWords { Word = "blbec" }));
            // The stored word is lower case and the text holds it twice in different cases, yet
            // one match comes back.
            Assert.Equal(["blbec"], await (await api.NewUser()).Client.GetFromJsonAsync<string[]>("api/BanedWords?text=Ty BLBEC, blbec!"));
        }

        [Fact]
        public async Task AdminListsAndDeletesOwnerOfProductWithBidsOthersAreRefused()
        {
            var admin = await api.NewUser(true);
            var owner = await api.NewUser();
            string other = (await api.NewUser()).Email;
            // Owner's product has bids from other and from owner, and other's product has a bid
            // from owner, so deleting owner must clear bids on both sides while other's product
            // survives.
            int product = ApiFixture.AddProduct(owner.Email, 1, (other, 100), (owner.Email, 120));
            ApiFixture.AddProduct(other, 1, (owner.Email, 100));
            // The notification, message and scores in both directions give the delete more rows
            // that reference owner.
            ApiFixture.Save(db =>
            {
                var user = db.User.Single(x => x.Email == owner.Email);
                var otherUser = db.User.Single(x => x.Email == other);
                user.Notification.Add(new Notification { NotificationMessage = "Nová", Insert = DateTime.Now, Product_FK = product });
                user.Message.Add(new Message { Message1 = "Ahoj", Insert = DateTime.Now, User = otherUser });
                user.Score.Add(new Score { User1 = otherUser });
                otherUser.Score.Add(new Score { User1 = user });
            });
            // Non-admin calls are answered 401, not 403.
            Assert.Equal(Unauthorized, (await owner.Client.GetAsync("api/User")).StatusCode);
            Assert.Equal(Unauthorized, (await owner.Client.DeleteAsync("api/User/1")).StatusCode);
            int id = (await admin.Client.GetFromJsonAsync<UserData[]>("api/User")).Single(x => x.Email == owner.Email).User_ID;
            // An id with no user still answers OK.
            Assert.Equal(OK, (await admin.Client.DeleteAsync("api/User/0")).StatusCode);
            Assert.Equal(OK, (await admin.Client.DeleteAsync("api/User/" + id)).StatusCode);

            using var db = new AukcniSystemEntities();
            Assert.Null(db.User.Find(id));
            Assert.Null(db.Product.Find(product));
            Assert.Empty(db.Bid.Where(x => x.Product_FK == product || x.User_FK == id));
            Assert.Empty(db.Score.Where(x => x.User_FK == id || x.UserInsert_FK == id));
            Assert.Single(db.User.Single(x => x.Email == other).Product);
        }

        [Fact]
        public async Task SendNotificationEndsPastAuctionAndNotifiesEachBidderOnce()
        {
            string owner = (await api.NewUser()).Email, winner = (await api.NewUser()).Email, other = (await api.NewUser()).Email;
            // Bids of 100 by winner, 150 by other and 200 by winner leave winner with the highest
            // bid on an auction that ended yesterday.
            int ended = ApiFixture.AddProduct(owner, -1, (winner, 100), (other, 150), (winner, 200));
            int running = ApiFixture.AddProduct(owner, 1, (other, 100));
            // A past auction with no bids.
            ApiFixture.AddProduct(owner, -1);
            // It runs twice so the checks show a second run adds no duplicate notices.
            ShareRepository.SendNotification();
            ShareRepository.SendNotification();

            using var db = new AukcniSystemEntities();
            Assert.Equal("Konec", db.Product.Find(ended).State.Nazev);
            Assert.Equal("Aktivní", db.Product.Find(running).State.Nazev);
            // Compares only the first 11 characters of each message, sorted.
            string[] Notices(string email) => db.User.Single(x => x.Email == email).Notification.Select(x => x.NotificationMessage.Substring(0, 11)).Order().ToArray();
            Assert.Equal(["Gratulujeme", "Konec aukce"], Notices(winner));
            Assert.Equal(["Konec aukce"], Notices(other));
            // Owner gets one notice, though two of the owner's auctions are past.
            Assert.Equal(["Gratulujem,"], Notices(owner));
        }

        [Fact]
        public async Task AuthorizeRedirectsWithTokenForLogInCookie()
        {
            string root = api.Client.BaseAddress.AbsoluteUri, authorize = "Authorize?response_type=token&client_id=self&redirect_uri=";
            var client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }) { BaseAddress = api.Client.BaseAddress };
            // Cookies are off in the handler, so the Set-Cookie values from the Token login are
            // sent back by hand.
            client.DefaultRequestHeaders.Add("Cookie", (await api.LogIn((await api.NewUser()).Email)).Headers.GetValues("Set-Cookie"));
            // With redirect_uri equal to the server root, Authorize redirects there with the token
            // in the fragment, and a foreign host gets 400.
            var response = await client.GetAsync(authorize + root);
            Assert.StartsWith(root + "#access_token=", response.Headers.Location.OriginalString);
            Assert.Equal(BadRequest, (await client.GetAsync(authorize + "http://jinam/")).StatusCode);
            // For a fragment like #access_token=abc&token_type=bearer, splitting on = and & gives
            // #access_token, abc and so on, so index 1 is abc.
            client.DefaultRequestHeaders.Authorization = new("Bearer", response.Headers.Location.Fragment.Split('=', '&')[1]);
            Assert.Equal(OK, (await client.GetAsync("api/User/Data")).StatusCode);
            // Without the login cookie, Authorize answers 401.
            Assert.Equal(Unauthorized, (await api.Client.GetAsync(authorize + root)).StatusCode);
        }
    }
}
