/*
 * Product entity for EF. Only members marked DataMember take part in data-contract serialization,
 * which Json.NET also follows, so State, User and Bid stay out of serialized output.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Product in auction, owned by User; Cost is the starting cost.
    /// </summary>
    [DataContract]
    public class Product
    {
        public Product()
        {
            // An empty set lets bids be added before EF has loaded or saved the product.
            this.Bid = new HashSet<Bid>();
        }

        [DataMember]
        public int Product_ID { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public decimal Cost { get; set; }
        [DataMember]
        public System.DateTime DateTimeEnd { get; set; }
        [DataMember]
        public int State_FK { get; set; }
        [DataMember]
        public int User_FK { get; set; }

        public virtual State State { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<Bid> Bid { get; set; }
    }
}
