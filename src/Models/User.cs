/*
 * Auction user entity. Only User_ID and Email carry DataMember, so data-contract serialization,
 * which Json.NET also follows, leaves all six collections out; EF fills those collections through
 * the relations set in AukcniSystemEntities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Auction user, matched to the identity user by email; Message and Score are the received ones.
    /// </summary>
    [DataContract]
    public class User
    {
        public User()
        {
            // Empty sets let items be added to a new user before EF has loaded or saved it.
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
        public virtual ICollection<Message> Message { get; set; }
        public virtual ICollection<Score> Score { get; set; }
        /// <summary>
        /// Has the same element type as Product, but is filled from the FavoriteProduct join table
        /// rather than by owner.
        /// </summary>
        public virtual ICollection<Product> FavoriteProduct { get; set; }
    }
}
