/*
 * Data shapes for a slot spin reply. DDSpinResult holds the symbol grid as rows of strings, the
 * line wins, the scatter wins, and the chip and cost totals. FireRollResponse and FiveXSlidingSpin
 * extend it with their own fields. Freespin describes a free-spin award carried by other spin
 * results, with its count, position grid and chips.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class DDSpinResult
    {
        public List<List<string>> matrix { get; set; }
        public List<Win> wins { get; set; }
        public long chips { get; set; }
        public long fchips { get; set; }
        public long cost { get; set; }
        public bool winProgressive { get; set; }
        public ScatterWins scatterWins { get; set; }

        public int freeSpinCount { get; set; }
    }

    public class Win
    {
        public int odd { get; set; }
        public List<int> line { get; set; }
    }

    public class ScatterWins
    {
        public int odd { get; set; }
        public List<List<int>> scatterMatrix { get; set; }

        public int chips { get; set; }

        public bool winJackpot { get; set; }

        public string winJackpotName { get; set; }
    }

    /// <summary>
    /// Free spin info carried by a DV or Lightning Link spin result.
    /// </summary>
    public class Freespin
    {
        public int count { get; set; }
        public List<List<int>> matrix { get; set; }
        public long chips { get; set; }
    }
}
