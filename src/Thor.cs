/*
 * Runs a three-wheel Thor slot machine on top of SlotMachine: it builds the wheels from a prefab
 * and a JSON reel-strip config, sends each spin to the server through PomeloConnector, and
 * animates the returned matrix. A spin goes from Spin to RunThor plus StartRoll; Update then waits
 * for bGetResult and calls StartToStopRolling, which stops wheels through TryToStopWheel, and each
 * wheel's end callback chains to the next wheel and finally to OnTotalWheelJudge. When the server
 * sends an originMatrix, PreCheckNudge records a slide offset per wheel. CheckSliding applies that
 * offset, or on 10x-and-more wins the stack-shake and hammer sequence does, before wins are shown.
 * CurSpinState decides what a spin press does, and the per-spin fields bGetResult, _wheelStop,
 * _slidingOffset and CurWinType are shared by these callbacks and coroutines.
 */
using System.Collections.Generic;
using DG.Tweening;
using Assets.Casino.Scripts.Global;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Common;
using System.IO;
using Assets.Casino.Scripts.PomeloClient;
using System.Collections;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using SimpleJson;
using StarUtil;

/**************** Thor game  *******************/

public class Thor : SlotMachine
{
    /// <summary>
    /// Light animators switched on as groups by ShowLightEffect: red lights for wins under 5x,
    /// colorful lights for 5x and more, machine lights on every call of ShowWinEffectsByWinNumber;
    /// StopWinEffects turns all three groups off.
    /// </summary>
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator[] ExpectWinLightEffectArray2;
    public ImageAnimator[] ExpectWinLightEffectArray3;
    /// <summary>
    /// Horizontal gap between wheel columns in local units, added to the tile width when InitArena
    /// places each wheel.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    public float TileSepratorSpace;
    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;

    /// <summary>
    /// Chips won by the last server result; RunThor resets it to 0 on each response, and
    /// ShowSpinResult only schedules the chip-label update when it is above 0.
    /// </summary>
    [HideInInspector]
    public long WinChips = 150;
    /// <summary>
    /// False from StartRoll until OnShowEffectEnd, so it is true only between spins.
    /// </summary>
    [HideInInspector]
    public bool bIsShowResultEnd = true;

    /// <summary>
    /// Spin phases in the order one spin passes through them: StartRoll sets ROLLING, the first
    /// TryToStopWheel sets SHOWRESULTROLLING, OnSpinEnd and ShowWinEffectsByWinNumber set
    /// BEGINSHOWEFFECT, OnShowEffectEnd sets SHOWEFFCTEND, and InitIdle returns to IDLE. Spin acts
    /// only in IDLE, ROLLING and BEGINSHOWEFFECT.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND
    }

    /// <summary>
    /// Win tiers by payout over cost, chosen in GetWinTypeBy; the value doubles as an index into
    /// WinSoundPlayTime, which WT_MAXNUM sizes.
    /// </summary>
    private enum WinType
    {
        WT_NOWIN = 0,
        WT_LE_3X,
        WT_3X_5X,
        WT_5X_7X,
        WT_7X_10X,
        WT_10X_MORE,
        WT_MAXNUM
    }

    /*Sound Clips*/
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip StackAnticipationSoundClipBegin;
    public AudioClip StackAnticipationSoundClipEnd;
    public AudioClip RespinFeatureBell;
    public AudioClip NudgeSoundClip;
    public AudioClip HammerHitAC;
    public AudioClip LightningAC;

    public ImageAnimator[] SlideUpEffects;
    public ImageAnimator[] SlideDownEffects;
    public ImageAnimator[] HammerEffectIA;
    public ImageAnimator[] StackExpectEffect;
    public ImageAnimator[] HammerOverlayIA;

    /// <summary>
    /// Indexes into RollingSoundClipArray: each tier has a looping clip followed by its terminator
    /// clip, and ShowWinEffectsByWinNumber passes one such pair to PlaySoundWhileTime.
    /// </summary>
    private enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,

        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,

        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,

        RST_NUM
    }

    /// <summary>
    /// One SlotWheel_Thor per column, built by InitArena; the array index equals the wheel's Index,
    /// which OnWheelEnd relies on to pick the next step.
    /// </summary>
    private SlotWheel_Thor[] lineList = null;
    [HideInInspector] public int totalLine;
    private int totalCell;

    [HideInInspector]
    public bool bGetResult = false;
    
    private bool bStopSpinWhenRoll = false;
    private bool bWinGame = false;

    [HideInInspector]
    public bool bIsForceToStop = false;

    private Coroutine RollCoroutine = null;
    public Coroutine DelayShowEffectCoroutine = null;

    [HideInInspector]
    public bool bNeedPlayBonus2 = false;
    [HideInInspector]
    public bool bNeedPlayBonus3 = false;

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

    private Coroutine WinHighlightCoroutine = null;
    private Coroutine WinLinesHighlightCoroutine = null;

    /// <summary>
    /// Minimum time in the ROLLING state before Update may start stopping the wheels;
    /// MaxWaitStopTime is the time after which a missing server reply shows an error.
    /// </summary>
    private float NormalAutoStopTime = 0.5f;
    private float MaxWaitStopTime = 30f;

    /// <summary>
    /// Per-wheel flag set when TryToStopWheel starts the final roll; it ends that wheel's
    /// InfiniteRoll loop and turns a second stop request for the same wheel into a no-op. Sized for
    /// three wheels, as are beginExpectionRespinWheel and _slidingOffset.
    /// </summary>
    private bool[] _wheelStop = new bool[3]; 
    /// <summary>
    /// Read by InfiniteRollWheel as the condition to leave its loop and run its callback.
    /// </summary>
    private bool[] beginExpectionRespinWheel = new bool[3];

    /// <summary>
    /// Sized to MaxLineNum in Start and cleared to false for each wheel on each server response.
    /// </summary>
    [HideInInspector]
    public bool[] ResultHaveBlank;
    
    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

    private SpinStateType CurSpinState = SpinStateType.SST_IDLE;

    /// <summary>
    /// Seconds spent in ROLLING, accumulated by Update and reset when stopping starts, on timeout
    /// and in OnShowEffectEnd.
    /// </summary>
    private float fCurRollTime = 0.0f;

    /// <summary>
    /// Seconds the win sound and counters run for each WinType, filled in Start.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    /// <summary>
    /// Set by RunThor from fchips over cost before the wheels stop, so the stop order, stack shakes
    /// and hammer effects can depend on it.
    /// </summary>
    private WinType CurWinType = WinType.WT_NOWIN;
    /// <summary>
    /// The raw server reply; ShowSpinResult reads its result, user and level parts.
    /// </summary>
    [HideInInspector]
    public JsonObject spinResultData = null; 
    [HideInInspector]
    public ThorSpin spinResult = null;

    /// <summary>
    /// Chips shown in the win label; zeroed in StartRoll and increased in OnTotalWheelJudge.
    /// </summary>
    private long CurWinNumber = 0;

    /// <summary>
    /// Timer that ends the win display; Spin completes it early when pressed during
    /// BEGINSHOWEFFECT.
    /// </summary>
    private Timer _showWinEffectTimer = null;

    /// <summary>
    /// Sets up in dependency order: states and game type first, then labels and wheels, then the
    /// win-sound table and tournament. The two rows of _slackTiles are the tile ids that
    /// ExtentWheelTile writes above (row 0) or below (row 1) a wheel's result when a nudge is
    /// found; the rows differ only in column 6.
    /// </summary>
    private void Start()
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

        // Durations per WinType index: for example a 6x win falls in WT_5X_7X, index 3, so its
        // counter and sound run 7 seconds.
        WinSoundPlayTime[0] = 0.0f;
        WinSoundPlayTime[1] = 1.0f;
        WinSoundPlayTime[2] = 3.0f;
        WinSoundPlayTime[3] = 7.0f;
        WinSoundPlayTime[4] = 10.0f;
        WinSoundPlayTime[5] = 21.0f;
        tournamentManager.InitTournament(SlotID, totalBet);
        tournamentManager.UpdateBet(totalBet);
        
        _slackTiles[0, 0] = 2;
        _slackTiles[0, 1] = 1;
        _slackTiles[0, 2] = 0;
        _slackTiles[0, 3] = 1;
        _slackTiles[0, 4] = 2;
        _slackTiles[0, 5] = 9;
        _slackTiles[0, 6] = 3;
        _slackTiles[0, 7] = 9;

        _slackTiles[1, 0] = 2;
        _slackTiles[1, 1] = 1;
        _slackTiles[1, 2] = 0;
        _slackTiles[1, 3] = 1;
        _slackTiles[1, 4] = 2;
        _slackTiles[1, 5] = 9;
        _slackTiles[1, 6] = 4;
        _slackTiles[1, 7] = 9;
    }

    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    /// <summary>
    /// Registers the five states under the names that GoToState and IsInState look up; each
    /// receives this machine, and Idle is entered at once.
    /// </summary>
    private void InitStates()
    {
        AddState(new SlotMachineStateIdle<Thor>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<Thor>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<Thor>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<Thor>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<Thor>(this, "AutoRespin"));

        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Animates winLabel from its current value to val over time seconds through NumberCounter.
    /// </summary>
    private void SetWin(long val, float time = 2.0f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    public void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Returns to IDLE so the next Spin starts a new round, and drops the reference to the finished
    /// delay coroutine.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    private void InitLabels()
    {
        InitBet();
        SetWin(0, 2.0f);
    }

    /// <summary>
    /// Builds one Base object per wheel under this transform, with a child Line object holding a
    /// SlotWheel_Thor and totalCell tiles from cellItemPrefab. Even tile slots get a random symbol
    /// and odd slots the blank item, so symbols and blanks alternate. Each tile's move-end goes to
    /// its wheel's OnLastTileMoveEnd, and each wheel reports back through OnWheelEnd and
    /// OnWheelMoveTimesLeft. InitWheelData then loads the reel strips.
    /// </summary>
    private void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;

        lineList = new SlotWheel_Thor[totalLine];

        //Initialize based on item width and height.
        float itemWidth = cellItemPrefab.GetComponent<SlotTile_Thor>().ShapeWidth;
        float itemHeight = cellItemPrefab.GetComponent<SlotTile_Thor>().ShapeHeight;

        // Tiles are spaced half a tile height apart, so a symbol tile and the blank after it share
        // one tile height.
        float baseHeight = itemHeight / 2;

        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);
        // Shared by wheels 0 and 2 across the loop, so GetRandomTypeId receives the same list for
        // both outer wheels.
        List<int> valIndexs = new List<int>();

        for (int i = 0; i < totalLine; i++)
        {
            GameObject baseGameObj = new GameObject();
            baseGameObj.name = "Base" + (i + 1).ToString("000");
            RectTransform baseRectTrans = baseGameObj.AddComponent<RectTransform>();
            baseGameObj.transform.SetParent(this.transform);
            baseGameObj.transform.localScale = Vector3.one; 

            GameObject cellList = new GameObject(); 
            cellList.transform.parent = baseGameObj.transform;
             
            cellList.AddComponent<RectTransform>();
            SlotWheel_Thor cellState = cellList.AddComponent<SlotWheel_Thor>();
            Transform cellListTrans = cellList.transform;
            cellListTrans.SetParent(baseGameObj.transform);

            //Allocate baseRectTrans on the screen.
            baseRectTrans.localPosition = new Vector3(0, 0, 0);

            //Allocate cellListTrans on the screen.
            float posX = (PanelLeftTop.localPosition.x + i * (itemWidth + LineSepratorSpace) + itemWidth / 2);
            float posY = itemHeight;
            // Center of wheel i is the left edge plus i widths and gaps plus half a width; with
            // width 100 and gap 0.2, wheel 2 sits 250.4 to the right of PanelLeftTop.
            cellListTrans.localPosition = new Vector3(posX, posY, 0);
            cellListTrans.localScale = Vector3.one;

            cellList.name = "Line" + (i + 1).ToString("000");

            cellState.Items = new SlotTile_Thor[totalCell];
            for (int j = 0; j < totalCell; j++)
            {
                GameObject itemGameObject = (GameObject)Instantiate(cellItemPrefab);
                itemGameObject.name = "Tile" + (j + 1).ToString("000");

                Transform tileItemTransform = itemGameObject.transform;
                SlotTile_Thor item = itemGameObject.GetComponent<SlotTile_Thor>();

                if ((j % 2) == 0)
                {
                    if ((i == 0) || (i == 2))
                    {
                        item.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, valIndexs));
                    }
                    else
                    {
                        // Random.Range with ints excludes the upper bound, so the middle wheel
                        // draws ids 0 to MaxCellTypeNum - 2.
                        item.SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                    }
                }
                else
                {
                    item.SetTileType(Globals.Instance.GetCurBlankItemId());
                }

                cellState.Items[j] = item;
                item.idx = j;

                tileItemTransform.SetParent(cellListTrans);
                // Puts tile j at baseHeight * (1 - j): tile 0 half a height above the wheel
                // origin, tile 1 on it, tile 2 half a height below, and so on downward.
                tileItemTransform.localPosition = (Vector3.down * (j * baseHeight  - baseHeight));
                tileItemTransform.localScale = Vector3.one;
                tileItemTransform.localRotation = Quaternion.identity;

                itemGameObject.GetComponent<SlotTile_Thor>().OnTileMoveEnd = new SlotTileBase.TileMoveEnd(cellState.OnLastTileMoveEnd);
            }

            cellState.Index = i;
            lineList[i] = cellState;
            // These callbacks tie wheel motion to the stop chain; StartRoll reinstalls OnWheelEnd
            // each spin because CheckStack swaps it.
            cellState.OnWheelMoveEnd = new SlotWheelBase.WheelMoveEndMethod(OnWheelEnd);
            cellState.OnWheelMoveTimesLeft = new SlotWheelBase.OnWheelMoveTimesLeftMethod(OnWheelMoveTimesLeft);
        }

        InitWheelData();
    }

    /// <summary>
    /// Loads the reel strips from the Resources text asset Configs/Slots/thor, maps each symbol
    /// name to an item id, fills the wheel's InfiniteCircleQueue in order, then lets the wheel show
    /// its default items. Strip i goes to lineList[i], so the config must not list more strips than
    /// there are wheels.
    /// </summary>
    private void InitWheelData()
    {
        SlotWheelData wheelObj = JsonHelper.DeserializeObject<SlotWheelData>((Resources.Load("Configs/Slots/thor") as TextAsset).text);

        for (int i = 0; i < wheelObj.wheelData.Count; i++)
        {
            List<string> items = wheelObj.wheelData[i];

            SlotWheel_Thor spinWheel = lineList[i];
            spinWheel.InfiniteCircleQueue.ShowItemsNum = GameDefines.MaxShowCellsPerLine;

            for (int j = 0; j < items.Count; j++)
            {
                spinWheel.InfiniteCircleQueue.AddItem(Globals.Instance.GetItemIdByName(items[j]));
            }

            spinWheel.SetDefault();
        }
    }

    /// <summary>
    /// Clears everything left from the previous spin: rolling sounds, the middle-row highlight,
    /// lights, counters with the win popup, and falling coins.
    /// </summary>
    public void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }
    
    /// <summary>
    /// Resets each wheel and clears the stop flags, so the new InfiniteRoll loops keep going and
    /// TryToStopWheel accepts each wheel again.
    /// </summary>
    private void ResetWheels()
    {
        foreach (var item in lineList)
        {
            item.Reset();
        }
        for (int i = 0; i < _wheelStop.Length; ++i)
        {
            _wheelStop[i] = false;
        }
    }

    /// <summary>
    /// Starts the visual spin before any result is known: each wheel loops in InfiniteRoll until
    /// the result arrives and that wheel is told to stop. It also locks the bet and home buttons
    /// until OnShowEffectEnd and resets the per-spin flags.
    /// </summary>
    private void StartRoll()
    {
        StopAllEffect();
        ResetWheels();

        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            StartCoroutine(InfiniteRoll(i, GameDefines.RepeatTime));
        }

        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        bIsShowResultEnd = false;
        bNeedRespin = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);

        CurWinNumber = 0;

        // On big wins, CheckStack replaces a wheel's end callback with OnOnceStackWheelEnd, so the
        // normal callback is restored here before the wheels can end again.
        for (int i = 0; i < totalLine; ++i)
        {
            lineList[i].OnWheelMoveEnd = new SlotWheelBase.WheelMoveEndMethod(OnWheelEnd);
        }
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();
    }

    /**************** Data Model  *******************/
    private void FakeData()
    {
        // Builds a result from the local file Configs/Thor.json in the editor instead of a server
        // reply, choosing originMatrix or matrix the same way RunThor does, then loads it into the
        // wheels.
        StreamReader thorFile = FileManager.OpenReadFileInEditor("Configs/Thor.json");
        spinResult = JsonHelper.DeserializeObject<ThorSpin>(thorFile.ReadToEnd());

        if ((spinResult.originMatrix != null) && (spinResult.originMatrix.Count > 0))
        {
            _bNeedSliding = true;
            SetResultMatrix(spinResult.originMatrix);
        }
        else
        {
            _bNeedSliding = false;
            SetResultMatrix(spinResult.matrix);
        }

        SetWheelResult(Globals.Instance.ResultMatrix);
    }

    /// <summary>
    /// Fills each wheel's ResultCircleQueue with one random leading item, then that wheel's column
    /// of the result matrix from top to bottom, then random items up to MaxCellsPerLine. The filler
    /// loop starts after the lead and the result, so the queue holds MaxCellsPerLine items whenever
    /// that is at least ResultCellNumPerLine + 1. PreCheckNudge runs last because it may rewrite
    /// these queues.
    /// </summary>
    private void SetWheelResult(int[,] resultMatrix)
    {
        int emptyLen = 1;
        int i = 0;
        for (int wheelCnt = 0; wheelCnt < GameDefines.MaxLineNum; ++wheelCnt)
        {
            SlotWheel_Thor wheel = lineList[wheelCnt];
            wheel.ResultCircleQueue.Clear();

            i = 0;
            for (; i < emptyLen; ++i)
            {
                int randType = Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1);
                wheel.ResultCircleQueue.AddItem(randType);
            }

            for (i = 0; i < GameDefines.ResultCellNumPerLine; ++i)
            {
                int resultTypeId = resultMatrix[wheelCnt, i];
                wheel.ResultCircleQueue.AddItem(resultTypeId);
            }

            for (i = GameDefines.ResultCellNumPerLine + emptyLen; i < GameDefines.MaxCellsPerLine; ++i)
            {
                int randId = Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1);
                wheel.ResultCircleQueue.AddItem(randId);
            }
        }
        PreCheckNudge();
    }
    
    /// <summary>
    /// Both converters turn the server's nested string lists into a 2D array and store it in
    /// Globals for later lookup.
    /// </summary>
    private void SetRespinResultMatrix(List<List<string>> inMatrix)
    {
        string[,] convMatrix = GetMatrixFrom(inMatrix);
        Globals.Instance.SetRespinResultMatrix(convMatrix);
    }

    private void SetSlidingResultMatrix(List<List<string>> inMatrix)
    {
        string[,] convMatrix = GetMatrixFrom(inMatrix);
        Globals.Instance.SetSlidingResultMatrix(convMatrix);
    }
    

    /// <summary>
    /// Rolls wheel index one step every fRepeatTime seconds, checking after each wait; the loop
    /// ends only once the result has arrived and that wheel's stop flag is set.
    /// </summary>
    private IEnumerator InfiniteRoll(int index, float fRepeatTime)
    {
        do
        {
            lineList[index].StartRollCell();
            yield return new WaitForSeconds(fRepeatTime);
        } while (!bGetResult || (!_wheelStop[index]));
    }

    /// <summary>
    /// Works like InfiniteRoll, but waits for beginExpectionRespinWheel[index] instead and then
    /// calls endCallBack once.
    /// </summary>
    public IEnumerator InfiniteRollWheel(int index, float fRepeatTime, System.Action endCallBack)
    {
        do
        {
            lineList[index].StartRollCell();
            yield return new WaitForSeconds(fRepeatTime);
        } while (!beginExpectionRespinWheel[index]);
        endCallBack();
    }

    /// <summary>
    /// Called by the wheel with its remaining move count; the stop sound plays when one move is
    /// left, just before the wheel settles.
    /// </summary>
    private void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    /// <summary>
    /// Starts the final roll of a wheel once the result is in. The _wheelStop check makes repeated
    /// calls for the same wheel, from timers and from the end chain, a no-op, and setting the flag
    /// also ends that wheel's InfiniteRoll loop.
    /// </summary>
    private void TryToStopWheel(int wheelIdx)
    {
        if (bGetResult && !_wheelStop[wheelIdx])
        {
            SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
            _wheelStop[wheelIdx] = true;
            StartCoroutine(lineList[wheelIdx].RollWheel(GameDefines.MaxCellsPerLine, GameDefines.RepeatTime,
                GameDefines.TheLastMoveTime));
        }
        
    }

    /// <summary>
    /// Gives each wheel ResultCellNumPerLine + 1 moves plus 8 more per wheel index, so wheel 2
    /// moves 16 more than wheel 0; with a forced stop all wheels get the base count. The arrays
    /// hold three entries, so totalLine must not exceed three.
    /// </summary>
    private void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int fixedCnt = GameDefines.ResultCellNumPerLine + 1;
        int offsetCnt = 8;
        if (bIsForceToStop)
        {
            offsetCnt = 0;
        }
        wheelCount = new[] { fixedCnt, fixedCnt, fixedCnt };
        repeatMoveTime = new[] {GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime};
        lastMoveTime = new[] {GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime};
        for (var i = 0; i < totalLine; ++i)
        {
            wheelCount[i] = fixedCnt + i * offsetCnt;
        }
    }

    /// <summary>
    /// Dispatches a wheel's end by its Index, which drives the left-to-right chain: wheel 0 leads
    /// to wheel 1, wheel 1 to wheel 2, and wheel 2 to the final judgement, each unless a stack
    /// shake runs first.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        int wheelIndex = (wheel as SlotWheel_Thor).Index;
        switch (wheelIndex)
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
        }
    }

    private void OnExpectWinWheelOneEnd()
    {
        if (!CheckStack(0))
            TryToStopWheel(1);
    }

    private void OnExpectWinWheelTwoEnd()
    {
        if (!CheckStack(1))
            TryToStopWheel(2);
    }

    /// <summary>
    /// Duration for the current tier when the last result was a win, otherwise 0.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if (bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        return 0.0f;
    }

    /// <summary>
    /// The spin sound stops once the last wheel lands, before any stack shake on it.
    /// </summary>
    private void OnExpectWinWheelThreeEnd()
    {
        StopSpinSound();
        if (!CheckStack(2))
            OnTotalWheelJudge();
    }

    /// <summary>
    /// Runs after the last wheel settles. Big wins (10x and more) play the hammer on each nudged
    /// wheel, while other results slide nudged wheels directly; delayTime becomes the longest of
    /// these. After that delay, wins update the counter and effects and delayTime is replaced by
    /// the win-sound duration; then a timer ends the effects and calls OnSpinEnd. With no wins, the
    /// timer reuses the slide delay.
    /// </summary>
    private void OnTotalWheelJudge()
    {
        float delayTime = 0.0f;
        if (CurWinType == WinType.WT_10X_MORE)
        {
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                float hitDelayTime = ShowHammerEffectAt(i);
                if (hitDelayTime > delayTime)
                    delayTime = hitDelayTime;
            }
        }
        else
        {
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                float slidingHappenedTime = CheckSliding(i);
                if (slidingHappenedTime > delayTime)
                {
                    delayTime = slidingHappenedTime;
                }
            }
        }
        StartCoroutine(DelayAction(delayTime, delegate
        {
            if (spinResult.wins.Count > 0)
            {
                CurWinNumber += spinResult.chips;
                delayTime = ShowWinEffectsByWinNumber(spinResult.chips);
            }

            if (bWinGame)
            {
                HighlightResult();
            }

            _showWinEffectTimer = Timer.Register(delayTime, delegate
            {
                StopWinEffects();
                OnSpinEnd();
            });
        }));
    }

    /// <summary>
    /// Plays the hammer animation and lightning sound on a nudged wheel, shakes it at 0.6 s and 1.2
    /// s with an overlay and hit sound each time, and slides it at 0.6 + 1.2 = 1.8 s; the returned
    /// 2.1 s covers the slide plus a margin. Returns 0 without effects when the wheel has no nudge.
    /// The shake direction comes from _curStackOffset, the value CheckStack last stored.
    /// </summary>
    private float ShowHammerEffectAt(int wheelIdx)
    {
        if (_slidingOffset[wheelIdx] == 0)
        {
            return 0.0f;
        }

        SlotWheel_Thor wheel = lineList[wheelIdx];
        HammerEffectIA[wheelIdx].gameObject.SetActive(true);
        HammerEffectIA[wheelIdx].Play();

        Vector3 punchOffset = new Vector3(0, -50 * _curStackOffset, 0);
        float firstHitTime = 0.6f; 
        float secondHitTime = 1.2f;
        AudioManager.Instance.PlaySoundEffect(LightningAC);
        wheel.transform.DOPunchPosition(punchOffset, 0.4f, 10, 1.0f).SetDelay(firstHitTime);
        wheel.transform.DOPunchPosition(punchOffset, 0.4f, 10, 1.0f).SetDelay(secondHitTime);
        StartCoroutine(DelayAction(firstHitTime, delegate
        {
            HammerOverlayIA[wheelIdx].gameObject.SetActive(true);
            HammerOverlayIA[wheelIdx].Play();
            AudioManager.Instance.PlaySoundEffect(HammerHitAC);
        }));
        StartCoroutine(DelayAction(secondHitTime, delegate
        {
            HammerOverlayIA[wheelIdx].gameObject.SetActive(true);
            HammerOverlayIA[wheelIdx].Play();
            AudioManager.Instance.PlaySoundEffect(HammerHitAC);
        }));
        float slidingTime = firstHitTime + secondHitTime;
        StartCoroutine(DelayAction(slidingTime, delegate
        {
            CheckSliding(wheelIdx);
        }));
        return slidingTime + 0.3f;
    }

    /// <summary>
    /// Drives the stack shake that CheckStack starts: each end decrements _curStackRollNum and
    /// rolls the wheel back the other way by _curStackSlideOffset cells. Starting from 4 with
    /// offset 1, the rolls go +5, -5, +5, -5, so the wheel ends where it began. At 0 the
    /// anticipation effect and sound end, and the chain moves to the next wheel or to
    /// OnTotalWheelJudge.
    /// </summary>
    private void OnOnceStackWheelEnd(SlotWheelBase wheel)
    {
        SlotWheel_Thor tmpWheel = wheel as SlotWheel_Thor;
        int tmpWheelIdx = tmpWheel.Index;
        _curStackRollNum--;
        if (_curStackRollNum == 0)
        {
            StackExpectEffect[tmpWheelIdx].gameObject.SetActive(false);
            AudioManager.Instance.StopSoundEffect(StackAnticipationSoundClipBegin);
            AudioManager.Instance.PlaySoundEffect(StackAnticipationSoundClipEnd);
            if (tmpWheelIdx < GameDefines.MaxLineNum - 1)
            {
                TryToStopWheel(tmpWheelIdx + 1);
            }
            else
            {
                OnTotalWheelJudge();
            }
        }
        else
        {
            int rollOffset = _curStackOffset * _curStackSlideOffset;
            if ((_curStackRollNum % 2) != 0)
            {
                rollOffset = (-_curStackOffset * _curStackSlideOffset);
            }
            tmpWheel.RollCellWithOffset(rollOffset, 0.2f, 0.2f);
        }
    }

    /// <summary>
    /// On big wins, a wheel with a nudge offset starts a four-roll shake, takes over its own end
    /// callback and returns true, so the caller does not move the chain on; OnOnceStackWheelEnd
    /// resumes it. Otherwise it returns false and the chain continues at once.
    /// </summary>
    private bool CheckStack(int wheelIdx)
    {
        if (CurWinType == WinType.WT_10X_MORE)
        {
            if (_slidingOffset[wheelIdx] != 0)
            {
                lineList[wheelIdx].OnWheelMoveEnd = new SlotWheelBase.WheelMoveEndMethod(OnOnceStackWheelEnd);
                lineList[wheelIdx].NeedEndEvent = true;
                _curStackOffset = _slidingOffset[wheelIdx];
                lineList[wheelIdx].RollCellWithOffset(_curStackOffset * _curStackSlideOffset, 0.1f, 0.1f);
                _curStackRollNum = 4;
                StackExpectEffect[wheelIdx].gameObject.SetActive(true);
                StackExpectEffect[wheelIdx].Play();
                AudioManager.Instance.PlaySoundEffect(StackAnticipationSoundClipBegin, true);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Two stacks of eight tile ids filled in Start: row 0 feeds upward extensions and row 1
    /// downward ones in ExtentWheelTile, and GetNextInStack searches them.
    /// </summary>
    private int[,] _slackTiles = new int[2, 8];
    /// <summary>
    /// Nudge per wheel from PreCheckNudge: 1, -1, or 0 for none; used as the slide amount in
    /// CheckSliding and to pick wheels for hammers and stack shakes.
    /// </summary>
    private int[] _slidingOffset = new int[3];
    /// <summary>
    /// True when the server sent an originMatrix, so the wheels first show that matrix and then
    /// slide.
    /// </summary>
    private bool _bNeedSliding = false;
    private int _curStackOffset;
    /// <summary>
    /// Multiplier that turns a one-cell nudge into the five-cell swing of each stack-shake roll.
    /// </summary>
    private int _curStackSlideOffset = 5;
    /// <summary>
    /// Rolls left in the current stack shake; CheckStack sets it to 4 before use.
    /// </summary>
    private int _curStackRollNum = 3;

    /// <summary>
    /// Only these three tile types can sit in the middle row of a nudge pattern.
    /// </summary>
    private bool CheckIsNudgeTile(int tileType)
    {
        if ((tileType == (int) SlotTile.TileType_Thor.TT_NULL)
            || (tileType == (int) SlotTile.TileType_Thor.TT_THOR)
            || (tileType == (int) SlotTile.TileType_Thor.TT_TRUMPET))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Writes stack tiles past the edge that a nudge will reveal. Upward: the first item of the
    /// result queue and tile 0 get _slackTiles[0, fromStackIdx], and the later stack entries are
    /// inserted at positions 0, -1, -2 and so on. Downward: the item at ShowTail and the last tile
    /// get _slackTiles[1, fromStackIdx], and later entries go after ShowTail. A negative index,
    /// which GetNextInStack returns when nothing matches, does nothing.
    /// </summary>
    private void ExtentWheelTile(SlotWheel_Thor wheel, int fromStackIdx, bool upOrDown)
    {
        if (fromStackIdx < 0)
        {
            return;
        }
        CircleQueue wheelCircleQueue = wheel.ResultCircleQueue;
        if (upOrDown)
        {
            int addValue = _slackTiles[0, fromStackIdx];
            wheelCircleQueue.SetItemAt(0, addValue);
            wheel.SetTileByIndex(0, addValue);
            for (int i = fromStackIdx + 1, j = 0; i < _slackTiles.GetLength(1); ++i, --j)
            {
                wheelCircleQueue.AddItemAt(j, _slackTiles[0, i]);
            }
        }
        else
        {
            int addValue = _slackTiles[1, fromStackIdx];
            
            wheelCircleQueue.SetItemAt(wheelCircleQueue.ShowTail, addValue);
            wheel.SetTileByIndex(GameDefines.MaxCellsPerLine - 1, addValue);
            for (int i = fromStackIdx + 1, j = wheelCircleQueue.ShowTail + 1; i < _slackTiles.GetLength(1); ++i, ++j)
            {
                wheelCircleQueue.AddItemAt(j, _slackTiles[1, i]);
            }
        }
    }

    /// <summary>
    /// Returns the column after the first occurrence of tileType in the chosen stack row, or -1;
    /// for example id 1 first appears at column 1 of either row, so the result is 2.
    /// </summary>
    private int GetNextInStack(bool upOrDown, int tileType)
    {
        int whichStack = 1;
        if (upOrDown)
        {
            whichStack = 0;
        }

        // Scans the 8 columns of the chosen stack row.
        for (int i = 0; i < _slackTiles.GetLength(1); ++i)
        {
            if (_slackTiles[whichStack, i] == tileType)
            {
                return i + 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reads this wheel's result column and looks at the middle cell (index 2) and two cells on
    /// each side, so it needs at least five result cells. It returns 1 when the pattern sits above
    /// the middle and -1 when it sits below, and extends the result queue with stack tiles in that
    /// direction; 0 means no nudge.
    /// </summary>
    private int CheckNudeOfWheel(int wheelIndx)
    {
        int nudgeWay = 0;
        SlotWheel_Thor wheel = lineList[wheelIndx];
        int middleIndex = 2;
        int[] resultArray = new int[GameDefines.ResultCellNumPerLine];
        for (int j = 0; j < GameDefines.ResultCellNumPerLine; ++j)
        {
            resultArray[j] = Globals.Instance.ResultMatrix[wheelIndx, j];
        }
        if (CheckIsNudgeTile(resultArray[middleIndex]))
        {
            // A THOR middle needs TRUMPET and then NULL on one side; the stack continues from
            // after that NULL.
            if (resultArray[middleIndex] == (int)SlotTile.TileType_Thor.TT_THOR)
            {
                if ((resultArray[middleIndex - 1] == (int)SlotTile.TileType_Thor.TT_TRUMPET)
                    && (resultArray[middleIndex - 2] == (int)SlotTile.TileType_Thor.TT_NULL))
                {
                    nudgeWay = 1;
                    ExtentWheelTile(wheel, GetNextInStack(true, resultArray[middleIndex - 2]), true);
                }
                else if ((resultArray[middleIndex + 1] == (int)SlotTile.TileType_Thor.TT_TRUMPET)
                         && (resultArray[middleIndex + 2] == (int)SlotTile.TileType_Thor.TT_NULL))
                {
                    nudgeWay = -1;
                    ExtentWheelTile(wheel, GetNextInStack(false, resultArray[middleIndex + 2]), false);
                }
            }
            else if (resultArray[middleIndex] == (int) SlotTile.TileType_Thor.TT_TRUMPET)
            {
                // A TRUMPET middle needs the ids to fall by one per cell moving away from it on
                // one side; the stack continues from column 3.
                if (((resultArray[middleIndex - 1] - resultArray[middleIndex]) == -1)
                    && ((resultArray[middleIndex - 2] - resultArray[middleIndex - 1]) == -1))
                {
                    nudgeWay = 1;
                    ExtentWheelTile(wheel, 3, true);
                }
                else if (((resultArray[middleIndex + 1] - resultArray[middleIndex]) == -1)
                         && ((resultArray[middleIndex + 2] - resultArray[middleIndex + 1]) == -1))
                {
                    nudgeWay = -1;
                    ExtentWheelTile(wheel, 3, false);
                }
            }
            else if (resultArray[middleIndex] == (int)SlotTile.TileType_Thor.TT_NULL)
            {
                // A NULL middle needs ids that step by one across all three centre cells, with the
                // lower id on the side chosen; the stack continues from column 4.
                if (((resultArray[middleIndex - 1] - resultArray[middleIndex]) == -1)
                    && ((resultArray[middleIndex] - resultArray[middleIndex + 1]) == -1))
                {
                    nudgeWay = 1;
                    ExtentWheelTile(wheel, 4, true);
                }
                else if (((resultArray[middleIndex + 1] - resultArray[middleIndex]) == -1)
                         && ((resultArray[middleIndex] - resultArray[middleIndex - 1]) == -1))
                {
                    nudgeWay = -1;
                    ExtentWheelTile(wheel, 4, false);
                }
            }
        }
        return nudgeWay;
    } 

    /// <summary>
    /// Stores each wheel's nudge before the wheels stop, so CheckStack, CheckSliding and the hammer
    /// code can see it.
    /// </summary>
    private void PreCheckNudge()
    {
        for (int wheelCnt = 0; wheelCnt < lineList.Length; wheelCnt++)
        {
            _slidingOffset[wheelCnt] = CheckNudeOfWheel(wheelCnt);
        }
    }

    /// <summary>
    /// Only when _bNeedSliding, rolls a nudged wheel by its offset, with a slide-up effect for
    /// negative and a slide-down effect for positive offsets. It returns the slide's end time plus
    /// 0.1 s and plays the nudge sound, or returns 0 when nothing slides. NeedEndEvent is cleared
    /// for this roll, while CheckStack sets it for its shakes.
    /// </summary>
    private float CheckSliding(int wheelIndex)
    {
        if (_bNeedSliding)
        {
            float spinEndTime = 0.0f;
            float slidingHappenedTime = 0.0f;
            int wheelCnt = wheelIndex;
            {
                int offset = _slidingOffset[wheelCnt];
                if (offset != 0)
                {
                    if (offset < 0)
                    {
                        SlideUpEffects[wheelCnt].gameObject.SetActive(true);
                        SlideUpEffects[wheelCnt].Play();
                    }
                    else if (offset > 0)
                    {
                        SlideDownEffects[wheelCnt].gameObject.SetActive(true);
                        SlideDownEffects[wheelCnt].Play();
                    }
                    lineList[wheelCnt].NeedEndEvent = false;
                    spinEndTime = lineList[wheelCnt].RollCellWithOffset(offset, 0.2f, 0.1f);
                    if (spinEndTime > slidingHappenedTime)
                    {
                        slidingHappenedTime = spinEndTime;
                    }
                }
            }
            if (slidingHappenedTime > 0.0f)
            {
                AudioManager.Instance.PlaySoundEffect(NudgeSoundClip);
                slidingHappenedTime += 0.1f;
            }
            return slidingHappenedTime;
        }
        return 0.0f;
    }

    /// <summary>
    /// showResultCostTime stays 0, so the effect delay is 0.5 s in AutoSpin and 0 otherwise;
    /// OnShowEffectEnd then runs through DelayShowEffectCoroutine.
    /// </summary>
    private void OnSpinEnd()
    {
        float showResultCostTime = 0.0f;
        float showEffectTime = 0.0f;
        if (IsInState("AutoSpin"))
        {
            showEffectTime = showResultCostTime + 0.5f;
        }
        else
        {
            showEffectTime = showResultCostTime;
        }
        
        Debug.Log("ShowResultCostTime:" + showResultCostTime);
        StopSpinSound();
        ShowSpinResult(showResultCostTime);
        Debug.Log("End of ShowSpin Result");

        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(showEffectTime, delegate
        {
            OnShowEffectEnd();
        }));

    }

    /// <summary>
    /// Finishes the spin: unlocks the buttons, marks the result as shown, then hands control to the
    /// current state's OnSpinEnd. After a 10x-or-more win it may first stop auto spin and open the
    /// big-win wheel or the rating prompt.
    /// </summary>
    public void OnShowEffectEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0.0f;
        Debug.Log("Show Win Results End");
        bIsShowResultEnd = true;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);
        if (CurWinType == WinType.WT_10X_MORE)
        {
            // Random.Range(0, 100) yields 0 to 99, so a chance of 30 passes on 31 of 100 draws;
            // the rating prompt is only tried when the wheel does not open.
            if (Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(CurWinNumber);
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
    /// Applies the account part of the stored server reply. The user is replaced at once, so the
    /// chip label, updated 0.5 s later and only on a win, shows the new balance; the level bar and
    /// level-up window follow. The local spinResult hides the field of the same name.
    /// </summary>
    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            DDSpinResult spinResult = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

            if (WinChips > 0)
            {
                if (updateUserChips)
                {
                    StartCoroutine(DelayAction(0.5f, delegate
                    {
                        PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                    }));
                }
            }

            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();

            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Starts the highlight loop only if it is not already running, so repeated calls leave a
    /// single coroutine.
    /// </summary>
    private void HighlightResult()
    {
        if (null == WinLinesHighlightCoroutine)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    public SlotTile_Thor[] HighlightTile;

    /// <summary>
    /// Copies the middle-row tile of each wheel onto its HighlightTile overlay at the same
    /// position, then pulses all overlays every 1.1 s until ClearHighlightResult stops the
    /// coroutine.
    /// </summary>
    private IEnumerator ShowWinLinesHighLight()
    {
        float showPerItemTime = 1.0f;
        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            SlotTile_Thor resultItem = lineList[i].GetTileByIndex(GameDefines.WheelMiddleLineIndex) as SlotTile_Thor;
            HighlightTile[i].SetTileType(resultItem.GetTileType());
            HighlightTile[i].transform.position = resultItem.transform.position;
            HighlightTile[i].gameObject.SetActive(true);
        }

        while (true)
        {
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                HighlightTile[i].ShowChoice(showPerItemTime, 1);
            }
            yield return new WaitForSeconds(showPerItemTime + 0.1f);
        }
    }

    private void ClearHighlightResult()
    {
        if (null != WinLinesHighlightCoroutine)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }

        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            HighlightTile[i].StopShowChoice();
            HighlightTile[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lower bounds are inclusive: exactly 3x gives WT_3X_5X and exactly 10x gives WT_10X_MORE,
    /// while zero or negative gives WT_NOWIN.
    /// </summary>
    private WinType GetWinTypeBy(float winTimes)
    {
        WinType type;
        if (winTimes <= 0)
        {
            type = WinType.WT_NOWIN;
        }
        else if (winTimes < 3)
        {
            type = WinType.WT_LE_3X;
        }
        else if (winTimes < 5)
        {
            type = WinType.WT_3X_5X;
        }
        else if (winTimes < 7)
        {
            type = WinType.WT_5X_7X;
        }
        else if (winTimes < 10)
        {
            type = WinType.WT_7X_10X;
        }
        else
        {
            type = WinType.WT_10X_MORE;
        }

        return type;
    }

    /// <summary>
    /// Picks the tier from winNum over the spin cost and plays its effects: lights, plus the popup
    /// counter and falling coins for 5x and up. For 600 chips on a cost of 100 the ratio is 6, tier
    /// WT_5X_7X, so the counters and sound run 7 s. The win label counts to the running
    /// CurWinNumber, and the duration is returned as the effect delay.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        float winTimes = (float)((double)winNum / spinResult.cost);
        WinType winType = GetWinTypeBy(winTimes);
        int soundType = (int)RollingSoundType.RST_ROLLING1;
        int soundType1 = (int) RollingSoundType.RST_ROLLING1;
        float soundPlayTime = WinSoundPlayTime[(int) winType];

        switch (winType)
        {
            case WinType.WT_LE_3X:
            case WinType.WT_3X_5X:
                soundType = (int)RollingSoundType.RST_ROLLING1;
                soundType1 = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                ShowLightEffect(RedLightEffectArray);
                break;
            case WinType.WT_5X_7X:
            case WinType.WT_7X_10X:
                soundType = (int)RollingSoundType.RST_ROLLING2;
                soundType1 = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, soundPlayTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray);
                break;
            case WinType.WT_10X_MORE:
                soundType = (int)RollingSoundType.RST_ROLLING3;
                soundType1 = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, soundPlayTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray);
                break;
            case WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }
        // Machine lights run for every tier, including WT_NOWIN.
        ShowLightEffect(MachineLightEffectArray);
        
        SetWin(CurWinNumber, soundPlayTime);
        PlaySoundWhileTime(RollingSoundClipArray[soundType], soundPlayTime, RollingSoundClipArray[soundType1]);
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;
        return soundPlayTime;
    }

    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable = true)
    {
        foreach (var item in lightEffectArray)
        {
            item.gameObject.SetActive(bEnable);
            if (bEnable)
                item.Play();
        }
    }

    private void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// A single entry point whose effect depends on CurSpinState. In IDLE it starts a paid spin if
    /// chips cover totalBet, otherwise it stops auto spin and opens the out-of-credit window. In
    /// ROLLING it forces an early stop, and in BEGINSHOWEFFECT it ends the running win display at
    /// once. Other states ignore the call.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + CurSpinState);
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = "0";
                winPopupLabel.text = "0";
                // The chip label shows the balance minus the bet right away; the real balance
                // arrives with the server user in ShowSpinResult.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, false);
                // The request goes out before the roll starts, and the wheels keep rolling until
                // RunThor's reply sets bGetResult.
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
            Debug.Log("I am in rolling effect...");
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            Debug.Log("I am showing effect...");
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
        }
    }

    /// <summary>
    /// Stops the wheels in order. A big win with a nudge stops only wheel 0 and lets the end chain
    /// stop the rest after any stack shakes. Otherwise a forced stop asks for all wheels at once,
    /// and a normal stop staggers them at 0, 0.3 and 0.6 s; the end chain may reach a wheel
    /// earlier, in which case TryToStopWheel ignores the later request.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
        if (bIsForceToStop)
        {
            if (_bNeedSliding && (CurWinType == WinType.WT_10X_MORE))
            {
                TryToStopWheel(0);
            }
            else
            {
                for (int i = 0; i < GameDefines.MaxLineNum; ++i)
                {
                    TryToStopWheel(i);
                }
            }
           
            return;
        }

        if (_bNeedSliding && (CurWinType == WinType.WT_10X_MORE))
        {
            TryToStopWheel(0);
            return;
        }

        TryToStopWheel(0);
        StartCoroutine(DelayAction(0.3f, delegate
        {
            TryToStopWheel(1);
        }));
        StartCoroutine(DelayAction(0.6f, delegate
        {
            TryToStopWheel(2);
        }));

    }

    #region thor new
    /// <summary>
    /// Sends the spin with the whole bet as betPerLine on one line. On reply it stores the result,
    /// picks originMatrix for nudging or matrix otherwise, fills the wheels, and sets WinChips,
    /// CurWinType and bWinGame. Setting bGetResult here is what lets Update begin stopping the
    /// wheels.
    /// </summary>
    public void RunThor()
    {
        JsonObject data = new JsonObject();
        data["slotId"] = SlotID;
        data["betPerLine"] = totalBet;
        data["betLines"] = 1;

        AnalyticsManager.LogSlotSpin(SlotID, totalBet);
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, data, delegate (JsonObject jsonData)
        {
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                ResultHaveBlank[i] = false;
            }
            WinChips = 0;

            spinResultData = jsonData;
            spinResult = JsonHelper.DeserializeObject<ThorSpin>((JsonObject)jsonData["result"]);

            if ((spinResult.originMatrix != null) && (spinResult.originMatrix.Count > 0))
            {
                _bNeedSliding = true;
                SetResultMatrix(spinResult.originMatrix);
            }
            else
            {
                _bNeedSliding = false;
                SetResultMatrix(spinResult.matrix);
            }

            bGetResult = true;
            SetWheelResult(Globals.Instance.ResultMatrix);
            WinChips = spinResult.chips;
            // For example, fchips 1200 on a cost of 100 gives 12x, tier WT_10X_MORE.
            float winTimes = (float)spinResult.fchips / (float)spinResult.cost;
            CurWinType = GetWinTypeBy(winTimes);

            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }
        });
    }

    private void DoRemoteSpin()
    {
        RunThor();
    }
    #endregion

    /// <summary>
    /// Plays the press sound and forwards to Spin, which acts according to CurSpinState.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    /// <summary>
    /// Lets the current state react first, then sets bSpinButtonPressed.
    /// </summary>
    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + GetCurState());
        GetCurState().OnSpinButtonPressed();
        bSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + GetCurState());
        GetCurState().OnSpinButtonReleased();
        bSpinButtonPressed = false;
    }

    /// <summary>
    /// While ROLLING, waits at least NormalAutoStopTime, then stops the wheels as soon as the
    /// result is there. Without a reply, an error shows once the time passes MaxWaitStopTime, and
    /// the counter restarts so the error can show again after another 30 s. The current state is
    /// updated each frame, and Escape leaves for the lobby only when idle.
    /// </summary>
    private void Update()
    {
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult)
                {
                    StartToStopRolling();
                    fCurRollTime = 0.0f;
                }
                else if (fCurRollTime > MaxWaitStopTime)
                {
                    Debug.Log("Time out: no response");
                    fCurRollTime = 0.0f;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }
        GetCurState().Update(Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CurSpinState == SpinStateType.SST_IDLE)
            {
                SceneManager.Instance.EnterSceneAsync("Lobby");
            }
        }

        // T and G roll wheels 1 and 2 by four cells in opposite directions.
        if (Input.GetKeyDown(KeyCode.T))
        {
            lineList[1].RollCellWithOffset(4, 0.1f, 0.1f);
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            lineList[2].RollCellWithOffset(-4, 0.0f, 0.0f);
        }
    }
}

/**************** Thor game  *******************/
