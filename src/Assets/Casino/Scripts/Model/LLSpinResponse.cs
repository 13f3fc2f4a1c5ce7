using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// Lightning Link spin reply: the paid spin and the free spins it won, with the total win.
    /// </summary>
    public class LLSpinResponse
    {
        public LLSpin firstSpin { get; set; }
        public List<LLSpin> freeSpins { get; set; }
        public long fchips { get; set; }
        public long cost { get; set; }
        public bool winProgressive { get; set; }
    }

    /// <summary>
    /// One spin: its reels and the respins that its balls started.
    /// </summary>
    public class LLSpin
    {
        public LLSpinResult firstSpinResult { get; set; }
        public int freeSpinCount { get; set; }
        public RespinResult respinResult { get; set; }
        public long chips { get; set; }
    }

    /// <summary>
    /// The reels of a spin: symbols, the values on its balls, its line wins and the scatters that
    /// won free spins.
    /// </summary>
    public class LLSpinResult
    {
        public List<List<string>> matrix { get; set; }
        public LLSpinBall ball { get; set; }
        public List<LLLineWin> lineWins { get; set; }
        public long chips { get; set; }
        public Freespin freespin { get; set; }
    }

    /// <summary>
    /// line holds a row per reel, then the count of reels it frames.
    /// </summary>
    public class LLLineWin
    {
        public List<int> line { get; set; }
    }
}
