using System.Net;
using System.Text.Json.Nodes;
using Xunit;

namespace AukcniSystemAPI.Tests
{
    [Collection("Api")]
    public class AccountTests(ApiFixture api)
    {
        [Fact]
        public async Task RegisteredUserLogsInWithRoleUser()
        {
            string email = Guid.NewGuid().ToString("N") + "@test.cz";
            Assert.Equal(HttpStatusCode.OK, (await api.Register(new { Email = email, Password = "Heslo123" })).StatusCode);

            var response = await api.LogIn(email);
            JsonNode token = JsonNode.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.NotEmpty((string)token["access_token"]);
            Assert.Equal(email, (string)token["userName"]);
            Assert.Equal("User", (string)token["roles"]);
        }

        [Fact]
        public async Task WrongPasswordIsInvalidGrant()
        {
            var response = await api.LogIn((await api.NewUser()).Email, "jine");
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("invalid_grant", (string)JsonNode.Parse(await response.Content.ReadAsStringAsync())["error"]);
        }

        [Fact]
        public async Task RegisterWithoutEmailOrWithTakenEmailIsBadRequest()
        {
            Assert.Equal(HttpStatusCode.BadRequest, (await api.Register(new { Password = "Heslo123" })).StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, (await api.Register(new { Email = (await api.NewUser()).Email, Password = "Heslo123" })).StatusCode);
        }
    }
}
