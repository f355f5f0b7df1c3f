/*
 * A flat list row with no links to entities; Json.NET writes its lower-case property names exactly
 * as declared.
 */
namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// One row of a product list
    /// </summary>
    public class ProductGrid
    {
        public int ID { get; set; }
        public decimal cost { get; set; }
        public double secondsToEnd { get; set; }
        public System.DateTime dateTimeEnd { get; set; }
        public string title { get; set; }
        public string state { get; set; }
        public decimal userBid { get; set; }
    }
}
