using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Identity user; UserName is the email of the auction User.
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
        public Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<ApplicationUser> manager, string authenticationType)
        {
            return manager.CreateIdentityAsync(this, authenticationType);
        }
    }
}
