/*
 * Holds a role's string ID and name and the users in it; the constructor starts that user set
 * empty.
 */
using System.Collections.Generic;

namespace AukcniSystemAPI.Models
{
    public class AspNetRoles
    {
        public AspNetRoles()
        {
            this.AspNetUsers = new HashSet<AspNetUsers>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<AspNetUsers> AspNetUsers { get; set; }
    }
}
