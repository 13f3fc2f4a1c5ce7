using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.SlotScripts.Common;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Player.Scenes;

namespace Casino.Tests
{
	/// <summary>
	/// A slot scene as a test builds it, the scene files not being in the tree: the objects that
	/// SlotMachine.InitBotData and the machine's Start find, with blank art, and a tile prefab with a
	/// blank sprite for each symbol id.
	/// </summary>
	static class SlotScene
	{
		/// <summary>Creates the scene's objects and the machine (Awake runs once all of them are there).</summary>
		public static TMachine Content<TMachine, TTile>(string slotId, int symbols, Action<TMachine> join = null)
			where TMachine : SlotMachine where TTile : Component
		{
			var canvas = Add<Canvas>(null, "Canvas");
			var bot = Add<RectTransform>(canvas, "Bot");
			foreach (var name in new[] { "BtnSpin", "BtnAutoSpin", "BuyCreditBtn", "BetPlusBtn", "BetMinusBtn", "BetInfoBtn" })
				Add<Image>(bot, name).gameObject.AddComponent<Button>().gameObject.AddComponent<EventTrigger>();
			Add<Text>(Add<RectTransform>(bot, "BetBox"), "BetText");
			Add<Text>(Add<RectTransform>(bot, "WinBox"), "WinText");
			Add<Text>(Add<RectTransform>(bot, "WinBoxPopUp"), "WinPopupText");
			CoinEffect(canvas);
			var tournament = Add<TournamentManager>(canvas, "Tournamnent");
			var inProgress = tournament.InProgressManager = Add<TournamentInProgresManager>(tournament, "InProgress");
			inProgress.rank1 = Add<TournamentRankItem>(inProgress, "Rank1");
			inProgress.rank2 = Add<TournamentRankItem>(inProgress, "Rank2");
			inProgress.rank3 = Add<TournamentRankItem>(inProgress, "Rank3");
			inProgress.RankChangeEffectArray = new[] { Effect(inProgress, "RankUp"), Effect(inProgress, "RankDown") };
			foreach (var effect in inProgress.RankChangeEffectArray) effect.gameObject.SetActive(false);
			tournament.winManager = Add<TournamentWinManager>(tournament, "Win");
			tournament.ResultManager = Add<TournamentResultManager>(tournament, "Result");
			tournament.ResultManager.winManager = tournament.winManager;
			Add<JackPotManager>(canvas, "JackPotPanel");
			Add<ChallengeManager>(canvas, "challenge");
			Add<Button>(Add<RectTransform>(Add<RectTransform>(Add<RectTransform>(null, "PopupCanvas"), "InfoPanel"), "Window"), "BtnClose");

			var machineObject = new GameObject(slotId);
			Add<RectTransform>(machineObject.transform, "PanelTopLeft").localPosition = new Vector3(-300, 200);
			Add<RectTransform>(machineObject.transform, "PanelRightBottom").localPosition = new Vector3(300, -200);
			var machine = Fill(machineObject.AddComponent<TMachine>());
			machine.SlotID = slotId;
			machine.cellItemPrefab = UnityHost.CreatePrefab("Tile");
			var tile = Fill(machine.cellItemPrefab.AddComponent<TTile>());
			var sprites = tile.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).First(f => f.FieldType == typeof(Sprite[]));
			sprites.SetValue(tile, Enumerable.Range(0, symbols).Select(i => BlankSprite("symbol" + i)).ToArray());
			join?.Invoke(machine);
			return machine;
		}

		/// <summary>An effect of a machine's scene: an image animation of one blank frame.</summary>
		public static ImageAnimator Effect(Component parent, string name)
		{
			var effect = Add<Image>(parent, name).gameObject.AddComponent<ImageAnimator>();
			effect.sprites = new[] { BlankSprite(name) };
			return effect;
		}

		static int s_SpinRequests;

		/// <summary>Spin requests that the server stand-in has answered since the slot was entered.</summary>
		public static int SpinRequests { get { return s_SpinRequests; } }

		/// <summary>Logs in as a new guest and enters the slot from the lobby, as a tap on its tile does; the machine is returned idle.</summary>
		public static TMachine Enter<TMachine, TTile>(string slotId, int symbols, Action<TMachine> join = null)
			where TMachine : SlotMachine where TTile : Component
		{
			// The guest of a device of its own, so that no level-up or challenge award that earlier
			// tests' spins earned falls in this test's spins.
			FirstScene.Build(FirstScene.Server.GatewayUrl);
			UserController.Instance.DeviceId = Guid.NewGuid().ToString("N");
			GameObject.Find("Login").SendMessage("OnClickGuestLoginButton");
			if (!UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby")) throw new TimeoutException("no lobby after the guest login");
			s_SpinRequests = 0;
			FirstScene.Server.Log = line =>
			{
				if (line.StartsWith(Assets.Casino.Scripts.Common.AppClient.SlotSpinRoute)) Interlocked.Increment(ref s_SpinRequests);
			};
			string scene = EconomyController.Instance.GetSlotEconomy(slotId).clientResource;
			TMachine machine = null;
			UnityHost.RegisterScene(scene, () => machine = Content<TMachine, TTile>(slotId, symbols, join));
			if (SceneManager.Instance.IsRemoteResource(scene))
				UnityHost.LoadScene(scene); // a scene of a downloaded bundle: the download is the lobby's part
			else
				SceneManager.Instance.EnterSceneAsync(scene);
			if (!UnityHost.RunUntil(() => machine != null && machine.IsInState("Idle")))
				throw new TimeoutException("the slot scene " + scene + " did not come up");
			return machine;
		}

		public static GameObject SpinButton { get { return GameObject.Find("Canvas/Bot/BtnSpin"); } }

		/// <summary>A tap on the spin button, then frames until the machine is back in Idle.</summary>
		public static void Spin(SlotMachine machine)
		{
			UnityHost.PointerDown(SpinButton);
			UnityHost.PointerUp(SpinButton);
			if (!UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f))
				throw new TimeoutException("the spin did not end");
		}

		/// <summary>
		/// Holds the spin button until the machine has auto spun the given number of times, then
		/// stops the auto spin with its button and runs frames until the machine is idle. The player
		/// has rated the app and is not offered the big-win wheel, the two offers of a big win that
		/// end an auto spin, since a random draw of the server stand-in may be one.
		/// </summary>
		public static void AutoSpin(SlotMachine machine, int spins)
		{
			UserController.Instance.RateAppComplete();
			EconomyController.Instance.Economy.bigWinWheel.pricing.chance = -1;
			int before = SpinRequests;
			var spinButton = SpinButton;
			UnityHost.PointerDown(spinButton);
			if (!UnityHost.RunUntil(() => machine.IsInState("AutoSpin") && SpinRequests >= before + spins, 60f))
				throw new TimeoutException("no auto spin");
			UnityHost.PointerUp(spinButton);
			UnityHost.Click(GameObject.Find("Canvas/Bot/BtnAutoSpin"));
			if (!UnityHost.RunUntil(() => machine.IsInState("Idle"), 60f))
				throw new TimeoutException("the auto spin did not stop");
		}

		/// <summary>With fewer chips than the bet, a tap on the spin button opens the out-of-credit dialog and sends no spin.</summary>
		public static bool RefusesToSpinWithoutCredit(SlotMachine machine)
		{
			int before = SpinRequests;
			UserController.Instance.User.player.chips = 1;
			UnityHost.PointerDown(SpinButton);
			UnityHost.PointerUp(SpinButton);
			UnityHost.StepSeconds(1f);
			return PlayerDataManager.Instance.outOfCreditManager.gameObject.activeSelf && machine.IsInState("Idle") && SpinRequests == before;
		}

		/// <summary>The result the server stand-in answers to the next spin of the slot.</summary>
		public static void NextSpin(string slotId, string resultJson)
		{
			FirstScene.Server.SetNextSpin(slotId, JObject.Parse(resultJson));
		}

		public static long Chips { get { return UserController.Instance.User.player.chips; } }

		public static string WinText { get { return GameObject.Find("Canvas/Bot/WinBox/WinText").GetComponent<Text>().text; } }
	}
}
