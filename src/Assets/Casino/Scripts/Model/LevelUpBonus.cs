namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// The "expAndLevelAndBonus" object of a spin reply: the player's experience and level after
    /// the spin, and the chips a level up brings.
    /// </summary>
    public class LevelUpBonus
    {
        public long exp { get; set; }
        public int level { get; set; }
        public long bonus { get; set; }
    }
}
