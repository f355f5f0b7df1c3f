namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Rating sent by a client; user is the email of the rated user.
    /// </summary>
    public class ScoreModel
    {
        public string user { get; set; }
        public string text { get; set; }
        public int score { get; set; }
    }
}
