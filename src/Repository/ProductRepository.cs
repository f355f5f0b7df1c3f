/*
 * Makes product changes through one database context, which it keeps for the repository's whole
 * lifetime.
 */
using AukcniSystemAPI.Models;

namespace AukcniSystemAPI.Repository
{
    public class ProductRepository
    {
        private AukcniSystemEntities dbContext { set; get; }

        public ProductRepository()
        {
            dbContext = new AukcniSystemEntities();
        }

        /// <summary>
        /// Smaže produkt i s jeho příhozy
        /// </summary>
        /// <param name="product_ID"></param>
        public void DeleteProduct(int product_ID)
        {
            Product product = dbContext.Product.Find(product_ID);
            // Reading product.Bid loads the bids lazily. The bids are removed first because every
            // bid requires its product. An unknown id makes Find return null, and this line then
            // throws.
            dbContext.Bid.RemoveRange(product.Bid);
            dbContext.Product.Remove(product);
            dbContext.SaveChanges();
        }
    }
}
