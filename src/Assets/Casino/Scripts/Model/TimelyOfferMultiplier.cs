/*
 * Wraps a single integer multiplier.
 */
namespace Assets.Casino.Scripts.Model
{
    public class TimelyOfferMultiplier
    {
        public int multiplier { get; set; }
    }
}
