namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Rating of a user (User) given by another user (User1)
    /// </summary>
    public class Score
    {
        public int Score_ID { get; set; }
        public int Stars { get; set; }
        public string Comment { get; set; }
        public int User_FK { get; set; }
        public int UserInsert_FK { get; set; }

        public virtual User User { get; set; }
        public virtual User User1 { get; set; }
    }
}
