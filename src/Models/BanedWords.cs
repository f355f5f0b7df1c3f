/*
 * Holds one banned word with its ID; TestbanedWords checks text against these rows.
 */
namespace AukcniSystemAPI.Models
{
    public class BanedWords
    {
        public int BanedWord_ID { get; set; }
        public string Word { get; set; }
    }
}
