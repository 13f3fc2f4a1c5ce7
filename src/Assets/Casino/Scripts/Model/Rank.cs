namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// One row of a leader board.
    /// </summary>
    public class Rank
    {
        public string userName { get; set; }
        public string facebookId { get; set; }
        public long chips { get; set; }
    }
}
