using System;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.UI;

namespace Casino.Tests
{
	/// <summary>The objects of the first scene, joined as the scene joins them, for a player with no stored login.</summary>
	static class FirstScene
	{
		public static void Build()
		{
			UnityHost.Reset();
			PomeloClient.Instance.disconnect();
			PlayerPrefs.DeleteAll();
			AppClient.AssetBundleURI = "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/";
			AppClient.HttpGatewayEndpoint = "http://127.0.0.1:" + LocalSocketServer.ClosedPort() + "/gateway";
			foreach (var scene in new[] { "Login", "Loading", "Lobby" }) UnityHost.RegisterScene(scene, () => { });
			UnityHost.RegisterBundledScene("LightningLink", () => { });
			UnityHost.Build(() =>
			{
				new GameObject("Storage").AddComponent<Storage>();
				new GameObject("UserController").AddComponent<UserController>();
				new GameObject("EconomyController").AddComponent<EconomyController>();
				new GameObject("Dispatcher").AddComponent<Dispatcher>();
				var audio = new GameObject("AudioManager").AddComponent<AudioManager>();
				audio.m_AudioMgr = audio.gameObject.AddComponent<AudioSource>();
				var scenes = new GameObject("SceneManager").AddComponent<Assets.Casino.Scripts.Global.SceneManager>();
				scenes.ClickButtonSound = scenes.gameObject.AddComponent<AudioSource>();
				new GameObject("PomeloConnector").AddComponent<PomeloConnector>();

				var boxes = new GameObject("MessageboxManager").AddComponent<MessageboxManager>();
				boxes.connectToServerManager = Child<ConnectToServerManager>(boxes.gameObject);
				boxes.connectToServerManager.ErrorMessage = Child<Text>(boxes.connectToServerManager.gameObject);
				boxes.connectToServerManager.Loading = Child<Image>(boxes.connectToServerManager.gameObject);
				boxes.connectToServerManager.gameObject.SetActive(false);
				boxes.generalErrorManager = Child<GeneralErrorManager>(boxes.gameObject);
				boxes.generalErrorManager.ErrorMessage = Child<Text>(boxes.generalErrorManager.gameObject);
				boxes.generalErrorManager.Mask = Child<Image>(boxes.gameObject).gameObject;
				boxes.generalErrorManager.gameObject.SetActive(false);
			});
			UnityHost.Step();
			UnityHost.Step();
		}

		public static T Child<T>(GameObject parent) where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			go.transform.SetParent(parent.transform);
			return go.AddComponent<T>();
		}

		/// <summary>Runs the action inside a frame, where game code runs.</summary>
		public static void InFrame(Action action)
		{
			Dispatcher.Instance.Invoke(action);
			UnityHost.Step();
		}
	}
}
