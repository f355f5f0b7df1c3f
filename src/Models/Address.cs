/*
 * Holds a postal address as an ID and four strings, with two user collections, User and User1,
 * which the constructor sets to empty HashSets so new objects never hold null.
 */
using System.Collections.Generic;

namespace AukcniSystemAPI.Models
{
    public class Address
    {
        public Address()
        {
            this.User = new HashSet<User>();
            this.User1 = new HashSet<User>();
        }

        public int Address_ID { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    
        public virtual ICollection<User> User { get; set; }
        public virtual ICollection<User> User1 { get; set; }
    }
}
