namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// A chips award reply (hourly bonus, ads reward, tournament prize): the chips given and the
    /// updated user.
    /// </summary>
    public class HourlyAward
    {
        public long awardChips { get; set; }
        public User user { get; set; }
    }
}
