/*
 * Reply to a daily award claim: a result code and success flag, the updated user, and the award
 * breakdown of per-day chips, chips granted, login streak and VIP bonus.
 */
namespace Assets.Casino.Scripts.Model
{
    public class DailyAwardResponse
    {
        public int code { get; set; }
        public User user { get; set; }
        public DailyAward dailyAward { get; set; }
        public bool success { get; set; }  
    }

    public class DailyAward
    {
        public int awardChipsPerDay { get; set; }
        public int awardChips { get; set; }
        public int consecutiveLoginDay { get; set; }
        public int vipBonus { get; set; }
    }         
}
