/*
 * Runs one slot machine: it builds the reels, sends a spin request to the server, and keeps the
 * reels rolling until the reply has arrived and a stop has been asked for. It then stops the reels
 * one after another and plays the results from the reply in order: line wins, then free spins (a
 * big wheel replaces the middle reels), then ball-drop respins with lightning payouts, and finally
 * the win count-up and the user-data update. The stages hand off through coroutine delays and
 * Timer callbacks. They share CurSpin, spinResponse, CurWinNumber and CurCost. CurSpinState
 * decides what a press of the spin button does at each stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using DG.Tweening;
using SimpleJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using StarUtil;

public class LightningLink2 : SlotMachine
{
	/// <summary>
	/// Spin() branches on this value. Idle starts a spin, rolling forces an early stop, and
	/// SST_BEGINSHOWEFFECT skips the pending effect timer. Update counts roll time only in
	/// SST_ROLLING and allows Escape only in SST_IDLE.
	/// </summary>
	private enum SpinStateType
	{
		SST_IDLE,
		SST_ROLLING,
		SST_SHOWRESULTROLLING,
		SST_BEGINSHOWEFFECT,
		SST_SHOWEFFCTEND
	};

	/// <summary>
	/// Indexes into RollingSoundClipArray. Each looping clip is followed by its terminator clip,
	/// and ShowWinEffectsByWinNumber picks one start/terminator pair per win band.
	/// </summary>
	private enum RollingSoundType
	{
		RST_ROLLING1,
		RST_ROLLING1TERMINATOR,
		RST_ROLLING2,
		RST_ROLLING2TERMINATOR,
		RST_ROLLING3,
		RST_ROLLING3TERMINATOR,
		RST_NUM,
	};

	/// <summary>
	/// Bands of total win divided by cost, chosen by GetWinTypeBy. The values also index
	/// WinSoundPlayTime, and WT_MAXNUM sizes that array.
	/// </summary>
	private enum WinType
	{
		WT_NOWIN,
		WT_LE_1X,
		WT_1X_2X,
		WT_2X_4X,
		WT_4X_5X,
		WT_5X_6X,
		WT_6X_9X,
		WT_9X_12X,
		WT_12X_15X,
		WT_15X_MORE,
		WT_MAXNUM,
	};

	/// <summary>
	/// Produced from a ball's label string by GetJackpotTypeByNumberStr. HighlightJackpot uses it
	/// to pick which jackpot panel to punch.
	/// </summary>
	private enum JackpotType
	{
		JT_NONE,
		JT_MINI,
		JT_MINOR,
		JT_MAJOR,
		JT_GRAND,
	};

	public AudioClip[] BonusSoundClipArray;
	public AudioClip ReelAnticipationSoundClip;
	public AudioClip FeatureBellSoundClip;
	public AudioClip[] LightningSoundClipArray;
	public AudioClip BigWinSoundClip;
	public AudioClip FreespinBGSound;
	public AudioClip LightningTransitionSC;
	public AudioClip RespinStartSC;
	public AudioClip RespinBallStopSC;
	/// <summary>
	/// Escalating scatter sounds. OnWheelEnd plays element 0, 1 or 2 depending on which reel
	/// stopped and how many free-spin symbols came before. OnBigWheelEnd always uses element 2.
	/// </summary>
	public AudioClip[] ScatterSCArray;
	public AudioClip ResetToThreeSC;
	public Gradient LineColorGradient;
	public bool isAuto;

	private Transform[] lines;
	/// <summary>
	/// One wheel per reel column, indexed by wheel number and built in InitArena. Cells inside a
	/// wheel are reached with GetTileByIndex(row).
	/// </summary>
	private SlotWheel_LightningLink2[] lineList;

	/// <summary>
	/// Set to GameDefines.MaxLineNum in InitArena. It counts wheels (reel columns), and every
	/// per-wheel loop here runs to it.
	/// </summary>
	[HideInInspector]
	public int totalLine = 0;

	/// <summary>
	/// Tiles created per wheel, from GameDefines.MaxCellsPerLine.
	/// </summary>
	private int totalCell = 0;
	/// <summary>
	/// Set true only inside the server reply callback and cleared at the start of Spin.
	/// InfiniteRoll keeps rolling until both this and bStopSpinWhenRoll are true.
	/// </summary>
	private bool bGetResult = false;
	/// <summary>
	/// Set by StartToStopRolling, either from Update after NormalAutoStopTime or from a second spin
	/// press. It is cleared again in OnShowEffectEnd.
	/// </summary>
	private bool bStopSpinWhenRoll = false;
	/// <summary>
	/// Copied from the reply's win band. OnSpinEnd adds half a second of result display when it is
	/// set.
	/// </summary>
	private bool bWinGame = false;
	/// <summary>
	/// When set from the reply, ShowWinEffectsByWinNumber hides the normal popup and hands WinChips
	/// to jackpotManager.
	/// </summary>
	private bool bWinProgressive = false;

	/// <summary>
	/// Set when the player presses spin while rolling. Outside free spins it makes DoExpectWinRoll
	/// stop all wheels together instead of staggered.
	/// </summary>
	[HideInInspector]
	public bool bIsForceToStop = false;

	private Coroutine RollCoroutine = null;
	/// <summary>
	/// Holds the delay that leads from OnSpinEnd to OnShowEffectEnd. InitIdle drops the reference
	/// when the machine returns to idle.
	/// </summary>
	private Coroutine DelayShowEffectCoroutine = null;

	[HideInInspector]
	public bool bNeedWheelTwoExpectWin = false;

	[HideInInspector]
	public bool bNeedWheelThreeExpectWin = false;
	[HideInInspector]
	public bool bNeedPlayBonus2 = false;
	[HideInInspector]
	public bool bNeedPlayBonus3 = false;

	/// <summary>
	/// Handle to the endless ShowWinLineHighlight loop. The loop never ends on its own, so
	/// ClearHighlightResult must stop it through this handle.
	/// </summary>
	private Coroutine WinLinesHighlightCoroutine = null;

	/// <summary>
	/// RunLightningLink resets this to 0 before each request and sets it to the reply's fchips. The
	/// big-win wheel, the jackpot display and the balance update in ShowSpinResult all read it.
	/// </summary>
	private long WinChips = 150L;
	/// <summary>
	/// Length of the flash that shows all win lines at once. ShowWinLines adds showPerItemTime per
	/// line outside auto spin, so 3 lines give 0.5 + 3 × 0.3 = 1.4 s.
	/// </summary>
	private float showAllLinesTime = 0.5f;
	private float showPerItemTime = 0.3f;
	/// <summary>
	/// Update asks the reels to stop once they have rolled this long and a result is in.
	/// </summary>
	private float NormalAutoStopTime = 1f;
	/// <summary>
	/// Seconds without a reply before Update shows the connection error. The counter then restarts,
	/// so the error repeats every 30 s while waiting.
	/// </summary>
	private float MaxWaitStopTime = 30f;
	private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
	private SpinStateType CurSpinState = SpinStateType.SST_IDLE;
	/// <summary>
	/// Roll time counted by Update while in SST_ROLLING. It is reset on each automatic stop request
	/// and in OnShowEffectEnd.
	/// </summary>
	private float fCurRollTime = 0f;

	public IList<HighlightLine> highlightLines = new List<HighlightLine>();
	public IList<VectorLine> winLines = new List<VectorLine>();

	public float lineWidth = 4f;
	/// <summary>
	/// Overwritten in InitArena with the gap that spreads the wheels evenly across the panel.
	/// </summary>
	private float LineSepratorSpace = 0.2f;

	private WinType CurWinType;
	/// <summary>
	/// Seconds of count-up and rolling sound per WinType, filled in Start. The same value is
	/// returned as the stage's show time.
	/// </summary>
	private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
	private ImageAnimator RespinEffect;
	private Text RespinNumText;
	private GameObject RespinLineGroup;
	private TextMeshProUGUI FreespinMsgTextPro;
	private GameObject LightingObj;
	/// <summary>
	/// Start and end of the last lightning bolt, stored by LightningTo and drawn as a line in
	/// Update.
	/// </summary>
	private Vector3 lightningStartPos;
	private Vector3 lightningEndPos;
	private ImageAnimator lightingAnim;
	private GameObject FreespinCountGroup;
	private Text FreespinCount;
	private Image FreespinBG;
	private GameObject RespinWinBox;
	private Text RespinWinNumberText;

	// Jack pot
	private Text MiniNumberText;

	private Text MinorNumberText;
	private Text MajorNumberText;
	private Text MegaNumberText;

	private ImageAnimator[] LightningTransAnimGroup;
	private JsonObject spinResultData;
	private LLSpinResponse spinResponse;
	/// <summary>
	/// Index into spinResponse.freeSpins. OnOnceFreeSpinEnd advances it, and StartFreespin ends
	/// free spins when it passes the list.
	/// </summary>
	private int CurFreespinIndex;
	/// <summary>
	/// Free spins awarded so far, including retriggers. It is shown as the denominator of the spin
	/// counter.
	/// </summary>
	private int CurFreespinTotalCount;
	/// <summary>
	/// Chooses the base-game or free-spin branch in CheckFreespinAndRespin, and whether OnRespinEnd
	/// continues free spins or ends the spin.
	/// </summary>
	private bool isInFreespin;
	private int CurRespinIndex;
	/// <summary>
	/// Respin steps of the current spin. CurRespinIndex walks through them in RespinOnce.
	/// </summary>
	private List<LLSpinRespin> CurRespins;
	/// <summary>
	/// Respins shown as remaining. It is reset to 3 on trigger and on each step whose count is
	/// above 0, and is decremented every step.
	/// </summary>
	private int CurRespinCount;
	/// <summary>
	/// The spin result now on screen: the first spin, then each free spin in turn. Every result
	/// stage reads its matrices and wins.
	/// </summary>
	private LLSpin CurSpin;
	private long MiniNumber;
	private long MinorNumber;
	private long MajorNumber;
	private long MegaNumber;
	/// <summary>
	/// Sum of lightning payouts during one respin end. It is rebuilt from 0 on every
	/// ShowRespinLightingEffect.
	/// </summary>
	private long RespinWinNumber;
	/// <summary>
	/// Running total of everything won this spin. The win label always counts up to this, so
	/// callers add to it before showing effects.
	/// </summary>
	private long CurWinNumber;
	/// <summary>
	/// Spin cost from the reply. It is the divisor for every win ratio, and StartRoll resets it to
	/// 0 until the reply arrives.
	/// </summary>
	private long CurCost;
	/// <summary>
	/// Free-spin symbols seen so far among stopped reels of the current roll. It controls which
	/// scatter sound plays.
	/// </summary>
	private int CurHitBonusNum;

	/// <summary>
	/// Most recent stage timer. Spin() in SST_BEGINSHOWEFFECT completes it early, so its callback
	/// runs the next stage at once.
	/// </summary>
	private Timer _showWinEffectTimer;

	public bool NeedPlayBounus2 { get => bNeedPlayBonus2; set => bNeedPlayBonus2 = value; }
	public bool NeedPlayBounus3 { get => bNeedPlayBonus3; set => bNeedPlayBonus3 = value; }

	/// <summary>
	/// Big wheel shown in place of wheels 1 to 3 during free spins. Its result cell is taken from
	/// result column 1, cell 0.
	/// </summary>
	private BigSlotWheel BigSW;

	/// <summary>
	/// Looks up the machine's UI by hierarchy path under canvasTrans, and the free-spin texts under
	/// a separate root object named FreespinCanvas. Transform.Find returns null for a renamed path,
	/// so GetComponent on it would then throw.
	/// </summary>
	protected override void InitBotData()
	{
		base.InitBotData();
		RespinEffect = canvasTrans.Find("SlotBG/MachineFront/RespinRemaining/RespinEffect").GetComponent<ImageAnimator>();
		RespinNumText = canvasTrans.Find("SlotBG/MachineFront/RespinRemaining/RespinBG/RespinNum").GetComponent<Text>();
		RespinLineGroup = canvasTrans.Find("SlotBG/MachineFront/RespinLine").gameObject;
		LightingObj = canvasTrans.Find("SlotBG/MachineFront/Lighting").gameObject;
		lightingAnim = canvasTrans.Find("SlotBG/MachineFront/Lighting/LightingAnim")
			.GetComponent<ImageAnimator>();
		FreespinBG = canvasTrans.Find("SlotBG/FreespinBG").GetComponent<Image>();
		RespinWinBox = canvasTrans.Find("SlotBG/MachineFront/RespinWinBoxPopUp").gameObject;
		RespinWinNumberText = canvasTrans.Find("SlotBG/MachineFront/RespinWinBoxPopUp/WinPopupText")
			.GetComponent<Text>();
		MiniNumberText = canvasTrans.Find("SlotBG/MachineFront/Mini/MiniNumber").GetComponent<Text>();
		MinorNumberText = canvasTrans.Find("SlotBG/MachineFront/Minor/MinorNumber").GetComponent<Text>();
		MajorNumberText = canvasTrans.Find("SlotBG/MachineFront/Major/MajorNumber").GetComponent<Text>();
		MegaNumberText = canvasTrans.Find("SlotBG/MachineFront/MegaJackpot/MegaJackpotNumber")
			.GetComponent<Text>();
		// The two transition animations that StartRespin plays two seconds apart.
		LightningTransAnimGroup = new ImageAnimator[2];
		LightningTransAnimGroup[0] = canvasTrans
			.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim1")
			.GetComponent<ImageAnimator>();
		LightningTransAnimGroup[1] = canvasTrans
			.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim2")
			.GetComponent<ImageAnimator>();
		Transform trans = GameObject.Find("FreespinCanvas").transform;
		FreespinMsgTextPro = trans.Find("FreespinMsg").GetComponent<TextMeshProUGUI>();
		FreespinCountGroup = trans.Find("FreespinCountBG").gameObject;
		FreespinCount = trans.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();
		BigSW = canvasTrans.Find("SlotBG/MachineFront/BigSlotWheel").GetComponent<BigSlotWheel>();
	}

	/// <summary>
	/// Sets up the player bar, state machine, slot globals, labels and reels, then fills the
	/// win-sound durations. After that it shows either the tournament or the challenge panel,
	/// depending on the slot economy.
	/// </summary>
	private void Start()
	{
		PlayerDataManager.Instance.gameObject.SetActive(true);
		PlayerDataManager.Instance.InitPlayerBar();
		InitStates();
		InitSlotType();
		infoPanel.gameObject.SetActive(false);
		ClosePayTable();
		InitLabels();
		InitArena();
		// Example: a win of 10× cost falls in WT_9X_12X, so the count-up and rolling sound last 12
		// s and the stage waits 12 s.
		WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0;
		WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1;
		WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1;
		WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4;
		WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5;
		WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8;
		WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10;
		WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12;
		WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15;
		WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21;

		var slotEconomy = EconomyController.Instance.GetSlotEconomy(SlotID);
		// With challenges disabled, the tournament is shown and started with the current total
		// bet. Otherwise the tournament is hidden and the challenge is started.
		if (slotEconomy.enableChallenge == false)
		{
			if (challengeManager != null)
			{
				challengeManager.gameObject.SetActive(false);
			}


			tournamentManager.gameObject.SetActive(true);
			tournamentManager.InitTournament(SlotID, totalBet);
			tournamentManager.UpdateBet(totalBet);
		}
		else
		{
			if (tournamentManager != null)
			{
				tournamentManager.gameObject.SetActive(false);
			}

			challengeManager.InitChallenge(SlotID, false);
			challengeManager.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Selects the game type for SlotID and initialises the shared globals for it. The jackpot
	/// manager, if present, gets this slot's economy.
	/// </summary>
	private void InitSlotType()
	{
		GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
		Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
		Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
		if (jackpotManager != null) jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
	}

	/// <summary>
	/// Registers the three machine states, each bound to this class, and enters Idle. Spin presses
	/// and per-frame updates are then forwarded to whichever state is current.
	/// </summary>
	private void InitStates()
	{
		AddState(new SlotMachineStateIdle<LightningLink2>(this, "Idle"));
		AddState(new SlotMachineStateSpinOnce<LightningLink2>(this, "SpinOnce"));
		AddState(new SlotMachineStateAutoSpin<LightningLink2>(this, "AutoSpin"));
		GoToState("Idle");
		Debug.Log("Init State End");
	}

	/// <summary>
	/// After the base class changes the bet, the jackpot labels are rescaled to the new total bet.
	/// </summary>
	public override void SetBet()
	{
		base.SetBet();
		InitJackpotNumberByBet(totalBet);
	}

	/// <summary>
	/// Jackpot values are fixed multiples of the total bet. Example: a bet of 1,000 shows mini
	/// 5,000, minor 10,000, major 20,000 and grand 100,000.
	/// </summary>
	private void InitJackpotNumberByBet(long betNumber)
	{
		SetMiniNumber(betNumber * 5);
		SetMinorNumber(betNumber * 10);
		SetMajorNumber(betNumber * 20);
		SetGrandNumber(betNumber * 100);
	}

	/// <summary>
	/// Each jackpot setter stores the value and shows it with thousands separators.
	/// </summary>
	private void SetMiniNumber(long number)
	{
		MiniNumber = number;
		MiniNumberText.text = MiniNumber.ToString("#,##0");
	}

	private void SetMinorNumber(long number)
	{
		MinorNumber = number;
		MinorNumberText.text = MinorNumber.ToString("#,##0");
	}

	private void SetMajorNumber(long number)
	{
		MajorNumber = number;
		MajorNumberText.text = MajorNumber.ToString("#,##0");
	}

	private void SetGrandNumber(long number)
	{
		MegaNumber = number;
		MegaNumberText.text = MegaNumber.ToString("#,##0");
	}

	/// <summary>
	/// Picks the bet tier that fits the player's balance. The tier key is 1-based, hence betIndex =
	/// Key − 1. The per-lane bet is an integer division of the total by lanes.
	/// </summary>
	protected override void InitBet()
	{
		var betTier = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);
		totalBet = betTier.Value;
		betIndex = betTier.Key - 1;
		bet = totalBet / lanes;
		betLabel.text = totalBet.ToString("#,##0");
		InitJackpotNumberByBet(totalBet);
		if (jackpotManager != null) jackpotManager.UpdateBet(totalBet);
	}

	/// <summary>
	/// Counts winLabel up to val over time seconds rather than setting it at once.
	/// </summary>
	private void SetWin(long val, float time = 2f)
	{
		NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
	}

	private void SetCurSpinState(SpinStateType sst)
	{
		CurSpinState = sst;
	}

	/// <summary>
	/// Called when the machine returns to idle, so the next Spin() is treated as a new spin.
	/// </summary>
	public override void InitIdle()
	{
		SetCurSpinState(SpinStateType.SST_IDLE);
		DelayShowEffectCoroutine = null;
	}

	private void InitLabels()
	{
		InitBet();
		SetWin(0);
	}

	/// <summary>
	/// Creates each wheel as a "BaseNNN" object holding a "LineNNN" wheel with totalCell tiles.
	/// Wheels share the panel width with equal gaps: gap = (panel width − totalLine × tile width) /
	/// totalLine. Example: panel width 1000 and 5 wheels of width 180 give a gap of 20, so wheel
	/// 0's centre sits 100 from the left edge and wheel 1's sits 300.
	/// </summary>
	private void InitArena()
	{
		totalLine = GameDefines.MaxLineNum;
		totalCell = GameDefines.MaxCellsPerLine;
		lineList = new SlotWheel_LightningLink2[totalLine];
		var width = cellItemPrefab.GetComponent<SlotTile_LightningLink2>().ShapeWidth;
		var height = cellItemPrefab.GetComponent<SlotTile_LightningLink2>().ShapeHeight;
		var displayRectBottomPos = height / 2;
		LineSepratorSpace = (PanelRightBottom.localPosition.x - PanelLeftTop.localPosition.x - totalLine * width) / totalLine;

		for (var row = 0; row < totalLine; row++)
		{
			var newWheelBase = new GameObject();
			newWheelBase.name = "Base" + (row + 1).ToString("000");
			var baseRect = newWheelBase.AddComponent<RectTransform>();
			newWheelBase.transform.SetParent(transform);
			newWheelBase.transform.localScale = Vector3.one;
			var newLine = new GameObject();
			newLine.transform.parent = newWheelBase.transform;
			var wheelRect = newLine.AddComponent<RectTransform>();
			var curLine = newLine.AddComponent<SlotWheel_LightningLink2>();
			curLine.Index = row;
			var trans = newLine.transform;
			trans.SetParent(newWheelBase.transform);
			baseRect.localPosition = new Vector3(0, 0, 0);
			var xPos = PanelLeftTop.localPosition.x + row * (width + LineSepratorSpace) + width / 2 + LineSepratorSpace / 2;
			var yPos = displayRectBottomPos;
			trans.localPosition = new Vector3(xPos, yPos, 0);
			trans.localScale = Vector3.one;
			newLine.name = "Line" + (row + 1).ToString("000");
			curLine.Items = new SlotTile_LightningLink2[totalCell];

			for (var col = 0; col < totalCell; col++)
			{
				var newTile = Instantiate(cellItemPrefab);
				newTile.name = "Tile" + (col + 1).ToString("000");
				var tileTrans = newTile.transform;
				var tile = newTile.GetComponent<SlotTile_LightningLink2>();
				tile.slotMachine = this;
				tile.LineIdx = row;
				// Random.Range with int bounds excludes the upper bound, so each tile starts with
				// a random type in 0 to MaxCellTypeNum − 1.
				tile.SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % GameDefines.MaxCellTypeNum);
				curLine.Items[col] = tile;
				tile.idx = col;
				tileTrans.SetParent(trans);
				// Tile col sits at y = height/2 − col × height, so tile 0 is half a tile above the
				// wheel origin and each following tile is one tile lower.
				tileTrans.localPosition = Vector3.down * ((col) * height - displayRectBottomPos);
				tileTrans.localScale = Vector3.one;
				tileTrans.localRotation = Quaternion.identity;
				// Tiles report their own sub-wheel (ball) stops here. Each tile's move end also
				// goes to its wheel, which raises OnWheelEnd.
				tile.OnSubWheelMoveEnd = OnSubWheelEnd;
				tile.OnSubWheelMoveTimesLeft = OnSubWheelMoveTimesLeft;
				tile.OnTileMoveEnd = curLine.OnLastTileMoveEnd;
			}

			curLine.OnWheelMoveEnd = OnWheelEnd;
			curLine.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
			lineList[row] = curLine;
		}

		// The big wheel shares the stop-click handler but has its own end handler, because it
		// checks a single result tile.
		BigSW.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
		BigSW.OnWheelMoveEnd = OnBigWheelEnd;
	}

	/// <summary>
	/// Silences and clears everything left over from the previous spin before a new roll starts.
	/// </summary>
	private void StopAllEffect()
	{
		StopAllRollingSounds();
		ClearHighlightResult();
		StopWinEffects();
		StopTextEffect();
		FallDownCoinEffect.StopToFall();
		HideLightninEffect();
	}

	/// <summary>
	/// Starts the open-ended roll first, then resets the per-spin counters and flags. Bet and home
	/// buttons stay disabled until OnShowEffectEnd.
	/// </summary>
	private void StartRoll()
	{
		StopAllEffect();
		StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
		SetCurSpinState(SpinStateType.SST_ROLLING);
		bIsForceToStop = false;
		bNeedWheelTwoExpectWin = false;
		bNeedWheelThreeExpectWin = false;
		SetBetDownButtonActive(false);
		SetBetUpButtonActive(false);
		CurFreespinIndex = 0;
		isInFreespin = false;
		CurFreespinTotalCount = 0;
		CurWinNumber = 0;
		CurCost = 0;
		CurHitBonusNum = 0;
		PlayerDataManager.Instance.SetHomeButtonActive(false);
		DelaySounds.Clear();
	}

	private void QuickRollWheel(float time)
	{
		bIsForceToStop = false;
		bStopSpinWhenRoll = false;
		HideLightninEffect();
		StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
		StartCoroutine(DelayAction(time,
			() => { bStopSpinWhenRoll = true; }));
	}

	/// <summary>
	/// True hides wheels 1, 2 and 3 and shows the big wheel over them. False restores the three
	/// wheels.
	/// </summary>
	private void EnableBigWheel(bool enable)
	{
		for (var i = 1; i < 4; i++)
		{
			lineList[i].gameObject.SetActive(!enable);
		}
		BigSW.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Free-spin roll. Wheel 0, the big wheel and wheel 4 roll 40, 60 and 120 cells, so they stop
	/// in that order. The big wheel's symbol and label come from result cell [1, 0]. The label is
	/// also written to wheel 2's tile 1, which is the tile the lightning pass reads for the big
	/// wheel's position.
	/// </summary>
	private void QuickRollWithBigWheel(float time)
	{
		HideLightninEffect();
		StartCoroutine(lineList[0].RollWheel(40, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
		var targetTypeID = Globals.Instance.ResultMatrix[1, 0];
		var targetNumStr = Globals.Instance.NumberResultMatrix[1, 0];
		BigSW.TargetTypeID = targetTypeID;
		BigSW.TargetNumStr = targetNumStr;
		BigSW.Reset();
		StartCoroutine(BigSW.RollWheel(60, 0.05f, GameDefines.TheLastMoveTime));
		(lineList[2].GetTileByIndex(1) as SlotTile_LightningLink2).RespinTargetNumStr = targetNumStr;
		StartCoroutine(lineList[4].RollWheel(120, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
	}

	/// <summary>
	/// The outer list index is the wheel and the inner index is the cell. Symbol names are
	/// lowercased before being stored in the globals. The target array is MaxLineNum ×
	/// ResultCellNumPerLine, so a larger reply would throw.
	/// </summary>
	protected override void SetResultMatrix(List<List<string>> inMatrix)
	{
		var resultMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

		for (var line = 0; line < inMatrix.Count; line++)
		{
			var row = inMatrix[line];
			for (var column = 0; column < row.Count; column++)
			{
				var tileType = row[column].ToLower();
				resultMatrix[line, column] = tileType;
			}
		}
		Globals.Instance.SetResultMatrix(resultMatrix);
	}

	/// <summary>
	/// Writes ball labels straight into the existing global array without lowercasing.
	/// GetJackpotTypeByNumberStr uppercases them when comparing.
	/// </summary>
	private void SetNumberResultMatrix(List<List<string>> inMatrix)
	{
		for (var line = 0; line < inMatrix.Count; line++)
		{
			var row = inMatrix[line];
			for (var column = 0; column < row.Count; column++)
			{
				var numberStr = row[column];
				Globals.Instance.NumberResultMatrix[line, column] = numberStr;
			}
		}
	}

	private void FakeData()
	{
		var sr = FileManager.OpenReadFileInEditor("Configs/LightningLinkBigWheelResult.json");
		var serverResStr = sr.ReadToEnd();
		spinResponse = JsonHelper.DeserializeObject<LLSpinResponse>(serverResStr);
		CurSpin = spinResponse.firstSpin;
		CurCost = spinResponse.cost;
		SetResultMatrix(CurSpin.firstSpinResult.matrix);
		SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
	}

	/// <summary>
	/// Each pass restarts every wheel's roll step and then waits fTime. The do-while runs at least
	/// one pass, and only exits once a result has arrived and a stop was requested; then the
	/// staggered stop begins.
	/// </summary>
	private IEnumerator InfiniteRoll(float fTime)
	{
		do
		{
			for (var idx = 0; idx < totalLine; idx++)
			{
				lineList[idx].StartRollCell();
			}

			yield return new WaitForSeconds(fTime);
		}
		while (!bGetResult || !bStopSpinWhenRoll);

		PlayResultAnimation();
	}

	private void DoRoll()
	{
		DoExpectWinRoll();
	}

	/// <summary>
	/// Each wheel rolls ResultCellNumPerLine + i × 8 cells, so later wheels stop later: wheel 4
	/// rolls 32 more cells than wheel 0. A forced stop outside free spins sets the step to 0, so
	/// all wheels stop together. The arrays hold five entries, one per wheel.
	/// </summary>
	private void DoExpectWinRoll()
	{
		var startIdx = GameDefines.ResultCellNumPerLine;
		var intervalNum = 8;
		if (bIsForceToStop && !isInFreespin)
		{
			intervalNum = 0;
		}

		var totalCells = new[] { startIdx, startIdx, startIdx, startIdx, startIdx };
		var repeat = new[]
		{
			GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime,
			GameDefines.RepeatTime
		};
		var lastMoveTime = new[]
		{
			GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime,
			GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime
		};

		for (var i = 0; i < totalLine; i++)
		{
			totalCells[i] = startIdx + i * intervalNum;
		}

		SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

		for (var i = 0; i < totalLine; i++)
		{
			StartCoroutine(lineList[i].RollWheel(totalCells[i], repeat[i], lastMoveTime[i]));
		}
	}

	/// <summary>
	/// Resets every wheel, which clears lightning effects left on its tiles.
	/// </summary>
	private void HideLightninEffect()
	{
		for (var wheelIdx = 0; wheelIdx < lineList.Length; wheelIdx++)
		{
			lineList[wheelIdx].Reset();
		}
	}

	/// <summary>
	/// The wheel reports how many moves remain, and the stop click plays when one is left.
	/// </summary>
	private void OnWheelMoveTimesLeft(int count)
	{
		if (count == 1)
		{
			AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
		}
	}

	/// <summary>
	/// Only the big wheel's tile 0 is checked. A free-spin symbol lights up with the third scatter
	/// sound, and a lightning club shows the lightning effect.
	/// </summary>
	private void OnBigWheelEnd(SlotWheelBase wheel)
	{
		var lastTile = (wheel as BigSlotWheel).GetTileByIndex(0);
		if (lastTile.GetTileType() == (int)LightningLink.SlotItemType.Freespin)
		{
			(lastTile as BigSlotTile).ShowBonusEffect(true);
			AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2], false);
		}
		else if (lastTile.GetTileType() == (int)LightningLink.SlotItemType.LightningClub)
		{
			(lastTile as BigSlotTile).ShowLightningEffect(true);
		}
	}

	/// <summary>
	/// Shows lightning on the stopped wheel, then counts free-spin symbols in its visible cells for
	/// wheel 1 onward. Scatter sounds escalate: wheel 1 plays clip 0, wheel 2 plays clip 1 only
	/// after at least one earlier hit, and wheel 3 plays clip 2 only after two. Example: hits on
	/// wheels 1 and 2 play clip 0, then clip 1.
	/// </summary>
	private void OnWheelEnd(SlotWheelBase wheel)
	{
		(wheel as SlotWheel_LightningLink2).CheckAndShowLightningEffect(true);
		var idx = (wheel as SlotWheel_LightningLink2).Index;
		if (idx >= 1)
		{
			for (var i = 0; i < GameDefines.MaxShowCellsPerLine; ++i)
			{
				if (((lineList[idx].GetTileByIndex(i) as SlotTile_LightningLink2).GetTileType() ==
					 (int)LightningLink.SlotItemType.Freespin))
				{
					if (idx == 1)
					{
						AudioManager.Instance.PlaySoundEffect(ScatterSCArray[0], false);
					}
					else if (idx == 2)
					{
						if (CurHitBonusNum >= 1)
						{
							AudioManager.Instance.PlaySoundEffect(ScatterSCArray[1], false);
						}
					}
					else if (idx == 3)
					{
						if (CurHitBonusNum >= 2)
						{
							AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2], false);
						}
					}

					CurHitBonusNum++;
				}
			}
		}

		// Only the last wheel's stop moves on to results. This relies on the last wheel stopping
		// last, which the staggered roll counts provide.
		if (idx == (totalLine - 1))
		{
			OnAllWheelEnd();
		}
	}

	private void OnSubWheelMoveTimesLeft(int count)
	{
		if (count == 1)
		{
			AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
		}
	}

	/// <summary>
	/// A lightning-club ball landing in a cell plays the ball-stop sound.
	/// </summary>
	private void OnSubWheelEnd(SlotTileBase hitTile)
	{
		if (hitTile.GetTileType() == (int)LightningLink.SlotItemType.LightningClub)
		{
			AudioManager.Instance.PlaySoundEffect(RespinBallStopSC, false);
		}
	}

	/// <summary>
	/// For line wins, waits for the longer of the highlight pass and the count-up. Example: 1.4 s
	/// of lines against a 4 s count-up waits 4 s. With no line wins the delay stays 0. The timer is
	/// stored so a spin press can skip ahead.
	/// </summary>
	private void OnAllWheelEnd()
	{
		float showEffectTime = 0;
		if (CurSpin.firstSpinResult.lineWins.Count > 0)
		{
			var showPaylineBehaviorTime = ShowWinLines(CurSpin.firstSpinResult.lineWins);
			var chips = CurSpin.firstSpinResult.chips;
			CurWinNumber += chips;
			var showWinEffectTime = ShowWinEffectsByWinNumber(chips);
			showEffectTime += (showPaylineBehaviorTime > showWinEffectTime) ? showPaylineBehaviorTime : showWinEffectTime;
		}

        _showWinEffectTimer = Timer.Register(showEffectTime, () =>
		{
			StopWinEffects();
			ClearHighlightResult();
			CheckFreespinAndRespin();
		});
	}

	/// <summary>
	/// Example: count 3 with total 10 shows "3/10 SPINS".
	/// </summary>
	private void ShowFreespinCount(int count, int totalCount = 0)
	{
		FreespinCount.text = count + "/" + totalCount + " SPINS";
		FreespinCountGroup.gameObject.SetActive(true);
	}

	private void HideFreespinCount()
	{
		FreespinCountGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fading in starts from alpha 0 so the background always fades from clear. Fading out
	/// deactivates the object only after the fade completes.
	/// </summary>
	private void ShowFreespinBG(bool bShow, float time)
	{
		if (bShow)
		{
			FreespinBG.gameObject.SetActive(true);
			var alpha = FreespinBG.color;
			alpha.a = 0;
			FreespinBG.color = alpha;
			FreespinBG.DOFade(1, time);
		}
		else
		{
			FreespinBG.DOFade(0, time).OnComplete(() => { FreespinBG.gameObject.SetActive(false); });
		}
	}

	/// <summary>
	/// A 1 in the matrix marks a free-spin symbol. The outer index is the wheel and the inner index
	/// is the cell.
	/// </summary>
	private void ShowBonusEffect(List<List<int>> matrix)
	{
		for (var i = 0; i < matrix.Count; ++i)
		{
			var row = matrix[i];
			for (var j = 0; j < row.Count; ++j)
			{
				if (row[j] == 1)
				{
					(lineList[i].GetTileByIndex(j) as SlotTile_LightningLink2).ShowBonusEffect(true);
				}
			}
		}
	}

	/// <summary>
	/// In the base game free spins come first, then respins, then the end of the spin. The
	/// free-spin award counts up its chips, shows the message for 3 s, brings in the big wheel and
	/// background, and 1 s later starts the first free spin. In free spins, a retrigger adds to the
	/// total and moves on after 2.5 s.
	/// </summary>
	private void CheckFreespinAndRespin()
	{
		float showEffectTime = 0;
		if (!isInFreespin)
		{
			if (CurSpin.freeSpinCount > 0)
			{
				ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);
				CurFreespinTotalCount += CurSpin.freeSpinCount;
				var chips = CurSpin.firstSpinResult.freespin.chips;
				CurWinNumber += chips;
				showEffectTime = ShowWinEffectsByWinNumber(chips);
				AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
                
                _showWinEffectTimer = Timer.Register(showEffectTime, () =>
				{
					StopWinEffects();
					var msg = CurSpin.freeSpinCount + " Free Spins Awarded!";
					ShowFreespinMsg(msg, 3f);
					StartCoroutine(DelayAction(3f, () =>
					{
						EnableBigWheel(true);
						ShowFreespinBG(true, 0.5f);
						AudioManager.Instance.PlaySoundEffect(FreespinBGSound, true);
						StartCoroutine(DelayAction(1f, () =>
						{
							StartFreespin();
						}));
					}));
				});
				// Set right away, not inside the timer, so the free-spin branch is already chosen
				// while the award is still showing.
				isInFreespin = true;
			}
			else if (CurSpin.respinResult.respins.Count > 0)
			{
				StartRespin(CurSpin.respinResult.respins);
			}
			else
			{
				OnFirstspinEnd();
			}
		}
		// in freespin
		else
		{
			if (CurSpin.freeSpinCount > 0)
			{
				ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);
				var msg = CurSpin.freeSpinCount + " More Free Spins Awarded!";
				showEffectTime = 2.5f;
				ShowFreespinMsg(msg, showEffectTime);
				CurFreespinTotalCount += CurSpin.freeSpinCount;
				ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);
				StartCoroutine(DelayAction(showEffectTime, () =>
				{
					OnOnceFreeSpinEnd();
				}));
			}
			else if (CurSpin.respinResult.respins.Count > 0)
			{
				StartRespin(CurSpin.respinResult.respins);
			}
			else
			{
				OnOnceFreeSpinEnd();
			}
		}
	}

	/// <summary>
	/// Fixed timeline from the call: bell at 0 s (stopped at 1.5 s), first transition with its
	/// sound at 1 s, second transition at 3 s, message at 5 s, counter reset to 3 at 7 s, then at 8
	/// s the sound stops and the first respin step runs.
	/// </summary>
	private void StartRespin(List<LLSpinRespin> respins)
	{
		CurRespinIndex = 0;
		CurRespins = respins;
		RespinLineGroup.SetActive(true);
		AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
		float delayTime = 0f;
		StartCoroutine(DelayAction(1.5f, () => { AudioManager.Instance.StopSoundEffect(FeatureBellSoundClip); }));

		delayTime += 1;
		StartCoroutine(DelayAction(delayTime, () =>
		{
			AudioManager.Instance.PlaySoundEffect(LightningTransitionSC, false);
			LightningTransAnimGroup[0].SetFrameTime(1.5f);
			LightningTransAnimGroup[0].gameObject.SetActive(true);
			LightningTransAnimGroup[0].Play(0);
		}));

		delayTime += 2;
		StartCoroutine(DelayAction(delayTime, () =>
		{
			LightningTransAnimGroup[1].SetFrameTime(1.5f);
			LightningTransAnimGroup[1].gameObject.SetActive(true);
			LightningTransAnimGroup[1].Play(0);
		}));

		delayTime += 2;
		StartCoroutine(DelayAction(delayTime, () =>
		{
			var msg = "LIGHTNING RESPIN TRIGGERED!";
			ShowFreespinMsg(msg, 2f);
		}));

		delayTime += 2;
		StartCoroutine(DelayAction(delayTime, () =>
		{
			CurRespinCount = 3;
			UpdateRespinNum(CurRespinCount);
			TriggerRespin();
		}));

		delayTime += 1;
		StartCoroutine(DelayAction(delayTime, () =>
		{
			AudioManager.Instance.StopSoundEffect(LightningTransitionSC);
			RespinOnce();
		}));
	}

	/// <summary>
	/// Plays one respin step per call. Each non-empty drop cell asks its wheel (outer index) to
	/// drop that symbol with its label, rolling 20, 30, 40… cells in drop order so balls land one
	/// after another. The next step waits for the longest returned time plus 1 s. If the step's
	/// count is above 0 and steps remain, the counter resets to 3 and a further 1 s is added.
	/// Example: drops returning 1.2 s and 1.8 s continue after 2.8 s, or 3.8 s with a reset.
	/// </summary>
	private void RespinOnce()
	{
		float delayInterval = 0f;
		float maxLastMoveTime = 0f;

		if (CurRespinIndex < CurRespins.Count)
		{
			AudioManager.Instance.PlaySoundEffect(RespinStartSC, false);
			CurRespinCount--;
			UpdateRespinNum(CurRespinCount);
			var respin = CurRespins[CurRespinIndex];
			var respinCnt = 0;
			for (var row = 0; row < respin.dropMatrix.Count; ++row)
			{
				var dropRow = respin.dropMatrix[row];
				var matrixRow = respin.matrix[row];
				for (var col = 0; col < dropRow.Count; ++col)
				{
					if (!string.IsNullOrEmpty(dropRow[col]))
					{
						var lastMoveTime = lineList[row].RespinTile(col,
							Globals.Instance.GetItemIdByName(dropRow[col].ToLower()), matrixRow[col],
							20 + respinCnt * 10);
						if (lastMoveTime > maxLastMoveTime)
						{
							maxLastMoveTime = lastMoveTime;
						}

						respinCnt++;
					}
				}
			}

			CurRespinIndex++;
			if (CurRespinIndex < CurRespins.Count)
			{
				maxLastMoveTime += 1;
				if (respin.count > 0)
				{
					StartCoroutine(DelayAction(maxLastMoveTime, () =>
					{
						CurRespinCount = 3;
						UpdateRespinNum(CurRespinCount);
						TriggerRespin();
					}));
					maxLastMoveTime += 1;
				}
			}

			// Scheduled even after the last step, so the follow-up call takes the else branch and
			// ends the respin.
			StartCoroutine(DelayAction(maxLastMoveTime, () => { RespinOnce(); }));
		}
		else
		{
			OnRespinEnd();
		}
	}

	/// <summary>
	/// Runs the lightning pass, hides the counter, and acts 0.5 s after the pass ends. The last
	/// payout is added at the pass's returned time minus its interval, so RespinWinNumber is
	/// complete by then. It then clears the respin UI and ball sub-wheels, counts up the respin
	/// win, and either continues free spins or ends the spin.
	/// </summary>
	private void OnRespinEnd()
	{
		var delayTime = ShowRespinLightingEffect(0.5f);
		HideRespin();
		delayTime += 0.5f;
		StartCoroutine(DelayAction(delayTime, () =>
		{
			RespinLineGroup.SetActive(false);
			lightingAnim.gameObject.SetActive(false);
			RespinWinBox.SetActive(false);
			for (var wheelIdx = 0; wheelIdx < lineList.Length; wheelIdx++)
			{
				lineList[wheelIdx].HideAllSubWheel();
			}

			CurWinNumber += RespinWinNumber;
			var showTime = ShowWinEffectsByWinNumber(RespinWinNumber);
			_showWinEffectTimer = Timer.Register(showTime, () =>
			{
				StopWinEffects();
				if (isInFreespin)
				{
					OnOnceFreeSpinEnd();
				}
				else
				{
					OnFirstspinEnd();
				}
			});
		}));
	}

	/// <summary>
	/// Loads the next free spin's result into the globals and the counter, then clears the scatter
	/// count before rolling. Once the index passes the list, free spins end.
	/// </summary>
	private void StartFreespin()
	{
		if (isInFreespin && CurFreespinIndex < spinResponse.freeSpins.Count)
		{
			CurSpin = spinResponse.freeSpins[CurFreespinIndex];
			SetResultMatrix(CurSpin.firstSpinResult.matrix);
			SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
			ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);
			CurHitBonusNum = 0;
			QuickRollWithBigWheel(1.5f);
		}
		else
		{
			OnFreespinEnd();
		}
	}

	/// <summary>
	/// Waits 1 s between free spins before advancing the index and starting the next one.
	/// </summary>
	private void OnOnceFreeSpinEnd()
	{
		StartCoroutine(DelayAction(1f, () =>
		{
			CurFreespinIndex++;
			StartFreespin();
		}));
	}

	private void OnFirstspinEnd()
	{
		OnSpinEnd();
	}


	/// <summary>
	/// The message shows the free-spin win as the reply's total minus the first spin's chips.
	/// Example: 12,000 − 2,000 shows 10,000. Music stops and the background fades at 2.5 s, and the
	/// spin ends at 3.5 s, after that 1 s fade.
	/// </summary>
	private void OnFreespinEnd()
	{
		// hide big wheel
		EnableBigWheel(false);
		HideFreespinCount();
		var pureWinNum = spinResponse.fchips - spinResponse.firstSpin.chips;
		var msg = "Free Spins Total Win:" + pureWinNum.ToString("#,##0") + "!";
		ShowFreespinMsg(msg, 2.5f);
		StartCoroutine(DelayAction(2.5f, () =>
		{
			AudioManager.Instance.StopSoundEffect(FreespinBGSound);
			ShowFreespinBG(false, 1f);
		}));
		StartCoroutine(DelayAction(3.5f, () => { OnSpinEnd(); }));
	}

	/// <summary>
	/// Waits 0.5 s after a win, plus another 0.5 s in auto spin. Example: a win in auto spin waits
	/// 1 s, and a loss in manual play moves on at once.
	/// </summary>
	private void OnSpinEnd()
	{
		float showWinTime = 0;
		float showEndTime = 0;
		if (bWinGame)
		{
			showWinTime = 0.5f;
		}

		if (IsInState("AutoSpin"))
		{
			showEndTime = (showWinTime + 0.5f);
		}
		else
		{
			showEndTime = showWinTime;
		}

		StopSpinSound();

		ShowSpinResult(showWinTime);
		Debug.Log("End of ShowSpin Result");

		// to show effect
		SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
		DelayShowEffectCoroutine = StartCoroutine(DelayAction(showEndTime,
			() => { OnShowEffectEnd(); }));
	}

	/// <summary>
	/// Re-enables the buttons and clears the stop flag. After a win of 15× cost or more,
	/// Random.Range(0, 100) gives 0 to 99, and the big-win wheel opens when the value is at most
	/// the configured chance. Example: a chance of 10 opens it for 11 of the 100 values. Otherwise
	/// the rating prompt may open. Both paths stop auto spin, then the current state is told the
	/// spin ended.
	/// </summary>
	private void OnShowEffectEnd()
	{
		bStopSpinWhenRoll = false;
		SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
		fCurRollTime = 0;
		SetBetDownButtonActive(true);
		SetBetUpButtonActive(true);
		PlayerDataManager.Instance.SetHomeButtonActive(true);
		if (CurWinType == WinType.WT_15X_MORE)
		{
			var randValue = UnityEngine.Random.Range(0, 100);
			if (randValue <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
			{
				StopAutoSpin();
				PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
			}
			else if (UserController.Instance.CanRateApp())
			{
				StopAutoSpin();
				PlayerDataManager.Instance.ratingManager.Open();
			}
		}

		GetCurState().OnSpinEnd();
	}

	/// <summary>
	/// Works from the full reply stored by RunLightningLink, reading its "user",
	/// "expAndLevelAndBonus" and, when challenges are on, "challenge" entries.
	/// </summary>
	private void ShowSpinResult(float time)
	{
		if (spinResultData != null)
		{
			// update user data
			var userData = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
			var levelUpBonus =
				JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

			// WinChips is set from the response, so the balance counts up here only when this
			// response has a win, to the reply's balance (UpdateUser below has not run yet).
			if (WinChips > 0)
			{
				PlayerDataManager.Instance.UpdatePlayerChipsText(userData.player.chips, true,
					time);
			}

			// Runs after the chip text animation is started. The stored user balance only changes
			// here.
			UserController.Instance.UpdateUser(userData);

			if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
			{
				var challengeResult =
					JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);

				challengeManager.UpdateChallenge(challengeResult);
			}

			PlayerDataManager.Instance.UpdateLevelBarProgress();
			//Update level up window
			PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
		}
	}

	/// <summary>
	/// Stops the highlight loop before clearing, so it cannot draw new lines afterwards.
	/// </summary>
	private void ClearHighlightResult()
	{
		if (WinLinesHighlightCoroutine != null)
		{
			StopCoroutine(WinLinesHighlightCoroutine);
			WinLinesHighlightCoroutine = null;
		}

		ClearWinLines();
	}

	/// <summary>
	/// VectorLine.Destroy removes each drawn line, then the list is emptied for the next draw.
	/// </summary>
	private void ClearWinLines()
	{
		for (var i = 0; i < winLines.Count; i++)
		{
			var line = winLines[i];
			VectorLine.Destroy(ref line);
		}

		winLines.Clear();
	}

	/// <summary>
	/// Picks a random point along the inspector gradient.
	/// </summary>
	private Color GetLineRandomColor()
	{
		return LineColorGradient.Evaluate(Random.Range(0f, 1f));
	}

	/// <summary>
	/// Starts the endless highlight loop and returns the time of one full pass in manual play. In
	/// auto spin it returns only the all-lines flash. Example: 4 lines in manual play give 0.5 +
	/// 1.2 = 1.7 s.
	/// </summary>
	private float ShowWinLines(List<LLLineWin> winLines)
	{
		WinLinesHighlightCoroutine = StartCoroutine(ShowWinLineHighlight(winLines));
		float showTime = showAllLinesTime;
		if (!IsInState("AutoSpin"))
		{
			showTime += showPerItemTime * winLines.Count;
		}

		return showTime;
	}

	/// <summary>
	/// In each win line, the last element is how many leading cells get a frame, and the earlier
	/// elements are the row on each wheel. Example: [1, 1, 0, 2, 2, 3] uses rows 1, 1, 0, 2, 2 and
	/// frames the first three. The loop then repeats forever: all lines together for
	/// showAllLinesTime, then each line alone for showPerItemTime.
	/// </summary>
	private IEnumerator ShowWinLineHighlight(List<LLLineWin> winLines)
	{
		var winLineDatas = new List<WinLineData>();

		for (var i = 0; i < winLines.Count; i++)
		{
			var winLine = winLines[i];
			var stopFrameIdx = winLine.line[winLine.line.Count - 1];
			var wld = new WinLineData();
			for (var j = 0; j < winLine.line.Count - 1; j++)
			{
				// active
				if (j < stopFrameIdx)
				{
					wld.FrameDatas[j] = true;
				}

				wld.IndexDatas[j] = (int)winLine.line[j];
			}

			winLineDatas.Add(wld);
		}

		do
		{
			for (var i = 0; i < winLineDatas.Count; i++)
			{
				var wld = winLineDatas[i];
				DisplayOneLineResult(ref wld);
			}

			yield return new WaitForSeconds(showAllLinesTime);
			ClearWinLines();

			for (var i = 0; i < winLineDatas.Count; i++)
			{
				var wld = winLineDatas[i];
				DisplayOneLineResult(ref wld);
				yield return new WaitForSeconds(showPerItemTime);
				ClearWinLines();
			}
		}
		while (true);
	}

	/// <summary>
	/// Builds a discrete VectorLine, where each pair of points is one segment, running from cell
	/// centre to cell centre across the wheels. Where a cell is framed, the segment is cut where
	/// the centre-to-centre line crosses that tile's edge, so it stops at the frame. Frame outline
	/// points are then appended for that tile.
	/// </summary>
	private void DisplayOneLineResult(ref WinLineData wld)
	{
		var points = new List<Vector3>();

		if (!wld.HasSetColor)
		{
			var color = GetLineRandomColor();
			wld.LineColor = color;
			wld.HasSetColor = true;
		}

		SlotTile_LightningLink2 tile = null;
		SlotTile_LightningLink2 tileOld = null;
		// Walks every wheel, using the row stored for that wheel.
		for (var wheelIdx = 0; wheelIdx < GameDefines.MaxLineNum; ++wheelIdx)
		{
			var rowIdx = wld.IndexDatas[wheelIdx];
			tile = lineList[wheelIdx].GetTileByIndex(rowIdx) as SlotTile_LightningLink2;

			//右连线
			if (wheelIdx > 0)
			{
				var lastRowIdx = wld.IndexDatas[wheelIdx - 1];
				// Larger row indices sit lower on screen, so this branch is a line going level or
				// upward. It leaves the previous tile through its top edge, or its right edge, and
				// enters the current tile through its bottom edge, or its left edge.
				if (rowIdx <= lastRowIdx)
				{
					// 在上一个格子动画停止的帧显示
					if (wld.FrameDatas[wheelIdx - 1])
					{
						Vector3 crossPoint;
						if (
							UtilityFunctions.LineIntersectionPoint3D(
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
						else if (
							UtilityFunctions.LineIntersectionPoint3D(
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
					}
					else
					{
						points.Add(tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
					}

					if (wld.FrameDatas[wheelIdx])
					{
						Vector3 crossPoint;
						if (
							UtilityFunctions.LineIntersectionPoint3D(
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
						else if (
							UtilityFunctions.LineIntersectionPoint3D(
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
					}
					else
					{
						points.Add(tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
						// An unframed last cell gets an extra segment from its centre to its right
						// anchor, so the line runs off the reel's right side.
						if (wheelIdx == GameDefines.MaxLineNum - 1)
						{
							points.Add(tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
							points.Add(tile.GetAnchorPos(SlotTileBase.TileAnchorType.Right));
						}
					}
				}
				else
				{
					// Downward line: it leaves the previous tile through its bottom or right edge
					// and enters the current tile through its top or left edge.
					if (wld.FrameDatas[wheelIdx - 1])
					{
						Vector3 crossPoint;
						if (
							UtilityFunctions.LineIntersectionPoint3D(
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
						else if (
							UtilityFunctions.LineIntersectionPoint3D(
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
					}
					else
					{
						points.Add(tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
					}

					if (wld.FrameDatas[wheelIdx])
					{
						Vector3 crossPoint;
						if (
							UtilityFunctions.LineIntersectionPoint3D(
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
						else if (
							UtilityFunctions.LineIntersectionPoint3D(
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft),
								tileOld.GetAnchorPos(SlotTileBase.TileAnchorType.Middle),
								tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle), out crossPoint))
						{
							points.Add(crossPoint);
						}
					}
					else
					{
						points.Add(tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
						if (wheelIdx == GameDefines.MaxLineNum - 1)
						{
							points.Add(tile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle));
							points.Add(tile.GetAnchorPos(SlotTileBase.TileAnchorType.Right));
						}
					}
				}
			}

			// Frame outline points are added after the connecting segments, making them separate
			// discrete segments.
			if (wld.FrameDatas[wheelIdx])
			{
				points.AddRange(tile.GetFrameVectors(lineWidth));
			}

			tileOld = tile;
		}

		// 线模式
		var lT = LineType.Discrete;

		// Drawn at lineWidth in this line's stored colour and kept in winLines so ClearWinLines
		// can destroy it.
		var line = new VectorLine("winLine", points, null, lineWidth, lT);
		line.SetColor(wld.LineColor);
		line.Draw();
		winLines.Add(line);
	}


	/// <summary>
	/// Shows the counter panel (the text's parent), replays the respin effect and plays the reset
	/// sound.
	/// </summary>
	private void TriggerRespin()
	{
		RespinNumText.transform.parent.gameObject.SetActive(true);
		RespinEffect.gameObject.SetActive(true);
		RespinEffect.Play(0);
		AudioManager.Instance.PlaySoundEffect(ResetToThreeSC, false);
	}

	private void HideRespin()
	{
		RespinNumText.transform.parent.gameObject.SetActive(false);
	}

	private void UpdateRespinNum(int num)
	{
		RespinNumText.text = $"{num}";
	}

	/// <summary>
	/// After time seconds the text fades to alpha 0 over 0.5 s. HideFreespinMsg then hides it and
	/// sets alpha back to 1 so the next message shows at full opacity.
	/// </summary>
	private void ShowFreespinMsg(string msg, float time)
	{
		FreespinMsgTextPro.SetText(msg);
		FreespinMsgTextPro.gameObject.SetActive(true);
		StartCoroutine(DelayAction(time, () => { FreespinMsgTextPro.DOFade(0,0.5f).OnComplete(HideFreespinMsg); }));
	}

	private void HideFreespinMsg()
	{
		FreespinMsgTextPro.gameObject.SetActive(false);

		var alpha = FreespinMsgTextPro.color;
		alpha.a = 1;
		FreespinMsgTextPro.color = alpha;
	}

	/// <summary>
	/// Points the bolt, which is drawn downward by default, from its anchor to the target cell and
	/// stretches it. Scale is the target's distance divided by the distance to wheel 2, cell 2.
	/// Example: a target 600 away with the centre cell 400 away gives a scale of 1.5. The target's
	/// z is set to the start's so the direction stays in the same plane.
	/// </summary>
	private void LightningTo(int wheelIdx, int rowIdx, float time)
	{
		var startPos = LightingObj.GetComponent<RectTransform>().position;
		lightningStartPos = startPos;
		var centerRowCellRectTrans = lineList[2].GetTileByIndex(2).GetComponent<RectTransform>();
		var centerRowPos = centerRowCellRectTrans.position;
		var distanceOfLightningBoltAnimation = Vector3.Distance(startPos, centerRowPos);
		var lightningCellRectTrans = lineList[wheelIdx].GetTileByIndex(rowIdx).GetComponent<RectTransform>();
		var lightningPos = lightningCellRectTrans.position;
		lightningPos.z = startPos.z;
		lightningEndPos = lightningPos;
		var distance = Vector3.Distance(startPos, lightningPos);
		var direc = (lightningPos - startPos).normalized;
		var q = Quaternion.FromToRotation(Vector3.down, direc);
		var scale = distance / distanceOfLightningBoltAnimation;
		LightingObj.transform.rotation = q;
		LightingObj.transform.localScale = Vector3.one * scale;
		lightingAnim.gameObject.SetActive(true);
		lightingAnim.SetFrameTime(time);
		lightingAnim.Play(0);
	}

	/// <summary>
	/// For each positive winMap cell, in wheel-then-row order, bolt k starts at k × (interval +
	/// 0.5) and its value is added interval seconds later. Example: interval 0.5 and three hits
	/// give bolts at 0, 1 and 2 s, payouts at 0.5, 1.5 and 2.5 s, and a return of 3.0. A null or
	/// empty winMap returns 0 with the box shown and the total at 0.
	/// </summary>
	private float ShowRespinLightingEffect(float intervalTime)
	{
		var lightningBoltCnt = 0;
		float maxLightningDelayTime = 0.5f;
		var timer = 0f;
		var lastDelay = 0f;
		RespinWinNumber = 0;
		RespinWinBox.gameObject.SetActive(true);

		if ((CurSpin.respinResult.winMap == null) || (CurSpin.respinResult.winMap.Count == 0))
		{
			return 0;
		}

		var winMap = CurSpin.respinResult.winMap;
		for (var wheelIdx = 0; wheelIdx < lineList.Length; wheelIdx++)
		{
			for (var rowIdx = 0; rowIdx < GameDefines.MaxShowCellsPerLine; rowIdx++)
			{
				// Copies of the loop counters, because a C# for-loop variable is one shared
				// variable and the delayed lambda would otherwise read its final value.
				var wheelIdxTmp = wheelIdx;
				var rowIdxTmp = rowIdx;
				var cellWheel = lineList[wheelIdx].GetTileByIndex(rowIdx) as SlotTile_LightningLink2;
				if (winMap[wheelIdxTmp][rowIdxTmp] > 0)
				{
					timer = (intervalTime + maxLightningDelayTime) * lightningBoltCnt;

					StartCoroutine(DelayAction(timer,
						() =>
						{
							LightningTo(wheelIdxTmp, rowIdxTmp, intervalTime);
						}));
					lastDelay = intervalTime + timer;
					StartCoroutine(DelayShowLightningEffect(lastDelay, winMap[wheelIdxTmp][rowIdxTmp], cellWheel,
						lightningBoltCnt));
					lightningBoltCnt++;
				}
			}
		}

		return lastDelay + intervalTime;
	}

	/// <summary>
	/// When the bolt lands, adds that cell's value to the box, punches the matching jackpot panel
	/// if the tile's label names one, and plays a random lightning sound.
	/// </summary>
	private IEnumerator DelayShowLightningEffect(float delayTime, long winNum, SlotTile_LightningLink2 stll,
		int orderIndex)
	{
		yield return new WaitForSeconds(delayTime);
		RespinWinNumber += winNum;
		SetRespinWinNumber(RespinWinNumber);
		var jackpotType = GetJackpotTypeByNumberStr(stll.RespinTargetNumStr);
		if (jackpotType != JackpotType.JT_NONE)
		{
			HighlightJackpot(jackpotType);
		}

		var soundIdx = Random.Range(0, LightningSoundClipArray.Length);
		AudioManager.Instance.PlaySoundEffect(LightningSoundClipArray[soundIdx], false);
	}

	private void SetRespinWinNumber(long number)
	{
		RespinWinNumberText.text = $"{number}";
	}

	/// <summary>
	/// The comparison ignores case through ToUpper. Any other label, such as a plain number, gives
	/// JT_NONE.
	/// </summary>
	private JackpotType GetJackpotTypeByNumberStr(string numberStr)
	{
		if (numberStr.ToUpper().Equals("MINI"))
		{
			return JackpotType.JT_MINI;
		}

		if (numberStr.ToUpper().Equals("MAJOR"))
		{
			return JackpotType.JT_MAJOR;
		}

		if (numberStr.ToUpper().Equals("MINOR"))
		{
			return JackpotType.JT_MINOR;
		}

		if (numberStr.ToUpper().Equals("GRAND"))
		{
			return JackpotType.JT_GRAND;
		}

		return JackpotType.JT_NONE;
	}

	/// <summary>
	/// Punches the panel that holds the matching number text. JT_NONE leaves bgTrans null, so
	/// nothing moves.
	/// </summary>
	private void HighlightJackpot(JackpotType jackpotType)
	{
		Transform bgTrans = null;
		switch (jackpotType)
		{
			case JackpotType.JT_MINI:
				bgTrans = MiniNumberText.transform.parent;
				break;
			case JackpotType.JT_MINOR:
				bgTrans = MinorNumberText.transform.parent;
				break;
			case JackpotType.JT_MAJOR:
				bgTrans = MajorNumberText.transform.parent;
				break;
			case JackpotType.JT_GRAND:
				bgTrans = MegaNumberText.transform.parent;
				break;
		}

		if (bgTrans != null)
			bgTrans.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 6, 10f);
	}

	private void ShowRespinWinEffect(float time)
	{
		PlaySoundWhileTime(RollingSoundClipArray[2], time, RollingSoundClipArray[3]);
		FallDownCoinEffect.StartToFall();
	}

	/// <summary>
	/// The band comes from winNum / CurCost as a float. Example: a win of 30,000 on a 5,000 cost
	/// gives 6, so WT_6X_9X: 10 s, the second rolling sound, the popup count-up and falling coins.
	/// A win of 0 gives WT_NOWIN and 0 s. The win label counts to CurWinNumber, not winNum.
	/// </summary>
	private float ShowWinEffectsByWinNumber(long winNum)
	{
		var winTimes = (float)winNum / CurCost;
		var winType = GetWinTypeBy(winTimes);
		var startSoundClip = 0;
		var endSoundClip = 0;
		var playSoundTime = WinSoundPlayTime[(int)winType];
		switch (winType)
		{
			case WinType.WT_LE_1X:
			case WinType.WT_1X_2X:
			case WinType.WT_2X_4X:
			case WinType.WT_4X_5X:
				startSoundClip = (int)RollingSoundType.RST_ROLLING1;
				endSoundClip = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
				break;
			case WinType.WT_5X_6X:
			case WinType.WT_6X_9X:
			case WinType.WT_9X_12X:
			case WinType.WT_12X_15X:
				startSoundClip = (int)RollingSoundType.RST_ROLLING2;
				endSoundClip = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, playSoundTime);
				FallDownCoinEffect.StartToFall();
				break;
			case WinType.WT_15X_MORE:
				startSoundClip = (int)RollingSoundType.RST_ROLLING3;
				endSoundClip = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, playSoundTime);
				FallDownCoinEffect.StartToFall();
				break;
			case WinType.WT_NOWIN:
				break;
			default:
				Debug.LogError("Unknown WinType");
				break;
		}

		SetWin(CurWinNumber, playSoundTime);
		// Ducks the free-spin music to 0.1 while the win plays. StopWinEffects raises it back to
		// 1.
		AudioManager.Instance.SetSoundVolume(FreespinBGSound, 0.1f);
		PlaySoundWhileTime(RollingSoundClipArray[startSoundClip], playSoundTime, RollingSoundClipArray[endSoundClip]);
		CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

		// A progressive win replaces the popup with the jackpot manager's display of WinChips for
		// the same band duration.
		if (bWinProgressive && jackpotManager != null)
		{
			winPopupbox.SetActive(false);
			jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)winType]);
		}

		return playSoundTime;
	}

	/// <summary>
	/// Undoes ShowWinEffectsByWinNumber: restores the music volume, stops coins, counters and
	/// rolling sounds, and marks the effect as ended.
	/// </summary>
	public void StopWinEffects()
	{
		AudioManager.Instance.SetSoundVolume(FreespinBGSound, 1f);
		FallDownCoinEffect.StopToFall();
		StopTextEffect();
		StopAllRollingSounds();
		CurSpinState = SpinStateType.SST_SHOWEFFCTEND;
	}

	private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
	{
		foreach (var i in lightEffectArray)
		{
			i.gameObject.SetActive(bEnable);

			if (bEnable)
			{
				i.Play(0);
			}
		}
	}


	/// <summary>
	/// Cuts off any running count-up on the win, bet and popup labels, leaving their current text,
	/// and hides the popup.
	/// </summary>
	private void StopTextEffect()
	{
		NumberCounter.Instance.Stop(winLabel);
		NumberCounter.Instance.Stop(betLabel);
		NumberCounter.Instance.Stop(winPopupLabel);
		winPopupbox.SetActive(false);
	}

	/// <summary>
	/// Idle: if the balance covers the bet (an equal balance is enough), shows the balance minus
	/// the bet at once, sends the request and starts rolling; otherwise stops auto spin and opens
	/// the out-of-credit window. Rolling: requests a forced stop. Showing effects: cancels the
	/// jackpot effect and fires the pending stage timer now.
	/// </summary>
	public void Spin()
	{
		if (CurSpinState == SpinStateType.SST_IDLE)
		{
			// Cleared before the request so that a previous reply cannot end the new roll.
			bGetResult = false;
			if (totalBet <= UserController.Instance.User.player.chips)
			{
				winLabel.text = $"{0}";
				winPopupLabel.text = $"{0}";
				PlayerDataManager.Instance.UpdatePlayerChipsText(
					UserController.Instance.User.player.chips - totalBet, false);
				DoRemoteSpin();
				StartRoll();
			}
			else
			{
				StopAutoSpin();
				GoToState("Idle");
				PlayerDataManager.Instance.outOfCreditManager.Open();
			}
		}
		else if (CurSpinState == SpinStateType.SST_ROLLING)
		{
			bIsForceToStop = true;
			StartToStopRolling();
		}
		else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
		{
			if (jackpotManager != null) jackpotManager.CancelJackPotWinEffect();

			if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
			{
				_showWinEffectTimer.CompleteRightNow();
			}
		}
	}

	/// <summary>
	/// Sets the flag InfiniteRoll checks, so rolling ends after its current wait, and disables the
	/// spin button meanwhile.
	/// </summary>
	public void StartToStopRolling()
	{
		bStopSpinWhenRoll = true;
		SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
	}

	private void PlayResultAnimation()
	{
		DoRoll();
	}

	/// <summary>
	/// Sends the bet as 50 lines of totalBet / 50 each. Example: a total of 5,000 sends 100 per
	/// line, and integer division drops any remainder. The callback stores the full reply, loads
	/// the first spin into the globals, and only then sets bGetResult, so the roll never stops
	/// before the matrices are ready.
	/// </summary>
	public void RunLightningLink()
	{
		//Requesting Server Reponse
		var data = new JsonObject
		{
			{ "slotId", SlotID },
			{ "betPerLine", totalBet / 50 },
			{ "betLines", 50 }
		};
		if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
		{
			data["enableChallenge"] = true;
		}
		AnalyticsManager.LogSlotSpin(SlotID, totalBet);
		WinChips = 0;
		PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, data, (json) =>
		{
			var result = JsonHelper.DeserializeObject<LLSpinResponse>((JsonObject)json["result"]);
			spinResultData = json;
			spinResponse = result;
			CurSpin = spinResponse.firstSpin;
			SetResultMatrix(CurSpin.firstSpinResult.matrix);
			SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
			bGetResult = true;
			WinChips = result.fchips;
			CurCost = result.cost;
			// The overall win ratio of the whole reply, including free spins, decides bWinGame and
			// the big-win check in OnShowEffectEnd.
			var tmpWin = (float)result.fchips / result.cost;
			CurWinType = GetWinTypeBy(tmpWin);
			if (CurWinType != WinType.WT_NOWIN)
			{
				bWinGame = true;
			}
			else
			{
				bWinGame = false;
			}

			if (result.winProgressive)
			{
				bWinProgressive = true;
			}
			else
			{
				bWinProgressive = false;
			}
		});
	}

	/// <summary>
	/// Each band includes its lower bound. Example: exactly 2× gives WT_2X_4X, exactly 15× gives
	/// WT_15X_MORE, and anything at or below 0 is no win.
	/// </summary>
	private WinType GetWinTypeBy(float winTimes)
	{
		WinType winType;
		if (winTimes <= 0)
		{
			winType = WinType.WT_NOWIN;
		}
		else if (winTimes < 1)
		{
			winType = WinType.WT_LE_1X;
		}
		else if (winTimes < 2)
		{
			winType = WinType.WT_1X_2X;
		}
		else if (winTimes < 4)
		{
			winType = WinType.WT_2X_4X;
		}
		else if (winTimes < 5)
		{
			winType = WinType.WT_4X_5X;
		}
		else if (winTimes < 6)
		{
			winType = WinType.WT_5X_6X;
		}
		else if (winTimes < 9)
		{
			winType = WinType.WT_6X_9X;
		}
		else if (winTimes < 12)
		{
			winType = WinType.WT_9X_12X;
		}
		else if (winTimes < 15)
		{
			winType = WinType.WT_12X_15X;
		}
		else
		{
			winType = WinType.WT_15X_MORE;
		}

		return winType;
	}

	private void DoRemoteSpin()
	{
		RunLightningLink();
	}

	public override void DoSpin()
	{
		Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
		AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
		Spin();
	}

	/// <summary>
	/// Lets the current state react first, then records that the button is held.
	/// </summary>
	public override void OnSpinButtonPressed()
	{
		((ISlotMachineUI)GetCurState()).OnSpinButtonPressed();
		bSpinButtonPressed = true;
	}

	public override void OnSpinButtonReleased()
	{
		((ISlotMachineUI)GetCurState()).OnSpinButtonReleased();
		bSpinButtonPressed = false;
	}

	// Update is called once per frame
	private void Update()
	{
		// While rolling, after 1 s with a result in hand, it asks the reels to stop. Without a
		// result it keeps counting and shows the connection error after 30 s, then restarts the
		// count. The current state updates every frame, and Escape goes to the lobby only when
		// idle.
		if (CurSpinState == SpinStateType.SST_ROLLING)
		{
			fCurRollTime += Time.deltaTime;
			if (fCurRollTime > NormalAutoStopTime)
			{
				if (bGetResult)
				{
					StartToStopRolling();
					fCurRollTime = 0f;
				}
				else
				{
					if (fCurRollTime > MaxWaitStopTime)
					{
						Debug.Log("Time out: no response");
						fCurRollTime = 0f;
						MessageboxManager.Instance.ShowGeneralError(
							"Sorry, We are not able to connect to the server.");
					}
				}
			}
		}

		GetCurState().Update(Time.deltaTime);
		if (Input.GetKeyDown(KeyCode.Escape) && (CurSpinState == SpinStateType.SST_IDLE))
		{
			SceneManager.Instance.EnterSceneAsync("Lobby");
		}

		if (Input.GetKeyUp(KeyCode.T))
		{
			BigSW.StartRollWheel(11, "", 30);
		}

		//for debug
		Debug.DrawLine(lightningStartPos, lightningEndPos, Color.green);
	}
}
