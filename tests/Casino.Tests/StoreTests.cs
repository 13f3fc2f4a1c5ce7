/*
 * Covers the rating prompt and in-app purchases from the lobby, the slot shop and the big-win
 * wheel. Purchases go through UnityPurchasing, and PayNextPurchase makes the next buy succeed;
 * without it a buy is only logged and grants no chips. A paid transaction stays in Storage until
 * the game server confirms it, and a lobby visit sends any stored receipt again. Tests compare
 * balances before and after, and read log output captured from Application.logMessageReceived.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Casino.Tests
{
	/// <summary>Rating the app and the store: the rating dialog and its award, purchases through the billing stand-in and the game-server stand-in.</summary>
	public class StoreTests
	{
		[Fact]
		public void TheRateUsButtonOpensTheRatingDialogWhoseSubmitCollectsTheRatingAward()
		{
			var lobby = LobbyScene.LogIn();
			// The rate button is hidden on the first lobby and only shows after the awards arrive,
			// a rating dialog is cancelled and the lobby is entered again.
			Assert.False(lobby.RateUsButton.activeSelf);
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			var rating = PlayerDataManager.Instance.ratingManager;
			rating.Open();
			rating.gameObject.SendMessage("OnClickCancel");
			// Re-entering the lobby builds a new LobbySceneManager, so the old reference is
			// replaced once the find returns a different instance.
			SceneManager.Instance.EnterSceneAsync("Lobby");
			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby" && GameObject.Find("Lobby").GetComponent<LobbySceneManager>() != lobby));
			lobby = GameObject.Find("Lobby").GetComponent<LobbySceneManager>();
			Assert.True(lobby.RateUsButton.activeSelf);
			long chips = LobbyScene.Chips;

			lobby.gameObject.SendMessage("OnClickRateUsButton");
			Assert.True(rating.gameObject.activeSelf);
			rating.gameObject.SendMessage("OnClickSubmit");

			Assert.False(lobby.RateUsButton.activeSelf);
			Assert.True(UnityHost.RunUntil(() => LobbyScene.Chips != chips));
			// Submitting pays a fixed 20,000 chips and stores the current build version under
			// Build_Version.
			Assert.Equal(chips + 20000, LobbyScene.Chips);
			Assert.Equal(Application.version, Storage.Instance.Get("Build_Version"));
		}

		/// <summary>
		/// Writes a time in ISO-8601 form with milliseconds and a Z suffix, as the award stamps are
		/// stored; the invariant culture keeps the output independent of the machine's locale.
		/// </summary>
		static string Date(DateTime time) { return time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture); }

		[Fact]
		public void TheRatingPromptWaitsADayAfterTheAwardTwentyFourDaysAfterACancelAndForANewBuildOnceRated()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			var user = UserController.Instance;
			var stamps = user.User.awardTimeStamps;
			Assert.True(user.CanRateApp());

			// 23 hours since the last rating award is under the one-day wait, so the prompt is
			// withheld; 25 hours is past it.
			stamps.lastRatingAwardTimeStamp = Date(DateTime.UtcNow.AddHours(-23));
			Assert.False(user.CanRateApp());
			stamps.lastRatingAwardTimeStamp = Date(DateTime.UtcNow.AddHours(-25));
			Assert.True(user.CanRateApp());

			// Cancelling stores Last_Cancel_Rating; rewriting it to 24 days ago shows that the
			// cancel wait has passed.
			user.CancelRate();
			Assert.False(user.CanRateApp());
			Storage.Instance.Save("Last_Cancel_Rating", Convert.ToString(DateTime.UtcNow.AddDays(-24)));
			Assert.True(user.CanRateApp());

			// Once rated, the prompt stays off for this build.
			user.RateAppComplete();
			Assert.False(user.CanRateApp());
		}

		[Fact]
		public void TheWheelsBuyButtonAndAShopRowGoToTheStoreAndGrantNothingAndOnIosTheLobbyRestoresPurchases()
		{
			var log = new List<string>();
			// Log lines may arrive from other threads, so the list is locked on every add and
			// read.
			Application.LogCallback listen = (text, stack, type) => { lock (log) log.Add(text); };
			Application.logMessageReceived += listen;
			// The iOS store makes the lobby restore purchases at login; the finally block puts
			// googleplay back so later tests see the default.
			AppClient.StoreType = AppClient.ios;
			try
			{
				LobbyScene.LogIn();
				Assert.True(UnityHost.RunUntil(() => { lock (log) return log.Exists(l => l.StartsWith("Restore purchases: ")); }));
				long chips = LobbyScene.Chips;

				PlayerDataManager.Instance.bigWinWheelManager.Open(100000);
				PlayerDataManager.Instance.bigWinWheelManager.gameObject.SendMessage("OnClickBuyButton");

				UnityHost.StepSeconds(1f);
				// The wheel buy starts a purchase of wheel_1999, but with no paid answer queued
				// the balance must not move.
				lock (log) Assert.Contains(log, l => l.StartsWith("Purchase of wheel_1999 "));
				Assert.Equal(chips, LobbyScene.Chips);

				// The shop lists the server's goods, and a tap on a row buys its good.
				PlayerDataManager.Instance.OnClickBuyButton();
				var shop = PlayerDataManager.Instance.ShopWindow.GetComponent<EasterOfferManager>();
				Assert.True(UnityHost.RunUntil(() => shop.gameObject.activeSelf));
				var rows = shop.ShopItemGrid.GetComponentsInChildren<ShopItem>();
				// Six rows in catalogue order; rows[2] is the $9.99 good, whose product id
				// shop_999_28 the log check expects.
				Assert.Equal(new[] { "$1.99", "$4.99", "$9.99", "$19.99", "$49.99", "$99.99" }, rows.Select(r => r.Price.text));
				rows[2].Click();
				UnityHost.StepSeconds(1f);
				lock (log) Assert.Contains(log, l => l.StartsWith("Purchase of shop_999_28 "));
				Assert.Equal(chips, LobbyScene.Chips);
			}
			finally
			{
				AppClient.StoreType = AppClient.googleplay;
				Application.logMessageReceived -= listen;
			}
		}

		/// <summary>The chips of the shop's first good (199 cents) in the server stand-in's catalogue.</summary>
		const long ShopGoodChips = 398000;

		/// <summary>Opens the shop with the bar's buy button and taps its first row; the store answers paid.</summary>
		static void BuyFromTheShop(Action beforeTheTap = null)
		{
			PlayerDataManager.Instance.OnClickBuyButton();
			var shop = PlayerDataManager.Instance.ShopWindow.GetComponent<EasterOfferManager>();
			Assert.True(UnityHost.RunUntil(() => shop.gameObject.activeSelf));
			// The hook runs after the shop is open and before the purchase is paid, so a test can
			// cut the server connection at that moment.
			beforeTheTap?.Invoke();
			// Queue a paid result before the tap so that the click's purchase completes.
			UnityPurchasing.PayNextPurchase();
			shop.ShopItemGrid.GetComponentsInChildren<ShopItem>()[0].Click();
		}

		static void GoToTheLobby()
		{
			SceneManager.Instance.EnterSceneAsync("Lobby");
			Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby"));
		}

		[Fact]
		public void APaidBuyFromASlotsShopIsCreditedOnceThoughItsReceiptIsSentAgain()
		{
			SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			long chips = SlotScene.Chips;

			BuyFromTheShop();

			Assert.True(UnityHost.RunUntil(() => SlotScene.Chips == chips + ShopGoodChips));
			Assert.True(PlayerDataManager.Instance.PurchasePopup.activeSelf);
			// 398000 with group separators gives +398,000.
			Assert.Equal("+398,000", PlayerDataManager.Instance.PurchasePopupText.text);
			Assert.True(UnityHost.RunUntil(() => LobbyScene.ChipsText == (chips + ShopGoodChips).ToString("#,##0")));
			Assert.Null(Storage.Instance.GetTransaction());

			// An answer lost on its way back leaves the credited transaction incomplete, so the next lobby visit sends its receipt again.
			var transactions = JsonHelper.DeserializeObject<Transactions>(Storage.Instance.Get("TransactionKey"));
			// Marking the stored transaction incomplete makes the lobby visit send the same
			// receipt again; a balance still at chips + 398000 shows that it is credited only
			// once.
			transactions.transactionList[0].complete = false;
			Storage.Instance.Save("TransactionKey", JsonHelper.SerializeObject(transactions));
			GoToTheLobby();
			Assert.True(UnityHost.RunUntil(() => Storage.Instance.GetTransaction() == null));
			UnityHost.StepSeconds(1f);
			Assert.Equal(chips + ShopGoodChips, SlotScene.Chips);
		}

		[Fact]
		public void APaidBuyWhoseAnswerNeverCameStaysStoredAndIsCreditedAtTheNextLobbyVisit()
		{
			SlotScene.Enter<DoubleDiamond>("DOUBLEDIAMONDS");
			long chips = SlotScene.Chips;

			// Disconnecting just before the tap leaves the paid receipt unanswered, so it stays
			// stored and no chips arrive.
			BuyFromTheShop(() => PomeloConnector.Instance.Disconnect());

			UnityHost.StepSeconds(1f);
			Assert.Equal(chips, SlotScene.Chips);
			Assert.NotNull(Storage.Instance.GetTransaction());
			// Wait for the reconnect to finish before the lobby visit that sends the receipt
			// again.
			Assert.True(UnityHost.RunUntil(() => PomeloConnector.Instance.IsConnected() && !MessageboxManager.Instance.isReconnect));
			GoToTheLobby();
			Assert.True(UnityHost.RunUntil(() => SlotScene.Chips == chips + ShopGoodChips));
			Assert.Null(Storage.Instance.GetTransaction());
		}

		[Fact]
		public void APaidBigWinWheelCreditsTheChipsOfTheSliceItStopsOn()
		{
			var lobby = LobbyScene.LogIn();
			Assert.True(UnityHost.RunUntil(() => lobby.hasGetDailyAwards));
			long chips = LobbyScene.Chips;
			var wheel = PlayerDataManager.Instance.bigWinWheelManager;
			wheel.Open(100000);

			UnityPurchasing.PayNextPurchase();
			wheel.gameObject.SendMessage("OnClickBuyButton");

			Assert.True(UnityHost.RunUntil(() => LobbyScene.Chips != chips));
			var pricing = EconomyController.Instance.Economy.bigWinWheel;
			// The gain must equal one slice's multiplier times defaultWinChips, whichever slice
			// the wheel stops on.
			Assert.Contains(LobbyScene.Chips - chips, pricing.wheel.Select(slice => slice.multiplier * pricing.pricing.defaultWinChips));
			Assert.Equal("+" + (LobbyScene.Chips - chips).ToString("#,##0"), PlayerDataManager.Instance.PurchasePopupText.text);
			Assert.Null(Storage.Instance.GetTransaction());
		}
	}
}
