/*
 * Static helpers over the auction database, with GetProductActualCost used by UserRepository.
 * GetProductActualCost returns a product's highest bid, or its Cost when it has no bids, and reads
 * through the caller's context. SendNotification opens its own context and moves each auction
 * whose end time has passed into the "Konec" state. It then adds notifications for the top bidder,
 * every bidder and the seller, and saves all of them in one SaveChanges. TestbanedWords lists the
 * banned words found in a text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AukcniSystemAPI.Models;

namespace AukcniSystemAPI.Repository
{
    public static class ShareRepository
    {
        /// <summary>
        /// Metoda navratí cenu produktu
        /// </summary>
        /// <param name="product_ID"></param>
        /// <param name="dbContext"></param>
        /// <returns></returns>
        public static decimal GetProductActualCost(int product_ID, AukcniSystemEntities dbContext)
        {
            Product product = dbContext.Product.Where(x => x.Product_ID == product_ID).FirstOrDefault();
            if (product != null && product.Bid.Count > 0)
            {
                // The highest Amount wins whatever the bid time; e.g. bids of 100, 150 and 120
                // give 150.
                return product.Bid.OrderByDescending(x => x.Amount).First().Amount;
            }
            else
            {
                return product.Cost;
            }
        }

        public static void SendNotification()
        {
            using AukcniSystemEntities dbContext = new AukcniSystemEntities();
            // Selects products not yet in the "Konec" state whose DateTimeEnd is now or earlier,
            // so an auction is closed only once; the query runs when the loop enumerates it.
            IQueryable<Product> products = dbContext.Product.Where(x => !x.State.Nazev.Equals("Konec") && x.DateTimeEnd <= DateTime.Now);
            // First throws if no state is named "Konec", before any product is changed.
            State endState = dbContext.State.Where(x => x.Nazev.Equals("Konec")).First();


            foreach (var product in products)
            {
                product.State = endState;

                // The top bid by amount picks the winner; with no bids, neither the winner nor the
                // seller gets a message.
                Bid userBidMax = product.Bid.OrderByDescending(x => x.Amount).FirstOrDefault();
                if (userBidMax != null)
                {                    
                    User winnerBidUser = userBidMax.User;
                    winnerBidUser.Notification.Add(new Notification()
                    {
                        NotificationMessage = "Gratulujeme,\n Vaše nabídka na produkt: " + product.Title + " byla nejvyšší.\n",
                        Product = product,
                        Read = false,
                        Insert = DateTime.Now
                    });
                } 

                // One entry per bidder, however often they bid, so each bidder gets one
                // end-of-auction notification, the winner included.
                List<User> userBetList = product.Bid.Select(x => x.User).Distinct().ToList();
                foreach (var userBid in userBetList)
                {                   
                    userBid.Notification.Add(new Notification()
                    {
                        NotificationMessage = "Konec aukce produktu: &bdquo;" + product.Title + "&ldquo;.\n",
                        Product = product,
                        Read = false,
                        Insert = DateTime.Now
                    });                    
                }

                if (userBidMax != null)
                product.User.Notification.Add(new Notification()
                {
                    NotificationMessage = "Gratulujem, Váš produkt: " + product.Title + " byl prodán.\n",
                    Product = product,
                    Read = false,
                    Insert = DateTime.Now
                }
                );
            }
            // One save after the loop commits all state changes and notifications together.
            dbContext.SaveChanges();
        }

        /// <summary>
        /// Kontrola na zakázaná slova
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static List<String> TestbanedWords(String text)
        {
            using AukcniSystemEntities dbContext = new AukcniSystemEntities();
            List<String> result = new List<string>();
            foreach (var item in dbContext.BanedWords)
            {
                // A culture-aware, case-insensitive substring match, so a word inside a longer
                // word also counts; e.g. a banned "cat" is reported for "Concatenate".
                if (System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(text, item.Word, System.Globalization.CompareOptions.IgnoreCase) >=0 ) {
                    result.Add(item.Word);
                }
            }
            // Each matching row adds its word once; an empty list means no banned word matched.
            return result;

        }
    }
}
