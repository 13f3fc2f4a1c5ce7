// Stand-in for the game's server: the spin route. It takes the bet, draws a random result in the
// game's own reply shape and symbol names (or answers the result a test queued with SetNextSpin),
// adds the win, the exp, the challenge and tournament progress, and answers result, user,
// expAndLevelAndBonus and, when asked, challenge.
// Win rule of this stand-in: a 3-reel game (3 reels of 5 cells, symbols and blanks alternating)
// pays on the middle row when the three symbols are equal, 5 x (symbols after it in the game's
// list + 1) times the bet; a 5-reel game (5 reels of 3 rows) pays each of 10 lines whose run of
// equal symbols from the left reel is 3 or longer, (run - 2) x (symbols after it + 1) times the
// bet per line. Quick Hit's scatters pay 20/50/100/200/1000 x bet for 5/6/7/8/9+; the Mega
// Diamond game's diamonds (d1, d2, d3 count 1, 2, 3) pay 10/30/50/100/200 x bet from 5, the top
// tiers only at the bets that unlock them. Free spins, respins, bonus rounds, dice and jackpot
// wins come only from a queued result.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>Each game's symbols, best first: names the client's Globals maps for the game, less blanks and feature triggers.</summary>
		static readonly Dictionary<string, string[]> Symbols = new Dictionary<string, string[]>
		{
			["DOUBLEDIAMONDS"] = new[] { "doublediamond", "toppay", "red7", "bar3", "bar2", "bar1", "cherry" },
			["TRIPLEDOUBLEDIAMONDS"] = new[] { "td", "r7", "3b", "2b", "1b" },
			["WILDREDSEVENS"] = new[] { "wp", "r7", "b7", "3b", "2b", "1b" },
			["FUFUFU"] = new[] { "wp", "r7", "b7", "3b", "2b", "1b" },
			["DOUBLEGOLD"] = new[] { "mb", "gd", "g7", "rd", "r7", "bd", "b7", "5d", "5b", "1d", "1b" },
			["DOUBLEGOLDJACKPOT"] = new[] { "mb", "gd", "g7", "rd", "r7", "bd", "b7", "5d", "5b", "1d", "1b" },
			["TRIPLEREDHOTSEVENS"] = new[] { "tl", "h7", "r7", "d7", "s7", "b7" },
			["REDWHITEBLUE"] = new[] { "r7", "w7", "b7", "rb", "wb", "bb" },
			["FIVETIMEMADNESS"] = new[] { "x5", "x4", "x3", "x2", "red7", "pink7", "blue7", "white7bar", "bar3", "bar2", "bar1" },
			["REDHOTRESPIN"] = new[] { "2x", "r7", "3b", "2b", "1b" },
			["FIVETIMERESPIN"] = new[] { "x5", "x3", "wild", "wildr", "r7", "w7bar1", "bar3", "bar2", "bar1" },
			["THOR"] = new[] { "x30", "x3", "x1", "r7", "b7", "w7", "bar3", "bar2", "bar1" },
			["TOPDOLLAR"] = new[] { "x3", "x2", "red7", "white7bar", "bar3", "bar2", "bar1", "cherry" },
			["FIREROLL"] = new[] { "x5", "x2", "r7", "w7bar1", "bar3", "bar2", "bar1" },
			["FROZENLAND"] = new[] { "wild", "x2", "r7", "b7", "bar3", "bar2", "bar1" },
			["FIVEXSLIDING"] = new[] { "x5", "x3", "wr", "x1", "red7", "white7bar", "bar3", "bar2", "bar1" },
			["RAPIDFIRESEVENS"] = new[] { "x5", "x2", "rwd", "bwd", "wd", "r7", "b7bar1", "bar3", "bar2", "bar1" },
			["TRIPLEREDHOTSEVENSFREESPIN"] = new[] { "tl", "w7", "t7", "d7", "s7", "b7" },
			["QUICKHIT"] = new[] { "wild", "redseven", "dollar", "bell", "cherry", "bar3", "bar2", "bar1", "quickhit" },
			["QUICKHITMEGADIAMOND"] = new[] { "wild", "r7", "dollar", "bar3", "bar2", "bar1", "grape", "watermelon", "cherry", "d1", "d2", "d3" },
			["DAVINCIDIAMOND"] = new[] { "wd", "lg", "m1", "m2", "m3", "f4", "f5", "f6", "f7" },
			["LIGHTNINGLINK"] = new[] { "wild", "deer", "owl", "bunny", "squirrel", "a", "k", "q", "j", "ten", "nine" },
			["LIGHTNINGLINKBIGWHEEL"] = new[] { "wild", "major1", "major2", "major3", "major4", "minor1", "minor2", "minor3", "minor4", "minor5" },
		};

		static readonly string[] FiveReelSlots = { "QUICKHIT", "QUICKHITMEGADIAMOND", "DAVINCIDIAMOND", "LIGHTNINGLINK", "LIGHTNINGLINKBIGWHEEL" };

		/// <summary>Scatter symbols: they pay by count, not on lines.</summary>
		static readonly Dictionary<string, int> Scatters = new Dictionary<string, int> { ["quickhit"] = 1, ["d1"] = 1, ["d2"] = 2, ["d3"] = 3 };

		static readonly int[][] Paylines =
		{
			new[] { 1, 1, 1, 1, 1 }, new[] { 0, 0, 0, 0, 0 }, new[] { 2, 2, 2, 2, 2 }, new[] { 0, 1, 2, 1, 0 }, new[] { 2, 1, 0, 1, 2 },
			new[] { 0, 0, 1, 2, 2 }, new[] { 2, 2, 1, 0, 0 }, new[] { 1, 0, 0, 0, 1 }, new[] { 1, 2, 2, 2, 1 }, new[] { 1, 0, 1, 2, 1 },
		};

		JObject Spin(Player player, JObject msg)
		{
			int slot = Economy.SlotIndex(Text(msg, "slotId"));
			long betPerLine = (long?)msg["betPerLine"] ?? 0;
			long betLines = (long?)msg["betLines"] ?? 0;
			if (slot < 0 || betPerLine <= 0 || betLines <= 0)
			{
				return Fail("spin needs a known slotId, betPerLine and betLines");
			}
			long bet = betPerLine * betLines;
			if (player.Chips < bet)
			{
				return Fail("not enough chips for a bet of " + bet);
			}
			string code = Economy.Slots[slot, 0];
			JObject result = nextSpins.TryGetValue(code, out var queue) && queue.Count > 0 ? queue.Dequeue() : Draw(code, betPerLine, bet);
			if (result["cost"] == null)
			{
				result["cost"] = bet;
			}
			long win = WinOf(result);
			player.Chips += win - bet;
			if ((bool?)result.SelectToken("winProgressive") == true || (bool?)result.SelectToken("firstSpin.winProgressive") == true)
			{
				jackpots[code].Won(player);
			}
			foreach (var t in tournaments.Values)
			{
				if (t.SlotId == code && t.GroupId == Economy.GroupOf(bet) && !t.Complete && t.Entries.TryGetValue(player, out var entry))
				{
					entry.BetTotal += bet;
					entry.Chips += win;
				}
			}
			var reply = new JObject { ["result"] = result, ["expAndLevelAndBonus"] = player.AddExp(bet) };
			if ((bool?)msg["enableChallenge"] == true)
			{
				var challenge = ChallengeOf(player, code);
				challenge.Count++;
				challenge.Points += win;
				reply["challenge"] = challenge.ToJson();
				bool reached = challenge.Points >= challenge.Goal;
				if (reached)
				{
					player.Chips += challenge.Award;
					challenge.Level++;
				}
				if (reached || challenge.Count >= Challenge.Total)
				{
					challenge.Count = challenge.Points = 0;
				}
			}
			reply["user"] = player.User();
			return Reply(reply);
		}

		/// <summary>The win a result pays: fchips, or chips plus the respins' chips where it has no fchips.</summary>
		static long WinOf(JObject result)
		{
			long? fchips = (long?)result["fchips"];
			if (fchips != null)
			{
				return fchips.Value;
			}
			long win = (long?)result["chips"] ?? 0;
			var respin = result["respin"];
			foreach (var r in respin is JArray list ? list : respin is JObject one ? new JArray(one) : new JArray())
			{
				win += (long?)r["chips"] ?? 0;
			}
			return win;
		}

		JObject Draw(string code, long betPerLine, long bet)
		{
			var symbols = Symbols[code];
			var wins = new JArray();
			long win = 0;
			int odds = 0;
			JArray matrix;
			if (FiveReelSlots.Contains(code))
			{
				var grid = new string[5][];
				for (int reel = 0; reel < 5; reel++)
				{
					grid[reel] = new string[3];
					for (int row = 0; row < 3; row++)
					{
						grid[reel][row] = symbols[random.Next(symbols.Length)];
					}
				}
				matrix = new JArray(grid.Select(column => new JArray(column)));
				foreach (var line in Paylines)
				{
					string first = grid[0][line[0]];
					int run = 1;
					while (run < 5 && grid[run][line[run]] == first)
					{
						run++;
					}
					if (run >= 3 && !Scatters.ContainsKey(first))
					{
						int odd = (run - 2) * (symbols.Length - Array.IndexOf(symbols, first));
						odds += odd;
						win += odd * betPerLine;
						wins.Add(new JObject { ["odd"] = odd, ["line"] = new JArray(line.Concat(new[] { run })) });
					}
				}
			}
			else
			{
				var centre = new string[3];
				matrix = new JArray();
				for (int reel = 0; reel < 3; reel++)
				{
					bool symbolInCentre = random.Next(4) > 0;
					var column = new string[5];
					for (int row = 0; row < 5; row++)
					{
						column[row] = (row % 2 == 0) == symbolInCentre ? symbols[random.Next(symbols.Length)] : "blank";
					}
					centre[reel] = column[2];
					matrix.Add(new JArray(column));
				}
				if (centre[0] != "blank" && centre[1] == centre[0] && centre[2] == centre[0])
				{
					odds = 5 * (symbols.Length - Array.IndexOf(symbols, centre[0]));
					win = odds * bet;
					wins.Add(new JObject { ["odd"] = odds, ["line"] = new JArray(0, 0, 0) });
				}
			}
			var spin = new JObject { ["matrix"] = matrix, ["wins"] = wins, ["chips"] = win, ["fchips"] = win, ["winProgressive"] = false };
			return Shape(code, spin, matrix, wins, win, odds, bet);
		}

		/// <summary>Wraps a drawn spin in the reply shape that the game's client reads, its feature lists empty.</summary>
		JObject Shape(string code, JObject spin, JArray matrix, JArray wins, long win, int odds, long bet)
		{
			switch (code)
			{
				case "REDHOTRESPIN":
					spin["respin"] = null;
					break;
				case "FIVETIMERESPIN":
					spin["respin"] = new JArray();
					break;
				case "TOPDOLLAR":
					spin["bonus"] = new JArray();
					break;
				case "FIREROLL":
					spin["diceResults"] = new JObject { ["odd"] = 0, ["chips"] = 0, ["result"] = new JArray() };
					break;
				case "FROZENLAND":
				case "FIVEXSLIDING":
					spin["respins"] = new JArray();
					return new JObject { ["firstSpin"] = spin, ["fchips"] = win, ["odd"] = odds, ["cost"] = bet, ["winProgressive"] = false };
				case "RAPIDFIRESEVENS":
					return new JObject { ["firstSpin"] = spin, ["freeSpins"] = new JArray(), ["fchips"] = win, ["odd"] = odds, ["cost"] = bet, ["winProgressive"] = false, ["progressivePrize"] = 0 };
				case "TRIPLEREDHOTSEVENSFREESPIN":
					spin["freeSpinCount"] = 0;
					spin["multiplier"] = 1;
					return new JObject { ["firstSpin"] = spin, ["freeSpins"] = new JArray(), ["fchips"] = win, ["odd"] = odds, ["cost"] = bet };
				case "QUICKHIT":
				case "QUICKHITMEGADIAMOND":
					return QuickHitSpin(code, spin, matrix, win, odds, bet);
				case "DAVINCIDIAMOND":
					var step = new JObject
					{
						["odd"] = odds, ["chips"] = win, ["matrix"] = matrix, ["lineWins"] = wins, ["drops"] = new JArray(Enumerable.Range(0, 5).Select(i => new JArray())),
						["freespin"] = new JObject { ["count"] = 0, ["matrix"] = new JArray() }, ["scatterMatrix"] = new JArray(),
					};
					return new JObject
					{
						["firstSpin"] = new JObject { ["odd"] = odds, ["chips"] = win, ["freeSpinCount"] = 0, ["leftFreeSpinCount"] = 0, ["spinResults"] = new JArray(step) },
						["bonusSpins"] = new JArray(), ["odd"] = odds, ["fchips"] = win, ["freeSpinCount"] = 0, ["cost"] = bet, ["winProgressive"] = false,
					};
				case "LIGHTNINGLINK":
				case "LIGHTNINGLINKBIGWHEEL":
					var noBalls = new JArray(Enumerable.Range(0, 5).Select(i => new JArray("", "", "")));
					var first = new JObject { ["matrix"] = matrix, ["ball"] = new JObject { ["count"] = 0, ["valueMatrix"] = noBalls }, ["lineWins"] = wins, ["chips"] = win, ["freespin"] = null };
					var respins = new JObject { ["odd"] = 0, ["chips"] = 0, ["respins"] = new JArray(), ["winMap"] = new JArray() };
					return new JObject
					{
						["firstSpin"] = new JObject { ["chips"] = win, ["freeSpinCount"] = 0, ["firstSpinResult"] = first, ["respinResult"] = respins },
						["freeSpins"] = new JArray(), ["fchips"] = win, ["cost"] = bet, ["winProgressive"] = false,
					};
			}
			spin["cost"] = bet;
			return spin;
		}

		/// <summary>Adds the scatter win: the positions of the scatter symbols when they pay, and their chips.</summary>
		JObject QuickHitSpin(string code, JObject spin, JArray matrix, long win, int odds, long bet)
		{
			int count = matrix.Sum(column => column.Sum(cell => Scatters.TryGetValue((string)cell, out int n) ? n : 0));
			int scatterOdd = 0;
			if (count >= 5 && code == "QUICKHIT")
			{
				scatterOdd = new[] { 20, 50, 100, 200, 1000 }[Math.Min(count - 5, 4)];
			}
			else if (count >= 5)
			{
				int unlocked = bet < 75000 ? 2 : bet < 150000 ? 3 : 4;
				scatterOdd = new[] { 10, 30, 50, 100, 200 }[Math.Min(count - 5, unlocked)];
			}
			var scatterMatrix = new JArray(matrix.Select(column => new JArray(column.Select(cell => scatterOdd > 0 && Scatters.ContainsKey((string)cell) ? 1 : 0))));
			long scatterChips = scatterOdd * bet;
			win += scatterChips;
			spin["chips"] = spin["fchips"] = win;
			spin["freeSpinCount"] = 0;
			spin["scatterWins"] = new JObject { ["odd"] = scatterOdd, ["scatterMatrix"] = scatterMatrix, ["chips"] = scatterChips, ["winJackpot"] = false, ["winJackpotName"] = "" };
			if (code == "QUICKHIT")
			{
				spin["cost"] = bet;
				return spin;
			}
			return new JObject { ["firstSpin"] = spin, ["freeSpins"] = new JArray(), ["odd"] = odds + scatterOdd, ["fchips"] = win, ["cost"] = bet };
		}
	}
}
