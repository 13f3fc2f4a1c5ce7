/*
 * Holds the current and next tier, with the current and required VIP points, all as integers.
 */
namespace Assets.Casino.Scripts.Model
{
    public class VipOverview
    {
        public int currentTier { get; set; }
        public int nextTier { get; set; }
        public int vipPoint { get; set; }
        public int vipPointRequired { get; set; }
    }
}
