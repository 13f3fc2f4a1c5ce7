/*
 * Bundles a first DDSpinResult and a list of further DDSpinResult values in freeSpins, together
 * with odd, fchips and cost totals.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class QuickHitMegaDiamondResponse
    {
        public DDSpinResult firstSpin { get; set; }
        public List<DDSpinResult> freeSpins { get; set; }
        public int odd { get; set; }
        public int fchips { get; set; }
        public long cost { get; set; }
    }
}
