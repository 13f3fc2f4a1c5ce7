/*
 * Runs one slot game from spin request to payout. It builds the reels of tiles, sends the spin
 * request to the server and keeps the reels rolling until the reply has arrived and a stop has
 * been asked for. It then plays out the first spin, any free spins and the respin ball feature
 * before settling chips and UI. Control passes along a chain of callbacks and timed delays: Spin,
 * InfiniteRoll, DoExpectWinRoll, OnWheelEnd, OnAllWheelEnd, CheckFreespinAndRespin, the free-spin
 * and respin loops, OnSpinEnd and OnShowEffectEnd, which hands back to the current state of the
 * state machine. spinResponse and CurSpin hold the parsed reply, CurWinNumber accumulates the win
 * being shown, and CurSpinState decides what a spin press does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using System.Net.Sockets;
using System.IO;
using Vectrosity;
using System.Linq;
using Assets.Casino.Scripts.Common;
using UnityEngine.UI;
using TMPro;
using SimpleJson;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using StarUtil;

public class LightningLink : SlotMachine {

	/// <summary>
	/// Win bands, chosen by GetWinTypeBy from the ratio of a win to the spin cost; WT_MAXNUM sizes
	/// WinSoundPlayTime so each band indexes one duration.
	/// </summary>
	enum WinType { 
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
	// The scatter and ball symbols of the big-wheel game, which LightningLink2 plays.
	public enum SlotItemType {
		/// <summary>
		/// These values are taken from the big-wheel item enum, so casting between the two keeps
		/// the same number.
		/// </summary>
		Freespin = (int)LightningLinkBigWheelItemType.LLBWIT_BONUS,
		LightningClub = (int)LightningLinkBigWheelItemType.LLBWIT_BALL
	};
	/// <summary>
	/// Matched from a respin tile's target string in GetJackpotTypeByNumberStr; JT_NONE means the
	/// tile carries a plain value and no jackpot panel is pulsed.
	/// </summary>
	enum JackpotType { 
		JT_NONE,
		JT_MINI,
		JT_MINOR,
		JT_MAJOR,
		JT_MEGA,
	};
	/// <summary>
	/// Used both as the VectorLine width of win lines and as the thickness passed to
	/// GetFrameVectors for the frame around each framed tile.
	/// </summary>
	public float lineWidth = 4.0f;
	/// <summary>
	/// The initial value is replaced in InitArena by the horizontal space left over on the panel,
	/// divided evenly between reels.
	/// </summary>
	float LineSepratorSpace = 0.2f;
	Transform[] lines;
	[HideInInspector]
	public int totalLine;
	/// <summary>
	/// Tiles created per reel from GameDefines.MaxCellsPerLine; result scans only look at the first
	/// GameDefines.MaxShowCellsPerLine of them.
	/// </summary>
	int totalCell;
	public IList<HighlightLine> highlightLines = new List<HighlightLine>();	// Highlighted lines
	public IList<VectorLine> winLines = new List<VectorLine>();				// Lines of link for a win

	// 停止滚动标记
	bool bGetResult = false, bStopSpinWhenRoll = false, bWinGame = false, bWinProgressive = false;
	/// <summary>
	/// Set when spin is pressed during ROLLING; DoExpectWinRoll then drops the staggered extra
	/// cells so the reels stop together, except during free spins.
	/// </summary>
	[HideInInspector]
	public bool bIsForceToStop = false;

	public AudioClip[] BonusSoundClipArray;
	public AudioClip ReelAnticipationSoundClip;
	public AudioClip FeatureBellSoundClip;
	/// <summary>
	/// One clip is picked at random each time a ball value is added to the respin win.
	/// </summary>
	public AudioClip[] LightningSoundClipArray;
	public AudioClip BigWinSoundClip;
	public AudioClip FreespinBGSound;
	public AudioClip LightningTransitionSC;
	public AudioClip RespinStartSC;
	public AudioClip RespinBallStopSC;
	/// <summary>
	/// Needs at least three clips, because OnWheelEnd plays index 0, 1 or 2 when the scatter tile
	/// lands on reel 1, 2 or 3.
	/// </summary>
	public AudioClip[] ScatterSCArray;
	public AudioClip ResetToThreeSC;

	/// <summary>
	/// Each win line samples this gradient at a random point from 0 to 1.
	/// </summary>
	public Gradient LineColorGradient;

	SlotWheel_LightningLink[] lineList; // The array for the wheels.
	
	// 当前滚动状态
	enum SpinStateType
	{
		/// <summary>
		/// Spin reads this state: IDLE starts a new round, ROLLING requests a stop, and
		/// BEGINSHOWEFFECT cuts the win effect short; in the other states a press does nothing.
		/// </summary>
		SST_IDLE,
		SST_ROLLING,
		SST_SHOWRESULTROLLING, // Result Animation
		SST_BEGINSHOWEFFECT,
		SST_SHOWEFFCTEND,
	}
	SpinStateType CurSpinState = SpinStateType.SST_IDLE;	// 当前转盘状态
	
	/// <summary>
	/// Indexes into RollingSoundClipArray as pairs of a loop clip and its terminator;
	/// ShowWinEffectsByWinNumber uses 0/1 for small wins and 2/3 for larger ones.
	/// </summary>
	enum RollingSoundType
	{
		RST_ROLLING1,
		RST_ROLLING1TERMINATOR, 
		RST_ROLLING2,
		RST_ROLLING2TERMINATOR,
		RST_NUM,
	}

	public bool isAuto = false;
	
	/// <summary>
	/// Accumulated by Update only while ROLLING, and reset when a stop is requested, on a timeout
	/// and in OnShowEffectEnd.
	/// </summary>
	float fCurRollTime;		// roll						current time

	/// <summary>
	/// After this many seconds of rolling, Update requests a stop as soon as the reply is in: a
	/// reply at 0.3 s gives a stop on the first frame past 1.0 s, and a reply at 1.4 s gives a stop
	/// on that frame.
	/// </summary>
	float NormalAutoStopTime = 1.0f;	// auto roll	max wait stop time
	/// <summary>
	/// Once 30 s pass without a reply, Update shows the error box and zeroes the timer, so the
	/// reels keep rolling and the message repeats every 30 s.
	/// </summary>
	float MaxWaitStopTime = 30.0f;	// roll			max wait stop time

	WinType CurWinType = WinType.WT_NOWIN;
	/// <summary>
	/// Filled in Start; each entry is the count-up and sound time for one win band and also serves
	/// as the delay before the next step of the round.
	/// </summary>
	float [] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

	/// <summary>
	/// Both flags are cleared at the start of every round in StartRoll.
	/// </summary>
	[HideInInspector]
	public bool bNeedWheelTwoExpectWin = false;
	[HideInInspector]
	public bool bNeedWheelThreeExpectWin = false;
	
	[HideInInspector]
	public bool bNeedPlayBonus2 = false;
	[HideInInspector]
	public bool bNeedPlayBonus3 = false;

	/// <summary>
	/// Plain wrapper around bNeedPlayBonus2 with no further logic; NeedPlayBounus3 does the same
	/// for bNeedPlayBonus3.
	/// </summary>
	public bool NeedPlayBounus2
	{
		get
		{
			return bNeedPlayBonus2;
		}
		set
		{
			bNeedPlayBonus2 = value;
		}
	}

	public bool NeedPlayBounus3
	{
		get
		{
			return bNeedPlayBonus3;
		}
		set
		{
			bNeedPlayBonus3 = value;
		}
	}

	// 显示线路中奖结果的线程
	Coroutine RollCoroutine = null, DelayShowEffectCoroutine = null, WinHighlightCoroutine = null, WinLinesHighlightCoroutine = null;

	/// <summary>
	/// Holds the timer that waits out a win effect before the next step; Spin in BEGINSHOWEFFECT
	/// completes it early so its callback runs at once.
	/// </summary>
	Timer _showWinEffectTimer;

	//Image effect
	ImageAnimator RespinEffect;
	/// <summary>
	/// The parent of this text is the respin counter panel that TriggerRespin shows and HideRespin
	/// hides.
	/// </summary>
	Text RespinNumText;

	/// <summary>
	/// Shown from the start of StartRespin until the delayed cleanup in OnRespinEnd.
	/// </summary>
	GameObject RespinLineGroup;

	TextMeshProUGUI FreespinMsgTextPro;
	/// <summary>
	/// Pivot of the lightning bolt, rotated and scaled by LightningTo; lightningStartPos and
	/// lightningEndPos are only read by the Debug.DrawLine call in Update.
	/// </summary>
	GameObject LightingObj;
	Vector3 lightningStartPos, lightningEndPos;
	ImageAnimator lightingAnim;


	GameObject FreespinCountGroup;
	Text FreespinCount;
	Image FreespinBG;

	/// <summary>
	/// Popup showing the running RespinWinNumber while ball values are counted in.
	/// </summary>
	GameObject RespinWinBox;
	Text RespinWinNumberText;

	//Jackpot Number
	Text MiniNumberText, MinorNumberText, MajorNumberText, MegaNumberText;

	/// <summary>
	/// Two transition animations that StartRespin plays 2 s apart.
	/// </summary>
	ImageAnimator[] LightningTransAnimGroup;

	/// <summary>
	/// Caches UI references by hierarchy path under canvasTrans and under the object named
	/// FreespinCanvas. Every path must exist, because a missing one makes Find return null and the
	/// chained GetComponent call throws.
	/// </summary>
	protected override void InitBotData ()
	{
		base.InitBotData ();
		RespinEffect = canvasTrans.Find("SlotBG/MachineFront/RespinRemaining/RespinEffect").GetComponent<ImageAnimator>();
		RespinNumText = canvasTrans.Find("SlotBG/MachineFront/RespinRemaining/RespinBG/RespinNum").GetComponent<Text>();

		RespinLineGroup = canvasTrans.Find("SlotBG/MachineFront/RespinLine").gameObject;
		LightingObj = canvasTrans.Find("SlotBG/MachineFront/Lighting").gameObject;
		lightingAnim = canvasTrans.Find("SlotBG/MachineFront/Lighting/LightingAnim").GetComponent<ImageAnimator>();

		FreespinBG = canvasTrans.Find("SlotBG/FreespinBG").GetComponent<Image>();

		RespinWinBox = canvasTrans.Find ("SlotBG/MachineFront/RespinWinBoxPopUp").gameObject;
		RespinWinNumberText = canvasTrans.Find ("SlotBG/MachineFront/RespinWinBoxPopUp/WinPopupText").GetComponent<Text> ();

		MiniNumberText = canvasTrans.Find ("SlotBG/MachineFront/Mini/MiniNumber").GetComponent<Text> ();
		MinorNumberText = canvasTrans.Find ("SlotBG/MachineFront/Minor/MinorNumber").GetComponent<Text> ();
		MajorNumberText = canvasTrans.Find ("SlotBG/MachineFront/Major/MajorNumber").GetComponent<Text> ();
		MegaNumberText = canvasTrans.Find ("SlotBG/MachineFront/MegaJackpot/MegaJackpotNumber").GetComponent<Text> ();

		// Two slots, matching the indices 0 and 1 that StartRespin plays.
		LightningTransAnimGroup = new ImageAnimator[2];
		LightningTransAnimGroup[0] = canvasTrans.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim1").GetComponent<ImageAnimator>();
		LightningTransAnimGroup[1] = canvasTrans.Find("SlotBG/MachineFront/LightningTrans/LightingTransAnim2").GetComponent<ImageAnimator>();

		Transform FreespinTrans = GameObject.Find ("FreespinCanvas").transform;
		FreespinMsgTextPro = FreespinTrans.Find ("FreespinMsg").GetComponent<TextMeshProUGUI>();
		FreespinCountGroup = FreespinTrans.Find ("FreespinCountBG").gameObject;
		FreespinCount = FreespinTrans.Find ("FreespinCountBG/FreespinCount").GetComponent<Text>();
	}

	/// <summary>
	/// Full server payload of the last spin; ShowSpinResult reads its "result", "user",
	/// "expAndLevelAndBonus" and "challenge" keys and does nothing while this is still null.
	/// </summary>
	SimpleJson.JsonObject spinResultData;

	/// <summary>
	/// Parsed reply: firstSpin, the freeSpins list, fchips as the round total and cost.
	/// </summary>
	LLSpinResponse spinResponse;
	/// <summary>
	/// CurFreespinIndex indexes spinResponse.freeSpins; CurFreespinTotalCount grows with retriggers
	/// and is shown as index + 1 over total, e.g. "3/10 SPINS".
	/// </summary>
	int CurFreespinIndex = 0, CurFreespinTotalCount = 0;
	/// <summary>
	/// Set when the first spin awards free spins; CheckFreespinAndRespin, StartFreespin and
	/// OnRespinEnd branch on it.
	/// </summary>
	bool isInFreespin = false;

	//Respin var
	int CurRespinIndex = 0, CurRespinCount = 0;
	/// <summary>
	/// Steps of the running respin feature. CurRespinIndex is the next step to play, and
	/// CurRespinCount is the displayed counter, set to 3 at start and again after any step whose
	/// count is above zero.
	/// </summary>
	List<LLSpinRespin> CurRespins;

	/// <summary>
	/// The spin being played: firstSpin first, then each free spin in turn; all result reading goes
	/// through it.
	/// </summary>
	LLSpin CurSpin;

	//Jackpot number
	long MiniNumber, MinorNumber, MajorNumber, MegaNumber;
	//Respin Win Number
	long RespinWinNumber = 0;
	/// <summary>
	/// CurWinNumber sums line wins, free-spin awards and respin wins for the win label; CurCost is
	/// the divisor for the win ratio.
	/// </summary>
	long CurWinNumber = 0, CurCost = 0;// cost: the cost of the last spin
	/// <summary>
	/// Count of type 11 tiles seen as reels from index 1 onward stop, reset per spin; it decides
	/// whether the second and third scatter sounds play.
	/// </summary>
	int CurHitBonusNum;
	/// <summary>
	/// Round total from fchips, zeroed when the request is sent; passed to the big-win wheel and
	/// jackpot display, and ShowSpinResult animates chips only when it is above zero.
	/// </summary>
	long WinChips = 150;

	/// <summary>
	/// Setup order matters: InitLabels sets totalBet through InitBet before the tournament below is
	/// initialised with it, and the state machine is registered before anything can call Spin.
	/// </summary>
	void Start ()
	{
		PlayerDataManager.Instance.gameObject.SetActive(true);
		PlayerDataManager.Instance.InitPlayerBar ();

		InitStates(); // Initialize the states.

		InitSlotType ();
		
		infoPanel.gameObject.SetActive(false);
		
		ClosePayTable();

		InitLabels();
		
		// Initialize the arena.
		InitArena();		// 创建转盘


		// Seconds per win band in WinType order; for example a 2x to 4x win (index 3) counts up
		// for 4 s and a 15x or larger win for 21 s.
		WinSoundPlayTime [0] = 0f;
		WinSoundPlayTime [1] = 1f;
		WinSoundPlayTime [2] = 1f;
		WinSoundPlayTime [3] = 4f;
		WinSoundPlayTime [4] = 5f;
		WinSoundPlayTime [5] = 8f;
		WinSoundPlayTime [6] = 10f;
		WinSoundPlayTime [7] = 12f;
		WinSoundPlayTime [8] = 15f;
		WinSoundPlayTime [9] = 21f;

		// Exactly one of the challenge panel or the tournament panel is shown, depending on the
		// slot economy's enableChallenge flag.
		if (EconomyController.Instance.GetSlotEconomy (SlotID).enableChallenge == false) {
			if (challengeManager != null) {
				challengeManager.gameObject.SetActive (false);
			}
			
			tournamentManager.gameObject.SetActive (true);
			tournamentManager.InitTournament (SlotID, totalBet);
			tournamentManager.UpdateBet (totalBet);
		} else {
			if (tournamentManager != null) {
				tournamentManager.gameObject.SetActive (false);
			}
			challengeManager.InitChallenge (SlotID);
			challengeManager.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Resolves the game type for SlotID, initialises Globals for it and gives the jackpot manager
	/// this slot's economy.
	/// </summary>
	void InitSlotType ()
	{
		GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID (SlotID);
		Globals.Instance.InitGlobalsByGameType (GameDefines.CurGameType);

		Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);

		if (jackpotManager != null)
		{
			//Set the slot machine id to jackpot manager as well.
			jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
		}
	}

	/// <summary>
	/// Registers three states under the names that GoToState and IsInState use elsewhere in this
	/// class ("Idle", "AutoSpin") and starts in Idle.
	/// </summary>
	void InitStates() 
	{
		// Add the moving forward states.
		this.AddState(new SlotMachineStateIdle<LightningLink>(this, "Idle"));

		this.AddState(new SlotMachineStateSpinOnce<LightningLink>(this, "SpinOnce"));

		this.AddState (new SlotMachineStateAutoSpin<LightningLink> (this, "AutoSpin"));

		this.GoToState("Idle");

		Debug.Log("Init State End");
	}

	/// <summary>
	/// After the base class changes the bet, the four jackpot labels are recomputed from the new
	/// totalBet.
	/// </summary>
	public override void SetBet()
	{
		base.SetBet();
		InitJackpotNumberByBet(totalBet);
	}

	/// <summary>
	/// Worked example: a total bet of 200 gives mini 1,600, minor 3,000, major 6,000 and mega
	/// 40,000.
	/// </summary>
	void InitJackpotNumberByBet(long betNumber)
	{
		//总注 200， mini：总注*8， minor：总注*15，major：总注*30 mega：总注*200。
		SetMiniNumber(betNumber * 8L);
		SetMinorNumber(betNumber * 15L);
		SetMajorNumber(betNumber * 30L);
		SetMegaNumber(betNumber * 200L);
	}

	/// <summary>
	/// "#,##0" adds group separators and drops decimals, so 1600 shows as "1,600" in cultures that
	/// use a comma.
	/// </summary>
	void SetMiniNumber(long number)
	{
		MiniNumber = number;
		MiniNumberText.text = MiniNumber.ToString ("#,##0");
	}

	void SetMinorNumber(long number)
	{
		MinorNumber = number;
		MinorNumberText.text = MinorNumber.ToString ("#,##0");
	}

	void SetMajorNumber(long number)
	{
		MajorNumber = number;
		MajorNumberText.text = MajorNumber.ToString ("#,##0");
	}

	void SetMegaNumber(long number)
	{
		MegaNumber = number;
		MegaNumberText.text = MegaNumber.ToString ("#,##0");
	}

	/// <summary>
	/// Chooses a bet tier from the player's chip count; the tier key is 1-based, so key 3 gives
	/// betIndex 2, and bet is the total split across lanes.
	/// </summary>
	protected override void InitBet ()
	{
		//获取bet
		
		KeyValuePair<int, long> initBetPair = EconomyController.Instance.GetBetTier (SlotID, UserController.Instance.User.player.chips);
		totalBet = initBetPair.Value;
		betIndex = initBetPair.Key - 1;
		bet = this.totalBet / this.lanes;
		betLabel.text = totalBet.ToString ("#,##0");

		InitJackpotNumberByBet(totalBet);

		if (jackpotManager != null) {
			jackpotManager.UpdateBet (totalBet);
		}
	}
	
	/// <summary>
	/// Animates the win label from its current value to val over time seconds.
	/// </summary>
	void SetWin(long val, float time = 2f){
		Debug.Log("Set Win");
		NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
	}

	void SetCurSpinState(SpinStateType sst)
	{
		CurSpinState = sst;
	}

	/// <summary>
	/// Putting the state back to SST_IDLE is what lets the next Spin call start a new round.
	/// </summary>
	public override void InitIdle ()
	{
		SetCurSpinState(SpinStateType.SST_IDLE);

		DelayShowEffectCoroutine = null;
	}
	
	// Initialize the labels.
	void InitLabels()
	{
		// The bet is set first because the jackpot labels are derived from it; the win label then
		// counts to 0.
		InitBet();
		
		SetWin(0);
	}
	
	// Initinalize the arena.
	void InitArena()
	{
		// Builds one reel object per line with a column of tiles each, laid out evenly between
		// PanelLeftTop and PanelRightBottom.
		totalLine = GameDefines.MaxLineNum;
		totalCell = GameDefines.MaxCellsPerLine;

		// 创建滚轴实体
		lineList = new SlotWheel_LightningLink[totalLine];
		float tileWidth = cellItemPrefab.GetComponent<SlotTile_LightningLink>().ShapeWidth;
		float tileHeight = cellItemPrefab.GetComponent<SlotTile_LightningLink>().ShapeHeight;
		float tileHalfHeight = tileHeight / 2f;

		Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
		Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);

		// Example: left edge -500, right edge 500, 5 reels of width 180 leave 100 spare units, so
		// each reel gets a 20-unit gap.
		LineSepratorSpace = (PanelRightBottom.localPosition.x - PanelLeftTop.localPosition.x - totalLine * tileWidth) / totalLine;
		
		for (int i = 0; i < totalLine; ++i) 
		{
			// Each reel is a Base object under the machine holding a Line child that carries the
			// SlotWheel component and the tiles.
			GameObject baseObj = new GameObject();;
			baseObj.name = "Base" + (i + 1).ToString("000");
			RectTransform rectTrans = baseObj.AddComponent<RectTransform>();
			baseObj.transform.SetParent(this.transform);
			baseObj.transform.localScale = Vector3.one;
			
			GameObject cellObj = new GameObject();
			cellObj.transform.parent = baseObj.transform;
			cellObj.AddComponent<RectTransform>();
			SlotWheel_LightningLink mcr = cellObj.AddComponent<SlotWheel_LightningLink>();
			mcr.idx = i;
			
			Transform cellTran = cellObj.transform;
			cellTran.SetParent(baseObj.transform);

			rectTrans.localPosition = new Vector3(0, 0, 0f);
			// Continuing the example, reel i is centred at -500 + i·200 + 90 + 10, so reel 0 sits
			// at -400 and reel 4 at 400.
			float posX = PanelLeftTop.localPosition.x + i * (tileWidth + LineSepratorSpace) + tileWidth / 2 + LineSepratorSpace / 2;
			float posY = tileHalfHeight;
			cellTran.localPosition = new Vector3(posX, posY, 0f);
			cellTran.localScale = Vector3.one;
			cellObj.name = "Line" + (i + 1).ToString("000");
			
			//------初始化轴
			mcr.items = new SlotTile_LightningLink[totalCell];
			
			//------每个轴上生成item
			for (int j = 0; j < totalCell; ++j)
			{
				GameObject item = (GameObject) GameObject.Instantiate(cellItemPrefab);
				item.name = "Tile" + (j + 1).ToString("000");
				Transform itemTran = item.transform;
				SlotTile_LightningLink sci = item.GetComponent<SlotTile_LightningLink>();
				sci.slotMachine = this;
				//Assign the slot and line id.
				sci.LineIdx = i;
				// Random starting face, shown until the first result matrix is applied.
				sci.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
				mcr.items[j] = sci;
				sci.idx = j;
				itemTran.SetParent(cellTran);
				// Tiles step downward one tile height at a time: with the Line at +h/2, tile 0 is
				// centred at h, tile 1 at 0 and tile 2 at -h relative to the base.
				itemTran.localPosition = Vector3.down * (j * tileHeight - tileHalfHeight);
				itemTran.localScale = Vector3.one;

				itemTran.localRotation = Quaternion.identity;

				// Respin sub-wheel events from every tile are routed to the two sound callbacks
				// below.
				sci.OnSubWheelMoveEnd = OnSubWheelEnd;
				sci.OnSubWheelMoveTimesLeft = OnSubWheelMoveTimesLeft;
			}
			
			mcr.idx = i;
			lineList[i] = mcr;
		}
	}

	//reset all effect when spin
	void StopAllEffect()
	{
		// Clears sounds, win lines, popups, counters, falling coins and reel lightning left from
		// the previous round.
		StopAllRollingSounds();
		ClearHighlightResult();
		StopWinEffects();
		StopTextEffect();

		FallDownCoinEffect.StopToFall();
		HideLightninEffect();
	}
	
	/// <summary>
	/// Resets all per-round state, starts the endless roll and enters ROLLING, which makes Update
	/// begin counting towards an automatic stop.
	/// </summary>
	void StartRoll()
	{
		StopAllEffect();

		StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));		// 开始无限转动
		
		SetCurSpinState(SpinStateType.SST_ROLLING);		
		
		bIsForceToStop = false;

		//the variables for expecting win
		bNeedWheelTwoExpectWin = false;
		bNeedWheelThreeExpectWin = false;

		//disable the bet buttons
		SetBetDownButtonActive (false);
		SetBetUpButtonActive (false);

		//Freespin and respin
		CurFreespinIndex = 0;
		isInFreespin = false;
		CurFreespinTotalCount = 0;

		//reset cur win
		CurWinNumber = 0;
		CurCost = 0;
		CurHitBonusNum = 0;

		PlayerDataManager.Instance.SetHomeButtonActive (false);

		DelaySounds.Clear ();
	}

	/// <summary>
	/// Used for each free spin: no server wait is needed because bGetResult stays true from the
	/// reply, so the roll ends on the first InfiniteRoll tick after time seconds.
	/// </summary>
	void QuickRollWheel(float time)
	{		
		bIsForceToStop = false;
		bStopSpinWhenRoll = false;

		HideLightninEffect();

		StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));		// 开始无限转动

		StartCoroutine(DelayAction(time, () => {
			//show results
			bStopSpinWhenRoll = true;
		}));
	}

	/// <summary>
	/// Copies ball value strings into Globals.NumberResultMatrix[i, j], with the outer list index
	/// as i; the incoming matrix must fit the global array's bounds.
	/// </summary>
	void SetNumberResultMatrix(List<List<string>> inMatrix)
	{
		for (int i = 0; i < inMatrix.Count; i++)
		{
			List<string> dataList = inMatrix[i];

			for (int j = 0; j < dataList.Count; j++)
			{
				string cellType = dataList[j];
				Globals.Instance.NumberResultMatrix[i, j] = cellType;
			}
		}
	}

	/// <summary>
	/// Loads a saved reply from Configs/LightningLinkResult.json and primes CurSpin and both result
	/// matrices in the same way the server callback does.
	/// </summary>
	void FakeData()
	{
		StreamReader sr = FileManager.OpenReadFileInEditor("Configs/LightningLinkResult.json");

		spinResponse = JsonHelper.DeserializeObject<LLSpinResponse> (sr.ReadToEnd ());


		CurSpin = spinResponse.firstSpin;
		SetResultMatrix(CurSpin.firstSpinResult.matrix);
		SetNumberResultMatrix (CurSpin.firstSpinResult.ball.valueMatrix);
	}

	/// <summary>
	/// Restarts a roll cycle on every reel each tick, and runs at least once; only when both the
	/// reply has arrived and a stop has been requested does it move on to the result roll.
	/// </summary>
	IEnumerator InfiniteRoll(float fTime)		// 循环结果的转动
	{
		do
		{
			for (int i = 0; i < totalLine; ++i)
			{
				lineList[i].StartRollCell();
			}

			yield return new WaitForSeconds(fTime);
		} while(!bGetResult || !bStopSpinWhenRoll);
		
		// Set the result to the containers.
		PlayResultAnimation();
	}
	
	// Roll the wheel.
	void RollWheel(int nIndex, float fRepeatTime, float fLastMoveTime, int nTotalCount, SlotWheel_LightningLink.OnWheelMoveEndMethod callback = null)
	{
		if (nIndex >= totalLine) return;
		
		if (callback != null)
		{
			lineList[nIndex].OnWheelMoveEnd = callback;
		}

		StartCoroutine (this.RepeatAction (fRepeatTime, nTotalCount,
		                                  (count) => {
												lineList[nIndex].RollCells(count, fRepeatTime, fLastMoveTime);
											},
											(count) => {									
												AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
											},
											(count) => {
												lineList[nIndex].RollCells(count, fRepeatTime, fLastMoveTime, false);
											}));
	}

	void DoRoll()
	{
		DoExpectWinRoll ();
	}

	/// <summary>
	/// Reel i rolls ResultCellNumPerLine + 8·i cells, so reels stop left to right; with 3 result
	/// cells the counts are 3, 11, 19, 27, 35. A forced stop outside free spins gives every reel 3.
	/// The fixed arrays allow at most five reels.
	/// </summary>
	void DoExpectWinRoll()
	{
		int ResultCellPerLine = GameDefines.ResultCellNumPerLine;
		int ExpWinAdditionCellPerLine = 8;
		if (bIsForceToStop && !isInFreespin)
		{
			ExpWinAdditionCellPerLine = 0;
		}
		int[] WheelCellRepeatCount = new int[5]{ResultCellPerLine, ResultCellPerLine, ResultCellPerLine, ResultCellPerLine, ResultCellPerLine};
		float[] WheelRepeatTime = new float[5]{GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime};
		float[] WheelLastMoveTime = new float[5]{GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime};
		
		for (int i = 0; i < totalLine; i++)
		{
			WheelCellRepeatCount[i] = ResultCellPerLine + i * ExpWinAdditionCellPerLine;			
		}
		
		// Entering SHOWRESULTROLLING here means spin presses during the result roll match no
		// branch in Spin and are ignored.
		this.SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
		
		for (int i = 0; i < totalLine; ++i) 
		{
			
			RollWheel(i, WheelRepeatTime[i], WheelLastMoveTime[i], WheelCellRepeatCount[i], OnWheelEnd);
			
		}
	}

	/// <summary>
	/// Calls Reset on every reel, used before a new roll or free spin.
	/// </summary>
	void HideLightninEffect()
	{
		for(int i = 0; i<lineList.Length; i++)
		{
			lineList[i].Reset();
		}
	}

	/// <summary>
	/// Runs as each reel stops. On reel 1 every type 11 tile plays scatter sound 0; reel 2 plays
	/// sound 1 only if one was already counted, and reel 3 plays sound 2 only if two were. Reel 0
	/// is not scanned. Example: tiles on reels 1 and 3 only play sound 0, while the reel 3 tile
	/// stays silent because the count is 1.
	/// </summary>
	void OnWheelEnd(int wheelIndex)
	{
		lineList[wheelIndex].CheckAndShowLightningEffect(true);

		if (wheelIndex >= 1)
		{
			for(int i=0; i<GameDefines.MaxShowCellsPerLine;i++)
			{
				if(lineList[wheelIndex].GetTileByIdx(i).GetTileType() == 11)
				{
					if(wheelIndex == 1)
					{
						AudioManager.Instance.PlaySoundEffect(ScatterSCArray[0], false);
					}
					else if(wheelIndex == 2)
					{
						if(CurHitBonusNum >= 1)
						{
							AudioManager.Instance.PlaySoundEffect(ScatterSCArray[1], false);
						}
					}
					else if(wheelIndex == 3)
					{
						if(CurHitBonusNum >= 2)
						{
							AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2], false);
						}
					}

					CurHitBonusNum++;
				}
			}
		}

		// Stopping of the last reel index, not of every reel, triggers the end-of-spin handling.
		if (wheelIndex == totalLine - 1)
		{
			OnAllWheelEnd();
		}
	}

	/// <summary>
	/// Plays the stop sound when a sub-wheel reports one move left.
	/// </summary>
	void OnSubWheelMoveTimesLeft(int count)
	{
		if(count == 1)
		{
			AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
		}
	}

	/// <summary>
	/// Plays the ball stop sound when a sub-wheel lands on a type 12 tile.
	/// </summary>
	void OnSubWheelEnd(SlotTileBase hitTile)
	{
		if (hitTile.GetTileType () == 12)
		{
			AudioManager.Instance.PlaySoundEffect(RespinBallStopSC, false);
		}
	}
	
	/// <summary>
	/// Draws every line win, adds the first-spin chips and plays the win effect, then waits that
	/// effect's length before moving on to free spins or respins; with no line wins the wait is 0.
	/// </summary>
	void OnAllWheelEnd()
	{
		float nextActionDelayMaxTime = 0f;

		if (CurSpin.firstSpinResult.lineWins.Count > 0)
		{
			for (int i = 0; i < CurSpin.firstSpinResult.lineWins.Count; i++)
			{
				// The last entry of line is the number of framed reels and the others are row
				// indices per reel; for example [1,0,0,2,1,3] means rows 1,0,0,2,1 with the first
				// three reels framed.
				LLLineWin llWin = CurSpin.firstSpinResult.lineWins[i];
				
				//multiple time win rule
				int winFrameIdx = llWin.line [llWin.line.Count - 1];
				
				WinLineData wld = new WinLineData();
				for (int j = 0; j < llWin.line.Count - 1; j++)
				{
					if(j < winFrameIdx)
					{
						wld.FrameDatas[j] = true;
					}
					
					wld.IndexDatas[j] = llWin.line[j];
				}
				
				DisplayOneLineResult(ref wld);
			}
			
			CurWinNumber += CurSpin.firstSpinResult.chips;
			
			nextActionDelayMaxTime += ShowWinEffectsByWinNumber(CurWinNumber);
		}
		
		// Kept in the field so that a spin press can complete it early.
		_showWinEffectTimer = Timer.Register(nextActionDelayMaxTime, () => {
			
			StopWinEffects();
			ClearHighlightResult();
			CheckFreespinAndRespin();
			
		});
	}

	void ShowFreespinCount(int count, int totalCount = 0)
	{	
		FreespinCount.text = count + "/" + totalCount + " SPINS";
		FreespinCountGroup.gameObject.SetActive(true);
	}

	void HideFreespinCount()
	{
		FreespinCountGroup.gameObject.SetActive (false);
	}

	/// <summary>
	/// Fading in starts from alpha 0; fading out deactivates the image only when the tween
	/// completes.
	/// </summary>
	void ShowFreespinBG( bool bShow, float time)
	{
		if (bShow) {
			FreespinBG.gameObject.SetActive(true);
			
			Color fColor = FreespinBG.color;
			fColor.a = 0;
			FreespinBG.color = fColor;
			FreespinBG.DOFade(1,time);
		} else {
			FreespinBG.DOFade(0,time).OnComplete(() => {
				FreespinBG.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// A 1 at matrix[i][j] marks the bonus tile at reel i, row j.
	/// </summary>
	void ShowBonusEffect(List<List<int>> matrix)
	{
		for(int i=0;i<matrix.Count;i++)
		{
			List<int> dataList = matrix[i];			
			for (int j = 0; j < dataList.Count; j++)
			{
				if(dataList[j] == 1)
				{
					lineList[i].GetTileByIdx(j).ShowBonusEffect(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Handles one feature per call, checking free spins first, then respins, then the end of the
	/// spin.
	/// </summary>
	void CheckFreespinAndRespin()
	{
		float nextActionDelayMaxTime = 0f;

		// Outside free spins an award shows the bonus tiles, adds the free-spin chips and plays
		// the bell; after the win effect the message shows for 2 s, the background and loop music
		// start 3 s later, and free spins begin 1 s after that.
		if (!isInFreespin) {
			if (CurSpin.freeSpinCount > 0) {
				ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);
				CurFreespinTotalCount += CurSpin.freeSpinCount;

				//Update winnumber
				long fPrice = CurSpin.firstSpinResult.freespin.chips;
				CurWinNumber += fPrice;
				nextActionDelayMaxTime = ShowWinEffectsByWinNumber(fPrice);

				AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip, false);
				
				_showWinEffectTimer = Timer.Register(nextActionDelayMaxTime, () => {
					StopWinEffects();
					
					//show the free spin count
					string showMsg = CurSpin.freeSpinCount + " Free Spins Awarded!";
					
					ShowFreespinMsg(showMsg, 2f);
					
					StartCoroutine(DelayAction(3f, () => {
						ShowFreespinBG(true, 0.5f);
						
						AudioManager.Instance.PlaySoundEffect(FreespinBGSound, true);
						
						StartCoroutine(DelayAction(1f, () => {
							StartFreespin();
						}));
					}));
				});

				// Set now rather than inside the timer so that StartFreespin, which runs later,
				// sees it.
				isInFreespin = true;
			} else if (CurSpin.respinResult.respins.Count > 0) {
				StartRespin(CurSpin.respinResult.respins);
			} else {
				OnFirstspinEnd();
			}
		} else {
			// Inside free spins a retrigger adds to the total, refreshes the counter and moves to
			// the next free spin after 1.5 s.
			if (CurSpin.freeSpinCount > 0) {
				ShowBonusEffect(CurSpin.firstSpinResult.freespin.matrix);

				string showMsg = CurSpin.freeSpinCount + " More Free Spins Awarded!";
				ShowFreespinMsg(showMsg, 1.5f);

				CurFreespinTotalCount += CurSpin.freeSpinCount;
				ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);

				nextActionDelayMaxTime = 1.5f;

				StartCoroutine(DelayAction(nextActionDelayMaxTime, () => {
					OnOnceFreeSpinEnd();
				}));
			} else if (CurSpin.respinResult.respins.Count > 0) {
				StartRespin(CurSpin.respinResult.respins);
			} else {
				OnOnceFreeSpinEnd();
			}
		}
	}
	
	/// <summary>
	/// Timeline from call: 0 s line group and bell; 1 s transition sound and first animation; 1.5 s
	/// bell stops; 3 s second animation; 5 s message; 7 s counter set to 3; 8 s sound stops and the
	/// first step plays.
	/// </summary>
	void StartRespin(List<LLSpinRespin> respins)
	{
		CurRespinIndex = 0;
		CurRespins = respins;

		//display the respin line
		RespinLineGroup.SetActive (true);
		AudioManager.Instance.PlaySoundEffect (FeatureBellSoundClip, false);

		float startRepinTime = 0f;
		StartCoroutine (DelayAction (1.5f, () => {
			AudioManager.Instance.StopSoundEffect(FeatureBellSoundClip);
		}));

		startRepinTime += 1.0f;
		StartCoroutine (DelayAction (startRepinTime, () => {
			AudioManager.Instance.PlaySoundEffect(LightningTransitionSC, false);
			//start the lightning transition animation
			LightningTransAnimGroup[0].SetFrameTime(1.5f);
			LightningTransAnimGroup[0].gameObject.SetActive(true);
			LightningTransAnimGroup[0].Play(0);
		}));

		startRepinTime += 2f;
		StartCoroutine (DelayAction (startRepinTime, () => {
			LightningTransAnimGroup[1].SetFrameTime(1.5f);
			LightningTransAnimGroup[1].gameObject.SetActive(true);
			LightningTransAnimGroup[1].Play(0);
		}));

		startRepinTime += 2f;
		StartCoroutine (DelayAction (startRepinTime, () => {
			string msgStr = "LIGHTNING RESPIN TRIGGERED!";
			
			ShowFreespinMsg(msgStr, 2f);
		}));


		startRepinTime += 2f;
		StartCoroutine (DelayAction (startRepinTime, () => {
			// The counter starts at 3 and RespinOnce decrements it before applying each step.
			CurRespinCount = 3;
			
			UpdateRespinNum(CurRespinCount);
			
			TriggerRespin ();
		}));

		startRepinTime += 1f;
		StartCoroutine (DelayAction (startRepinTime, () => {
			AudioManager.Instance.StopSoundEffect(LightningTransitionSC);
			RespinOnce();
		}));
	}

	/// <summary>
	/// Plays one respin step, then schedules itself again until every step is used, at which point
	/// OnRespinEnd runs.
	/// </summary>
	void RespinOnce()
	{
		float nextInterval = 0f;
		float maxRepeatTime = 0f;	// The max time to a repeat. Get the max value and use it for the cell trans time.

		if (CurRespinIndex < CurRespins.Count) 
		{
			AudioManager.Instance.PlaySoundEffect(RespinStartSC, false);

			CurRespinCount--;

			UpdateRespinNum(CurRespinCount);

			//get result
			LLSpinRespin lls = CurRespins[CurRespinIndex];

			// Each new ball gets a value of 20 + 10·IdCounter, counting up across reels within
			// this step.
			int IdCounter = 0;
			
			for (int i = 0; i < lls.dropMatrix.Count; ++i)
			{
				List<string> rowData = lls.dropMatrix[i];
				
				List<string> valueRowData = lls.matrix[i];
				
				for (int j = 0; j < rowData.Count; j++)
				{
					if(!string.IsNullOrEmpty(rowData[j]))
					{
						// Only non-empty drop cells get a new ball; lls.matrix must have the same
						// shape because it supplies the value string at the same position.
						nextInterval = lineList[i].RespinTile(j, 
						                               Globals.Instance.GetItemIdByName (rowData[j].ToLower()), 
						                               valueRowData[j],
						                               20 + IdCounter * 10);
						if(nextInterval > maxRepeatTime)
						{
							maxRepeatTime = nextInterval;
						}
						
						IdCounter++;
					}
				}
			}

			CurRespinIndex++;

			// Example: new balls returning 1.2, 1.6 and 2.0 give a max of 2.0; with more steps
			// left and count above zero the counter resets at 3.0 and the next step runs at 4.0.
			// On the last step the next call comes at 2.0 and ends the feature.
			if(CurRespinIndex < CurRespins.Count)
			{
				
				maxRepeatTime += 1f;

				if(lls.count > 0)
				{
					StartCoroutine(DelayAction(maxRepeatTime, () => {
						CurRespinCount = 3;
						
						UpdateRespinNum(CurRespinCount);
						
						TriggerRespin();
					}));
					
					maxRepeatTime += 1f;
				}
				
			}


			// Also scheduled after the final step, so the end of the feature comes from the else
			// branch on that next call.
			StartCoroutine(DelayAction(maxRepeatTime, () => {
				RespinOnce();
			}));

		}
		else
		{
			OnRespinEnd();
		}
	}

	/// <summary>
	/// Strikes and counts every ball, waits for that sequence plus 0.5 s, clears the feature UI,
	/// shows the respin win and then resumes free spins or ends the round.
	/// </summary>
	void OnRespinEnd()
	{
		// Returns the time at which the last ball has been counted, plus 0.5 s.
		float nextInterval = ShowRespinLightingEffect(0.5f);

		HideRespin();

		nextInterval += 0.5f;

		StartCoroutine(DelayAction(nextInterval, () => {
			//reset all SubWheel
			
			RespinLineGroup.SetActive(false);
			lightingAnim.gameObject.SetActive(false);
			RespinWinBox.SetActive(false);
			
			for(int i=0;i<lineList.Length;i++)
			{
				lineList[i].HideAllSubWheel();
			}

			//Winmap
			CurWinNumber += RespinWinNumber;
			// The band is judged from the respin win alone, while the win label counts to the
			// round total.
			float maxWinEffectTime = ShowWinEffectsByWinNumber(RespinWinNumber);

			_showWinEffectTimer = Timer.Register(maxWinEffectTime, () => {
				StopWinEffects();
				
				if(isInFreespin)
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
	/// Plays the free spin at CurFreespinIndex through a 1.5 s quick roll; its end leads through
	/// OnAllWheelEnd and CheckFreespinAndRespin to OnOnceFreeSpinEnd and back here until the list
	/// runs out.
	/// </summary>
	void StartFreespin()
	{
		if (isInFreespin && CurFreespinIndex < spinResponse.freeSpins.Count) {

			CurSpin = spinResponse.freeSpins [CurFreespinIndex];
			SetResultMatrix(CurSpin.firstSpinResult.matrix);
			
			SetNumberResultMatrix (CurSpin.firstSpinResult.ball.valueMatrix);
			
			ShowFreespinCount (CurFreespinIndex + 1, CurFreespinTotalCount);

			CurHitBonusNum = 0;

			QuickRollWheel (1.5f);
		} else {
			OnFreespinEnd();
		}
	}
	
	/// <summary>
	/// Advances to the next free spin; StartFreespin ends the feature once the index reaches the
	/// list length.
	/// </summary>
	void OnOnceFreeSpinEnd()
	{
		CurFreespinIndex++;
		StartFreespin ();
	}

	void OnFirstspinEnd()
	{
		OnSpinEnd ();
	}

	void OnFreespinEnd()
	{
		// Hide freespin count
		HideFreespinCount ();

		// Example: fchips 12,000 with 2,000 from the first spin shows "Free Spins Total
		// Win:10,000!".
		long freeSpinTotalWin = spinResponse.fchips - spinResponse.firstSpin.chips;

		string showMsg = "Free Spins Total Win:" + freeSpinTotalWin.ToString("#,##0") + "!";
		ShowFreespinMsg (showMsg, 2.5f);

		StartCoroutine (DelayAction (2.5f, () => {

			AudioManager.Instance.StopSoundEffect(FreespinBGSound);
			ShowFreespinBG (false, 1f);
		}));

		StartCoroutine (DelayAction (3.5f, () => {
			OnSpinEnd ();
		}));
	}
	
	/// <summary>
	/// Example: a winning auto spin waits 1.0 s before OnShowEffectEnd, and a losing manual spin
	/// waits 0 s.
	/// </summary>
	void OnSpinEnd()
	{
		//show the slot result for certain duration,
		//win effect should be shown in this duration.
		float showResultDuration = 0f;
		
		float delayTime = 0f; // Show spin effects separately.
		
		if (bWinGame == true) {
			
			showResultDuration = 0.5f;
		}
		
		
		// Extra 0.5 s in auto spin so the UI can update before the next spin starts.
		if (IsInState ("AutoSpin")) {
			
			delayTime = showResultDuration + 0.5f;//0.5 seconds for UI updating
			
		} else {
			delayTime = showResultDuration;
		}
		
		
		StopSpinSound ();
		
		ShowSpinResult(showResultDuration);
		
		Debug.Log("End of ShowSpin Result");
		
		SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
		DelayShowEffectCoroutine = StartCoroutine(DelayAction(delayTime, () => {
			OnShowEffectEnd();
		}));
	}
	
	/// <summary>
	/// Ends the round by re-enabling the bet and home buttons, possibly offering the big-win wheel
	/// or rating, and telling the current state the spin is over.
	/// </summary>
	void OnShowEffectEnd()
	{
		bStopSpinWhenRoll = false;
		SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
		fCurRollTime = 0;

		//enable the bet buttons
		SetBetDownButtonActive (true);
		SetBetUpButtonActive (true);
		PlayerDataManager.Instance.SetHomeButtonActive (true);

		if (CurWinType == WinType.WT_15X_MORE) {
			// Random.Range with integers excludes the maximum, giving 0 to 99; a chance of 30
			// passes on 31 of the 100 values.
			int showWheelPossibility = UnityEngine.Random.Range(0, 100);
			if(showWheelPossibility <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
			{
				//show win wheel
				StopAutoSpin();
				
				PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
			}
			else
			{
				//show rating
				if(UserController.Instance.CanRateApp())
				{
					StopAutoSpin();
					PlayerDataManager.Instance.ratingManager.Open();
				}
			}
		}

		// Called last so the state machine sees buttons and spin state already reset.
		GetCurState().OnSpinEnd();
	}


	/// <summary>
	/// Applies the stored server payload: user data, challenge progress, level bar and level-up
	/// window.
	/// </summary>
	void ShowSpinResult(float time)
	{
		if (spinResultData != null) {

			// Show the user chips
			DDSpinResult ddSpinResult = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
			User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
			LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

			//Show the player chips
			if (WinChips > 0) {
				// The lambda reads the chip count when it runs, 0.5 s later, which is after
				// UpdateUser below has received the server's user data.
				StartCoroutine (DelayAction (0.5f, () => {
					PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, 
					                                                 true,
					                                                 time, 
					                                                 false);
				}));
			}

			UserController.Instance.UpdateUser (user);

			if (EconomyController.Instance.GetSlotEconomy (SlotID).enableChallenge == true) {
				ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);
				
				challengeManager.UpdateChallenge(challengeResult);
			}
			
			PlayerDataManager.Instance.UpdateLevelBarProgress ();

			PlayerDataManager.Instance.ShowLevelUpWindow (levelUpBonus);
		}
	}
	
	/// <summary>
	/// Destroys every drawn win line and empties the list so the next round starts with none.
	/// </summary>
	void ClearHighlightResult()
	{
		// Destroy all the result lines.
		for (int i = 0; i < winLines.Count; ++i)
		{
			VectorLine obj = winLines[i];
			VectorLine.Destroy(ref obj);
		}
		winLines.Clear();
	}
	
	Color GetLineRandomColor()
	{
		return LineColorGradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
	}
	
	/// <summary>
	/// Builds a discrete VectorLine, where each pair of points is one segment, running from reel to
	/// reel through tile centres. Where a tile is framed, the line stops at the frame edge, found
	/// by intersecting the centre-to-centre segment with the tile's edges, and the frame itself is
	/// appended.
	/// </summary>
	void DisplayOneLineResult(ref WinLineData wld)
	{
		List<Vector3> linePoints = new List<Vector3>();

		// The chosen colour is stored in wld, so drawing the same data again keeps the same
		// colour.
		if (!wld.HasSetColor)
		{
			Color lineRandomColor = GetLineRandomColor();
			wld.LineColor = lineRandomColor;
			wld.HasSetColor = true;
		}
		
		SlotTile_LightningLink lastTile = null;
		SlotTile_LightningLink curTile = null;
		
		for (int wheelIdx = 0; wheelIdx < GameDefines.MaxLineNum; wheelIdx++)
		{
			int curRowIdx = wld.IndexDatas[wheelIdx];
			
			curTile = lineList[wheelIdx].GetTileByIdx(curRowIdx);
			
			if (wheelIdx > 0)
			{
				int lastRowIdx = wld.IndexDatas[wheelIdx - 1];
				
				// A row index no larger than the previous one means the line goes level or upward,
				// because rows are laid out downward; it leaves the previous tile through its top
				// or right edge and enters the current one through its bottom or left edge.
				if (curRowIdx <= lastRowIdx)
				{
					if(wld.FrameDatas[wheelIdx - 1])
					{
						Vector3 lineInterSectionPoint;
						
						if (UtilityFunctions.LineIntersectionPoint3D(lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0), 
						                                             lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0),
						                                             lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
						else if (UtilityFunctions.LineIntersectionPoint3D(lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0), 
						                                                  lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0),
						                                                  lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
					}
					else
					{
						linePoints.Add(lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0));
					}
					
					if (wld.FrameDatas[wheelIdx])
					{
						Vector3 lineInterSectionPoint;
						
						if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0),
						                                             curTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0),
						                                             lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
						else if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0),
						                                                  curTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0),
						                                                  lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
					}
					else
					{
						linePoints.Add(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0));
						
						// On the last reel an extra segment from the centre to the right edge
						// carries the line out of the reels.
						if (wheelIdx == GameDefines.MaxLineNum - 1)
						{
							linePoints.Add(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0));
							linePoints.Add(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Right, 0));
						}
					}
				}
				else
				{
					// Going downward, the line leaves through the previous tile's bottom or right
					// edge and enters the current tile through its top or left edge.
					if (wld.FrameDatas[wheelIdx - 1])
					{
						Vector3 lineInterSectionPoint;
						
						if (UtilityFunctions.LineIntersectionPoint3D(lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0), 
						                                             lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0),
						                                             lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
						else if (UtilityFunctions.LineIntersectionPoint3D(lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0), 
						                                                  lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomRight, 0),
						                                                  lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
					}
					else
					{
						linePoints.Add(lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0));
					}
					
					if (wld.FrameDatas[wheelIdx])
					{
						Vector3 lineInterSectionPoint;
						
						if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0),
						                                             curTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopRight, 0),
						                                             lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                             out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
						else if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.TopLeft, 0),
						                                                  curTile.GetAnchorPos(SlotTileBase.TileAnchorType.BottomLeft, 0),
						                                                  lastTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0),
						                                                  out lineInterSectionPoint))
						{
							linePoints.Add(lineInterSectionPoint);
						}
					}
					else
					{
						linePoints.Add(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0));
						
						if (wheelIdx == GameDefines.MaxLineNum - 1)
						{
							linePoints.Add(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Middle, 0));
							linePoints.Add(curTile.GetAnchorPos(SlotTileBase.TileAnchorType.Right, 0));
						}
					}
				}
			}
			
			// Framed tiles add their outline segments after the connecting segment.
			if (wld.FrameDatas[wheelIdx])
			{
				linePoints.AddRange(curTile.GetFrameVectors(lineWidth));
			}
			
			lastTile = curTile;
		}
		
		// Discrete lines draw every two points as a separate segment, which matches how the points
		// are added in pairs above.
		LineType lineType = LineType.Discrete;
		VectorLine winLine = new VectorLine ("winLine", linePoints, null, lineWidth, lineType);
		winLine.SetColor(wld.LineColor);
		winLine.Draw();
		winLines.Add(winLine);
	}

	/// <summary>
	/// Runs at feature start and after each step that resets the counter to 3.
	/// </summary>
	void TriggerRespin()
	{
		//trigger lighting effect
		RespinNumText.transform.parent.gameObject.SetActive (true);
		RespinEffect.gameObject.SetActive (true);
		RespinEffect.Play (0);
		AudioManager.Instance.PlaySoundEffect (ResetToThreeSC, false);
	}

	void HideRespin()
	{
		//hide lighting effect
		RespinNumText.transform.parent.gameObject.SetActive (false);
	}

	void UpdateRespinNum(int num)
	{
		RespinNumText.text = "" + num;
	}

	/// <summary>
	/// Shows the message for time seconds, then fades it over 0.5 s; HideFreespinMsg restores alpha
	/// to 1 so the next message is visible.
	/// </summary>
	void ShowFreespinMsg(string msg, float time)
	{
		FreespinMsgTextPro.SetText (msg);
		FreespinMsgTextPro.gameObject.SetActive (true);

		StartCoroutine (DelayAction(time, () => {
			FreespinMsgTextPro.DOFade(0f, 0.5f).OnComplete(HideFreespinMsg);
		}));		
	}

	void HideFreespinMsg()
	{

		FreespinMsgTextPro.gameObject.SetActive (false);

		Color currentColor = FreespinMsgTextPro.color;
		currentColor.a = 1f;
		FreespinMsgTextPro.color = currentColor;
	}

	/// <summary>
	/// Points the bolt at the given tile and stretches it to reach.
	/// </summary>
	void LightningTo(int wheelIdx, int rowIdx, float time)
	{
		//LightingObj
		RectTransform lightRectTran = LightingObj.GetComponent<RectTransform> ();
		Vector3 wePos = lightRectTran.position;
		lightningStartPos = wePos;

		// The distance to tile 2 of reel 2 is the unit length; for example, a unit of 300 with a
		// target 450 away gives a scale of 1.5.
		RectTransform targetRectTran = lineList [2].GetTileByIdx (2).GetComponent<RectTransform> ();
		Vector3 baseWPos = targetRectTran.position;
		float globalBaseLen = Vector3.Distance(wePos, baseWPos);
		
		RectTransform sourceRectTran = lineList[wheelIdx].GetTileByIdx (rowIdx).GetComponent<RectTransform> ();
		Vector3 sWPos = sourceRectTran.position;
		sWPos.z = wePos.z;
		lightningEndPos = sWPos;
		float globalTargetLen = Vector3.Distance(wePos, sWPos);

		Vector3 dirVector = (sWPos - wePos).normalized;
		// Turns the sprite's down axis onto the direction of the target; the target z is set to
		// the origin's z first.
		Quaternion rotQuat = Quaternion.FromToRotation(Vector3.down, dirVector);

		float ratio = globalTargetLen / globalBaseLen;

		LightingObj.transform.rotation = rotQuat;
		LightingObj.transform.localScale = Vector3.one * ratio;

		// Show lightning effect
		lightingAnim.gameObject.SetActive(true);
		lightingAnim.SetFrameTime(time);
		lightingAnim.Play(0);
	}

	/// <summary>
	/// Strikes each type 12 tile in reel-then-row order and schedules its value to count in; the
	/// return value is when the whole sequence is done.
	/// </summary>
	float ShowRespinLightingEffect(float intervalTime)
	{
		int RespinOrder = 0;
		float startShowLightningTime = 0.5f;

		float nextActionIntevalTime = 0f;
		float nextActionTime = 0f;

		RespinWinNumber = 0;
		RespinWinBox.gameObject.SetActive (true);



		List<List<long>> winMap = CurSpin.respinResult.winMap;
		for (int i=0;i<lineList.Length;i++)
		{
			for(int j=0;j<GameDefines.MaxShowCellsPerLine;j++)
			{
				// Per-iteration copies so that each delayed lambda keeps its own reel and row.
				int cachedI = i;
				int cachedJ = j;

				SlotTile_LightningLink tile = lineList[i].GetTileByIdx(j);
				if(tile.GetTileType () == 12)
				{
					// With an interval of 0.5, ball k strikes at k seconds and counts in at k +
					// 0.5; three balls return 2.5 + 0.5 = 3.0, and no balls return 0.5.
					nextActionTime = (intervalTime + startShowLightningTime) * RespinOrder;
					
					StartCoroutine(DelayAction(nextActionTime, () => {

						LightningTo(cachedI, cachedJ, intervalTime);
					}));

					nextActionIntevalTime = intervalTime + nextActionTime;
					StartCoroutine(DelayShowLightningEffect(nextActionIntevalTime, winMap[cachedI][cachedJ], tile, RespinOrder));

					RespinOrder++;
				}
			}
		}
		
		return nextActionIntevalTime + intervalTime;
	}

	/// <summary>
	/// Adds a ball's value to the respin win, refreshes the popup, pulses the jackpot panel if the
	/// tile names one and plays a random lightning sound.
	/// </summary>
	IEnumerator DelayShowLightningEffect(float delayTime, long winNum, SlotTile_LightningLink stll, int orderIndex)
	{
		yield return new WaitForSeconds(delayTime);

		RespinWinNumber += winNum;

		SetRespinWinNumber(RespinWinNumber);

		JackpotType jpt = GetJackpotTypeByNumberStr (stll.RespinTargetNumStr);
		if (jpt != JackpotType.JT_NONE) {
			HighlightJackpot(jpt);
		}

		int SoundIndex = UnityEngine.Random.Range(0,LightningSoundClipArray.Length);
		AudioManager.Instance.PlaySoundEffect(LightningSoundClipArray[SoundIndex], false);
	}

	void SetRespinWinNumber(long number)
	{
		RespinWinNumberText.text = "" + number;
	}

	/// <summary>
	/// Case-insensitive, so "mini" maps to JT_MINI and a value such as "50" maps to JT_NONE;
	/// numberStr must not be null.
	/// </summary>
	JackpotType GetJackpotTypeByNumberStr(string numberStr)
	{
		if (numberStr.ToUpper ().Equals ("MINI")) {
			return JackpotType.JT_MINI;
		} else if (numberStr.ToUpper ().Equals ("MAJOR")) {
			return JackpotType.JT_MAJOR;
		} else if (numberStr.ToUpper ().Equals ("MINOR")) {
			return JackpotType.JT_MINOR;
		} else if (numberStr.ToUpper ().Equals ("MEGA")) {
			return JackpotType.JT_MEGA;
		} else {
			return JackpotType.JT_NONE;
		}
	}

	void HighlightJackpot(JackpotType jackpotType)
	{

		Transform targetParent = null;

		switch (jackpotType) {
		case JackpotType.JT_MINI:
			targetParent = MiniNumberText.transform.parent;
			break;
		case JackpotType.JT_MINOR:
			targetParent = MinorNumberText.transform.parent;
			break;
		case JackpotType.JT_MAJOR:
			targetParent = MajorNumberText.transform.parent;
			break;
		case JackpotType.JT_MEGA:
			targetParent = MegaNumberText.transform.parent;
			break;
		default :
			break;
		}

		if (targetParent != null)
		{
			// Punch-scales the jackpot panel by 0.5 over 0.5 s with 6 vibrations.
			targetParent.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 6);
		}
	}

	/// <summary>
	/// Plays rolling sound 2 for time seconds, then its terminator, and starts the coin fall.
	/// </summary>
	void ShowRespinWinEffect(float time)
	{
		PlaySoundWhileTime (RollingSoundClipArray [(int)RollingSoundType.RST_ROLLING2], time, 
		                    RollingSoundClipArray [(int)RollingSoundType.RST_ROLLING2TERMINATOR]);

		FallDownCoinEffect.StartToFall();
	}

	/// <summary>
	/// Picks a band from the ratio of winNum to CurCost, plays that band's sound and effect, and
	/// returns its duration, which callers use as the delay before their next step.
	/// </summary>
	float ShowWinEffectsByWinNumber(long winNum)
	{
		// Example: 4,500 on a cost of 300 gives 15, the 15x or larger band: 21 s, popup, coins and
		// sounds 2/3. 600 gives 2: 4 s and sounds 0/1, with no popup.
		float winScale = (float)winNum / (float)CurCost;
		
		WinType winType = GetWinTypeBy (winScale);

		int rollingSoundType = 0;
		int rollingTerminatorSoundType = 0;
		float winSoundPlayTime = WinSoundPlayTime [(int)winType];
		
		switch (winType) {
		case WinType.WT_NOWIN:
			break;
		case WinType.WT_LE_1X:
		case WinType.WT_1X_2X:
		case WinType.WT_2X_4X:
		case WinType.WT_4X_5X:
			rollingSoundType = 0;
			rollingTerminatorSoundType = 1;
			break;
		case WinType.WT_5X_6X:
		case WinType.WT_6X_9X:
		case WinType.WT_9X_12X:
		case WinType.WT_12X_15X:
			rollingSoundType = 2;
			rollingTerminatorSoundType = 3;
			winPopupbox.SetActive(true);
			NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, winSoundPlayTime);
			
			FallDownCoinEffect.StartToFall();
			break;
		case WinType.WT_15X_MORE:
			rollingSoundType = 2;
			rollingTerminatorSoundType = 3;
			
			winPopupbox.SetActive(true);
			NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, winSoundPlayTime);
			
			FallDownCoinEffect.StartToFall();
			break;
		default:
			Debug.LogError("Unknown WinType");
			break;
		}
		
		// The label counts to the round total so far, not to winNum.
		SetWin(CurWinNumber, winSoundPlayTime);
		PlaySoundWhileTime (RollingSoundClipArray [rollingSoundType], winSoundPlayTime, 
		                    RollingSoundClipArray [rollingTerminatorSoundType]);
		
		CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;
		
		// For a progressive win the popup is replaced by the jackpot manager's display of
		// WinChips.
		if (bWinProgressive && jackpotManager != null) {
			winPopupbox.SetActive(false);
			jackpotManager.ShowJackPotWin (WinChips, WinSoundPlayTime [(int)winType]);
		}

		return winSoundPlayTime;
	}
	
	/// <summary>
	/// Setting SHOWEFFCTEND means spin presses are ignored until the next step changes the state
	/// again.
	/// </summary>
	public void StopWinEffects()
	{
		winPopupbox.SetActive( false );
		FallDownCoinEffect.StopToFall();
		StopTextEffect();
		StopAllRollingSounds();
		
		CurSpinState = SpinStateType.SST_SHOWEFFCTEND;
	}

	/// <summary>
	/// Shows or hides every animator in the array, restarting each from frame 0 when shown.
	/// </summary>
	void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
	{
		foreach(ImageAnimator lightAnim in lightEffectArray)
		{
			lightAnim.gameObject.SetActive(bEnable);

			if(bEnable)
			{
				lightAnim.Play(0);
			}
		}
	}
	
	/// <summary>
	/// Stops the count-up on the win, bet and popup labels and hides the popup.
	/// </summary>
	void StopTextEffect()
	{
		NumberCounter.Instance.Stop(winLabel);
		NumberCounter.Instance.Stop(betLabel);
		NumberCounter.Instance.Stop(winPopupLabel);
		winPopupbox.SetActive(false);
	}

	/// <summary>
	/// In IDLE with enough chips, the chip display drops by the bet over 2 s, the request goes out
	/// and the reels start; without enough chips, auto spin stops, the state returns to Idle and
	/// the out-of-credit window opens.
	/// </summary>
	public void Spin()
	{
		if (CurSpinState == SpinStateType.SST_IDLE) 
		{
			bGetResult = false;
			if(totalBet <= UserController.Instance.User.player.chips){
				winLabel.text = "" + 0;
				winPopupLabel.text = "" + 0;
				PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, 
				                                                 false,
				                                                 2f, 
				                                                 false);
				DoRemoteSpin(); // get the win number before starting the roll

				StartRoll();
			}
			else
			{
				//Out of credit pop
				StopAutoSpin ();
				//change to idle state
				GoToState("Idle");

				PlayerDataManager.Instance.outOfCreditManager.Open();
			}
		}
		else if(CurSpinState == SpinStateType.SST_ROLLING)//rolling  press spin button
		{
			// A press during rolling asks for a stop; the reels still wait for the reply before
			// stopping.
			bIsForceToStop = true;
			StartToStopRolling();
			
		}
		else if(CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
		{
			if (jackpotManager != null) {
				jackpotManager.CancelJackPotWinEffect();
			}
				
			// Completing the timer runs its callback at once, so the round jumps to its next step.
			if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
			{
				_showWinEffectTimer.CompleteRightNow();
			}
		}
	}

	/// <summary>
	/// Sets the flag InfiniteRoll checks and disables the spin button until the round ends.
	/// </summary>
	public void StartToStopRolling()
	{
		bStopSpinWhenRoll = true;

		SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
	}
	
	void PlayResultAnimation()
	{
		DoRoll();
	}

	/// <summary>
	/// Sends the spin request and, in the reply callback, stores the parsed result and derives the
	/// win band of the whole round.
	/// </summary>
	public void RunLightningLink()
	{
		JsonObject sj = new JsonObject ();
		
		sj["slotId"] = SlotID;
		// 30 lines with integer division: a total bet of 3,000 sends 100 per line, and 3,010 also
		// sends 100.
		sj["betPerLine"] = (long)(totalBet / 30);
		sj["betLines"] = 30;
		if (EconomyController.Instance.GetSlotEconomy (SlotID).enableChallenge == true) {
			sj["enableChallenge"] = true;
		}
		AnalyticsManager.LogSlotSpin (SlotID, totalBet);

		WinChips = 0;

		PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, sj, (data) => {
			LLSpinResponse response = JsonHelper.DeserializeObject<LLSpinResponse>((JsonObject)data["result"]);
			spinResultData = data;
			spinResponse = response;
			CurSpin = spinResponse.firstSpin;
			SetResultMatrix(CurSpin.firstSpinResult.matrix);
			SetNumberResultMatrix(CurSpin.firstSpinResult.ball.valueMatrix);
			// Set only after both matrices are filled, so the roll loop cannot stop on a stale
			// result.
			bGetResult = true;

			WinChips = response.fchips;
			CurCost = response.cost;

			// The band comes from the whole round's fchips, e.g. 6,000 on a cost of 300 is 20x;
			// OnShowEffectEnd uses it to decide the big-win wheel.
			float winTimes = (float)response.fchips / (float)response.cost;
			CurWinType = GetWinTypeBy(winTimes);
			bWinGame = CurWinType != WinType.WT_NOWIN;

			bWinProgressive = response.winProgressive;
		});
	}

	/// <summary>
	/// Lower bounds are inclusive and upper bounds exclusive: 0 is no win, 2.0 falls in 2x to 4x
	/// and 15.0 falls in 15x or more.
	/// </summary>
	WinType GetWinTypeBy(float winTimes)
	{
		WinType winType;

		if (winTimes <= 0f) {
			winType = WinType.WT_NOWIN;
		} else if (winTimes < 1f) {
			winType = WinType.WT_LE_1X;
		} else if (winTimes < 2f) {
			winType = WinType.WT_1X_2X;
		} else if (winTimes < 4f) {
			winType = WinType.WT_2X_4X;
		} else if (winTimes < 5f) {
			winType = WinType.WT_4X_5X;
		} else if (winTimes < 6f) {
			winType = WinType.WT_5X_6X;
		} else if (winTimes < 9f) {
			winType = WinType.WT_6X_9X;
		} else if (winTimes < 12f) {
			winType = WinType.WT_9X_12X;
		} else if (winTimes < 15f) {
			winType = WinType.WT_12X_15X;
		} else {
			winType = WinType.WT_15X_MORE;
		}

		return winType;
	}

	/// <summary>
	/// The server spin. The events under this expression will be running when 
	/// connects to the remote server.
	/// </summary>
	void DoRemoteSpin()
	{
		RunLightningLink();
	}

	/// <summary>
	/// The spin sound plays on every call, including presses that only request a stop or skip an
	/// effect.
	/// </summary>
	public override void DoSpin ()
	{
		Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
	
		// Play spin sound
		AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
		
		Spin();
	}
	
	/// <summary>
	/// The state handles the press before the pressed flag is set.
	/// </summary>
	public override void OnSpinButtonPressed()
	{
		GetCurState().OnSpinButtonPressed();
		
		bSpinButtonPressed = true;
	}
	
	public override void OnSpinButtonReleased()
	{
		GetCurState().OnSpinButtonReleased();

		bSpinButtonPressed = false;
	}

	void Update()
	{
		if (CurSpinState == SpinStateType.SST_ROLLING)
		{
			fCurRollTime += Time.deltaTime;
			
			// The reply is only checked after NormalAutoStopTime; before that, the reels roll
			// regardless.
			if (fCurRollTime > NormalAutoStopTime)
			{
				if(bGetResult)
				{
					StartToStopRolling ();
					fCurRollTime = 0;
				}
				else if(fCurRollTime > MaxWaitStopTime)
				{
					Debug.Log("Time out: no response");
					fCurRollTime = 0;
					
					//GeneralErrorShow
					MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");

				}
				
			}
		}
		
		GetCurState ().Update (Time.deltaTime);
		
		// Escape returns to the lobby only while idle.
		if (Input.GetKeyDown (KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE) {
			SceneManager.Instance.EnterSceneAsync("Lobby");
		}
		
		// Releasing T draws a fixed sample line with the first three reels framed, drops a type 12
		// ball with value "50" into row 1 of reel 0 and pulses the mega panel.
		if (Input.GetKeyUp (KeyCode.T)) 
		{
			WinLineData wld = new WinLineData();
			wld.IndexDatas[0] = 0;
			wld.IndexDatas[1] = 0;
			wld.IndexDatas[2] = 0;
			wld.IndexDatas[3] = 2;
			wld.IndexDatas[4] = 1;
			
			wld.FrameDatas[0] = true;
			wld.FrameDatas[1] = true;
			wld.FrameDatas[2] = true;
			wld.FrameDatas[3] = false;
			wld.FrameDatas[4] = false;

			DisplayOneLineResult (ref wld);

			lineList[0].RespinTile(1, 12, "50", 50);

			HighlightJackpot(JackpotType.JT_MEGA);
		}

		// Shows the last bolt path from LightningTo as a green line in the Scene view.
		Debug.DrawLine (lightningStartPos, lightningEndPos, Color.green);
	}
}
