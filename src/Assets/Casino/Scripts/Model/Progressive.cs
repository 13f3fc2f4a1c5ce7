/*
 * Holds progressive and jackpot settings and their outcomes. JackPot repeats Progressive's three
 * long settings and adds a name, an enabled flag and a currentBonus. ProgressiveResult records one
 * outcome, with its times kept as strings, and JackpotResult lists those outcomes. Nothing here
 * advances currentBonus from the per-second rate.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class Progressive
    {
        public long defaultBonus { get; set; }
        public long qualifyBet { get; set; }
        public long progressiveRatePerSecond { get; set; }
    }
    public class JackPot
    {
        public string name { get; set; }
        public bool enabled { get; set; }
        public long defaultBonus { get; set; }
        public long qualifyBet { get; set; }
        public long progressiveRatePerSecond { get; set; }
        /// <summary>
        /// Unlike the long defaultBonus, currentBonus is a double, so it can hold fractional
        /// values.
        /// </summary>
        public double currentBonus { get; set; }
    }

    public class ProgressiveResult
    {
        public string resetTime { get; set; }
        public string winnerTime { get; set; }
        public string winnerUserId { get; set; }
        public string winnerUserName { get; set; }
        public long bonus { get; set; }
        public long win { get; set; }
        public string slotCode { get; set; }
    }

    public class JackpotResult
    {
        public List<ProgressiveResult> result { get; set; }
    }
}
