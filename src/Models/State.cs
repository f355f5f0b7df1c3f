namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// State of a product: "Aktivní" or "Konec".
    /// </summary>
    public class State
    {
        public int State_ID { get; set; }
        public string Nazev { get; set; }
    }
}
