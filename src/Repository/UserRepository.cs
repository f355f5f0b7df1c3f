/*
 * Reads and changes user data through one AukcniSystemEntities context created per repository and
 * kept for its lifetime. Users are found by email with First, so an unknown email throws
 * InvalidOperationException rather than giving null. GetUserData prices products with
 * ShareRepository.GetProductActualCost on this same context. UserDelete also calls
 * ProductRepository, which works on its own context, before removing the user's remaining rows
 * here.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AukcniSystemAPI.Models;
using System.Data.Entity;

namespace AukcniSystemAPI.Repository
{
    public class UserRepository
    {
        /// <summary>
        /// Created in the constructor and shared by every method, so entities loaded or changed by
        /// one call stay tracked for the next.
        /// </summary>
        private AukcniSystemEntities dbContext { set; get; }

        public UserRepository()
        {
            dbContext = new AukcniSystemEntities();
        }

        /// <summary>
        /// Metoda navrátí informace o uživateli
        /// </summary>
        /// <param name="userEmail"></param>
        /// <returns></returns>
        public UserData GetUserData(string userEmail)
        {
            User user = dbContext.User.Where(x => x.Email == userEmail).First();
            List<ProductGrid> OwnProducts = new List<ProductGrid>();
            List<ProductGrid> BidProduct = new List<ProductGrid>();
            List<ProductGrid> Bids = new List<ProductGrid>();

            UserData userData = new UserData()
            {
                Email = user.Email

            };
            // OwnProducts lists the products the user sells, priced by their highest bid;
            // secondsToEnd goes negative once DateTimeEnd has passed, e.g. an auction that ended
            // 90 seconds ago gives -90.
            foreach (var ownProducts in user.Product)
            {
                OwnProducts.Add(new ProductGrid()
                {
                    ID = ownProducts.Product_ID,
                    cost = ShareRepository.GetProductActualCost(ownProducts.Product_ID, dbContext),
                    secondsToEnd = ownProducts.DateTimeEnd.Subtract(DateTime.Now).TotalSeconds,
                    dateTimeEnd = ownProducts.DateTimeEnd,
                    title = ownProducts.Title,
                    state = ownProducts.State.Nazev
                });
            }
            // Bids has one entry per bid, highest amount first, so a product bid on three times
            // appears three times, once with each amount.
            foreach (var bid in user.Bid.OrderByDescending(x => x.Amount))
            {
                Bids.Add(new ProductGrid()
                {
                    ID = bid.Product.Product_ID,
                    cost = bid.Amount,
                    secondsToEnd = bid.Product.DateTimeEnd.Subtract(DateTime.Now).TotalSeconds,                    
                    dateTimeEnd = bid.Product.DateTimeEnd,
                    title = bid.Product.Title,
                    state = bid.Product.State.Nazev
                });
            }
            // Groups the user's bids by product so each product appears once in BidProduct; the
            // key carries the fields copied below.
            var result = user.Bid.GroupBy(x => new { x.Product.Product_ID, x.Product.DateTimeEnd, x.Product.Title, x.Product.State.Nazev }).Select(x => x.Key).ToList();
            foreach (var item in result)
            {
                // cost is the highest bid from anyone, while userBid is this user's own highest
                // bid; e.g. own bids of 100 and 130 against a rival's 150 give cost 150 and
                // userBid 130. secondsToEnd is not set here.
                BidProduct.Add(new ProductGrid()
                {
                    ID = item.Product_ID,
                    cost = ShareRepository.GetProductActualCost(item.Product_ID, dbContext),
                    dateTimeEnd = item.DateTimeEnd,
                    title = item.Title,
                    state = item.Nazev,
                    userBid = user.Bid.Where(x => x.Product.Product_ID == item.Product_ID).OrderByDescending(x => x.Amount).First().Amount
                });
            }


            userData.OwnProducts = OwnProducts;
            userData.BidProduct = BidProduct;
            userData.Bids = Bids;
            userData.Score = user.Score;
            return userData;
        }
        /// <summary>
        /// Metoda vratí notifikace
        /// </summary>
        /// <param name="userEmail"></param>
        /// <returns></returns>
        public List<Notification> GetUserNotification(string userEmail)
        {
            User user = dbContext.User.Where(x => x.Email == userEmail).First();
            ICollection<Notification> notes = user.Notification;
            // Returns all notifications, read or not; null only when the collection itself is
            // null.
            if (notes != null)
            {
                return notes.ToList();
            }
            return null;
        }

        public int GetNewNotification(string userEmail)
        {
            int result = 0;
            User user = dbContext.User.Where(x => x.Email == userEmail).First();
            ICollection<Notification> notes = user.Notification;
            // Counts unread notifications; e.g. five notifications with two read give 3, and an
            // empty or null collection gives 0.
            if (notes != null && notes.Count > 0)
            {
                result = notes.Count(x => !x.Read);
            }
            return result;
        }
        /// <summary>
        /// Metoda navrátí zprávy
        /// </summary>
        /// <param name="userEmail"></param>
        /// <returns></returns>
        public List<Message> GetUserMessages(string userEmail)
        {
            User user = dbContext.User.Where(x => x.Email == userEmail).First();             
            ICollection<Message> messages = user.Message;
            if (messages != null)
            {
                // Unlike notifications, only unread messages are returned, and they are not marked
                // read here.
                return messages.Where(x => !x.Read).ToList();
            }
            return null;
        }
        /// <summary>
        /// Metoda vrátí všechny uživatele
        /// </summary>
        /// <returns></returns>
        public List<UserData> GetUsers()
        {
            List<UserData> result = new List<UserData>();
            foreach (var user in dbContext.User)
            {
                // User_ID and ID carry the same key; only the email and ID are filled, not
                // products or score.
                UserData userData = new UserData()
                {
                    Email = user.Email,
                    User_ID = user.User_ID,
                    ID = user.User_ID
                };
                result.Add(userData);
                
            }
            return result;
        }
        /// <summary>
        /// metoda Smaže uživatele
        /// </summary>
        /// <param name="user_ID"></param>
        public void UserDelete(int user_ID)
        {
            var productRepository = new ProductRepository();
            // Find looks up by key and gives null for an unknown ID, in which case nothing is
            // deleted.
            var user = dbContext.User.Find(user_ID);
            if (user != null)
            {
                foreach (var product in user.Product.ToList())
                {
                    // Each owned product goes through ProductRepository first, which uses its own
                    // context and deletes it with its bids at once, so this context stops tracking it.
                    productRepository.DeleteProduct(product.Product_ID);
                    dbContext.Entry(product).State = EntityState.Detached;
                }

                // The user's remaining bids, notifications, received messages and ratings are removed
                // before the user.
                dbContext.Bid.RemoveRange(user.Bid);
                dbContext.Notification.RemoveRange(user.Notification);
                dbContext.Message.RemoveRange(user.Message);
                // Removes scores where the user appears as either User_FK or UserInsert_FK.
                dbContext.Score.RemoveRange(dbContext.Score.Where(x => x.User_FK == user_ID || x.UserInsert_FK == user_ID));

                user.Bid.Clear();
                user.Notification.Clear();
                user.Message.Clear();

                // The user row is removed last, once its dependent rows are gone; the products are
                // deleted already, and this SaveChanges commits the rest.
                dbContext.User.Remove(user);
                dbContext.SaveChanges();
            }
        }
        /// <summary>
        /// Vytvoří uživatele v systému
        /// </summary>
        /// <param name="email"></param>
        public void Createuser (string email)
        {
            // Only the email is set; the other User fields keep their defaults.
            dbContext.User.Add(new User() { Email = email });
            dbContext.SaveChanges();
        }
        /// <summary>
        /// Uloží hodnocení o uživateli
        /// </summary>
        /// <param name="scoreModel"></param>
        /// <param name="userEmail"></param>
        public void SaveUserScore(ScoreModel scoreModel, string userEmail)
        {
            // scoreModel.user names the rated user by email and userEmail names the rater; both
            // must exist or First throws. The rated user goes into User and the rater into User1.
            User user = dbContext.User.Where(x => x.Email.Equals(scoreModel.user)).First();
            User rater = dbContext.User.Where(x => x.Email.Equals(userEmail)).First();

            dbContext.Score.Add(new Score()
            {
                Comment = scoreModel.text,
                User1 = rater,
                Stars = scoreModel.score,
                User  = user
            });
            dbContext.SaveChanges();
        }
        /// <summary>
        /// Metoda navrátí hodnocení uživatele
        /// </summary>
        /// <param name="userEmail"></param>
        /// <returns></returns>
        public ICollection<Score> GetUserScore(string userEmail)
        {
            User user = dbContext.User.Where(x => x.Email.Equals(userEmail)).First();
            // Returns the user's Score navigation collection as it is, without filtering.
            return user.Score;
        }
        /// <summary>
        /// nastaví přěčtení notifikace
        /// </summary>
        /// <param name="userEmail"></param>
        public void SetReadNotification(string userEmail)
        {
            User user = dbContext.User.Where(x => x.Email.Equals(userEmail)).First();
            // Marks each unread notification read and saves once, so GetNewNotification then
            // returns 0 and a second call changes nothing.
            IEnumerable<Notification> unReadNotifications = user.Notification.Where(x => !x.Read);
            foreach (var notify in unReadNotifications)
            {
                notify.Read = true;
            }
            dbContext.SaveChanges();
        }

        public void SetFavoriteProduct(int produkt_Id, string userEmail)
        {
            User user = dbContext.User.Where(x => x.Email.Equals(userEmail)).First();
            // The product is looked up in this same context, so the user and the product come from
            // one context when the link is saved.
            user.FavoriteProduct.Add(dbContext.Product.Find(produkt_Id));
            dbContext.SaveChanges();
        }
    }
}
