using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Message between two users
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Message ID
        /// </summary>
        public int Message_ID { get; set; }

        /// <summary>
        /// Message text 
        /// </summary>
        public string Message1 { get; set; }

        /// <summary>
        /// ID of sender
        /// </summary>
        public int UserInsert_FK { get; set; }

        /// <summary>
        /// ID of recipient
        /// </summary>
        public int UserRecipient_FK { get; set; }

        /// <summary>
        /// When was message inserted
        /// </summary>
        public DateTime Insert { get; set; }

        /// <summary>
        /// Was this message read by recipient
        /// </summary>
        public bool Read { get; set; }

        /// <summary>
        /// Sender of this message
        /// </summary>
        public virtual User User { get; set; }
        /// <summary>
        /// Recipient of this message
        /// </summary>
        public virtual User User1 { get; set; }
    }
}
