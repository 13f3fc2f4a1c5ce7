// Stand-in for the game's server: the routes the client calls, each answered from the request and
// the socket's player record (the leaderboard from every player it holds). Code 200 is success;
// 1001 answers an unknown token, 10004 a tournament the player is not in, 6003 a store transaction
// credited before, 6004 a product that the route's shop does not sell; a refusal is code 500 with
// a message, which the client shows as a general error.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		readonly List<Player> players = new List<Player>();
		readonly Dictionary<string, Jackpot> jackpots = new Dictionary<string, Jackpot>();
		readonly Dictionary<string, Tournament> tournaments = new Dictionary<string, Tournament>();
		readonly Dictionary<string, Queue<JObject>> nextSpins = new Dictionary<string, Queue<JObject>>();
		readonly HashSet<string> creditedTransactions = new HashSet<string>();
		readonly Random random = new Random();

		/// <summary>How far the tournaments' clock runs ahead of this machine's: a test moves it on to end a tournament.</summary>
		public TimeSpan TournamentClock { get; set; }

		/// <summary>Where the tournaments' clock stands still, if set, in place of this machine's time: the tests stop it inside a period, so that no period ends during their run unless TournamentClock moves it on.</summary>
		public DateTime? TournamentTime { get; set; }

		DateTime TournamentNow() { return (TournamentTime ?? DateTime.UtcNow) + TournamentClock; }

		public Server()
		{
			for (int i = 0; i < Economy.Slots.GetLength(0); i++)
			{
				string code = Economy.Slots[i, 0];
				foreach (var name in Economy.JackpotNames(code))
				{
					bool second = name != code;
					jackpots[name] = new Jackpot { Name = name, SlotCode = code, DefaultBonus = second ? 1000000 : 5000000, Rate = second ? 2 : 10 };
				}
			}
		}

		/// <summary>
		/// Queues the result that the next spin on slotId answers instead of a random draw; the spin
		/// still takes the bet, sets the result's cost to the bet where it has none, and adds its win
		/// (fchips, or chips plus the respins' chips where fchips is absent) to the player's chips.
		/// </summary>
		public void SetNextSpin(string slotId, JObject result)
		{
			lock (gate)
			{
				if (!nextSpins.TryGetValue(slotId.ToUpperInvariant(), out var queue))
				{
					nextSpins[slotId.ToUpperInvariant()] = queue = new Queue<JObject>();
				}
				queue.Enqueue((JObject)result.DeepClone());
			}
		}

		JObject Handle(Session session, string route, JObject msg)
		{
			switch (route)
			{
				case "connector.entryHandler.login": return Login(session, msg);
				case "connector.entryHandler.tokenLogin": return TokenLogin(session, msg);
			}
			var player = session.Player;
			if (player == null)
			{
				return Fail("not logged in");
			}
			switch (route)
			{
				case "slot.economyHandler.getEconomy":
					return Reply(new JObject { ["version"] = Economy.Version, ["economy"] = Economy.Get(), ["slotEconomy"] = Economy.SlotEconomies(jackpots) });
				case "user.awardHandler.getUserDailyAward": return DailyAward(player);
				case "user.awardHandler.getUserHourlyAward": return HourlyAward(player);
				case "user.awardHandler.getUserAdsAward": return Award(player, 1000L + 100L * player.Level);
				case "user.awardHandler.getUserRatingAward": return RatingAward(player);
				case "user.purchaseHandler.listFestivalShop": return Reply(new JObject { ["deal"] = Economy.Shop(player, Economy.FestivalGoods) });
				case "user.purchaseHandler.listShopGoods": return Reply(new JObject { ["deal"] = Economy.Shop(player, Economy.ShopGoods) });
				case "user.purchaseHandler.listTimelyOfferV2": return Reply(new JObject { ["deal"] = Economy.Shop(player, Economy.DealGoods) });
				case "user.purchaseHandler.purchase": return Purchase(player, msg, Economy.ShopGoods);
				case "user.purchaseHandler.festivalPurchase": return Purchase(player, msg, Economy.FestivalGoods);
				case "user.purchaseHandler.timelyOfferV2": return Purchase(player, msg, Economy.DealGoods);
				case "user.purchaseHandler.bigWinPurchase": return Purchase(player, msg, null);
				case "slot.slotHandler.getAllJackPotBonus":
					return Reply(new JObject { ["result"] = new JArray(jackpots.Values.Select(j => j.Result())) });
				case "slot.slotHandler.getJackpotBonus": return JackpotBonus(msg);
				case "slot.slotHandler.getChallenge": return GetChallenge(player, msg);
				case "slot.slotHandler.spin": return Spin(player, msg);
				case "slot.slotHandler.addChips": return AddChips(player, msg);
				case "user.tournamentHandler.startPeriod": return StartPeriod(player, msg);
				case "user.tournamentHandler.currentRankById": return CurrentRank(player, msg);
				case "user.tournamentHandler.completedRank": return CompletedRank(player, msg);
				case "user.leaderboardHandler.getLeaderboard": return Leaderboards();
			}
			return Fail("unknown route " + route);
		}

		static JObject Reply(JObject body)
		{
			body["code"] = 200;
			return body;
		}

		static string Text(JObject msg, string key)
		{
			return (string)msg[key] ?? "";
		}

		static JObject LoggedIn(Session session, Player player)
		{
			session.Player = player;
			return Reply(new JObject { ["user"] = player.User(), ["token"] = player.Token });
		}

		/// <summary>By Facebook id when one is given, else by device id; a new id makes a new player. Each login hands out a new token.</summary>
		JObject Login(Session session, JObject msg)
		{
			string facebookId = Text(msg, "facebookId");
			string deviceId = Text(msg, "deviceId");
			if (facebookId.Length == 0 && deviceId.Length == 0)
			{
				return Fail("login needs a facebookId or a deviceId");
			}
			var player = facebookId.Length > 0 ? players.Find(p => p.FacebookId == facebookId) : players.Find(p => p.FacebookId.Length == 0 && p.DeviceId == deviceId);
			if (player == null)
			{
				player = new Player { Id = players.Count + 1, FacebookId = facebookId, DeviceId = deviceId };
				players.Add(player);
			}
			player.Token = Guid.NewGuid().ToString("N");
			return LoggedIn(session, player);
		}

		JObject TokenLogin(Session session, JObject msg)
		{
			string token = Text(msg, "token");
			var player = token.Length == 0 ? null : players.Find(p => p.Token == token);
			return player == null ? new JObject { ["code"] = 1001 } : LoggedIn(session, player);
		}

		/// <summary>
		/// Once a UTC day: 10,000 chips times the day of the login run (1 to 5, kept while the last
		/// award was the day before), plus the VIP tier's bonus percent of that.
		/// </summary>
		JObject DailyAward(Player player)
		{
			var today = DateTime.UtcNow.Date;
			if (player.LastDailyAward.Date == today)
			{
				return Reply(new JObject { ["success"] = false, ["user"] = player.User() });
			}
			player.ConsecutiveLoginDay = player.LastDailyAward.Date == today.AddDays(-1) ? Math.Min(player.ConsecutiveLoginDay + 1, 5) : 1;
			const int perDay = 10000;
			int vipBonus = perDay * player.ConsecutiveLoginDay * Economy.VipDailyBonus(player.Vip) / 100;
			int award = perDay * player.ConsecutiveLoginDay + vipBonus;
			player.Chips += award;
			player.LastDailyAward = DateTime.UtcNow;
			return Reply(new JObject
			{
				["success"] = true, ["user"] = player.User(),
				["dailyAward"] = new JObject { ["awardChipsPerDay"] = perDay, ["awardChips"] = award, ["consecutiveLoginDay"] = player.ConsecutiveLoginDay, ["vipBonus"] = vipBonus },
			});
		}

		JObject HourlyAward(Player player)
		{
			if (DateTime.UtcNow - player.LastHourlyAward < TimeSpan.FromHours(1))
			{
				return Fail("the hourly award comes once an hour");
			}
			player.LastHourlyAward = DateTime.UtcNow;
			return Award(player, 5000L + 500L * player.Level);
		}

		/// <summary>The thanks for rating the app, once a day at most.</summary>
		JObject RatingAward(Player player)
		{
			if (DateTime.UtcNow - player.LastRatingAward < TimeSpan.FromHours(24))
			{
				return Fail("the rating award comes once a day");
			}
			player.LastRatingAward = DateTime.UtcNow;
			return Award(player, 20000L);
		}

		static JObject Award(Player player, long chips)
		{
			player.Chips += chips;
			return Reply(new JObject { ["awardChips"] = chips, ["user"] = player.User() });
		}

		/// <summary>
		/// Credits a paid good once per store transaction. The receipt's payload names the product:
		/// one of the route's goods, or with no goods the big-win wheel's, whose spin pays a random
		/// slice's multiplier times the wheel's default win.
		/// </summary>
		JObject Purchase(Player player, JObject msg, string[] goods)
		{
			string transactionId = Text(msg, "transactionId");
			if (transactionId.Length == 0)
			{
				return Fail("purchase needs a transactionId");
			}
			if (creditedTransactions.Contains(transactionId))
			{
				return new JObject { ["code"] = 6003 };
			}
			string productId = (string)JObject.Parse(Text(msg, "receiptToken"))["productId"] ?? "";
			JObject result;
			long vipPoint;
			double price;
			if (goods == null)
			{
				var bigWinWheel = Economy.Get()["bigWinWheel"];
				var pricing = bigWinWheel["pricing"];
				if (productId != (string)pricing["goodId"])
				{
					return new JObject { ["code"] = 6004 };
				}
				var slices = (JArray)bigWinWheel["wheel"];
				var slice = slices[random.Next(slices.Count)];
				price = (double)pricing["price"];
				vipPoint = (long)pricing["vipPoint"];
				result = new JObject { ["slice"] = slice, ["spent"] = price, ["chips"] = (long)pricing["defaultWinChips"] * (long)slice["multiplier"] };
			}
			else
			{
				var good = Economy.Shop(player, goods)["shopGoods"].FirstOrDefault(g => (string)g["id"] == productId);
				if (good == null)
				{
					return new JObject { ["code"] = 6004 };
				}
				price = (double)good["price"];
				vipPoint = (long)good["vipPoint"];
				result = new JObject { ["id"] = productId, ["chips"] = good["chips"], ["price"] = price, ["vipPoint"] = vipPoint };
			}
			creditedTransactions.Add(transactionId);
			player.Chips += (long)result["chips"];
			player.Vip += (int)vipPoint;
			player.Spent += price;
			return Reply(new JObject { ["result"] = result, ["user"] = player.User() });
		}

		JObject JackpotBonus(JObject msg)
		{
			int slot = Economy.SlotIndex(Text(msg, "slotId"));
			if (slot < 0)
			{
				return Fail("unknown slotId");
			}
			var names = Economy.JackpotNames(Economy.Slots[slot, 0]);
			return Reply(new JObject { ["result"] = new JArray(names.Select(n => new JObject { ["slotCode"] = n, ["bonus"] = jackpots[n].Bonus })) });
		}

		static Challenge ChallengeOf(Player player, string slotCode)
		{
			if (!player.Challenges.TryGetValue(slotCode, out var challenge))
			{
				player.Challenges[slotCode] = challenge = new Challenge();
			}
			return challenge;
		}

		JObject GetChallenge(Player player, JObject msg)
		{
			int slot = Economy.SlotIndex(Text(msg, "slotId"));
			return slot < 0 ? Fail("unknown slotId") : Reply(new JObject { ["result"] = ChallengeOf(player, Economy.Slots[slot, 0]).ToJson() });
		}

		/// <summary>Pays a bonus round's chips (Top Dollar's bonus, Fire Roll's dice) that the client counted up.</summary>
		JObject AddChips(Player player, JObject msg)
		{
			long chips = (long?)msg["awardChips"] ?? 0;
			if (chips <= 0)
			{
				return Fail("awardChips must be above 0");
			}
			player.Chips += chips;
			return Reply(new JObject { ["user"] = player.User() });
		}

		/// <summary>The leaderboards of the players this server holds: the one rank it can compute, by chips (ties by id).</summary>
		JObject Leaderboards()
		{
			var ranks = players.OrderByDescending(p => p.Chips).ThenBy(p => p.Id)
				.Select(p => new JObject { ["userName"] = p.Name, ["facebookId"] = p.FacebookId, ["chips"] = p.Chips });
			return Reply(new JObject { ["leaderboards"] = new JArray(new JObject { ["name"] = "Richest Players", ["ranks"] = new JArray(ranks) }) });
		}

		/// <summary>Enters the player in the current 10-minute tournament of the slot and the bet's group.</summary>
		JObject StartPeriod(Player player, JObject msg)
		{
			int slot = Economy.SlotIndex(Text(msg, "slotId"));
			if (slot < 0)
			{
				return Fail("unknown slotId");
			}
			string code = Economy.Slots[slot, 0];
			int group = Economy.GroupOf((long?)msg["betLevel"] ?? 0);
			var now = TournamentNow();
			var start = new DateTime(now.Ticks - now.Ticks % TimeSpan.FromMinutes(10).Ticks, DateTimeKind.Utc);
			string id = code + "-" + group + "-" + start.ToString("yyyyMMddHHmm");
			if (!tournaments.TryGetValue(id, out var tournament))
			{
				tournaments[id] = tournament = new Tournament
				{
					Id = id, SlotId = code, GroupId = group, Start = start, End = start.AddMinutes(10), TotalPrize = Economy.GroupBets[group - 1] * 100,
					Now = TournamentNow,
				};
			}
			if (!tournament.Entries.ContainsKey(player))
			{
				tournament.Entries[player] = new Tournament.Entry();
			}
			return Reply(new JObject { ["result"] = tournament.Result(player) });
		}

		Tournament EnteredTournament(Player player, JObject msg)
		{
			return tournaments.TryGetValue(Text(msg, "tournamentId"), out var t) && t.Entries.ContainsKey(player) ? t : null;
		}

		JObject CurrentRank(Player player, JObject msg)
		{
			var tournament = EnteredTournament(player, msg);
			return tournament == null ? new JObject { ["code"] = 10004 } : Reply(new JObject { ["result"] = tournament.Result(player) });
		}

		/// <summary>Pays the player's award of a finished tournament once; the amount is the server's, not the request's.</summary>
		JObject CompletedRank(Player player, JObject msg)
		{
			var tournament = EnteredTournament(player, msg);
			if (tournament == null || !tournament.Complete || tournament.Entries[player].Collected)
			{
				return Fail("no award to collect in this tournament");
			}
			tournament.Entries[player].Collected = true;
			return Award(player, tournament.AwardOf(player));
		}
	}
}
