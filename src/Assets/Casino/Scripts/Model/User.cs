/*
 * User joins an id and a creation time with a Player record of level, exp, chips, vip and spent,
 * and with AwardTimeStamps holding four last-award times. Every time is kept as a string, so
 * comparing times needs parsing first. Tournament.UserId reads the id from here.
 */
namespace Assets.Casino.Scripts.Model
{
    public class Player
    {
        public int level { get; set; }
        public long exp { get; set; }
        public long chips { get; set; }
        public int vip { get; set; }
        public double spent { get; set; }
    }

    public class AwardTimeStamps
    {
        public string lastDailyAwardTimeStamp { get; set; }
        public string lastHourlyAwardTimeStamp { get; set; }
        public string lastStoreAwardTimeStamp { get; set; }
        public string lastRatingAwardTimeStamp { get; set; }
    }

    public class User
    {
        public int id { get; set; }
        public Player player { get; set; }
        public AwardTimeStamps awardTimeStamps { get; set; }
        public string createdDateTime { get; set; }
    }
}
