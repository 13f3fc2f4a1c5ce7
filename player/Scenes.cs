using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	/// <summary>
	/// The content of the scenes that this tree has no scene files for, as the host registers it:
	/// the first scene's objects joined as the scene joins them, and the Login scene. Art is blank:
	/// empty images and texts, silent clips.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			UnityHost.RegisterScene("Init", BuildInit);
			UnityHost.RegisterScene("Login", () => new GameObject("Login").AddComponent<LoginSceneManager>());
			UnityHost.RegisterScene("Loading", () => { });
			UnityHost.RegisterScene("Lobby", () => { });
		}

		public static T Child<T>(Component parent, string name) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go.AddComponent<T>();
		}

		static GameObject Child(Component parent, string name) { return Child<RectTransform>(parent, name).gameObject; }

		static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

		/// <summary>Coins falling between two corners, each a blank image.</summary>
		public static FallDownImageEffect CoinEffect(Component parent)
		{
			var coins = Child<FallDownImageEffect>(parent, "WinCoinEffect");
			coins.LeftTopPos = Child(coins, "LeftTop").transform;
			coins.RightBottomPos = Child(coins, "RightBottom").transform;
			coins.FallDownObjPreb = UnityHost.CreatePrefab("Coin");
			coins.FallDownObjPreb.AddComponent<Image>();
			return coins;
		}

		/// <summary>The objects of the first scene; each manager keeps itself across scene loads.</summary>
		public static void BuildInit()
		{
			var game = new GameObject("GameManager");
			game.AddComponent<Storage>();
			game.AddComponent<UserController>();
			game.AddComponent<EconomyController>();
			game.AddComponent<Dispatcher>();
			game.AddComponent<AdsManager>();
			game.AddComponent<PomeloConnector>();
			var scenes = game.AddComponent<SceneManager>();
			scenes.bgm = Clip("bgm");
			scenes.chrismas_bgm = Clip("chrismas_bgm");
			scenes.ClickButtonSound = game.AddComponent<AudioSource>();
			scenes.GoldIncreaseSound = game.AddComponent<AudioSource>();
			scenes.GoldIncreaseEndSound = game.AddComponent<AudioSource>();

			var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
			audio.m_AudioMgr = audio.gameObject.AddComponent<AudioSource>();
			audio.AudioPrefab = UnityHost.CreatePrefab("Audio");
			audio.AudioPrefab.AddComponent<AudioSource>();
			audio.AudioPrefab.AddComponent<Audio>();

			var boxes = new GameObject("MessageboxManager").AddComponent<MessageboxManager>();
			var connect = boxes.connectToServerManager = Child<ConnectToServerManager>(boxes, "ConnectToServer");
			connect.ErrorMessage = Child<Text>(connect, "Message");
			connect.Loading = Child<Image>(connect, "Loading");
			connect.Mask = Child(boxes, "ConnectMask");
			connect.gameObject.SetActive(false);
			var error = boxes.generalErrorManager = Child<GeneralErrorManager>(boxes, "GeneralError");
			error.ErrorMessage = Child<Text>(error, "Message");
			error.Mask = Child(boxes, "ErrorMask");
			error.gameObject.SetActive(false);

			BuildPlayerData();
		}

		/// <summary>The player bar and its dialogs, hidden until the lobby shows them.</summary>
		static void BuildPlayerData()
		{
			var data = new GameObject("PlayerDataManager").AddComponent<PlayerDataManager>();
			data.PlayerBar = Child(data, "PlayerBar");
			data.ChipsText = Child<Text>(data.PlayerBar.transform, "Chips");
			data.LevelText = Child<Text>(data.PlayerBar.transform, "Level");
			data.LevelBar = Child<Image>(data.PlayerBar.transform, "LevelBar");
			data.HomeButton = Child<Button>(data.PlayerBar.transform, "Home");
			data.PurchasePopup = Child(data, "PurchasePopup");
			data.PurchasePopupText = Child<Text>(data.PurchasePopup.transform, "Chips");
			data.LevelUpWindow = Child(data, "LevelUp");
			data.LevelUpText = Child<Text>(data.LevelUpWindow.transform, "Level");
			data.LevelUpBonusText = Child<Text>(data.LevelUpWindow.transform, "Bonus");
			data.TimelyOfferWindow = Child(data, "TimelyOffer");
			data.ShopWindow = Child(data, "Shop");

			var daily = data.dailyAwardManager = Child<DailyAwardManager>(data, "DailyAward");
			daily.Day1Active = Child(daily, "Day1Active");
			daily.Day1InActive = Child(daily, "Day1InActive");
			daily.Day1ActiveText = Child<Text>(daily.Day1Active.transform, "Text");
			daily.Day1InActiveText = Child<Text>(daily.Day1InActive.transform, "Text");
			daily.Day2Active = Child(daily, "Day2Active");
			daily.Day2InActive = Child(daily, "Day2InActive");
			daily.Day2ActiveText = Child<Text>(daily.Day2Active.transform, "Text");
			daily.Day2InActiveText = Child<Text>(daily.Day2InActive.transform, "Text");
			daily.Day3Active = Child(daily, "Day3Active");
			daily.Day3InActive = Child(daily, "Day3InActive");
			daily.Day3ActiveText = Child<Text>(daily.Day3Active.transform, "Text");
			daily.Day3InActiveText = Child<Text>(daily.Day3InActive.transform, "Text");
			daily.Day4Active = Child(daily, "Day4Active");
			daily.Day4InActive = Child(daily, "Day4InActive");
			daily.Day4ActiveText = Child<Text>(daily.Day4Active.transform, "Text");
			daily.Day4InActiveText = Child<Text>(daily.Day4InActive.transform, "Text");
			daily.Day5Active = Child(daily, "Day5Active");
			daily.Day5InActive = Child(daily, "Day5InActive");
			daily.Day5ActiveText = Child<Text>(daily.Day5Active.transform, "Text");
			daily.Day5InActiveText = Child<Text>(daily.Day5InActive.transform, "Text");
			daily.BonusText = Child<Text>(daily, "Bonus");
			daily.MultiplierText = Child<Text>(daily, "Multiplier");
			daily.VipBonusText = Child<Text>(daily, "VipBonus");
			daily.TotalChipsText = Child<Text>(daily, "TotalChips");
			daily.TodaySoundClip = Clip("today");
			daily.X1SoundClip = Clip("x1");
			daily.CollectButton = Child<Button>(daily, "Collect").gameObject;
			daily.Fireworks = Child(daily, "Fireworks");
			daily.MultipierEffect = Child(daily, "MultiplierEffect");
			daily.FallDownCoinEffect = CoinEffect(daily);

			var offer = data.easterOfferManager = Child<EasterOfferManager>(data, "EasterOffer");
			offer.ShopItemGrid = Child<GridLayoutGroup>(offer, "Grid");
			offer.ShopItemPrfb = UnityHost.CreatePrefab("ShopItem");
			var item = offer.ShopItemPrfb.AddComponent<ShopItem>();
			item.Original = Child<Text>(item, "Original");
			item.Bonus = Child<Text>(item, "Bonus");
			item.VipPoint = Child<Text>(item, "VipPoint");
			item.Total = Child<Text>(item, "Total");
			item.Price = Child<Text>(item, "Price");
			item.CurrentTierImg = Child<Image>(item, "CurrentTier");
			item.SecondaryBestImg = Child<Image>(item, "SecondaryBest");
			item.BonusDisplay = Child(item, "BonusDisplay");

			var setting = data.settingManager = Child<SettingManager>(data, "Setting");
			setting.FacebookLoginButton = Child<Button>(setting, "FacebookLogin").gameObject;
			data.ratingManager = Child<RatingManager>(data, "Rating");
			data.outOfCreditManager = Child<OutOfCreditManager>(data, "OutOfCredit");
			var wheel = data.bigWinWheelManager = Child<BigWinWheelManager>(data, "BigWinWheel");
			wheel.WinChipsText = Child<Text>(wheel, "WinChips");
			wheel.PriceText = Child<Text>(wheel, "Price");

			foreach (Transform dialog in data.transform)
				dialog.gameObject.SetActive(false);
		}
	}
}
