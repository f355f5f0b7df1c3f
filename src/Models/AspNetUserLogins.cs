/*
 * Links an external login, a provider and its key, to one user by UserId.
 */
namespace AukcniSystemAPI.Models
{
    public class AspNetUserLogins
    {
        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
        public string UserId { get; set; }
    
        public virtual AspNetUsers AspNetUsers { get; set; }
    }
}
