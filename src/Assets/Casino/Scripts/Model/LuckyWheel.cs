/*
 * Describes a wheel. LuckyWheel pairs one LuckyWheelPricing with a list of LuckyWheelSlice
 * entries, each an id and an integer multiplier, and LuckyWheelResult reports one chosen slice
 * with the amount spent and the chips. These types carry data only: nothing here picks a slice or
 * applies a multiplier.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class LuckyWheel
    {
        public LuckyWheelPricing pricing { get; set; }
        public List<LuckyWheelSlice> wheel { get; set; }
    }

    public class LuckyWheelSlice
    {
        public int id { get; set; }
        public int multiplier { get; set; }
    }

    public class LuckyWheelPricing
    {
        public long defaultWinChips { get; set; }
        public long chips { get; set; }
        public float price { get; set; }
        public string goodId { get; set; }
        public long vipPoint { get; set; }
        public float chance { get; set; }
    }

    public class LuckyWheelResult
    {
        public LuckyWheelSlice slice { get; set; }
        public float spent { get; set; }
        public long chips { get; set; }
    }
}
