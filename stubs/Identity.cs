// Stand-in for Microsoft.AspNet.Identity.Core, .EntityFramework and .Owin: users, Identity 2 password hashes, roles.
using System.Data.Entity;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity
{
    public class IdentityResult(params string[] errors)
    {
        public bool Succeeded => errors.Length == 0;
        public IEnumerable<string> Errors => errors;
    }

    public class UserManager<TUser>(UserStore<TUser> store) : IDisposable where TUser : IdentityUser
    {
        public async Task<TUser> FindAsync(string userName, string password)
        {
            TUser user = await store.FindByNameAsync(userName);
            byte[] hash = Convert.FromBase64String(user?.PasswordHash ?? "");
            return hash.Length == 49 && hash[0] == 0 && CryptographicOperations.FixedTimeEquals(hash[17..], Subkey(password, hash[1..17])) ? user : null;
        }

        public async Task<IdentityResult> CreateAsync(TUser user, string password)
        {
            // Only a taken name fails here, unlike Identity, whose user name and password
            // validators can also reject a new user.
            if (await store.FindByNameAsync(user.UserName) != null)
            {
                return new IdentityResult("Name " + user.UserName + " is already taken.");
            }
            // Base64 of 0x00, a 16-byte salt and the 32-byte subkey
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            user.PasswordHash = Convert.ToBase64String([0, .. salt, .. Subkey(password, salt)]);
            await store.ExecuteAsync("INSERT INTO AspNetUsers (Id, UserName, Email, PasswordHash) VALUES (@p0, @p1, @p2, @p3)", user.Id, user.UserName, user.Email, user.PasswordHash);
            return new IdentityResult();
        }

        public async Task<IdentityResult> AddToRoleAsync(string userId, string role)
        {
            // Always reports success, and an unknown role just inserts no row; Identity fails when
            // the user already has the role and throws for a missing role.
            await store.ExecuteAsync("INSERT INTO AspNetUserRoles (UserId, RoleId) SELECT @p0, Id FROM AspNetRoles WHERE Name = @p1", userId, role);
            return new IdentityResult();
        }

        public async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            // Gives only id, name and role claims; Identity's default factory also adds
            // identity-provider and security-stamp claims.
            var claims = new List<Claim> { new(ClaimTypes.NameIdentifier, user.Id), new(ClaimTypes.Name, user.UserName) };
            claims.AddRange((await store.GetRolesAsync(user.Id)).Select(role => new Claim(ClaimTypes.Role, role)));
            return new ClaimsIdentity(claims, authenticationType);
        }

        // PBKDF2-HMAC-SHA1, 1000 iterations
        private static byte[] Subkey(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password, salt, 1000, HashAlgorithmName.SHA1, 32);

        public void Dispose() { }
    }
}

namespace Microsoft.AspNet.Identity.EntityFramework
{
    public class IdentityUser
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string UserName { get; set; }
        public string Email { get; set; }
        public string PasswordHash { get; set; }
    }

    public class UserStore<TUser>(DbContext context) where TUser : IdentityUser
    {
        public Task<TUser> FindByNameAsync(string userName) =>
            context.Database.SqlQuery<TUser>("SELECT Id, UserName, Email, PasswordHash FROM AspNetUsers WHERE UserName = @p0", userName).FirstOrDefaultAsync();

        public Task<List<string>> GetRolesAsync(string userId) =>
            context.Database.SqlQuery<string>("SELECT Name FROM AspNetRoles JOIN AspNetUserRoles ON RoleId = Id WHERE UserId = @p0", userId).ToListAsync();

        public Task<int> ExecuteAsync(string sql, params object[] parameters) => context.Database.ExecuteSqlCommandAsync(sql, parameters);
    }
}

namespace Microsoft.AspNet.Identity.Owin
{
    public class IdentityFactoryOptions<T> { }

    public static class OwinContextExtensions
    {
        public static T Get<T>(this IOwinContext context) => context.Get<T>(typeof(T).FullName);
        public static TManager GetUserManager<TManager>(this IOwinContext context) => context.Get<TManager>();
    }
}

namespace Owin
{
    public static class IdentityAppBuilderExtensions
    {
        public static IAppBuilder CreatePerOwinContext<T>(this IAppBuilder app, Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable =>
            app.Use(async (context, next) =>
            {
                using T value = createCallback(new IdentityFactoryOptions<T>(), context);
                context.Set(typeof(T).FullName, value);
                await next();
            });
    }
}
