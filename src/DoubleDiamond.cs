/*
 * Runs one slot machine scene, from building its reels to sending spin requests and showing the
 * results. A tap in the idle phase sends the bet to the server and starts the rolling loop. The
 * reels keep cycling until the server's answer has arrived and a stop has been requested, either
 * by a tap or by Update's timer. Then each of the three reels stops on a scripted schedule, with
 * anticipation effects between stops. After the third stop the payout, highlights, lights and
 * sounds play, and the phase returns to the shared state machine. The server callback fills
 * spinResult, WinChips, CurWinType and bWinGame, and every later display step reads them.
 * CurSpinState moves IDLE, ROLLING, SHOWRESULTROLLING, BEGINSHOWEFFECT, SHOWEFFCTEND; Spin and
 * Update branch on it.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using Vectrosity;

public class DoubleDiamond : SlotMachine
{
	//rolling sound
	private enum RollingSoundType
	{
		/// <summary>
		/// These values index RollingSoundClipArray in ShowWinEffects, so the clip array must be
		/// ordered to match this enum.
		/// </summary>
		RST_ROLLING1,
		RST_ROLLING1TERMINATOR,
		RST_ROLLING2,
		RST_ROLLING2TERMINATOR,
		RST_NUM
	};

	//sound by win type
	private enum WinType
	{
		/// <summary>
		/// Chosen from the win-to-cost ratio in RunDoubleDiamond and used to index
		/// WinSoundPlayTime, which WT_MAXNUM sizes. OnShowEffectEnd tests a range of these values,
		/// so the declaration order matters.
		/// </summary>
		WT_NOWIN,
		WT_LE_5X,
		WT_5X_10X,
		WT_10X_15X,
		WT_15X_20X,
		WT_20X_40X,
		WT_40X_MORE,
		WT_MAXNUM
	};

	//spin state
	private enum SpinStateType
	{
		/// <summary>
		/// Phase of the current spin. Spin treats a tap differently in each phase, and Update only
		/// runs the roll timer while ROLLING.
		/// </summary>
		SST_IDLE,
		SST_ROLLING,
		SST_SHOWRESULTROLLING,
		SST_BEGINSHOWEFFECT,
		SST_SHOWEFFCTEND,
	};

	/// <summary>
	/// Red lights play for wins up to 15x, colorful lights for 15x and above, and machine lights
	/// for every win; StopWinEffects turns all three groups off.
	/// </summary>
	public ImageAnimator[] RedLightEffectArray;
	public ImageAnimator[] MachineLightEffectArray;
	public ImageAnimator[] ColorfulLightEffectArray;

	/// <summary>
	/// Lit while reel two (set 2) or reel three (set 3) is still moving under an anticipation stop.
	/// </summary>
	public ImageAnimator[] ExpectWinLightEffectArray2;
	public ImageAnimator[] ExpectWinLightEffectArray3;

	/// <summary>
	/// Transform of each reel's SlotWheel object, indexed by reel and filled by InitArena.
	/// </summary>
	private Transform[] lines;

	public HighLightSlotTile[] HighLightItems;
	public GameObject HighLightMask;

	public bool isAuto = false;

	private Vector3 cellSize = new Vector3(1.6f, 1.0f, 1);
	public float LineSepratorSpace = 0.2f;
	private Vector3 cellScale = new Vector3(1, 1, 1);
	public IList<HighlightLine> highlightLines = new List<HighlightLine>();

	public IList<VectorLine> winLines = new List<VectorLine>();

	public float TileSepratorSpace = 0f;
	private SlotWheel[] lineList;

	//win cash
	private long WinChips = 150;

	//time in seconds to delay before int to stop rolling
	private float NormalAutoStopTime = 1;
	/// <summary>
	/// While rolling without a server result, Update shows a connection error once the roll time
	/// passes this many seconds. It then resets the timer, so the error repeats every 30 s until an
	/// answer comes.
	/// </summary>
	private float MaxWaitStopTime = 30;

	//sound relative
	private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
	public AudioClip[] BonusSoundClipArray;
	public AudioClip ReelAnticipationSoundClip;
	[HideInInspector]
	public int totalLine;
	/// <summary>
	/// Tiles created per reel in InitArena.
	/// </summary>
	int totalCell;

	//result
	//has get server result
	bool bGetResult;
	/// <summary>
	/// Set by StartToStopRolling and cleared in OnShowEffectEnd; InfiniteRoll only ends once both
	/// this and bGetResult are true.
	/// </summary>
	bool bStopSpinWhenRoll;

	//win game
	bool bWinGame;
	/// <summary>
	/// Set from the server result; ShowWinEffects then hands the payout display to jackpotManager.
	/// </summary>
	bool bWinProgressive;

	//is force to stop
	[HideInInspector]
	public bool bIsForceToStop;

	//rolling
	Coroutine RollCoroutine;
	/// <summary>
	/// Pending wait before OnShowEffectEnd; kept so a tap during BEGINSHOWEFFECT can cancel it and
	/// end the effects at once.
	/// </summary>
	Coroutine DelayShowEffectCoroutine;

	//need wheel two expect win
	[HideInInspector]
	public bool bNeedWheelTwoExpectWin;

	//need wheel three expect win
	[HideInInspector]
	public bool bNeedWheelThreeExpectWin;

	//must paly bonus
	[HideInInspector]
	public bool bNeedPlayBonus2;

	/// <summary>
	/// When true, wheel three's stop plays BonusSoundClipArray[2], but only under three-reel
	/// anticipation.
	/// </summary>
	[HideInInspector]
	public bool bNeedPlayBonus3;

	//expect win
	ExpectWinStrategy expectWinStry;

	ExpectWinStrategyFactory expectWinStryFactory;

	Coroutine WinHighlightCoroutine;
	/// <summary>
	/// Non-null while the win-line highlight loop runs; HighlightResult starts at most one, and
	/// ClearHighlightResult stops it and sets it back to null.
	/// </summary>
	Coroutine WinLinesHighlightCoroutine;

	/// <summary>
	/// Per-reel flag handed to each SlotWheel in RollWheel; RunDoubleDiamond clears every entry at
	/// the start of each spin.
	/// </summary>
	bool[] ResultHaveBlank;

	private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

	/// <summary>
	/// Seconds spent in ROLLING, counted up in Update and reset on auto-stop, on timeout and in
	/// OnShowEffectEnd.
	/// </summary>
	float fCurRollTime;

	WinType CurWinType;

	/// <summary>
	/// Whole server response of the last spin; its "user", "expAndLevelAndBonus" and "result"
	/// entries are parsed again by each display step.
	/// </summary>
	JsonObject spinResult;

	public bool NeedPlayBounus2
	{
		get { return bNeedPlayBonus2; }
		set { bNeedPlayBonus2 = value; }
	}

	public bool NeedPlayBounus3
	{
		get { return bNeedPlayBonus3; }
		set { bNeedPlayBonus3 = value; }
	}

	/// <summary>
	/// InitSlotType must run before InitArena, because tile setup asks Globals for the blank item
	/// of the current game type. ResultHaveBlank is allocated before any spin can reach RollWheel.
	/// </summary>
	void Start()
	{
		PlayerDataManager.Instance.gameObject.SetActive(true);
		PlayerDataManager.Instance.InitPlayerBar();

		InitStates();

		InitSlotType();

		ResultHaveBlank = new bool[GameDefines.MaxLineNum];

		infoPanel.gameObject.SetActive(false);

		ClosePayTable();

		InitLabels();

		InitArena();

		// Each duration, in seconds, is used three times: as the win sound's length, as the
		// count-up time and as the delay before OnShowEffectEnd. WT_NOWIN keeps 0.
		WinSoundPlayTime[(int)WinType.WT_LE_5X] = 1f;
		WinSoundPlayTime[(int)WinType.WT_5X_10X] = 3f;
		WinSoundPlayTime[(int)WinType.WT_10X_15X] = 7f;
		WinSoundPlayTime[(int)WinType.WT_15X_20X] = 10f;
		WinSoundPlayTime[(int)WinType.WT_20X_40X] = 15f;
		WinSoundPlayTime[(int)WinType.WT_40X_MORE] = 18f;

		tournamentManager.InitTournament(SlotID, totalBet);
		tournamentManager.UpdateBet(totalBet);

		InitJackpotManager(totalBet);
	}

	void InitSlotType()
	{
		GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
		Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
		expectWinStry = ExpectWinStrategyFactory.Instance.CreateExpectWinStrategy(SlotID, this);
	}

	void InitStates()
	{
		// Registers the Idle, SpinOnce and AutoSpin states by the names that IsInState and
		// GoToState use elsewhere, then starts in Idle.
		AddState(new SlotMachineStateIdle<DoubleDiamond>(this, "Idle"));
		AddState(new SlotMachineStateSpinOnce<DoubleDiamond>(this, "SpinOnce"));
		AddState(new SlotMachineStateAutoSpin<DoubleDiamond>(this, "AutoSpin"));
		GoToState("Idle");

		Debug.Log("Init State End");
	}

	/// <summary>
	/// Animates winLabel counting up to val over time seconds.
	/// </summary>
	void SetWin(long val, float time = 2.0f)
	{
		Debug.Log("Set Win");
		NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
	}

	SpinStateType CurSpinState;

	void SetCurSpinState(SpinStateType sst)
	{
		CurSpinState = sst;
	}

	/// <summary>
	/// Puts the spin phase back to IDLE so the next tap starts a new spin. This only drops the
	/// handle to the delay coroutine and does not stop it.
	/// </summary>
	public override void InitIdle()
	{
		SetCurSpinState(SpinStateType.SST_IDLE);

		DelayShowEffectCoroutine = null;
	}

	void InitLabels()
	{
		InitBet();

		SetWin(0, 2f);
	}

	/// <summary>
	/// For each reel, builds a "Base" object holding a "Line" child with a SlotWheel and totalCell
	/// tiles.
	/// </summary>
	void InitArena()
	{
		totalLine = GameDefines.MaxLineNum;
		totalCell = GameDefines.MaxCellsPerLine;
		lines = new Transform[totalLine];
		lineList = new SlotWheel[totalLine];

		// Reel width is the panel width minus the gaps between reels, shared evenly. For example,
		// a width of 10 with 3 reels and a 0.2 gap gives (10 - 0.4) / 3 = 3.2.
		cellSize.x = (PanelRightBottom.position.x - PanelLeftTop.position.x - LineSepratorSpace * (GameDefines.MaxLineNum - 1)) / GameDefines.MaxLineNum;
		cellSize.y = (PanelLeftTop.position.y - PanelRightBottom.position.y) / GameDefines.MaxShowCellsPerLine;

		Debug.Log("cellSize:" + cellSize);

		float spriteWidth = cellItemPrefab.GetComponent<SlotTile>().sprites[0].rect.width;
		float spriteHeight = cellItemPrefab.GetComponent<SlotTile>().sprites[0].rect.height;
		float spriteSizeX = cellItemPrefab.GetComponent<SlotTile>().sprites[0].bounds.size.x;
		float spriteSizeY = cellItemPrefab.GetComponent<SlotTile>().sprites[0].bounds.size.y;

		// Half the sprite's pixel height; this is the vertical step between neighbouring tiles.
		float halfCellSizeY = spriteHeight / 2;

		Debug.Log("spriteHeight:" + spriteHeight);
		Debug.Log("spriteSizeY:" + spriteSizeY);

		float screenHeight = Screen.height;

		cellScale.z = cellSize.y / spriteSizeY;
		cellScale.x = cellSize.x / spriteSizeX;

		float cellHalfHeight = cellSize.y / 2;
		float cellHalfWidth = cellSize.x / 2;

		Debug.Log("haflCellSizeY:" + cellHalfHeight);
		Debug.Log("LineSpace:" + LineSepratorSpace);
		Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
		Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);

		for (int i = 0; i < totalLine; ++i)
		{
			GameObject base_machine = new GameObject();
			base_machine.name = "Base" + (i + 1).ToString("000");

			var posRectTransform = base_machine.AddComponent<RectTransform>();

			base_machine.transform.SetParent(transform);
			base_machine.transform.localScale = Vector3.one;

			GameObject newline = new GameObject();
			newline.transform.parent = base_machine.transform;

			newline.AddComponent<RectTransform>();
			SlotWheel lineScript = newline.AddComponent<SlotWheel>();
			lineScript.idx = i;

			Transform theTrans = newline.transform;

			lines[i] = theTrans;

			theTrans.SetParent(base_machine.transform);

			//set machine position
			float xPos = 0;

			posRectTransform.localPosition = new Vector3(xPos, 0, 0);

			// Reel centres step by sprite width plus gap, starting half a sprite right of the
			// panel's left edge. For example, left edge -300 and width 200 give reel 1 a centre of
			// -300 + 200.2 + 100 = 0.2.
			xPos = PanelLeftTop.localPosition.x + i * (spriteWidth + LineSepratorSpace) + spriteWidth / 2;
			float yPos = halfCellSizeY;

			theTrans.localPosition = new Vector3(xPos, yPos, 0);
			theTrans.localScale = Vector3.one;

			newline.name = "Line" + (i + 1).ToString("000");

			//set machine child item as cell
			lineScript.items = new SlotTile[totalCell];

			for (int j = 0; j < totalCell; ++j)
			{
				GameObject cell = (GameObject)Instantiate(cellItemPrefab);
				cell.name = "Tile" + (j + 1).ToString("000");
				Transform cellTrans = cell.transform;

				SlotTile cellScript = cell.GetComponent<SlotTile>();
				cellScript.Width = cellSize.x;
				cellScript.Height = cellSize.y;
				cellScript.slotMachine = this;
				cellScript.LineIdx = i;
				// Even tiles get a random symbol and odd tiles get the blank item, so each reel
				// alternates symbol and blank.
				if (j % 2 == 0)
				{
					cellScript.SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % GameDefines.MaxCellTypeNum);
				}
				else
				{
					cellScript.SetTileType(Globals.Instance.GetCurBlankItemId());
				}
				cellScript.lineScript = lineScript;

				lineScript.items[j] = cellScript;
				cellScript.idx = j;

				cellTrans.SetParent(theTrans);
				// Tile j sits at -(j - 1) half-heights: tile 0 at +h, tile 1 at 0, tile 2 at -h.
				cellTrans.localPosition = Vector3.down * (j * halfCellSizeY - halfCellSizeY);
				cellTrans.localScale = Vector3.one;
				cellTrans.localRotation = Quaternion.identity;
			}

			lineScript.idx = i;
			lineList[i] = lineScript;
		}
	}

	/// <summary>
	/// Resizes a RectTransform around its pivot by splitting the size change between offsetMin and
	/// offsetMax. For example, pivot 0.5 and a width gain of 20 move offsetMin.x by -10 and
	/// offsetMax.x by +10.
	/// </summary>
	static void SetSize(RectTransform trans, Vector2 size)
	{
		Vector2 oldSize = trans.rect.size;
		Vector2 deltaSize = size - oldSize;

		trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
		trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
	}

	/// <summary>
	/// Runs at the start of every roll and when a tap skips the result effects, so nothing from the
	/// previous spin carries over.
	/// </summary>
	void StopAllEffect()
	{
		StopAllRollingSounds();
		ClearHighlightResult();
		StopWinEffects();
		StopTextEffect();
		FallDownCoinEffect.StopToFall();
	}

	//start rolling
	void StartRoll()
	{
		StopAllEffect();

		StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

		PlaySpinSound();

		SetCurSpinState(SpinStateType.SST_ROLLING);

		// Cleared for each new roll; a tap during ROLLING sets it again.
		bIsForceToStop = false;

		bNeedWheelTwoExpectWin = false;
		bNeedWheelThreeExpectWin = false;

		SetBetDownButtonActive(false);
		SetBetUpButtonActive(false);

		PlayerDataManager.Instance.SetHomeButtonActive(false);

		DelaySounds.Clear();
	}

	/// <summary>
	/// Each pass restarts every wheel's rolling and then waits fTime, so the exit test runs only
	/// after at least one pass. Without a server answer the loop keeps going; once the answer is in
	/// and a stop is requested, the scripted stop begins.
	/// </summary>
	IEnumerator InfiniteRoll(float fTime)
	{
		do
		{
			for (int i = 0; i < totalLine; ++i)
			{
				lines[i].GetComponent<SlotWheel>().StartRollCell();
			}

			yield return new WaitForSeconds(fTime);


		} while (!(bGetResult && bStopSpinWhenRoll));

		PlayResultAnimation();
	}

	//roll one wheel
	void RollWheel(int nIndex, float fRepeatTime, float fLastMoveTime, int nTotalCount, SlotWheel.WheelMoveEnd callback = null)
	{
		// An index past the last reel is ignored. A null callback leaves the wheel's earlier end
		// handler in place.
		if (nIndex >= totalLine)
		{
			return;
		}

		Transform theBase = lines[nIndex];
		SlotWheel lineScript = theBase.GetComponent<SlotWheel>();

		if (callback != null)
		{
			lineScript.OnWheelMoveEndMethod = callback;
		}

		lineScript.IsResultHaveBlank = ResultHaveBlank[nIndex];
		lineScript.TotalCount = nTotalCount;

		StartCoroutine(RepeatAction(fRepeatTime, nTotalCount, (count) =>
		{
			lineScript.RollCells(count, fRepeatTime, fLastMoveTime, true);
		}, (count) =>
		{
			AudioManager.Instance.PlaySoundEffect(StopSoundClip);

		}, (count) =>
		{
			lineScript.RollCells(count, fRepeatTime, fLastMoveTime, false);
		}));
	}

	void DoRoll()
	{
		DoExpectWinRoll();
	}

	/// <summary>
	/// Reel i rolls ResultCellNumPerLine + 3i steps, so later reels stop later; a forced stop gives
	/// every reel the same count. For example, with 3 result cells, 3 reels, RepeatTime 0.1 and
	/// TheLastMoveTime 0.3, the wait is (3 + 6) * 0.1 + 0.3 + 0.2 = 1.4 s.
	/// </summary>
	void DoNormalRoll()
	{
		int ResultNumPerLine = GameDefines.ResultCellNumPerLine;
		int RepeatCount = 3;
		if (bIsForceToStop)
		{
			RepeatCount = 0;
		}
		for (int i = 0; i < totalLine; ++i)
		{
			int nRollCount = ResultNumPerLine + i * RepeatCount;

			RollWheel(i, GameDefines.RepeatTime, 0.05f, nRollCount);
		}

		float fTotalWaitTime = (ResultNumPerLine + (totalLine - 1) * RepeatCount) * GameDefines.RepeatTime + GameDefines.TheLastMoveTime + 0.2f;

		StartCoroutine(DelayAction(fTotalWaitTime, () =>
		{
			float fShowResultTime = 0;

			if (IsInState("AutoSpin"))
			{
				fShowResultTime = 0.5f;
			}
			// A win replaces the 0.5 s AutoSpin pause rather than adding to it, unlike in
			// OnExpectWinWheelThreeEnd.
			if (bWinGame)
			{
				fShowResultTime = WinSoundPlayTime[(int)CurWinType];
			}

			Debug.Log("ShowResultCostTime:" + fShowResultTime);

			StopSpinSound();
			ShowSpinResult(fShowResultTime);
			SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
			DelayShowEffectCoroutine = StartCoroutine(DelayAction(fShowResultTime, () =>
			{
				OnShowEffectEnd();
			}));
		}));
	}

	/// <summary>
	/// The strategy fills, per reel, a step count, a step time and a start delay; the arrays need
	/// at least three entries. Only reels 0 to 2 are rolled, each tied to its own stop handler.
	/// </summary>
	void DoExpectWinRoll()
	{
		int[] ShowCounts;
		float[] ShowTimes;
		float[] StartDelayTimes;
		expectWinStry.DoExpectWin(out ShowCounts, out ShowTimes, out StartDelayTimes);

		SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

		RollWheel(0, ShowTimes[0], StartDelayTimes[0], ShowCounts[0], OnExpectWinWheelOneEnd);
		RollWheel(1, ShowTimes[1], StartDelayTimes[1], ShowCounts[1], OnExpectWinWheelTwoEnd);
		RollWheel(2, ShowTimes[2], StartDelayTimes[2], ShowCounts[2], OnExpectWinWheelThreeEnd);
	}

	/// <summary>
	/// Sends a stopped reel's index to the same handler used in DoExpectWinRoll; indices above 2 do
	/// nothing.
	/// </summary>
	public override void OnLineStopped(int lineIdx)
	{
		switch (lineIdx)
		{
			case 0:
				OnExpectWinWheelOneEnd();
				break;

			case 1:
				OnExpectWinWheelTwoEnd();
				break;

			case 2:
				OnExpectWinWheelThreeEnd();
                break;
			
            default:
				break;
		}
	}

	void OnExpectWinWheelOneEnd()
	{
		// Under two-reel anticipation, reel one's stop flashes each expect-win symbol listed for
		// reel 0, lights set 2 and starts the anticipation sound. This reads ExpectWinArray[0]
		// without first checking its count.
		if (bNeedWheelTwoExpectWin)
		{
			for (var ex = 0; ex < Globals.Instance.ExpectWinArray[0].Count; ex++)
			{
				lines[0].GetComponent<SlotWheel>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][ex]);
			}
			ShowLightEffect(ExpectWinLightEffectArray2, true);
			AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0]);
			AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
			StopSpinSound();
		}
	}

	/// <summary>
	/// Ends the two-reel anticipation, then either extends it to reels 0 and 1 for reel three or
	/// clears reel 0's flashing.
	/// </summary>
	void OnExpectWinWheelTwoEnd()
	{
		if (bNeedWheelTwoExpectWin)
		{
			ShowLightEffect(ExpectWinLightEffectArray2, false);
			if (bNeedPlayBonus2)
			{
				AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[1]);
			}
			AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
		}
		if (bNeedWheelThreeExpectWin)
		{
			if (Globals.Instance.ExpectWinArray.Count > 0)
			{
				for (var ex = 0; ex < Globals.Instance.ExpectWinArray[0].Count; ex++)
				{
					lines[0].GetComponent<SlotWheel>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][ex]);
				}
			}

			if (Globals.Instance.ExpectWinArray.Count > 1)
			{
				for (var ex = 0; ex < Globals.Instance.ExpectWinArray[1].Count; ex++)
				{
					lines[1].GetComponent<SlotWheel>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[1][ex]);
				}
			}

			ShowLightEffect(ExpectWinLightEffectArray3, true);
			AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
			StopSpinSound();
		}
		else
		{
			if (Globals.Instance.ExpectWinArray.Count > 0)
			{
				for (var ex = 0; ex < Globals.Instance.ExpectWinArray[0].Count; ex++)
				{
					lines[0].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][ex]);
				}
			}
		}

	}

	/// <summary>
	/// Last reel stop: works out how long the result stays on screen, clears any anticipation
	/// effects still showing, shows the result, then waits before OnShowEffectEnd. In AutoSpin, a
	/// WT_10X_15X win gives a show time of 7 s and a delay of 7.5 s.
	/// </summary>
	void OnExpectWinWheelThreeEnd()
	{
		float fShowResultTime = 0;
		float fShowResultDelay = 0;
		if (bWinGame)
		{
			fShowResultTime = WinSoundPlayTime[(int)CurWinType];
		}

		if (IsInState("AutoSpin"))
		{
			fShowResultDelay = fShowResultTime + 0.5f;
		}
		else
		{
			fShowResultDelay = fShowResultTime;
		}


		Debug.Log("ShowResultCostTime:" + fShowResultTime);

		if (bNeedWheelTwoExpectWin)
		{
			ShowLightEffect(ExpectWinLightEffectArray2, false);
			if (Globals.Instance.ExpectWinArray.Count > 0)
			{
				for (var ex = 0; ex < Globals.Instance.ExpectWinArray[0].Count; ex++)
				{
					lines[0].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][ex]);
				}
			}
		}

		if (bNeedWheelThreeExpectWin)
		{
			if (Globals.Instance.ExpectWinArray.Count > 0)
			{
				for (var ex = 0; ex < Globals.Instance.ExpectWinArray[0].Count; ex++)
				{
					lines[0].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][ex]);
				}
			}

			if (Globals.Instance.ExpectWinArray.Count > 1)
			{
				for (var ex = 0; ex < Globals.Instance.ExpectWinArray[1].Count; ex++)
				{
					lines[1].GetComponent<SlotWheel>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[1][ex]);
				}
			}

			ShowLightEffect(ExpectWinLightEffectArray3, false);
			AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
			if(bNeedPlayBonus3)
			{
				AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[2]);
			}
		}

		Debug.Log("Begin of Stop Sound");
		StopSpinSound();
		ShowSpinResult(fShowResultTime);
		Debug.Log("End of ShowSpin Result");

		SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);

		DelayShowEffectCoroutine = StartCoroutine(DelayAction(fShowResultDelay, () =>
		{
			OnShowEffectEnd();
		}));
	}

	/// <summary>
	/// Ends the spin: re-enables the controls and clears the stop request. For wins of 15x and
	/// above it may open the big-win wheel or the rating window, stopping autospin first. Finally
	/// it tells the current state that the spin is over.
	/// </summary>
	void OnShowEffectEnd()
	{
		bStopSpinWhenRoll = false;

		SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);

		fCurRollTime = 0f;
		SetBetDownButtonActive(true);
		SetBetUpButtonActive(true);

		PlayerDataManager.Instance.SetHomeButtonActive(true);

		if ((CurWinType >= WinType.WT_15X_20X) && (CurWinType <= WinType.WT_40X_MORE))
		{
			// Random.Range(0, 100) yields 0 to 99, so a chance of 10 passes on rolls 0 through 10,
			// which is 11 of the 100 values.
			if (Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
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

	void ShowSpinResult(float time)
	{
		// Nothing is shown until the server response has been stored.
		if (spinResult != null)
		{
			User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResult["user"]);
			LevelUpBonus levelUp = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResult["expAndLevelAndBonus"]);
			if (WinChips > 0)
			{
				SetWin(WinChips, time);

				// Delayed by 0.5 s; by then UpdateUser below has stored the server's user, so the
				// chip text counts to the balance after the spin.
				StartCoroutine(DelayAction(0.5f, () =>
				{
					PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
				}));
			}

			UserController.Instance.UpdateUser(user);
			PlayerDataManager.Instance.UpdateLevelBarProgress();
			PlayerDataManager.Instance.ShowLevelUpWindow(levelUp);
			if (bWinGame)
			{
				HighlightResult();
				ShowWinEffects();
			}
		}
	}

	void HighlightResult()
	{
		if (WinLinesHighlightCoroutine == null)
		{
			WinLinesHighlightCoroutine = this.StartCoroutine(ShowWinLinesHighLight());
		}
	}

	/// <summary>
	/// Each win lists a row offset per reel, measured from the middle row; entry j belongs to reel
	/// j, and entries beyond the reel count are skipped. For example, if the middle index is 2, an
	/// offset of -1 selects row 1.
	/// </summary>
	void HighlightWinLines(bool bHighlight)
	{
		if (spinResult != null)
		{
			DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
			for (int i = 0; i < result.wins.Count; i++)
			{
				Win winItem = result.wins[i];
				for (int j = 0; j < winItem.line.Count; j++)
				{
					if (j < totalLine)
					{
						SlotWheel sw = lines[j].GetComponent<SlotWheel>();

						if (bHighlight)
						{
							sw.ShowChoice(GameDefines.WheelMiddleLineIndex + winItem.line[j], 1f, 0);
						}
						else
						{
							sw.StopShowChoice(GameDefines.WheelMiddleLineIndex + winItem.line[j]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns on every HighLightItem, then lights them one by one every 0.4 s in two passes with a
	/// 0.5 s pause between. It then hides them, waits 1 s and repeats until stopped. HighLightItems
	/// needs at least totalLine entries.
	/// </summary>
	IEnumerator ShowWinHighLight()
	{
		float waitTime = 0.4f;
		int nHighlightIndex = 0;

		while (true)
		{
			for (int i = 0; i < totalLine; ++i)
			{
				HighLightItems[i].gameObject.SetActive(true);
			}

			for (int i = 0; i < totalLine; ++i)
			{
				HighLightItems[nHighlightIndex].ShowHighLight(true);
				nHighlightIndex = (++nHighlightIndex) % totalLine;
				yield return new WaitForSeconds(waitTime);
			}

			yield return new WaitForSeconds(0.5f);
			nHighlightIndex = 0;

			for (int i = 0; i < totalLine; ++i)
			{
				HighLightItems[nHighlightIndex].ShowHighLight(true);
				nHighlightIndex = (++nHighlightIndex) % totalLine;
				yield return new WaitForSeconds(waitTime);
			}

			for (int i = 0; i < totalLine; ++i)
			{
				HighLightItems[i].gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Parses the result once, then loops: all winning lines together for 1 s, a 0.3 s pause, each
	/// win alone for 1 s, then another 0.3 s pause. It runs until ClearHighlightResult stops it.
	/// </summary>
	IEnumerator ShowWinLinesHighLight()
	{

		if (spinResult == null)
		{
			yield return null;
		}
		DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
		float showAllLinesTime = 1f;
		float showPerItemTime = 1f;

		while (true)
		{
			for (int i = 0; i < result.wins.Count; i++)
			{
				Win winItem = result.wins[i];
				for (int j = 0; j < winItem.line.Count; j++)
				{
					if (j < totalLine)
					{
						SlotWheel sw = lines[j].GetComponent<SlotWheel>();

						sw.ShowChoice(GameDefines.WheelMiddleLineIndex + winItem.line[j], showAllLinesTime, 1);
					}
				}
			}

			yield return new WaitForSeconds(showAllLinesTime + 0.3f);
			for (int i = 0; i < result.wins.Count; i++)
			{
				Win winItem = result.wins[i];
				for (int j = 0; j < winItem.line.Count; j++)
				{
					if (j < totalLine)
					{
						SlotWheel sw = lines[j].GetComponent<SlotWheel>();

						sw.ShowChoice(GameDefines.WheelMiddleLineIndex + winItem.line[j], showPerItemTime, 1);
					}
				}

				yield return new WaitForSeconds(showPerItemTime);
			}

			yield return new WaitForSeconds(0.3f);
		}
	}

	private void ClearHighlightResult()
	{
		if (WinLinesHighlightCoroutine != null)
		{
			StopCoroutine(WinLinesHighlightCoroutine);
			WinLinesHighlightCoroutine = null;
		}
		HighlightWinLines(false);
	}

	/// <summary>
	/// Picks sound, lights and popup by win tier. Up to 10x uses the first rolling loop; 10x and up
	/// uses the second. From 15x, the popup counts up and coins fall.
	/// </summary>
	void ShowWinEffects()
	{
		switch (CurWinType)
		{
			case WinType.WT_LE_5X:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
				ShowLightEffect(RedLightEffectArray, true);
				break;
			case WinType.WT_5X_10X:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
				ShowLightEffect(RedLightEffectArray, true);
				break;
			case WinType.WT_10X_15X:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
				ShowLightEffect(RedLightEffectArray, true);
				break;
			case WinType.WT_15X_20X:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
				ShowLightEffect(ColorfulLightEffectArray, true);
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType]);
				FallDownCoinEffect.StartToFall();
				break;
			case WinType.WT_20X_40X:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
				ShowLightEffect(ColorfulLightEffectArray, true);
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType]);
				FallDownCoinEffect.StartToFall();
				break;
			case WinType.WT_40X_MORE:
				PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType], RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
				ShowLightEffect(ColorfulLightEffectArray, true);
				winPopupbox.SetActive(true);
				NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType]);
				FallDownCoinEffect.StartToFall();
				break;
			default:
				if (CurWinType != WinType.WT_NOWIN)
				{
					Debug.LogError("Unknown WinType");
				}
				break;
		}

		// A progressive win hides the popup and lets jackpotManager show the payout for the same
		// duration.
		if (bWinProgressive && (jackpotManager != null))
		{
			winPopupbox.SetActive(false);
			jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)CurWinType]);
		}

		ShowLightEffect(MachineLightEffectArray, true);
	}

	public void StopWinEffects()
	{
		ShowLightEffect(RedLightEffectArray, false);
		ShowLightEffect(ColorfulLightEffectArray, false);
		ShowLightEffect(MachineLightEffectArray, false);
	}

	/// <summary>
	/// Enabling reactivates each animator and restarts it from frame 0; disabling only deactivates
	/// it.
	/// </summary>
	void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
	{
		foreach (var item in lightEffectArray)
		{
			item.gameObject.SetActive(bEnable);
			if (bEnable)
			{
				item.Play(0);
			}
		}
	}

	void StopTextEffect()
	{
		NumberCounter.Instance.Stop(winLabel);
		NumberCounter.Instance.Stop(betLabel);
		NumberCounter.Instance.Stop(winPopupLabel);
		winPopupbox.SetActive(false);
	}

	//spin gesture
	public void Spin()
	{
		// In idle, starts a spin if the bet is affordable and otherwise opens the out-of-credit
		// window. While rolling, a tap requests a stop; while effects show, a tap skips them. Taps
		// in SHOWRESULTROLLING or SHOWEFFCTEND do nothing.
		if (CurSpinState == SpinStateType.SST_IDLE)
		{
			bGetResult = false;
			if (totalBet <= UserController.Instance.User.player.chips)
			{
				winLabel.text = "" + 0;
				winPopupLabel.text = "" + 0;

				// Shows the balance minus the bet at once; the real balance arrives with the
				// server's user in ShowSpinResult.
				PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, false);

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
			// Even a forced stop waits in InfiniteRoll until the server answer is in; it only
			// shortens the requested wait.
			bIsForceToStop = true;
			StartToStopRolling();
		}
		else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
		{
			if (DelayShowEffectCoroutine != null)
			{
				StopCoroutine(DelayShowEffectCoroutine);
			}
			if (jackpotManager != null)
			{
				jackpotManager.CancelJackPotWinEffect();
			}

			StopAllEffect();
			OnShowEffectEnd();
		}
	}

	/// <summary>
	/// InfiniteRoll checks this flag after each pass. The spin button is disabled so another tap
	/// cannot interfere before the reels stop.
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
	/// Sends the slot, the total bet as betPerLine and a single line. WinChips is cleared first, so
	/// a spin with no answer shows no win.
	/// </summary>
	public void RunDoubleDiamond()
	{
		JsonObject jm = new JsonObject();

		jm["slotId"] = SlotID;
		jm["betPerLine"] = totalBet;
		jm["betLines"] = 1;
		AnalyticsManager.LogSlotSpin(SlotID, totalBet);
		string[,] resultMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

		for (int i = 0; i < GameDefines.MaxLineNum; i++)
		{
			ResultHaveBlank[i] = false;
		}

		WinChips = 0;

		PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, jm, (JsonObject data) =>
		{

			DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)data["result"]);

			spinResult = data;

			for (int i = 0; i < result.matrix.Count; i++)
			{
				List<string> matrix = result.matrix[i];
				for (int j = 0; j < matrix.Count; j++)
				{
					// Symbol names are lowercased before being stored in the global result matrix.
					string item = matrix[j].ToLower();
					resultMatrix[i, j] = item;
				}
			}

			Globals.Instance.SetResultMatrix(resultMatrix);

			// Raised only after the matrix is stored, so the stopping reels always read this
			// spin's symbols.
			bGetResult = true;

			WinChips = result.fchips;

			// Ratio bounds are inclusive at the top: exactly 5 is WT_LE_5X, and 600 chips on a
			// cost of 50 (12x) is WT_10X_15X. Zero chips gives WT_NOWIN.
			float winratio = (float)result.fchips / result.cost;

			if (winratio <= 0)
			{
				CurWinType = WinType.WT_NOWIN;
			}
			else if (winratio <= 5)
			{
				CurWinType = WinType.WT_LE_5X;
			}
			else if (winratio <= 10)
			{
				CurWinType = WinType.WT_5X_10X;
			}
			else if (winratio <= 15)
			{
				CurWinType = WinType.WT_10X_15X;
			}
			else if (winratio <= 20)
			{
				CurWinType = WinType.WT_15X_20X;
			}
			else if (winratio <= 40)
			{
				CurWinType = WinType.WT_20X_40X;
			}
			else
			{
				CurWinType = WinType.WT_40X_MORE;
			}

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

	//do spin
	void DoRemoteSpin()
	{
		RunDoubleDiamond();
	}

	/// <summary>
	/// Plays the tap sound, then handles the tap according to the current phase.
	/// </summary>
	public override void DoSpin()
	{
		Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
		AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
		Spin();
	}

	/// <summary>
	/// Hands the press to the current state, which must implement ISlotMachineUI or the cast
	/// throws.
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

	void Update()
	{
		if (CurSpinState == SpinStateType.SST_ROLLING)
		{
			fCurRollTime += Time.deltaTime;
			// One second after rolling begins, an arrived result triggers the stop. Without a
			// result the timer keeps counting toward MaxWaitStopTime.
			if (fCurRollTime > NormalAutoStopTime)
			{
				if (bGetResult)
				{
					StartToStopRolling();
					fCurRollTime = 0;
				}
				else if (fCurRollTime > MaxWaitStopTime)
				{
					Debug.Log("Time out: no response");
					fCurRollTime = 0;

					MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
				}
			}
		}

		GetCurState().Update(Time.deltaTime);

		// Escape leaves for the lobby only when no spin is in progress.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (CurSpinState == SpinStateType.SST_IDLE)
			{
				SceneManager.Instance.EnterSceneAsync("Lobby");
			}
		}
	}
}
