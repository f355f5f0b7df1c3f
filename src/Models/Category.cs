/*
 * Holds a product category; only its ID and name are DataMember-marked, so data-contract
 * serialization leaves out the Product collection, which starts empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace AukcniSystemAPI.Models
{
    [DataContract]
    public class Category
    {
        public Category()
        {
            this.Product = new HashSet<Product>();
        }

        [DataMember]
        public int Category_ID { get; set; }
        [DataMember]
        public string Name { get; set; }
    
        public virtual ICollection<Product> Product { get; set; }
    }
}
