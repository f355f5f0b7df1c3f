/*
 * Creates an account from an email and a password: the email becomes the identity user name, the
 * new identity user gets the User role, and an auction user row with the same email is made after
 * it.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using AukcniSystemAPI.Models;
using AukcniSystemAPI.Repository;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;

namespace AukcniSystemAPI.Controllers
{
    public class RegisterBindingModel
    {
        [Required]
        public string Email { get; set; }
        [Required]
        public string Password { get; set; }
    }

    [RoutePrefix("api/Account")]
    public class AccountController : ApiController
    {
        /// <summary>
        /// With no verb attribute and no Get or Post name prefix, Web API serves this action for
        /// POST only.
        /// </summary>
        [Route("Register")]
        public async Task<IHttpActionResult> Register(RegisterBindingModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            ApplicationUserManager userManager = Request.GetOwinContext().GetUserManager<ApplicationUserManager>();
            var user = new ApplicationUser() { UserName = model.Email, Email = model.Email };
            IdentityResult result = await userManager.CreateAsync(user, model.Password);
            if (!result.Succeeded)
            {
                return BadRequest(string.Join(" ", result.Errors));
            }

            await userManager.AddToRoleAsync(user.Id, "User");
            // The auction user is linked to the identity user only by this email, so both must be
            // created with the same string.
            new UserRepository().Createuser(model.Email);
            return Ok();
        }
    }
}
