/*
 * Builds one user manager per OWIN request: Create wraps the request's database context, stored
 * earlier in the same pipeline, in a user store, so identity users live in the same SQLite
 * database as the auction data.
 */
using AukcniSystemAPI.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;

namespace AukcniSystemAPI
{
    public class ApplicationUserManager : UserManager<ApplicationUser>
    {
        public ApplicationUserManager(UserStore<ApplicationUser> store)
            : base(store)
        {
        }

        public static ApplicationUserManager Create(IdentityFactoryOptions<ApplicationUserManager> options, IOwinContext context)
        {
            return new ApplicationUserManager(new UserStore<ApplicationUser>(context.Get<AukcniSystemEntities>()));
        }
    }
}
