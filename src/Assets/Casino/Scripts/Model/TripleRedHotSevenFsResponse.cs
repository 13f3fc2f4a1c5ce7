/*
 * TripleRedHotSevenFsSpin adds freeSpinCount and multiplier to DDSpinResult. The response pairs a
 * first spin with a list of free spins plus fchips, odd and cost, and here fchips is a long rather
 * than the int used by the RapidFireSevens response.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class TripleRedHotSevenFsSpin : DDSpinResult
    {
        public int freeSpinCount { get; set; }
        public int multiplier { get; set; }
    }
    public class TripleRedHotSevenFsResponse
    {
        public TripleRedHotSevenFsSpin firstSpin { get; set; }
        public List<TripleRedHotSevenFsSpin> freeSpins { get; set; }
        public long fchips { get; set; }
        public int odd { get; set; }
        public long cost { get; set; }
    }
}
