/*
 * Represents one leaderboard row. The constructor sets each numeric field to zero and leaves
 * facebookId null, so a default entry reads as an empty row.
 */
namespace Assets.Casino.Scripts.Model
{
    public class TournamentRank
    {
        public TournamentRank()
        {
            this.user_id = 0;
            this.award = 0;
            this.chips = 0;
            this.betTotal = 0;
            this.rank = 0;
        }
        public int user_id { get; set; }
        public long award { get; set; }
        public long chips { get; set; }
        public long betTotal { get; set; }
        public string facebookId { get; set; }
        public int rank { get; set; }

    }
}
