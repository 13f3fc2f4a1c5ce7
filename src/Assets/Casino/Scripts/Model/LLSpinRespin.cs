/*
 * RespinResult groups odd and chips totals, a list of LLSpinRespin steps and a winMap grid of
 * longs. Each step holds two counts plus two string grids, matrix and dropMatrix.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class RespinResult
    {
        public int odd { get; set; }
        public int chips { get; set; }
        public List<LLSpinRespin> respins { get; set; }
        public List<List<long>> winMap { get; set; }
    }
    public class LLSpinRespin
    {
        public int count { get; set; }

        public int ballCount { get; set; }
        public List<List<string>> matrix { get; set; }
        public List<List<string>> dropMatrix { get; set; }
    }
}
