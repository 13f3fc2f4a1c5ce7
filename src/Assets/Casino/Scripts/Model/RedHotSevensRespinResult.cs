/*
 * BaseSpinResult holds a string grid, a list of wins, chips, fchips, a progressive flag and a
 * cost. RHRSpinResult attaches a single RHRRespinResult to it, while FTSpinResult attaches a list
 * of them. RHRRespinResult repeats every BaseSpinResult field except cost but does not inherit
 * from it.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class RHRRespinResult
    {
        public List<List<string>> matrix { get; set; }
        public List<Win> wins { get; set; }
        public long chips { get; set; }
        public long fchips { get; set; }
        public bool winProgressive { get; set; }
    }

    public class BaseSpinResult
    {
        public List<List<string>> matrix { get; set; }
        public List<Win> wins { get; set; }
        public long chips { get; set; }
        public long fchips { get; set; }
        public bool winProgressive { get; set; }
        public long cost { get; set; }
    }

    public class RHRSpinResult : BaseSpinResult
    {
        public RHRRespinResult respin { get; set; }
    }
    public class FTSpinResult : BaseSpinResult
    {
        /// <summary>
        /// This uses the same property name, respin, as RHRSpinResult but with a list type, so code
        /// that reads one type cannot read the other the same way.
        /// </summary>
        public List<RHRRespinResult> respin { get; set; }
    }
}
