/*
 * Data shapes for a DV spin reply. DVSpinResponse carries one first spin plus a list of bonus
 * spins. Each DVSpin groups several DVSpinResult steps, and each step has its symbol grid, a drops
 * grid, line wins, scatter positions and an optional Freespin. Cost, final chips and the
 * progressive flag sit at the response level, while each step carries its own chips.
 */
using System.Collections.Generic;
using Assets.Casino.Scripts.Controller;
using UnityEngine;
namespace Assets.Casino.Scripts.Model
{
    public class DVSpinResult
    {
        public int odd { get; set; }
        public long chips { get; set; }
        public List<LineWin> lineWins { get; set; }
        public List<List<int>> scatterMatrix { get; set; }
        public Freespin freespin { get; set; }
        public List<List<string>> drops { get; set; }
        public List<List<string>> matrix { get; set; }

    }

    public class LineWin
    {
        public int odd { get; set; }
        public List<int> line;
    }

    public class DVSpin
    {
        public long odd { get; set; }
        public long chips { get; set; }
        public long freeSpinCount { get; set; }
        public long leftFreeSpinCount { get; set; }
        public List<DVSpinResult> spinResults { get; set; }
    }

    public class DVSpinResponse
    {
        public DVSpin firstSpin { get; set; }
        public List<DVSpin> bonusSpins { get; set; }
        public long odd { get; set; }
        public long fchips { get; set; }
        public long freeSpinCount { get; set; }
        public long cost { get; set; }
        public bool winProgressive { get; set; }
    }

}
