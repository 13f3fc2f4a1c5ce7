/*
 * Shop lists ShopGood entries alongside the player's VIP level, next level, points required and
 * percentage. Each ShopGood keeps its original and current price and chips side by side, with
 * bonus as a string, so any discount shows only as the pair of values and is not computed here.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class ShopGood
    {
        public string id { get; set; }
        public double price { get; set; }
        public double originalPrice { get; set; }
        public string bonus { get; set; }
        public long originalChips { get; set; }
        public long chips { get; set; }
        public int vipPoint { get; set; }
        public int count { get; set; }
    }

    public class Shop
    {
        public int vipLevel { get; set; }
        public int nextVipLevel { get; set; }
        public long vipPointRequired { get; set; }
        public double vipPercentage { get; set; }
        public List<ShopGood> shopGoods { get; set; }
    }
}
