namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// The "expAndLevelAndBonus" object of a spin reply: the player's level after the spin and the
    /// chips a level up brings (its experience is not read).
    /// </summary>
    public class LevelUpBonus
    {
        public int level { get; set; }
        public long bonus { get; set; }
    }
}
