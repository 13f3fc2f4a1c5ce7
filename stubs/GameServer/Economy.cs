// Stand-in for the game's server: the economy it hands the client (VIP tiers, levels, game
// parameters, wheels, store links, ads settings) and one slot economy per game that the lobby
// lists, with bet tiers, tournament groups and progressive jackpots.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public static class Economy
	{
		public const string Version = "1.0.0";

		/// <summary>Slot code (the client's Globals key) and scene, in the lobby's order.</summary>
		public static readonly string[,] Slots =
		{
			{ "DOUBLEDIAMONDS", "DoubleDiamond" }, { "DOUBLEGOLD", "DoubleGold" }, { "TRIPLEDOUBLEDIAMONDS", "TripleDiamond" },
			{ "TRIPLEREDHOTSEVENS", "TripleRedHotSeven" }, { "WILDREDSEVENS", "WildRedSeven" }, { "REDWHITEBLUE", "RedWhiteBlue" },
			{ "REDHOTRESPIN", "RedHotRespin" }, { "FIVETIMEMADNESS", "FiveTimeMadness" }, { "FIVETIMERESPIN", "FiveTimeRespin" },
			{ "DAVINCIDIAMOND", "DavinciDiamond3" }, { "QUICKHIT", "QuickHit" }, { "LIGHTNINGLINK", "LightningLink" },
			{ "FUFUFU", "FuFuFu" }, { "LIGHTNINGLINKBIGWHEEL", "LightningLinkBigWheel" },
			{ "TRIPLEREDHOTSEVENSFREESPIN", "TripleRedHotSevensFreespin" }, { "FIVEXSLIDING", "FiveXSliding" },
			{ "RAPIDFIRESEVENS", "RapidFireSevens" }, { "FROZENLAND", "FrozenLand" }, { "QUICKHITMEGADIAMOND", "QuickHitMegaDiamond" },
			{ "THOR", "Thor" }, { "TOPDOLLAR", "TopDollar" }, { "DOUBLEGOLDJACKPOT", "DoubleGoldJackPot" }, { "FIREROLL", "FireRoll" },
		};

		/// <summary>The games whose spin sends enableChallenge; the others run tournaments instead.</summary>
		static readonly string[] ChallengeSlots =
			{ "DAVINCIDIAMOND", "LIGHTNINGLINK", "LIGHTNINGLINKBIGWHEEL", "TRIPLEREDHOTSEVENSFREESPIN", "RAPIDFIRESEVENS", "TOPDOLLAR", "FIREROLL" };

		/// <summary>Multiples of 300, so the 20-, 30- and 50-line games split them evenly.</summary>
		static readonly int[] Bets = { 300, 600, 1500, 3000, 6000, 15000, 30000, 60000, 150000, 300000 };

		public static readonly long[] GroupBets = { 3000, 30000, 300000 };

		public const int MinimumBetTimes = 100;

		public static int SlotIndex(string slotId)
		{
			for (int i = 0; i < Slots.GetLength(0); i++)
			{
				if (string.Equals(Slots[i, 0], slotId, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		public static bool HasChallenge(string slotCode)
		{
			return ChallengeSlots.Contains(slotCode);
		}

		/// <summary>The tournament group id of a bet: the first whose cap holds it, else the last.</summary>
		public static int GroupOf(long bet)
		{
			int i = Array.FindIndex(GroupBets, cap => bet <= cap);
			return (i < 0 ? GroupBets.Length - 1 : i) + 1;
		}

		/// <summary>Exp to pass a level.</summary>
		public static long LevelExp(int level)
		{
			return 5000L * level;
		}

		/// <summary>Id, name, VIP points from which it holds, purchase credit %, daily award bonus %.</summary>
		static readonly (int id, string name, int point, int credit, int dailyBonus)[] Vips =
		{
			(1, "Bronze", 0, 0, 0), (2, "Silver", 100, 10, 10), (3, "Gold", 500, 20, 20), (4, "Platinum", 2000, 30, 50), (5, "Diamond", 10000, 50, 100),
		};

		/// <summary>The VIP tier index of a player's VIP points, as the client finds it.</summary>
		public static int VipIndex(long points)
		{
			int i = 0;
			while (i < Vips.Length - 1 && !(points >= Vips[i].point && points < Vips[i + 1].point))
			{
				i++;
			}
			return i;
		}

		public static int VipDailyBonus(long points)
		{
			return Vips[VipIndex(points)].dailyBonus;
		}

		/// <summary>The product ids (those of the client's store) of the shop, the festival shop and the timely offer.</summary>
		public static readonly string[] ShopGoods = { "shop_199_4", "shop_499_12", "shop_999_28", "shop_1999_120", "shop_4999_400", "shop_9999_1000" };
		public static readonly string[] FestivalGoods = { "festival_199", "festival_499", "festival_999", "festival_1999", "festival_4999", "festival_9999" };
		public static readonly string[] DealGoods = { "deal_299", "deal_999", "deal_2999" };

		/// <summary>A shop of the goods of the given product ids (those of the client's store), each priced by the id's first number in cents.</summary>
		public static JObject Shop(Player player, params string[] ids)
		{
			int i = VipIndex(player.Vip);
			var next = Vips[Math.Min(i + 1, Vips.Length - 1)];
			var goods = new JArray();
			foreach (string id in ids)
			{
				int cents = int.Parse(id.Split('_')[1]);
				long chips = cents * 1000L;
				goods.Add(new JObject
				{
					["id"] = id, ["price"] = cents / 100.0, ["originalPrice"] = cents * 2 / 100.0, ["bonus"] = "100%",
					["originalChips"] = chips, ["chips"] = chips * 2, ["vipPoint"] = cents / 10, ["count"] = 1,
				});
			}
			return new JObject
			{
				["vipLevel"] = Vips[i].id, ["nextVipLevel"] = next.id, ["vipPointRequired"] = Math.Max(0, next.point - player.Vip),
				["vipPercentage"] = next.point == 0 ? 1.0 : Math.Min(1.0, (double)player.Vip / next.point), ["shopGoods"] = goods,
			};
		}

		static string Ms(DateTime time)
		{
			return ((long)(time - DateTime.UnixEpoch).TotalMilliseconds).ToString();
		}

		public static JObject Get()
		{
			int year = DateTime.UtcNow.Year;
			var wheel = new JArray(new[] { 2, 3, 5, 10, 2, 3, 20, 50 }.Select((m, i) => new JObject { ["id"] = i + 1, ["multiplier"] = m }));
			var promote = new JArray();
			foreach (var store in new[] { "googleplay", "amazon", "ios" })
			{
				promote.Add(new JObject
				{
					["name"] = store, ["fbUrl"] = "https://www.studio.example/", ["fbImg"] = "https://www.studio.example/share.png",
					["storeUrl"] = "https://www.studio.example/store/" + store, ["rateUrl"] = "https://www.studio.example/rate/" + store,
				});
			}
			var ads = new JObject { ["disableDay1LobbyAds"] = true, ["disableDay1Ads"] = true, ["disableDay2LobbyAds"] = true, ["disableDay2Ads"] = false,
				["disableDay3LobbyAds"] = false, ["disableDay3Ads"] = false, ["disableLobbyAds"] = false };
			return new JObject
			{
				["version"] = Version,
				["vip"] = new JArray(Vips.Select(v => new JObject { ["id"] = v.id, ["name"] = v.name, ["point"] = v.point, ["credit"] = v.credit, ["dailyBonus"] = v.dailyBonus })),
				["level"] = new JObject { ["levelEnum"] = new JArray(Enumerable.Range(1, 100).Select(l => new JObject { ["id"] = l, ["exp"] = LevelExp(l) })) },
				["gameParameters"] = new JObject
				{
					["optimizedMimimumBetTimes"] = MinimumBetTimes,
					["easterFestivalEndTime"] = Ms(new DateTime(year, 4, 30, 0, 0, 0, DateTimeKind.Utc)),
					["turkeyFestivalStartTime"] = Ms(new DateTime(year, 11, 20, 0, 0, 0, DateTimeKind.Utc)),
					["turkeyFestivalEndTime"] = Ms(new DateTime(year, 12, 1, 0, 0, 0, DateTimeKind.Utc)),
					["chrismasFestivalStartTime"] = Ms(new DateTime(year, 12, 15, 0, 0, 0, DateTimeKind.Utc)),
					["chrismasFestivalEndTime"] = Ms(new DateTime(year + 1, 1, 6, 0, 0, 0, DateTimeKind.Utc)),
					["julyFourthFestivalEndTime"] = Ms(new DateTime(year, 7, 5, 0, 0, 0, DateTimeKind.Utc)),
				},
				["bigWinWheel"] = new JObject
				{
					["pricing"] = new JObject { ["defaultWinChips"] = 500000, ["chips"] = 5000000, ["price"] = 19.99, ["goodId"] = "wheel_1999", ["vipPoint"] = 200, ["chance"] = 10 },
					["wheel"] = wheel,
				},
				["pbwWheel"] = new JObject { ["wheel"] = wheel.DeepClone() },
				["promote"] = promote,
				["adsSettings"] = new JObject { ["googleplayAds"] = ads, ["amazonAds"] = ads.DeepClone(), ["iosAds"] = ads.DeepClone() },
			};
		}

		/// <summary>The jackpots of a slot: QUICKHITMEGADIAMOND has two, every other slot one named by its code.</summary>
		public static string[] JackpotNames(string slotCode)
		{
			return slotCode == "QUICKHITMEGADIAMOND" ? new[] { slotCode, slotCode + "-2" } : new[] { slotCode };
		}

		public static JArray SlotEconomies(Dictionary<string, Jackpot> jackpots)
		{
			var list = new JArray();
			for (int i = 0; i < Slots.GetLength(0); i++)
			{
				string code = Slots[i, 0];
				var slotJackpots = new JArray(JackpotNames(code).Select(name => jackpots[name].ToJson()));
				var first = jackpots[code];
				list.Add(new JObject
				{
					["slotCode"] = code,
					["actualName"] = Regex.Replace(Slots[i, 1], "(?<=[a-z])(?=[A-Z0-9])", " "),
					["clientResource"] = Slots[i, 1],
					["unlockLevel"] = i < 6 ? 1 : 2 * (i - 4),
					["unlockVip"] = 1,
					["betTier"] = new JArray(Bets.Select((bet, t) => new JObject { ["id"] = t + 1, ["bet"] = bet })),
					["tournamentGroups"] = new JArray(GroupBets.Select((cap, g) => new JObject
					{
						["id"] = g + 1, ["bet"] = cap, ["description"] = (g == 0 ? Bets[0] : GroupBets[g - 1] * 2).ToString("#,##0") + " - " + cap.ToString("#,##0"),
					})),
					["hasProgressive"] = true,
					["progressive"] = new JObject { ["defaultBonus"] = first.DefaultBonus, ["qualifyBet"] = Jackpot.QualifyBet, ["progressiveRatePerSecond"] = first.Rate },
					["enableChallenge"] = HasChallenge(code),
					["jackpot"] = slotJackpots[0].DeepClone(),
					["jackpots"] = slotJackpots,
				});
			}
			return list;
		}
	}

	/// <summary>
	/// A progressive jackpot: it grows by Rate chips a second from DefaultBonus since its last
	/// reset, and a spin whose result wins it resets it and names the winner.
	/// </summary>
	public class Jackpot
	{
		public const long QualifyBet = 3000;
		public string Name;
		public string SlotCode;
		public long DefaultBonus;
		public long Rate;
		public DateTime ResetTime = DateTime.UtcNow;
		public DateTime WinnerTime = DateTime.UnixEpoch;
		public string WinnerUserId = "";
		public string WinnerUserName = "";
		public long Win;

		public long Bonus { get { return DefaultBonus + (long)((DateTime.UtcNow - ResetTime).TotalSeconds * Rate); } }

		public void Won(Player player)
		{
			Win = Bonus;
			WinnerTime = ResetTime = DateTime.UtcNow;
			WinnerUserId = player.Id.ToString();
			WinnerUserName = player.Name;
		}

		public JObject ToJson()
		{
			return new JObject
			{
				["name"] = Name, ["enabled"] = true, ["defaultBonus"] = DefaultBonus, ["qualifyBet"] = QualifyBet,
				["progressiveRatePerSecond"] = Rate, ["currentBonus"] = (double)Bonus,
			};
		}

		/// <summary>ProgressiveResult as the lobby and the slot's jackpot meters read it.</summary>
		public JObject Result()
		{
			return new JObject
			{
				["slotCode"] = Name, ["bonus"] = Bonus, ["win"] = Win, ["resetTime"] = Player.Date(ResetTime),
				["winnerTime"] = Player.Date(WinnerTime), ["winnerUserId"] = WinnerUserId, ["winnerUserName"] = WinnerUserName,
			};
		}
	}
}
