/*
 * Drives a slot machine screen. On Awake it looks up its buttons, labels, panels and optional
 * managers by fixed scene paths and wires their clicks. After that it keeps the bet, the pay table
 * display, the spin-button look and timed sound effects. The bet is a zero-based betIndex into the
 * economy's bet tiers: PlusBet and MinusBet move it, and SetBet turns it into totalBet and a
 * per-lane bet, then pushes the result to the label, jackpot and tournament. Spinning itself lives
 * in the empty virtual hooks DoSpin, DoRespin and InitIdle, which the state classes call, while
 * StopAutoSpin forwards to GetCurState(). Looping sounds started by PlaySoundWhileTime are
 * recorded in DelaySounds so that the stop methods can end them early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;

using Assets.Casino.SlotScripts.Common;

public class SlotMachine : SlotMachineStateManager
{
	/// <summary>
	/// Every EconomyController lookup here uses SlotID (bet tiers, bets, jackpot economy, challenge
	/// flag), so it must match an economy entry.
	/// </summary>
	public string SlotID = "LightningLink";

	// Prefab
	public GameObject cellItemPrefab;

	// Buttons Components
	protected Button SpinButton;
	protected Button AutoSpinButton;
	protected Button BuyCreditButton;
	protected Button BetUpButton;
	protected Button BetDownButton;
	protected Button BetInfoButton;
	protected Button BetInfoCloseButton;

	protected IJackPotManager jackpotManager;
	protected TournamentManager tournamentManager;
	protected ChallengeManager challengeManager;
	protected PlayTableManager playtableManager;
	protected Transform PanelLeftTop;
	protected Transform PanelRightBottom;
	protected GameObject winPopupbox;
	protected Text betLabel;
	protected Text winLabel;
	protected Text winPopupLabel;
	protected Transform infoPanel;   //PopupCanvas/InfoPanel
	protected FallDownImageEffect FallDownCoinEffect;

	// Sound Clip
	public AudioClip SpinSoundClip;
	public AudioClip StopSoundClip;
	public AudioClip BetUpSoundClip;
	public AudioClip BetDownSoundClip;
	public AudioClip BuyCreditSoundClip;

	/// <summary>
	/// Zero-based position in the slot's bet tiers, while economy calls receive betIndex + 1.
	/// PlusBet and MinusBet keep it between 0 and betTier.Count - 1.
	/// </summary>
	protected int betIndex = 0;
	/// <summary>
	/// Per-lane bet, set to totalBet / lanes with integer division: with 40 lanes, 1000 gives 25
	/// and 30 gives 0.
	/// </summary>
	protected long bet = 1;
	protected long totalBet = 100;
	protected int lanes = 40;


	/// <summary>
	/// Ties a looping clip to the coroutine that will stop it and to the clip to play once it ends,
	/// so an early stop can cancel the timer and still play the end sound.
	/// </summary>
	protected struct DelaySoundData
	{
		public System.Collections.IEnumerator CoroutineHandler;
		public AudioClip PlayingSound;
		public AudioClip EndSound;
	}

	// Sound Management (should separate from SlotMachine class)
	protected IList<DelaySoundData> DelaySounds = new List<DelaySoundData>();

	/// <summary>
	/// Waits dTime seconds of scaled time, then calls callback; it only runs once passed to
	/// StartCoroutine. The overloads below do the same but hand back the values they captured.
	/// </summary>
	public IEnumerator DelayAction(float dTime, System.Action callback)
	{
		yield return new WaitForSeconds(dTime);
		callback();
	}

	public IEnumerator DelayAction(float dTime, long num, System.Action<long> callback)
	{
		yield return new WaitForSeconds(dTime);
		callback(num);
	}

	public IEnumerator DelayAction(float dTime, int wheelIdx, int row, System.Action<int, int> callBack) {
		yield return new WaitForSeconds(dTime);
		callBack(wheelIdx, row);
	}

	public IEnumerator DelayAction(float dTime, bool bFirstTime, Action<bool> callback)
	{
		yield return new WaitForSeconds(dTime);
		callback(bFirstTime);
	}


	public void StartDelayAction(float fTime, Action callback)
	{
		StartCoroutine(DelayAction(fTime, callback));
	}

	/// <summary>
	/// Calls one callback per step with a dTime pause between steps: callback1 while count is above
	/// 1, callback2 once as count reaches 1, callback3 on the last step. With count 3 it runs
	/// callback1(3), wait, callback1(2), callback2(1), wait, callback3(1), end. A starting count of
	/// 1 or less runs only callback3 and ends without waiting.
	/// </summary>
	protected IEnumerator RepeatAction(float dTime, int count, System.Action<int> callback1,
		System.Action<int> callback2, System.Action<int> callback3)
	{
		while (true) {
			if (count > 1) {
				callback1(count);
			} else {
				callback3(count);
			}

			count -= 1;

			if (count <= 0) {
				break;
			}

			if(count == 1) {
				callback2(count);
			}

			yield return new WaitForSeconds(dTime);
		}
	}



	/// <summary>
	/// Default per-line stop hook, which only logs the index it is given.
	/// </summary>
	public virtual void OnLineStopped(int lineIdx)
	{
		Debug.Log("OnLine:[" + lineIdx + "]Stopped");
	}

	/// <summary>
	/// The idle state reads this each frame to time a hold toward auto spin; StopAutoSpin clears
	/// it.
	/// </summary>
	[HideInInspector]
	public bool bSpinButtonPressed = false;

	/// <summary>
	/// The idle state copies this value when constructed, so changing it later does not reach an
	/// existing idle state.
	/// </summary>
	public float HoldToAutoSpinTime = 0.5f;

	protected Transform canvasTrans;
	protected Transform botTrans;
	protected Transform popupCanvas;

	public virtual void Awake()
	{
		InitBotData();
	}

	/// <summary>
	/// Canvas, PopupCanvas, the Bot children and WinCoinEffect are required: if one is missing, the
	/// lookup chain hits null and throws here. The tournament, jackpot, challenge, pay table
	/// manager and win popup are optional and stay null when absent, which later methods check.
	/// </summary>
	protected virtual void InitBotData()
    {
		canvasTrans = GameObject.Find("Canvas").transform;
		botTrans = canvasTrans.Find("Bot").transform;
		popupCanvas = GameObject.Find("PopupCanvas").transform;

		SpinButton = botTrans.Find("BtnSpin").GetComponent<Button>();
		// Spin buttons get pointer-down and pointer-up hooks rather than onClick, so press and
		// release reach OnSpinButtonPressed and OnSpinButtonReleased separately.
		AddPointerEventToSpinButton(SpinButton);
		
		AutoSpinButton = botTrans.Find("BtnAutoSpin").GetComponent<Button>();
		AddPointerEventToSpinButton(AutoSpinButton);

		BuyCreditButton = botTrans.Find("BuyCreditBtn").GetComponent<Button>();
		BuyCreditButton.onClick.AddListener(BuyCredit);

		BetUpButton = botTrans.Find("BetPlusBtn").GetComponent<Button>();
		BetUpButton.onClick.AddListener(PlusBet);

		BetDownButton = botTrans.Find("BetMinusBtn").GetComponent<Button>();
		BetDownButton.onClick.AddListener(MinusBet);
		BetInfoButton = botTrans.Find("BetInfoBtn").GetComponent<Button>();
		BetInfoButton.onClick.AddListener(ReadyPayTable);
		BetInfoCloseButton = popupCanvas.Find("InfoPanel/Window/BtnClose").GetComponent<Button>();
		BetInfoCloseButton.onClick.AddListener(ClosePayTable);

		// Find TournamentManager
		Transform  tournamentTrans = canvasTrans.Find("Tournamnent");
		if (tournamentTrans != null) {
			tournamentManager = tournamentTrans.GetComponent<TournamentManager>();
		}

		// Find JackpotManager
		Transform jackpotTrans = canvasTrans.Find ("JackPotPanel");
		if (jackpotTrans != null) {
			jackpotManager = jackpotTrans.GetComponent<IJackPotManager> ();
		}

		Transform challengeTrans = canvasTrans.Find ("challenge");
		if (challengeTrans != null) {
			Debug.Log ("Find challenge!");
			challengeManager = challengeTrans.GetComponent<ChallengeManager> ();
		}

		// Find playTableManager
		Transform playTableTrans = popupCanvas.Find ("InfoPanel");
		if (playTableTrans != null) {
			Debug.Log ("Find playTable!");
			playtableManager = playTableTrans.GetComponent<PlayTableManager> ();
		}
	

		FallDownCoinEffect = canvasTrans.Find ("WinCoinEffect").GetComponent<FallDownImageEffect> ();

		// These two panels are searched under this object's own transform, not under the canvas.
		PanelLeftTop = transform.Find("PanelTopLeft").GetComponent<RectTransform>();
		PanelRightBottom = transform.Find("PanelRightBottom").GetComponent<RectTransform>();
		betLabel = botTrans.Find("BetBox/BetText").GetComponent<Text>();
		winLabel = botTrans.Find("WinBox/WinText").GetComponent<Text>();

		Transform temp = botTrans.Find("WinBoxPopUp");
		if (temp != null) {
			winPopupbox = temp.gameObject;
			winPopupLabel = botTrans.Find("WinBoxPopUp/WinPopupText").GetComponent<Text> ();
		}

		infoPanel = GameObject.Find ("PopupCanvas").transform.Find ("InfoPanel").GetComponent<Transform>();
	}

	/// <summary>
	/// The button must already carry an EventTrigger, or adding entries throws. Each call appends
	/// new entries, so wiring one button twice fires its hooks twice.
	/// </summary>
	private void AddPointerEventToSpinButton(Button button)
	{
		EventTrigger spinButtonEventTrigger = button.GetComponent<EventTrigger>();

		// PointerDown
		EventTrigger.Entry pointerDown = new EventTrigger.Entry();
		pointerDown.eventID = EventTriggerType.PointerDown;
		pointerDown.callback = new EventTrigger.TriggerEvent();

		pointerDown.callback.AddListener((pointData) =>
		{
			this.OnSpinButtonPressed();
		});
		spinButtonEventTrigger.triggers.Add(pointerDown);

		// PointerUp
		EventTrigger.Entry pointerUp = new EventTrigger.Entry();
		pointerUp.eventID = EventTriggerType.PointerUp;
		pointerUp.callback = new EventTrigger.TriggerEvent();

		pointerUp.callback.AddListener((pointData) =>
		{
			this.OnSpinButtonReleased();
		});
		spinButtonEventTrigger.triggers.Add(pointerUp);
	}


	public void BuyCredit()
	{
		AudioManager.Instance.PlaySoundEffect(BuyCreditSoundClip, false);
		PlayerDataManager.Instance.OnClickBuyButton ();
		// Ends any running auto spin through the current state after handing the purchase to
		// PlayerDataManager.
		StopAutoSpin();
	}

	public void MinusBet()
	{
		// At the lowest tier it returns with no change and no sound.
		if (betIndex < 1) {
			return;
		}

		betIndex -= 1;

		SetBet();
		AudioManager.Instance.PlaySoundEffect(BetDownSoundClip, false);
	}

	public void StopAutoSpin()
	{
		// Clearing the hold flag stops the idle state from counting toward auto spin; the current
		// state then reacts, with auto spin states setting a stop flag and the others only
		// logging.
		this.bSpinButtonPressed = false;
		GetCurState().StopAutoSpin();
	}

	public void PlusBet()
	{
		// Stops once betIndex reaches betTier.Count - 1. With 5 tiers, at index 3 the test 3 < 3
		// fails, so it moves to 4; at index 4, 3 < 4 returns.
		if (Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(this.SlotID).betTier.Count - 2 < betIndex) {
			return;
		}
		betIndex += 1;

		SetBet();
		AudioManager.Instance.PlaySoundEffect(BetUpSoundClip, false);

	}

	/// <summary>
	/// Shows the total with thousands grouping, so 1234567 appears as "1,234,567" under a comma
	/// culture. The jackpot always gets the new total when present, but the tournament gets it only
	/// when the slot's economy has challenges turned off.
	/// </summary>
	public virtual void SetBet() {
		totalBet = Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(this.SlotID).GetBet(betIndex + 1);
		bet = totalBet / lanes;
		betLabel.text = totalBet.ToString("#,##0");
		if (jackpotManager != null)
			jackpotManager.UpdateBet (totalBet);
		if (!Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(this.SlotID).enableChallenge && this.tournamentManager != null)
			this.tournamentManager.UpdateBet (totalBet);
	}

	/// <summary>
	/// Gives the jackpot manager this slot's economy before its first bet update; it does nothing
	/// without a jackpot panel.
	/// </summary>
	protected void InitJackpotManager(long totalBet) {
		if (jackpotManager != null) {
			Debug.Log("Slot ID:" + this.SlotID + " Jackpot manager is:" + this.jackpotManager);
			jackpotManager.SetEconomy(Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(this.SlotID));
			jackpotManager.UpdateBet(totalBet);
		}
	}

	/// <summary>
	/// Picks the starting tier from the player's chips. The returned Key is one-based, so
	/// subtracting one matches the betIndex + 1 used by SetBet. Unlike SetBet, it does not notify
	/// the jackpot or tournament.
	/// </summary>
	protected virtual void InitBet() {
		var equlation = Assets.Casino.Scripts.Controller.EconomyController.Instance.GetBetTier(this.SlotID, Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips);
		totalBet = equlation.Value;
		betIndex = equlation.Key - 1;
		bet = totalBet / lanes;
		betLabel.text = totalBet.ToString("#,##0");
	}

	public void ReadyPayTable() {
		if (playtableManager != null) {
			playtableManager.OpenPlayTable (SlotID);
		} else {
			// Without a pay table manager, the InfoPanel is shown and moved to its parent's
			// origin.
			infoPanel.gameObject.SetActive (true);
			infoPanel.localPosition = Vector3.zero;
		}
	}

	public void ClosePayTable() {
		if (playtableManager != null) {
			playtableManager.Close ();

		} else {
			// Moves the panel 800 units up before hiding it, undoing the placement made by
			// ReadyPayTable.
			infoPanel.localPosition = Vector3.up * 800;
			infoPanel.gameObject.SetActive (false);
		}
	}


	/* List<List<string>> to string[,] */
	protected string[,] GetMatrixFrom(List<List<string>> inMatrix)
	{
		// The output size is fixed, so cells the input does not reach stay null, and any input row
		// or cell beyond these bounds throws. Names are lowercased as they are copied.
		string[,] outMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

		for (int row = 0; row < inMatrix.Count; row++)
		{
			List<string> curRow = inMatrix[row];
			for (int col = 0; col < curRow.Count; col++) {
				string imgName = curRow[col];

				imgName = imgName.ToLower();
				outMatrix[row, col] = imgName;
			}
		}

		return outMatrix;
	}

	protected virtual void SetResultMatrix(List<List<string>> inMatrix)
	{
		Globals.Instance.SetResultMatrix(GetMatrixFrom(inMatrix));
	}

	public enum SpinButtonStateType
	{
		SBST_NORMAL,
		SBST_AUTOSPIN,
		SBST_DISABLE,
	}

	/// <summary>
	/// Empty hooks reached from the pointer entries added in AddPointerEventToSpinButton;
	/// subclasses override them.
	/// </summary>
	public virtual void OnSpinButtonPressed()
	{

	}

	public virtual void OnSpinButtonReleased()
	{

	}

	public void SetSpinButtonState(SpinButtonStateType sbst)
	{
		// NORMAL shows only the spin button and AUTOSPIN only the auto spin button, each
		// re-enabling just the button it shows. DISABLE makes both non-interactable but leaves
		// visibility as it was, so leaving it needs NORMAL or AUTOSPIN.
		switch (sbst)
		{
			// Normal Spin Button Mode
		case SpinButtonStateType.SBST_NORMAL:
			SpinButton.interactable = true;
			SpinButton.gameObject.SetActive(true);
			AutoSpinButton.gameObject.SetActive(false);
			break;
		case SpinButtonStateType.SBST_AUTOSPIN:
			AutoSpinButton.interactable = true;
			SpinButton.gameObject.SetActive(false);
			AutoSpinButton.gameObject.SetActive(true);
			break;
		case SpinButtonStateType.SBST_DISABLE:
			SpinButton.interactable = false;
			AutoSpinButton.interactable = false;
			break;
		}

		// Save cur spin button state
		CurSpinButtonState = sbst;
	}


	protected SpinButtonStateType CurSpinButtonState;

	/// <summary>
	/// The respin states read this when a spin ends to decide whether another respin follows.
	/// </summary>
	[HideInInspector]
	public bool bNeedRespin = false;

	public void SetBetUpButtonActive(bool enable)
	{
		// A disabled bet button is tinted grey and made non-interactable; enabling restores white
		// and interaction.
		if (!enable)
		{
			// DarkColor
			BetUpButton.GetComponent<Image>().color = Color.grey;
			BetUpButton.interactable = false;
		}
		else
		{
			// BrightNormalColor
			BetUpButton.GetComponent<Image>().color = Color.white;
			BetUpButton.interactable = true;
		}
	}

	public void SetBetDownButtonActive(bool enable)
	{
		if (!enable)
		{
			// DarkColor
			BetDownButton.GetComponent<Image>().color = Color.grey;
			BetDownButton.interactable = false;
		}
		else
		{
			// BrightNormalColor
			BetDownButton.GetComponent<Image>().color = Color.white;
			BetDownButton.interactable = true;
		}
	}

	/// <summary>
	/// Starts at 0, so the first PlaySpinSound plays clip 1, or clip 0 when the array holds one
	/// clip.
	/// </summary>
	protected int nCurSpinSoundIndex = 0;
	public AudioClip[] SpinSoundClipArray;

	public AudioClip[] RollingSoundClipArray;

	/// <summary>
	/// Stops the current clip and loops the next one, wrapping around: with 3 clips, index 2 moves
	/// to 0. An empty array fails the range check (0 &gt;= 0), so nothing plays.
	/// </summary>
	public void PlaySpinSound()
	{
		if (nCurSpinSoundIndex < 0 || nCurSpinSoundIndex >= SpinSoundClipArray.Length) {
			return;
		}

		// Stop Cur Spin Sound
		AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);

		// Play Next Spin Sound
		nCurSpinSoundIndex = (nCurSpinSoundIndex + 1) % SpinSoundClipArray.Length;
		AudioManager.Instance.PlaySoundEffect(SpinSoundClipArray[nCurSpinSoundIndex], true);
	}

	public void StopSpinSound()
	{
		if (nCurSpinSoundIndex < 0 || nCurSpinSoundIndex >= SpinSoundClipArray.Length) {
			return;
		}

		// Stop Cur Spin Sound
		AudioManager.Instance.StopSoundEffect(SpinSoundClipArray[nCurSpinSoundIndex]);
	}

	/// <summary>
	/// Loops audio for fTime seconds, after which the coroutine stops it and plays endSound once. A
	/// zero or negative fTime plays nothing, and a null audio is not started. The entry goes into
	/// DelaySounds so that StopDelaySound or StopAllDelaySound can cancel the timer early.
	/// </summary>
	public void PlaySoundWhileTime(AudioClip audio, float fTime, AudioClip endSound)
	{
		if (fTime <= 0) {
			return;
		}

		DelaySoundData newItem = new DelaySoundData();
		newItem.PlayingSound = audio;
		newItem.EndSound = endSound;

		if (audio) {
			AudioManager.Instance.PlaySoundEffect(audio, true);
		}

		newItem.CoroutineHandler = DelayAction(fTime, () =>
		{
			Debug.Log("Stop After:" + fTime);
			AudioManager.Instance.StopSoundEffect(audio);

			if (endSound) {
				AudioManager.Instance.PlaySoundEffect(endSound, false);
			}
		});
		StartCoroutine(newItem.CoroutineHandler);
		DelaySounds.Add(newItem);
	}

	/// <summary>
	/// Takes the first recorded sound whose clip name matches and that is still playing. It stops
	/// that sound's timer so the delayed stop never fires, stops the loop, plays the end sound and
	/// removes the entry. It does nothing for a null clip or when no match is playing.
	/// </summary>
	public void StopDelaySound(AudioClip audio)
	{
		if (audio == null) {
			return;
		}

		for (var i = 0; i < DelaySounds.Count; i++) {
			if (DelaySounds[i].PlayingSound != null && DelaySounds[i].PlayingSound.name == audio.name && AudioManager.Instance.IsPlaying(audio)) {
				if (DelaySounds[i].CoroutineHandler != null) {
					StopCoroutine(DelaySounds[i].CoroutineHandler);
				}

				AudioManager.Instance.StopSoundEffect(audio);
				AudioManager.Instance.PlaySoundEffect(DelaySounds[i].EndSound, false);
				DelaySounds.Remove(DelaySounds[i]);
				return;
			}
		}
	}

	// search current sounds and stop

	public void StopAllDelaySound()
	{
		// Handles only the first recorded sound still playing, in list order, stopping its timer
		// and loop, playing its end sound and removing it, then returns.
		for (var i = 0; i < DelaySounds.Count; i++) {
			var item = DelaySounds[i];

			if (DelaySounds[i].PlayingSound != null && AudioManager.Instance.IsPlaying(DelaySounds[i].PlayingSound)) {
				if (DelaySounds[i].CoroutineHandler != null) {
					StopCoroutine(DelaySounds[i].CoroutineHandler);
				}

				AudioManager.Instance.StopSoundEffect(DelaySounds[i].PlayingSound);
				AudioManager.Instance.PlaySoundEffect(DelaySounds[i].EndSound, false);
				DelaySounds.Remove(DelaySounds[i]);
				return;
			}
		}
	}

	public void StopAllRollingSounds()
	{
		// Only rolling clips started by PlaySoundWhileTime and still playing are affected, since
		// each goes through StopDelaySound.
		foreach (AudioClip a in RollingSoundClipArray) {
			StopDelaySound(a);
		}
	}

	/// <summary>
	/// The SpinOnce, AutoSpin and Respin states call DoSpin, the respin states call DoRespin, and
	/// the idle and auto states call InitIdle.
	/// </summary>
	public virtual void DoSpin()
	{

	}

	public virtual void DoRespin()
	{

	}

	public virtual void InitIdle()
	{

	}
}
