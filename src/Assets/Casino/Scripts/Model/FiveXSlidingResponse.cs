/*
 * Reply for the five-by sliding slot. The first spin keeps the pre-slide grid in originMatrix
 * beside the final grid and carries a list of respins, each with the same spin shape.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class FiveXSlidingSpin : DDSpinResult
    {
        public List<List<string>> originMatrix { get; set; }
    }

    public class FiveXSlidingSpinResult : FiveXSlidingSpin
    {
        public List<FiveXSlidingSpin> respins { get; set; }
    }

    public class FiveXSlidingResponse
    {
        public FiveXSlidingSpinResult firstSpin { get; set; }   
        public int fchips { get; set; }
        public int odd { get; set; }
        public long cost { get; set; }
    }
}
