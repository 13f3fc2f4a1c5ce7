// Stand-in for the game's server: the player records it keeps in memory (found by device id,
// Facebook id or token), the user object every reply carries, levels, challenges and tournament
// entries.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Player
	{
		public int Id;
		public string DeviceId = "";
		public string FacebookId = "";
		public string Token;
		public int Level = 1;
		public long Exp;
		public long Chips = 1000000;
		public int Vip;
		public double Spent;
		public DateTime Created = DateTime.UtcNow;
		public DateTime LastDailyAward = DateTime.UnixEpoch;
		public DateTime LastHourlyAward = DateTime.UnixEpoch;
		public DateTime LastStoreAward = DateTime.UnixEpoch;
		public DateTime LastRatingAward = DateTime.UnixEpoch;
		public int ConsecutiveLoginDay;
		/// <summary>The name the server shows: on Facebook profiles, jackpot winners and leaderboards.</summary>
		public string Name { get { return "Player " + Id; } }
		public readonly Dictionary<string, Challenge> Challenges = new Dictionary<string, Challenge>();

		public static string Date(DateTime time)
		{
			return time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		public JObject User()
		{
			return new JObject
			{
				["id"] = Id,
				["player"] = new JObject { ["level"] = Level, ["exp"] = Exp, ["chips"] = Chips, ["vip"] = Vip, ["spent"] = Spent },
				["awardTimeStamps"] = new JObject
				{
					["lastDailyAwardTimeStamp"] = Date(LastDailyAward),
					["lastHourlyAwardTimeStamp"] = Date(LastHourlyAward),
					["lastStoreAwardTimeStamp"] = Date(LastStoreAward),
					["lastRatingAwardTimeStamp"] = Date(LastRatingAward),
				},
				["createdDateTime"] = Date(Created),
			};
		}

		/// <summary>
		/// Adds a spin's exp (its cost); each level passed takes Economy.LevelExp of exp and pays
		/// 10,000 chips times the new level. Returns the expAndLevelAndBonus object.
		/// </summary>
		public JObject AddExp(long exp)
		{
			Exp += exp;
			long bonus = 0;
			int before = Level;
			while (Exp >= Economy.LevelExp(Level))
			{
				Exp -= Economy.LevelExp(Level);
				Level++;
				bonus += 10000L * Level;
			}
			Chips += bonus;
			return new JObject { ["levelUp"] = Level > before, ["level"] = Level, ["exp"] = Exp, ["bonus"] = bonus };
		}
	}

	/// <summary>
	/// A slot's challenge: win Goal chips within Total spins to get Award and move up a level; the
	/// spins run out and the count starts again at the same level.
	/// </summary>
	public class Challenge
	{
		public int Level = 1;
		public long Count;
		public long Points;

		public const long Total = 100;
		public long Goal { get { return 100000L * Level; } }
		public long Award { get { return 20000L * Level; } }

		public JObject ToJson()
		{
			return new JObject { ["level"] = Level, ["count"] = Count, ["total"] = Total, ["award"] = Award, ["goal"] = Goal, ["points"] = Points };
		}
	}

	/// <summary>
	/// A tournament of one slot and bet group over a 10-minute period: the entrants' wins and bets
	/// from spins on that slot within the group, the first three sharing the prize.
	/// </summary>
	public class Tournament
	{
		public string Id;
		public string SlotId;
		public int GroupId;
		public DateTime Start;
		public DateTime End;
		public long TotalPrize;
		public readonly Dictionary<Player, Entry> Entries = new Dictionary<Player, Entry>();
		/// <summary>The server's tournament clock.</summary>
		public Func<DateTime> Now = () => DateTime.UtcNow;

		static readonly double[] Shares = { 0.5, 0.3, 0.2 };

		public class Entry
		{
			public long Chips;
			public long BetTotal;
			public bool Collected;
		}

		public bool Complete { get { return Now() >= End; } }

		List<KeyValuePair<Player, Entry>> Ranked()
		{
			var list = new List<KeyValuePair<Player, Entry>>(Entries);
			list.Sort((a, b) => a.Value.Chips != b.Value.Chips ? b.Value.Chips.CompareTo(a.Value.Chips) : a.Key.Id.CompareTo(b.Key.Id));
			return list;
		}

		public long AwardOf(Player player)
		{
			int rank = Ranked().FindIndex(e => e.Key == player);
			return rank >= 0 && rank < Shares.Length && Entries[player].Chips > 0 ? (long)(TotalPrize * Shares[rank]) : 0;
		}

		/// <summary>TournamentResult for one entrant; the ranks are padded with empty seats to three.</summary>
		public JObject Result(Player player)
		{
			var ranks = new JArray();
			foreach (var e in Ranked())
			{
				ranks.Add(new JObject
				{
					["user_id"] = e.Key.Id, ["rank"] = ranks.Count + 1, ["chips"] = e.Value.Chips, ["award"] = AwardOf(e.Key),
					["betTotal"] = e.Value.BetTotal, ["facebookId"] = e.Key.FacebookId,
				});
			}
			while (ranks.Count < 3)
			{
				ranks.Add(new JObject { ["user_id"] = 0, ["rank"] = ranks.Count + 1, ["chips"] = 0, ["award"] = 0, ["betTotal"] = 0, ["facebookId"] = "" });
			}
			var entry = Entries[player];
			return new JObject
			{
				["id"] = Id, ["startTime"] = Player.Date(Start), ["endTime"] = Player.Date(End),
				["tournamentLeftTime"] = Math.Max(0, (End - Now()).TotalSeconds), ["user_Id"] = player.Id,
				["ranks"] = ranks, ["chips"] = entry.Chips, ["betTotal"] = entry.BetTotal, ["totalPrize"] = TotalPrize, ["complete"] = Complete,
			};
		}
	}
}
