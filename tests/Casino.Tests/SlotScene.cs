using System;
using System.Threading;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Tests
{
	/// <summary>
	/// A slot of the start example's scenes (Player.Scenes), entered as the game enters it, against
	/// the game-server stand-in: the spins a test gives, the taps on its buttons, what it reads.
	/// </summary>
	static class SlotScene
	{
		static int s_SpinRequests;

		/// <summary>Spin requests that the server stand-in has answered since the slot was entered.</summary>
		public static int SpinRequests { get { return s_SpinRequests; } }

		/// <summary>
		/// Logs in as a new guest and enters the slot from the lobby as the game does, once the lobby
		/// has started: EnterSceneAsync, a scene of a bundle downloading on the first call. The
		/// machine is returned idle.
		/// </summary>
		public static TMachine Enter<TMachine>(string slotId) where TMachine : SlotMachine
		{
			// The guest of a device of its own, so that no level-up or challenge award that earlier
			// tests' spins earned falls in this test's spins.
			FirstScene.Build(FirstScene.Server.GatewayUrl, assets: FirstScene.Server.AssetBundleUrl);
			Assets.Casino.Scripts.Common.AppClient.PlayTableURI = FirstScene.Server.PlayTableUrl;
			UserController.Instance.DeviceId = Guid.NewGuid().ToString("N");
			GameObject.Find("Login").SendMessage("OnClickGuestLoginButton");
			if (!UnityHost.RunUntil(() => UnityHost.ActiveScene == "Lobby" && GameObject.Find("Lobby").GetComponent<LobbySceneManager>().hasGetDailyAwards))
				throw new TimeoutException("no lobby after the guest login");
			s_SpinRequests = 0;
			FirstScene.Server.Log = line =>
			{
				if (line.StartsWith(Assets.Casino.Scripts.Common.AppClient.SlotSpinRoute)) Interlocked.Increment(ref s_SpinRequests);
			};
			string scene = EconomyController.Instance.GetSlotEconomy(slotId).clientResource;
			var scenes = SceneManager.Instance;
			if (scenes.IsRemoteResource(scene) && !scenes.IsDownloaded(scene))
			{
				scenes.EnterSceneAsync(scene);
				if (!UnityHost.RunUntil(() => scenes.IsDownloaded(scene))) throw new TimeoutException("no bundle of " + scene);
			}
			scenes.EnterSceneAsync(scene);
			TMachine machine = null;
			if (!UnityHost.RunUntil(() => (machine = GameObject.Find(slotId)?.GetComponent<TMachine>()) != null && machine.IsInState("Idle")))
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
