using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Auction user, matched to the identity user by email; only DataMember columns are serialized.
    /// </summary>
    [DataContract]
    public class User
    {
        public User()
        {
            this.Product = new HashSet<Product>();
            this.Bid = new HashSet<Bid>();
            this.Notification = new HashSet<Notification>();
            this.Message = new HashSet<Message>();
            this.Score = new HashSet<Score>();
            this.FavoriteProduct = new HashSet<Product>();
        }

        [DataMember]
        public int User_ID { get; set; }
        [DataMember]
        public string Email { get; set; }

        public virtual ICollection<Product> Product { get; set; }
        public virtual ICollection<Bid> Bid { get; set; }
        public virtual ICollection<Notification> Notification { get; set; }
        /// <summary>
        /// Received messages (Message.User1)
        /// </summary>
        public virtual ICollection<Message> Message { get; set; }
        /// <summary>
        /// Received ratings (Score.User)
        /// </summary>
        public virtual ICollection<Score> Score { get; set; }
        public virtual ICollection<Product> FavoriteProduct { get; set; }
    }
}
