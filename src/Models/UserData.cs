using System.Collections.Generic;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Profile of a user with own products, bids and ratings
    /// </summary>
    public class UserData
    {
        public int ID { get; set; }
        public int User_ID { get; set; }
        public string Email { get; set; }
        public List<ProductGrid> OwnProducts { get; set; }
        public List<ProductGrid> BidProduct { get; set; }
        public List<ProductGrid> Bids { get; set; }
        public ICollection<Score> Score { get; set; }
    }
}
