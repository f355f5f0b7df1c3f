/*
 * A stored notice with its text, a read flag and its insert time; User_FK and Product_FK are both
 * required keys, mapped in AukcniSystemEntities.
 */
namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Notification of a user about a product
    /// </summary>
    public class Notification
    {
        public int Notification_ID { get; set; }
        public string NotificationMessage { get; set; }
        public bool Read { get; set; }
        public System.DateTime Insert { get; set; }
        public int User_FK { get; set; }
        public int Product_FK { get; set; }

        public virtual User User { get; set; }
        public virtual Product Product { get; set; }
    }
}
