/*
 * Data shapes for the economy settings the server sends: VIP ranks, level experience steps,
 * promotions, per-store ad switches, festival time strings and a per-slot SlotEconomy list.
 * SlotEconomy is the only type with logic. It maps a tier id to its bet, picks a starting tier
 * from the player's chips, and reports whether a jackpot is switched on. Tier choice also reads
 * UserController's EnterSlotCount, so its result depends on that shared state as well as on its
 * arguments.
 */
using System;
using System.Collections.Generic;
using Assets.Casino.Scripts.Controller;

namespace Assets.Casino.Scripts.Model
{
    public class EconomyResponse
    {
        public int code { get; set; }
        public string version { get; set; }
        public Economy economy { get; set; }
        public List<SlotEconomy> slotEconomy { get; set; }
    }

    public class Vip
    {
        public int id { get; set; }
        public string name { get; set; }
        public double point { get; set; }
        public double credit { get; set; }
        public double dailyBonus { get; set; }      
    }

    public class LevelEnum
    {
        public Int32 id { get; set; }
        public Int32 exp { get; set; }
    }

    public class Level
    {
        public List<LevelEnum> levelEnum { get; set; }
    }

    public class Promote
    {
        public string name { get; set; }
        public string fbUrl { get; set; }
        public string fbImg { get; set; }
        public string storeUrl { get; set; }
        public string rateUrl { get; set; }
    } 

    public class Economy
    {
        public string version { get; set; }
        public List<Vip> vip { get; set; }
        public Level level { get; set; }
        public GameParameters gameParameters { get; set; }
        public LuckyWheel bigWinWheel { get; set; }
        public PbwWheel pbwWheel { get; set; }
        public List<Promote> promote { get; set; }
        public AdsSettings adsSettings { get; set; }

    }

    public class AdsSettings
    {       
        public DailyAdsSettings amazonAds { get; set; }
        public DailyAdsSettings googleplayAds { get; set; }
        public DailyAdsSettings iosAds { get; set; }
    }

    public class DailyAdsSettings
    {
        public Boolean disableDay1LobbyAds { get; set; }
        public Boolean disableDay1Ads { get; set; }
        public Boolean disableDay2LobbyAds { get; set; }
        public Boolean disableDay2Ads { get; set; }
        public Boolean disableDay3LobbyAds { get; set; }        
        public Boolean disableDay3Ads { get; set; }
        public Boolean disableLobbyAds { get; set; }
    }

    public class GameParameters
    {
        public int optimizedMimimumBetTimes { get; set; }        
        public string easterFestivalEndTime { get; set; }       
        public string turkeyFestivalStartTime { get; set; }
        public string turkeyFestivalEndTime { get; set; }

        public string chrismasFestivalStartTime { get; set; }
        public string chrismasFestivalEndTime { get; set; }

        public string julyFourthFestivalEndTime { get; set; }
    }   


    public class BetTier
    {
        public int id { get; set; }
        public int bet { get; set; }        
    }

    public class TournamentGroup
    {
        public int id { get; set; }
        public long bet { get; set; }
        public string description { get; set; }
    }

    public class SlotEconomy
    {
        public string slotCode { get; set; }
        public string actualName { get; set; }
        public string clientResource { get; set; }
        public int unlockLevel { get; set; }
        public int unlockVip { get; set; }
        public List<BetTier> betTier { get; set; }
        public List<TournamentGroup> tournamentGroups { get; set; }
        public bool hasProgressive { get; set; }
        public Progressive progressive { get; set; }

        /// <summary>
        /// Scans betTier in order and returns the bet of the first tier whose id matches. An
        /// unknown id falls back to a bet of 1000 rather than failing.
        /// </summary>
        public long GetBet(int tier)
        {
            foreach (var bt in this.betTier)
            {
                if (bt.id == tier)
                {
                    return bt.bet;
                }
            }
            return 1000;
        }

        /// <summary>
        /// Picks the tier whose bet band holds the player's chips divided by minimumBet. When
        /// UserController's EnterSlotCount is above zero, the first tier is returned and the chip
        /// math is skipped.
        /// </summary>
        public KeyValuePair<int, long> GetBetTier(long userTotalChips, int minimumBet)
        {
            UnityEngine.Debug.Log("Slot Count is:" + UserController.Instance.EnterSlotCount);
            if (UserController.Instance.EnterSlotCount > 0)
            {
                return new KeyValuePair<int, long>(this.betTier[0].id, this.betTier[0].bet);
            }

            // This is integer division, so minimumBet must be nonzero. For example, 150000 chips
            // with a minimumBet of 100 gives 1500.
            long tierChips = userTotalChips / minimumBet;

            int length = 0;
            // The bands assume bets ascend. Index i matches when tierChips lies in [bet[i],
            // bet[i+1]), and index 0 also takes anything below bet[0]. With bets 100, 500 and 2000
            // and tierChips of 1500, index 0 fails and index 1 matches, giving the 500 tier. If
            // nothing matches, the loop ends on the last index, so 5000 picks the 2000 tier.
            for (length = 0; length < this.betTier.Count - 1; length++)
            {
                if ((length == 0 && tierChips < this.betTier[length].bet) ||
                    ((tierChips >= this.betTier[length].bet) && tierChips < this.betTier[length + 1].bet))
                {
                    break;
                }
            }

            // With a single tier the loop body never runs and that tier is returned. An empty
            // betTier makes this index throw.
            return new KeyValuePair<int, long>(this.betTier[length].id, this.betTier[length].bet);
        }  

        public bool enableChallenge { get; set; }

        public JackPot jackpot { get; set; }

        public List<JackPot> jackpots { get; set; }

        /// <summary>
        /// True only when a jackpot object is present and its enabled flag is set, so a null
        /// jackpot counts as off.
        /// </summary>
        public bool EnableJackpot()
        {
            return jackpot != null && jackpot.enabled;
        }
    }
}
