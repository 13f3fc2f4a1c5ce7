/*
 * Keeps the economy configuration sent by the server and answers lookups against it: VIP tier by
 * points, store promotion, per-slot economy, bet tier, tournament group and level thresholds.
 * RegisterEconomy replaces the global economy and the slot list together. Until it runs, economy
 * is null, so the lookups that read it need the economy reply first; SceneManager registers that
 * reply before loading the Lobby. Instance is set in Awake, so it points to the most recently
 * awoken component.
 */
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.Controller
{
    public class EconomyController : MonoBehaviour
    {
        private static EconomyController instance;

        public static EconomyController Instance
        {
            get { return instance; }
        }

        private Economy economy;

        void Awake()
        {
            instance = this;
        }

        public Economy Economy
        {
            get { return economy; }
        }

        /// <summary>
        /// Scans adjacent tier pairs for the one whose range [vip[i].point, vip[i+1].point)
        /// contains vipPoint, stopping at the last tier when no pair matches. With tiers at 0, 100
        /// and 500 points, a value of 250 stops at i = 1. The result is that tier's id minus one,
        /// which treats tier ids as 1-based list positions.
        /// </summary>
        private int GetVipIndex(long vipPoint)
        {
            Debug.Log(economy.vip);

            int i = 0;
            for (; i < economy.vip.Count - 1; i++)
            {
                if (vipPoint >= economy.vip[i].point && vipPoint < economy.vip[i + 1].point)
                {
                    break;
                }
            }

            Debug.Log("vip:" + economy.vip[i].id);
            return economy.vip[i].id - 1;
        }

        public Vip GetVip(long vipPoint)
        {
            int i = GetVipIndex(vipPoint);
            return economy.vip[i];
        }

        public Vip GetNextVip(long vipPoint)
        {
            int i = GetVipIndex(vipPoint);
            // The top tier has no next entry, so it is returned itself.
            return economy.vip[i + 1 < economy.vip.Count ? i + 1 : i];
        }

        /// <summary>
        /// Picks the promote entry named after the store, testing amazon and googleplay against the
        /// lowercased StoreType and treating any other store type as ios. Entry names are compared
        /// exactly. If nothing matches, the first entry is returned, so the promote list must not
        /// be empty.
        /// </summary>
        public Promote GetPromote()
        {
            if (AppClient.StoreType.ToLower().Equals(AppClient.amazon))
            {
                foreach (var promote in economy.promote)
                {
                    if (promote.name.Equals(AppClient.amazon))
                    {
                        return promote;
                    }
                }
            }
            else if (AppClient.StoreType.ToLower().Equals(AppClient.googleplay))
            {
                foreach (var promote in economy.promote)
                {
                    if (promote.name.Equals(AppClient.googleplay))
                    {
                        return promote;
                    }
                }
            }
            else
            {
                foreach (var promote in economy.promote)
                {
                    if (promote.name.Equals(AppClient.ios))
                    {
                        return promote;
                    }
                }
            }


            return economy.promote[0];
        }

        /// <summary>
        /// Only the tier ids for the two totals are compared, so a rise in points within one tier
        /// returns false.
        /// </summary>
        public bool IsVipLevelup(long oldPoint, long newPoint)
        {
            var oldVip = EconomyController.Instance.GetVip(oldPoint);
            var newVip = EconomyController.Instance.GetVip(newPoint);
            return newVip.id > oldVip.id;
        }

        private List<SlotEconomy> slotEconomyList = new List<SlotEconomy>();

        public List<SlotEconomy> SlotEconomyList
        {
            get { return slotEconomyList; }
        }

        public void RegisterEconomy(JsonObject data)
        {
            Debug.Log(data);
            var economyResponse = JsonHelper.DeserializeObject<EconomyResponse>(data);
            economy = economyResponse.economy;
            slotEconomyList = economyResponse.slotEconomy;
        }

        public SlotEconomy GetSlotEconomy(string codeName)
        {
            foreach (var slotEconomy in slotEconomyList)
            {
                if (slotEconomy.slotCode.Equals(codeName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return slotEconomy;
                }
            }

            return null;
        }

        /// <summary>
        /// GetSlotEconomy returns null for an unknown code, so gameType must name a slot in the
        /// registered list.
        /// </summary>
        public KeyValuePair<int, long> GetBetTier(string gameType, long userTotalChip)
        {
            return GetSlotEconomy(gameType).GetBetTier(userTotalChip, Economy.gameParameters.optimizedMimimumBetTimes);
        }

        public TournamentGroup GetTournamentGroup(string codeName, long bet)
        {
            var slotEconomy = Instance.GetSlotEconomy(codeName);
            // Returns the first group in list order whose bet is at least the given bet, so groups
            // are expected in ascending bet order. With groups at 1000 and 5000, a bet of 3000
            // gets the 5000 group, and a bet of 9000 falls through to the last group.
            foreach (var group in slotEconomy.tournamentGroups)
            {
                if (bet <= group.bet)
                {
                    return group;
                }
            }

            return slotEconomy.tournamentGroups[slotEconomy.tournamentGroups.Count - 1];
        }

        public LevelEnum GetLevelEconomy(int level)
        {
            foreach (var levelEnum in economy.level.levelEnum)
            {
                if (levelEnum.id == level)
                {
                    return levelEnum;
                }
            }
            // A level missing from the table gets a computed threshold; for example, level 10 gets
            // 100000 × 7 = 700000 exp.
            return new LevelEnum()
            {
                id = level,
                exp = 100000 * (level - 3)
            };
        }
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
