/*
 * Records one bid: the amount offered, when it was inserted, and the product and user it belongs
 * to, by key and by navigation.
 */
using System;

namespace AukcniSystemAPI.Models
{
    public class Bid
    {
        public int Bid_ID { get; set; }
        public int Product_FK { get; set; }
        public decimal Amount { get; set; }
        public int User_FK { get; set; }
        public System.DateTime Insert { get; set; }
    
        public virtual Product Product { get; set; }
        public virtual User User { get; set; }
    }
}
