/*
 * RapidFireSevensResult adds nothing to DDSpinResult. The response pairs a first spin with a list
 * of free spins, plus fchips, odd and cost, and two fields for a progressive win flag and its
 * prize.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class RapidFireSevensResult : DDSpinResult
    {

    }
    public class RapidFireSevensResponse
    {
        public RapidFireSevensResult firstSpin { get; set; }
        public List<RapidFireSevensResult> freeSpins { get; set; }
        public int fchips { get; set; }
        public int odd { get; set; }
        public long cost { get; set; }
        public bool winProgressive { get; set; }
        public long progressivePrize { get; set; }
    }
}
