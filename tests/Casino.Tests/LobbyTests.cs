/*
 * Each test logs in to a fresh lobby and pumps frames with UnityHost.Step, StepSeconds or
 * RunUntil. It taps controls by sending their click handler names through SendMessage, then checks
 * tile objects, the active scene and how often LobbyScene.Sent saw a request. Tests change the
 * player and economy singletons directly, such as level, vip or a tile's unlockVip, to reach a
 * branch without playing to it. Most tests wait for hasGetDailyAwards before tapping, so the
 * login-time flow has finished.
 */
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Assets.Casino.Scripts.Controller;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The lobby against the game-server stand-in: its tiles, their locks and downloads, the jackpot meters and the leaderboard.</summary>
	public class LobbyTests
	{
		[Fact]
		public void TheLobbyHasATilePerGameLockedByLevelAndATapOnAnOpenOneEntersIt()
		{
			var lobby = LobbyScene.LogIn();

			var tiles = LobbyScene.Tiles(lobby);
			var economies = EconomyController.Instance.SlotEconomyList;
			Assert.Equal(economies.Select(e => e.clientResource), tiles.Select(t => t.gameName));
			// The small lock is expected on exactly those tiles whose unlock level is above 1, in
			// the same order as the economy list.
			Assert.Equal(economies.Select(e => e.unlockLevel > 1), tiles.Select(t => t.lockSmallImage.gameObject.activeSelf));

			var thor = tiles.Single(t => t.gameName == "Thor");
			// Thor is tapped while locked: the big lock shows its required level, and a second of
			// frames later the scene is still Lobby.
			thor.gameObject.SendMessage("OnClickItem");
			Assert.True(thor.lockBigImage.gameObject.activeSelf);
			Assert.Equal(thor.slotEconomy.unlockLevel.ToString(), thor.lockLevel.text);
			UnityHost.StepSeconds(1f);
			Assert.Equal("Lobby", UnityHost.ActiveScene);

			tiles.Single(t => t.gameName == "DoubleGold").gameObject.SendMessage("OnClickItem");
			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "DoubleGold"));
		}

		[Fact]
		public void AGameOpensOnlyOnceThePlayerHasBothItsLevelAndItsVipTier()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			var tile = LobbyScene.Tiles(lobby).Single(t => t.gameName == "DoubleGold");
			// Raising unlockVip to 2 locks the tile by tier alone; the first tap must show the big
			// lock.
			tile.slotEconomy.unlockVip = 2;

			tile.gameObject.SendMessage("OnClickItem");
			Assert.True(tile.lockBigImage.gameObject.activeSelf);
			// The player's vip points are set to the threshold stored at vip[1], after which the
			// second tap opens the game.
			UserController.Instance.User.player.vip = (int)EconomyController.Instance.Economy.vip[1].point;
			tile.gameObject.SendMessage("OnClickItem");

			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "DoubleGold"));
		}

		[Fact]
		public void AGameFromABundleDownloadsOnTheFirstTapAndIsEnteredOnTheNext()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			// Level 18 is set so the tap reaches the download path rather than the level lock.
			UserController.Instance.User.player.level = 18;
			var tile = LobbyScene.Tiles(lobby).Single(t => t.gameName == "LightningLinkBigWheel");
			// One frame passes so the tile can redraw its download icon after the level change.
			UnityHost.Step();
			Assert.True(tile.DownloadIcon.gameObject.activeSelf);

			tile.gameObject.SendMessage("OnClickItem");
			Assert.True(UnityHost.RunUntil(() => !tile.DownloadIcon.gameObject.activeSelf && !tile.DownloadingProgressGroup.activeSelf));
			Assert.Equal("Lobby", UnityHost.ActiveScene);
			// The first tap only downloads, so exactly one bundle request is sent and the scene
			// stays Lobby.
			Assert.Equal(1, LobbyScene.Sent("GET /assetbundle/lightninglinkbigwheel"));

			tile.gameObject.SendMessage("OnClickItem");
			// The second tap loads the game; the wait ends once a root object with the upper-case
			// game name exists.
			Assert.True(UnityHost.RunUntil(() => GameObject.Find("LIGHTNINGLINKBIGWHEEL") != null));
			Assert.Equal("LightningLinkBigWheel", UnityHost.ActiveScene);
		}

		[Fact]
		public void ATilesDownloadBarShowsTheShareOfTheBundleReadSoFar()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			UserController.Instance.User.player.level = 18;
			var tile = LobbyScene.Tiles(lobby).Single(t => t.gameName == "DavinciDiamond3");
			// A bundle source that sends a quarter of the bundle, then the rest when told.
			using var source = new HttpListener();
			string url = "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/";
			source.Prefixes.Add(url);
			source.Start();
			var rest = new ManualResetEventSlim();
			Task.Run(async () =>
			{
				var response = (await source.GetContextAsync()).Response;
				// The bundle is 40 bytes, so the first 10-byte write is 10 / 40 = 25%, which the
				// bar must show as "25%" and a fill of 0.25.
				var bundle = System.Text.Encoding.UTF8.GetBytes("DavinciDiamond3".PadRight(40, '\n'));
				response.ContentLength64 = bundle.Length;
				response.OutputStream.Write(bundle, 0, 10);
				// The remaining 30 bytes are held until rest.Set is called further down, or for at
				// most ten seconds.
				rest.Wait(10000);
				response.OutputStream.Write(bundle, 10, 30);
				response.Close();
			});
			// Points bundle downloads at the local listener started above.
			AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(url);

			tile.gameObject.SendMessage("OnClickItem");

			Assert.True(UnityHost.RunUntil(() => tile.DownloadProgressText.text == "25%"));
			Assert.True(tile.DownloadingProgressGroup.activeSelf);
			Assert.Equal(0.25f, tile.DownloadingProgressBar.fillAmount);
			rest.Set();
			Assert.True(UnityHost.RunUntil(() => !tile.DownloadIcon.gameObject.activeSelf && !tile.DownloadingProgressGroup.activeSelf));
		}

		/// <summary>The number a tile's jackpot meter shows.</summary>
		static long Meter(GameTypeItem tile)
		{
			// Commas are removed before parsing, so "1,250" reads as 1250.
			return long.Parse(tile.transform.Find("JackPotDisplayer").GetComponent<GameTypeJackPotDisplayer>().JackPotText.text.Replace(",", ""));
		}

		[Fact]
		public void EveryTileShowsItsJackpotFromTheServerEveryTenSecondsAndGrowsItInBetween()
		{
			var lobby = LobbyScene.LogIn();
			var tiles = LobbyScene.Tiles(lobby);

			UnityHost.StepSeconds(0.5f);
			Assert.True(UnityHost.RunUntil(() => tiles.All(t => t.transform.Find("JackPotDisplayer").GetComponent<GameTypeJackPotDisplayer>().JackPotText.text != "")));
			// Every meter must start between its game's defaultBonus and 1000 above it.
			Assert.All(tiles, t => Assert.InRange(Meter(t), t.slotEconomy.progressive.defaultBonus, t.slotEconomy.progressive.defaultBonus + 1000));
			long before = Meter(tiles[0]);
			UnityHost.StepSeconds(5f);
			// Over five seconds the meter must grow by 40 to 60, about ten per second.
			Assert.InRange(Meter(tiles[0]), before + 40, before + 60);

			// At least 20.5 seconds have now passed, so a request every ten seconds gives three:
			// at login, near 10 s and near 20 s.
			UnityHost.StepSeconds(15f);
			// The third request leaves in the last frames; its answer comes in without more frames.
			SpinWait.SpinUntil(() => LobbyScene.Sent(Assets.Casino.Scripts.Common.AppClient.SlotGetAllJackPotBonus) >= 3, 5000);
			Assert.Equal(3, LobbyScene.Sent(Assets.Casino.Scripts.Common.AppClient.SlotGetAllJackPotBonus));
		}

		[Fact]
		public void TheLeaderboardListsTheServersPlayersByChipsAndIsAskedForOncePerVisit()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			long guestChips = LobbyScene.Chips;
			PlayerDataManager.Instance.settingManager.gameObject.SendMessage("OnClickFacebookLoginButton");
			// The Facebook login reloads the lobby; the wait ends on a new LobbySceneManager that
			// differs from the old one and has its daily awards.
			Assert.True(UnityHost.RunUntil(() => GameObject.Find("Lobby")?.GetComponent<LobbySceneManager>() is LobbySceneManager next && next != lobby && next.hasGetDailyAwards));
			lobby = GameObject.Find("Lobby").GetComponent<LobbySceneManager>();
			UnityHost.Step();
			long chips = LobbyScene.Chips;
			lobby.gameObject.SendMessage("OnClickCollectButton");
			// Collecting changes the new account's chips before the board is opened.
			Assert.True(UnityHost.RunUntil(() => LobbyScene.Chips != chips));

			lobby.gameObject.SendMessage("OnClickLeaderBoardButton");
			var board = lobby.RankWindow.GetComponentInChildren<LeaderBoardItem>();
			Assert.True(UnityHost.RunUntil(() => board.RankItemGrid.GetComponentsInChildren<RankItem>().Length == 2));
			Assert.Equal("Richest Players", board.TitleText.text);
			// Rows are ordered by chips: the account just logged in first, the earlier guest
			// second, both in "#,##0" form.
			Assert.Equal(new[] { "#1 Player 2 " + LobbyScene.Chips.ToString("#,##0"), "#2 Player 1 " + guestChips.ToString("#,##0") },
				board.RankItemGrid.GetComponentsInChildren<RankItem>().Select(row => row.RankText.text + " " + row.NameText.text + " " + row.ChipsText.text));

			lobby.gameObject.SendMessage("OnClickLeaderBoardBackButton");
			lobby.gameObject.SendMessage("OnClickLeaderBoardButton");
			UnityHost.StepSeconds(1f);
			Assert.Equal(2, board.RankItemGrid.GetComponentsInChildren<RankItem>().Length);
			// Reopening the board adds no request, so the leaderboard route was sent once.
			Assert.Equal(1, LobbyScene.Sent(Assets.Casino.Scripts.Common.AppClient.GetLeaderboardRoute));
		}
	}
}
