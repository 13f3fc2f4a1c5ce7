using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    /// <summary>
    /// A Frozen Land spin with the respins that follow it.
    /// </summary>
    public class FrozenLandSpin : DDSpinResult
    {
        public List<FrozenLandSpin> respins { get; set; }
    }

    public class FrozenLandResponse
    {
        public FrozenLandSpin firstSpin { get; set; }
        public long fchips { get; set; }
        public long cost { get; set; }
        public bool winProgressive { get; set; }
    }
}
