using System;
using System.Linq;
using System.Reflection;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// The content of the scenes that this tree has no scene files for, as the host registers it:
	/// the first scene's objects joined as the scene joins them, the Login scene, the Lobby and
	/// every slot scene of the lobby's map (SlotScenes.cs). Art is blank: empty images and texts,
	/// silent clips.
	/// </summary>
	public static partial class Scenes
	{
		public static void Register()
		{
			UnityHost.RegisterScene("Init", BuildInit);
			UnityHost.RegisterScene("Login", () => new GameObject("Login").AddComponent<LoginSceneManager>());
			UnityHost.RegisterScene("Loading", () => { });
			UnityHost.RegisterScene("Lobby", BuildLobby);
			// SceneManager's own map names the scenes that come from an asset bundle; a prefab's
			// copy of it is asked, the live one being made by the Init scene.
			var router = UnityHost.CreatePrefab("SceneManager").AddComponent<SceneManager>();
			foreach (var (scene, content) in SlotScenes)
			{
				if (router.IsRemoteResource(scene))
					UnityHost.RegisterBundledScene(scene, content);
				else
					UnityHost.RegisterScene(scene, content);
			}
		}

		/// <summary>A child object with the component T, its scene references filled with blank objects (see Fill).</summary>
		public static T Add<T>(Component parent, string name) where T : Component
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return Fill(go.GetComponent<T>() ?? go.AddComponent<T>());
		}

		/// <summary>
		/// Gives each empty serialized reference of the component what a finished scene gives it,
		/// with blank art: a child object for a GameObject or an engine component (Text, Image,
		/// Button, AudioSource...), a blank sprite or a silent clip, and a list of eight silent clips
		/// where the component plays one of several. References to the game's own
		/// components are left to the caller, who joins them as the scene does.
		/// </summary>
		public static T Fill<T>(T component) where T : Component
		{
			for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null)) continue;
					var value = field.GetValue(component);
					if (value is AudioClip[] clips && clips.Length == 0)
						field.SetValue(component, Enumerable.Range(0, 8).Select(i => Blank(component, typeof(AudioClip), field.Name + i)).Cast<AudioClip>().ToArray());
					if (value as Object) continue;
					var blank = Blank(component, field.FieldType, field.Name);
					if (blank != null) field.SetValue(component, blank);
				}
			}
			return component;
		}

		static Object Blank(Component owner, Type type, string name)
		{
			if (type == typeof(Sprite)) return BlankSprite(name);
			if (type == typeof(AudioClip)) return AudioClip.Create(name, 44100, 1, 44100, false);
			if (type == typeof(GameObject)) return Add<RectTransform>(owner, name).gameObject;
			bool engine = type.Assembly == typeof(Object).Assembly;
			if (engine && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component)) return Add<RectTransform>(owner, name).gameObject.AddComponent(type);
			return null;
		}

		public static Sprite BlankSprite(string name)
		{
			var sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}

		/// <summary>Coins falling between two corners, each a blank image.</summary>
		public static FallDownImageEffect CoinEffect(Component parent)
		{
			var coins = Add<FallDownImageEffect>(parent, "WinCoinEffect");
			coins.FallDownObjPreb = UnityHost.CreatePrefab("Coin");
			coins.FallDownObjPreb.AddComponent<Image>();
			return coins;
		}

		/// <summary>Coins that fly from one place to another, each a blank image.</summary>
		public static FlyImageEffect FlyEffect(Component parent)
		{
			var effect = new GameObject("FlyEffect").AddComponent<FlyImageEffect>();
			effect.transform.SetParent(parent.transform, false);
			effect.FlyObjPreb = UnityHost.CreatePrefab("FlyCoin");
			effect.FlyObjPreb.AddComponent<Image>();
			effect.FlyObjPreb.AddComponent<ImageAnimator>().sprites = new[] { BlankSprite("coin") };
			return Fill(effect);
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
			var scenes = Fill(game.AddComponent<SceneManager>());
			scenes.ClickButtonSound = game.AddComponent<AudioSource>();
			scenes.GoldIncreaseSound = game.AddComponent<AudioSource>();
			scenes.GoldIncreaseEndSound = game.AddComponent<AudioSource>();

			var audio = Add<AudioManager>(null, "AudioManager");
			audio.m_AudioMgr = audio.gameObject.AddComponent<AudioSource>();
			audio.AudioPrefab = UnityHost.CreatePrefab("Audio");
			audio.AudioPrefab.AddComponent<AudioSource>();
			audio.AudioPrefab.AddComponent<Audio>();

			var boxes = new GameObject("MessageboxManager").AddComponent<MessageboxManager>();
			boxes.connectToServerManager = Add<ConnectToServerManager>(boxes, "ConnectToServer");
			boxes.generalErrorManager = Add<GeneralErrorManager>(boxes, "GeneralError");
			boxes.connectToServerManager.gameObject.SetActive(false);
			boxes.generalErrorManager.gameObject.SetActive(false);

			var data = Add<PlayerDataManager>(null, "PlayerDataManager");
			data.dailyAwardManager = Add<DailyAwardManager>(data, "DailyAward");
			data.dailyAwardManager.FallDownCoinEffect = CoinEffect(data.dailyAwardManager);
			data.easterOfferManager = Add<EasterOfferManager>(data, "EasterOffer");
			data.easterOfferManager.ShopItemPrfb = UnityHost.CreatePrefab("ShopItem");
			Fill(data.easterOfferManager.ShopItemPrfb.AddComponent<ShopItem>());
			// The shop and the timely offer: the festival offer's component and rows, asking their own routes.
			foreach (var (window, route) in new[] { (data.ShopWindow, AppClient.ListShopGoods), (data.TimelyOfferWindow, AppClient.ListTimelyOfferV2) })
			{
				var offer = Fill(window.AddComponent<EasterOfferManager>());
				offer.ShopItemPrfb = data.easterOfferManager.ShopItemPrfb;
				offer.Route = route;
			}
			data.settingManager = Add<SettingManager>(data, "Setting");
			data.ratingManager = Add<RatingManager>(data, "Rating");
			data.outOfCreditManager = Add<OutOfCreditManager>(data, "OutOfCredit");
			data.bigWinWheelManager = Add<BigWinWheelManager>(data, "BigWinWheel");
			// The bar and every dialog wait hidden until the lobby or a slot shows them.
			foreach (Transform child in data.transform)
				child.gameObject.SetActive(false);
			data.dailyAwardManager.FlyEffect = FlyEffect(data);
		}

		/// <summary>
		/// The Lobby scene: LobbySceneManager with the objects it reads, the leaderboard (one board)
		/// hidden until its button, and a tile prefab for each game of its map (SlotScenes, in the map's order), named
		/// after its scene, the tile's lock and download marks
		/// hidden as a finished scene has them, with a jackpot displayer.
		/// </summary>
		public static void BuildLobby()
		{
			var lobby = new GameObject("Lobby").AddComponent<LobbySceneManager>();
			lobby.GameTypeItemPrfbArray = SlotScenes.Select(slot => Tile(slot.scene)).ToArray();
			Fill(lobby);
			// One board of the leaderboard, whose rows are a prefab holding RankItem.
			var board = new GameObject("LeaderBoard").AddComponent<LeaderBoardItem>();
			board.transform.SetParent(lobby.RankWindow.transform, false);
			board.RankItemPrfb = UnityHost.CreatePrefab("RankItem");
			Fill(board.RankItemPrfb.AddComponent<RankItem>());
			Fill(board);
			lobby.RankWindow.SetActive(false);
		}

		static GameObject Tile(string game)
		{
			var prefab = UnityHost.CreatePrefab(game);
			var tile = prefab.AddComponent<GameTypeItem>();
			Add<GameTypeJackPotDisplayer>(tile, "JackPotDisplayer");
			Fill(tile);
			foreach (var mark in new Component[] { tile.lockBigImage, tile.lockSmallImage, tile.lockLevel, tile.DownloadIcon, tile.DownloadingProgressGroup.transform })
				mark.gameObject.SetActive(false);
			return prefab;
		}
	}
}
