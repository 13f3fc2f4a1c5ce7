/*
 * Wraps a list of the same LuckyWheelSlice entries that LuckyWheel uses, but without any pricing.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class PbwWheel
    {
        public List<LuckyWheelSlice> wheel { get; set; }
    }
}
