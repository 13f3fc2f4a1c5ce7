/*
 * Runs one slot machine scene with a respin feature. On Start it registers named play states,
 * builds the wheel columns and their tiles, and sets how long each win tier's effects last. A spin
 * checks chips locally, sends the bet to the server and starts an open-ended roll coroutine; the
 * reply goes to the expect-win strategy. Once bGetResult is set, Update asks the roll to stop, and
 * DoExpectWinRoll rolls the first three wheels by strategy-given step counts, whose end callbacks
 * drive anticipation lights and sounds. CurSpinState decides what a repeated spin press does.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;



public class RedHotRespin : SlotMachine
{

    /// <summary>
    /// Wraps the public field bNeedPlayBonus2, so a write through either name changes the same
    /// state. OnExpectWinWheelTwoEnd reads that field to decide whether the second bonus clip
    /// plays.
    /// </summary>
    public bool NeedPlayBounus2
    {
        get
        {
            return bNeedPlayBonus2;
        }

        set {
            bNeedPlayBonus2 = value;
        }
    }

    /// <summary>
    /// Wraps the public field bNeedPlayBonus3; a write through either name changes the same state.
    /// </summary>
    public bool NeedPlayBounus3
    {
        get
        {
            return bNeedPlayBonus3;
        }

        set {
            bNeedPlayBonus3 = value;
        }
    }


    /// <summary>
    /// Each of these arrays is switched on or off as a whole group by ShowLightEffect, which also
    /// restarts every animator it enables.
    /// </summary>
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator[] ExpectWinLightEffectArray2;
    public ImageAnimator[] ExpectWinLightEffectArray3;
    /// <summary>
    /// Only entries 0 and 2 are touched here, by the respin wheel-one and wheel-three delay
    /// coroutines.
    /// </summary>
    public ImageAnimator[] RespinExpectEffect;
    /// <summary>
    /// The 1.6 x 1 start value is replaced in InitArena by sizes measured from the panel corners
    /// before any tile receives it.
    /// </summary>
    private Vector3 cellSize = new Vector3(1.6f, 1, 1);
    /// <summary>
    /// Gap between columns: it is subtracted from the panel width when sizing cells and added to
    /// each column's horizontal offset.
    /// </summary>
    public float LineSepratorSpace = 0.2f;


    /// <summary>
    /// InitArena replaces any inspector value with a new array holding the generated column
    /// transforms.
    /// </summary>
    public Transform[] lines;//控制每一行Item的移动
    [HideInInspector]
    public SlotTile_Respin[] items;
    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;

    [HideInInspector]
    public long WinChips = 150;
    [HideInInspector]
    public bool bIsShowResultEnd = true;
    /// <summary>
    /// One flag per wheel that ends that wheel's InfiniteRollWheel loop; with three entries, any
    /// index above 2 throws.
    /// </summary>
    private bool[] beginExpectionRespinWheel = new bool[3];

    public bool isAuto;

    public float TileSepratorSpace;
    
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip RespinAnticipationSoundClipBegin;
    public AudioClip RespinAnticipationSoundClipEnd;
    public AudioClip RespinFeatureBell;

    public Transform FXCamera;

    private SlotWheel_Respin[] lineList;
    [HideInInspector]
    public int totalLine;   //代表一行有多少Item
    /// <summary>
    /// Number of tiles stacked in each column, taken from GameDefines.MaxCellsPerLine.
    /// </summary>
    private int totalCell;  //代表多少行

    /// <summary>
    /// Cleared by Spin. InfiniteRoll keeps looping until both this and bStopSpinWhenRoll are true,
    /// and Update only requests a stop after this is set.
    /// </summary>
    [HideInInspector]
    public bool bGetResult;
    /// <summary>
    /// Set by StartToStopRolling and cleared in OnShowEffectEnd, so each round must request its own
    /// stop.
    /// </summary>
    private bool bStopSpinWhenRoll;
    /// <summary>
    /// True whenever SetWinType picked any tier other than WT_NOWIN; it gates highlights, win
    /// effects and the longer result delay.
    /// </summary>
    private bool bWinGame;
    [HideInInspector]
    public bool bIsForceToStop;

    Coroutine RollCoroutine;

    /// <summary>
    /// Indices into RollingSoundClipArray: each looping clip is followed by its terminator, played
    /// after the loop time ends.
    /// </summary>
    private enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_NUM
    }
    /// <summary>
    /// A normal round moves IDLE to ROLLING in StartRoll, SHOWRESULTROLLING in DoExpectWinRoll,
    /// BEGINSHOWEFFECT in DoNormalRoll and SHOWEFFCTEND in OnShowEffectEnd; InitIdle returns it to
    /// IDLE.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND
    }

    /// <summary>
    /// Tiers chosen by SetWinType from the win multiple; WT_MAXNUM only sizes WinSoundPlayTime.
    /// </summary>
    private enum WinType
    {
        WT_NOWIN,
        WT_LE_5X,
        WT_5X_10X,
        WT_10X_15X,
        WT_15X_20X,
        WT_20X_40X,
        WT_40X_MORE,

        WT_MAXNUM
    }

    [HideInInspector]
    public bool bNeedWheelTwoExpectWin;
    [HideInInspector]
    public bool bNeedWheelThreeExpectWin;
    [HideInInspector]
    public bool bNeedPlayBonus2;
    [HideInInspector]
    public bool bNeedPlayBonus3;


    /// <summary>
    /// Built in InitSlotType for the current game type; every spin reply and each wheel-end event
    /// is forwarded to it.
    /// </summary>
    private RespinExpectWinStrategy expectWinStry = null;

    /// <summary>
    /// Update waits this many seconds of rolling before it may request a stop, so even a fast reply
    /// spins at least one second.
    /// </summary>
    private float NormalAutoStopTime = 1.0f;
    /// <summary>
    /// Seconds without a reply before Update shows the connection error.
    /// </summary>
    private float MaxWaitStopTime = 30.0f;
    /// <summary>
    /// Seconds each tier's effects run, filled in Start; the WT_NOWIN entry stays 0.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    /// <summary>
    /// Kept so a spin press during SST_BEGINSHOWEFFECT can cancel the pending OnShowEffectEnd
    /// before calling it directly.
    /// </summary>
    public Coroutine DelayShowEffectCoroutine;

    private Coroutine WinHighlightCoroutine;
    private Coroutine WinLinesHighlightCoroutine;

    /// <summary>
    /// One flag per column, allocated in Start; RollWheel hands each wheel its own entry before
    /// rolling it.
    /// </summary>
    [HideInInspector]
    public bool[] ResultHaveBlank = null;
    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    private SpinStateType CurSpinState;
    private float fCurRollTime;
    private WinType CurWinType;


    [HideInInspector]
    public SimpleJson.JsonObject spinResultData = null;
    [HideInInspector]
    public Assets.Casino.Scripts.Model.BaseSpinResult spinResult = null;
    /// <summary>
    /// Set by ShowWinLinesHighLight from the server result and kept afterwards, so
    /// ClearHighlightResult can switch off the last round's choices.
    /// </summary>
    List<Win> CurWins = null;

    [HideInInspector]
    void Start()
    {
        // States are registered first so GetCurState has a state to return, and the game type is
        // set up before InitArena asks Globals for the blank tile id.
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();
        InitStates();
        InitSlotType();
        ResultHaveBlank = new bool[GameDefines.MaxLineNum];
        infoPanel.gameObject.SetActive(false);
        ClosePayTable();
        InitLabels();
        InitArena();

        // Example: a 12x win falls in WT_10X_15X, so its sounds and lights run 7 seconds before
        // OnShowEffectEnd releases the machine.
        WinSoundPlayTime[(int)WinType.WT_LE_5X] = 1;
        WinSoundPlayTime[(int)WinType.WT_5X_10X] = 3;
        WinSoundPlayTime[(int)WinType.WT_10X_15X] = 7;
        WinSoundPlayTime[(int)WinType.WT_15X_20X] = 10;
        WinSoundPlayTime[(int)WinType.WT_20X_40X] = 15;
        WinSoundPlayTime[(int)WinType.WT_40X_MORE] = 18;

        tournamentManager.InitTournament(SlotID, totalBet);
        tournamentManager.UpdateBet(totalBet);
    }

    private void InitSlotType()
    {
        // Maps SlotID to a game type, initialises the global tables for it and builds the matching
        // strategy, passing this machine so the strategy can call back into it.
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        expectWinStry = ExpectWinStrategyFactory.Instance.CreateRespinExpectWinStrategyByType(GameDefines.CurGameType,this);
    }

    #region SlotMachineState
    void InitStates()
    {
        // States are stored under these names; GoToState and IsInState look them up by the same
        // strings.
        AddState(new RHRSlotMachineIdle(this, "Idle"));
        AddState(new RHRSlotMachineSpinOnce(this, "SpinOnce"));
        AddState(new RHRSlotMachineAutoSpin(this, "AutoSpin"));
        AddState(new RHRSlotMachineRespin(this, "Respin"));
        AddState(new RHRSlotMachineAutoRespin(this, "AutoRespin"));

        GoToState("Idle");
        Debug.Log("Init State End");
    }
    #endregion
    /// <summary>
    /// Counts the win label from its current value up to val over time seconds.
    /// </summary>
    void SetWin(long val, float time = 2.0f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    //切换机器状态
    public void SetCurSpinState(SpinStateType sst)
    {
        // Only stores the enum that Spin and Update branch on; it does not switch the named state
        // machine.
        CurSpinState = sst;
    }

    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        // Drops the handle without stopping the coroutine, so a later Spin press can no longer
        // cancel it.
        DelayShowEffectCoroutine = null;
    }

    void InitLabels()//初始化按钮
    {
		InitBet();
        SetWin(0);
    }

    void InitArena()
    {
        // Builds one "BaseNNN" panel per column, a child "LineNNN" carrying SlotWheel_Respin, and
        // totalCell tiles under it; for i = 0 the names are Base001 and Line001.
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lines = new Transform[totalLine];
        lineList = new SlotWheel_Respin[totalLine];

        // Example: a panel 5 units wide with gap 0.2 and 3 columns gives (5 - 0.4) / 3 ≈ 1.53 per
        // cell; the height is the panel height split over the visible rows.
        cellSize.x = (PanelRightBottom.position.x - PanelLeftTop.position.x - LineSepratorSpace*(GameDefines.MaxLineNum-1)) / GameDefines.MaxLineNum;
        cellSize.y = (PanelLeftTop.position.y - PanelRightBottom.position.y) / GameDefines.MaxShowCellsPerLine;
        Debug.Log("cellSize:" + cellSize);

        // Placement uses the prefab's first sprite size, not cellSize: wPart is its full width and
        // hPart half its height.
        float wPart = cellItemPrefab.GetComponent<SlotTile_Respin>().sprites[0].rect.width;
        float hPart = cellItemPrefab.GetComponent<SlotTile_Respin>().sprites[0].rect.height / 2;

        for (int i = 0; i < totalLine; i++)
        {
            var spinPanel = new GameObject();
            spinPanel.name = "Base"+(i+1).ToString("000");

            var panelRectTrans = spinPanel.AddComponent<RectTransform>();
            spinPanel.transform.SetParent(transform);
            spinPanel.transform.localScale = Vector3.one;

            var lineGO = new GameObject();
            lineGO.transform.parent = spinPanel.transform;
            lineGO.AddComponent<RectTransform>();
            var lineScript = lineGO.AddComponent<SlotWheel_Respin>();
            lineScript.idx = i;

            var lineTrans = lineGO.transform;
            lines[i] = lineTrans;
            lineTrans.SetParent(spinPanel.transform);
            
            panelRectTrans.localPosition = new Vector3(0, 0, 0);
            // Centres column i: left edge plus i*(wPart+gap) plus wPart/2; with wPart 100 and gap
            // 0.2, column 1 sits at left + 150.2.
            float x = PanelLeftTop.localPosition.x + (i * (wPart+ LineSepratorSpace) + wPart / 2);
            float y =  hPart;
            lineTrans.localPosition = new Vector3(x, y, 0);
            lineTrans.localScale = Vector3.one;

            lineGO.name = "Line" + (i+1).ToString("000");
            lineScript.items = new SlotTile_Respin[totalCell];
            for (int j = 0; j < totalCell; j++)
            {
                GameObject cellItem = Instantiate(cellItemPrefab);
                cellItem.name = "Tile"+(j+1).ToString("000");

                Transform trans = cellItem.transform;
                SlotTile_Respin cell = cellItem.GetComponent<SlotTile_Respin>();
                cell.Width = cellSize.x;
                cell.Height = cellSize.y;
                cell.slotMachine = this;
                cell.LineIdx = i;
                // Even slots get a random symbol and odd slots the blank tile, so each strip
                // alternates symbol, blank, symbol; Random.Range with ints excludes its upper
                // bound.
                if (j % 2 == 0)
                {
                    cell.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                }
                else
                {
                    cell.SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                cell.lineScript = lineScript;
                lineScript.items[j] = cell;
                cell.idx = j;
                trans.SetParent(lineTrans);
                // Tile j sits at hPart - j*hPart: tile 0 at +hPart, tile 1 at 0, tile 2 at -hPart,
                // so neighbours are half a sprite apart.
                trans.localPosition = Vector3.down * (j * hPart - hPart); 
                trans.localScale = Vector3.one;
                trans.localRotation = Quaternion.identity;
            }

            // initial line scipt
            lineScript.idx = i;
            lineList[i] = lineScript;
        }
        // Gathered only after all columns exist, so it covers every tile of every column.
        items = GetComponentsInChildren<SlotTile_Respin>();
    }

    /// <summary>
    /// Resizes around the pivot by splitting the size change between the two offsets; with pivot
    /// 0.5 and 10 more width, offsetMin.x moves -5 and offsetMax.x +5.
    /// </summary>
    static void SetSize(RectTransform trans, Vector2 size)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = size - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }


    /// <summary>
    /// Used before each new roll and when a spin press cuts the result effects short.
    /// </summary>
    public void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    private void ResetWheels()
    {
        foreach (var line in lines)
        {
            line.GetComponent<SlotWheel_Respin>().Reset();
        }
    }

    #region Spin

    void StartRoll()
    {
        // Effects are cleared and wheels reset before rolling so nothing from the last round stays
        // visible; the flag resets below keep old expectations from carrying over.
        StopAllEffect();
        ResetWheels();
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();

        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        bIsShowResultEnd = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;
        bNeedRespin = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        PlayerDataManager.Instance.SetHomeButtonActive(false);

        DelaySounds.Clear();
    }

    /// <summary>
    /// Rolls every column one step per fTime seconds and checks the stop condition only between
    /// steps, so a stop can lag by up to fTime before PlayResultAnimation runs.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
        do
        {
            for (int i = 0; i < totalLine; i++)
            {
                lines[i].GetComponent<SlotWheel_Respin>().StartRollCell();
            }

            yield return new WaitForSeconds(fTime);
        }
        while (!bGetResult || !bStopSpinWhenRoll);
        PlayResultAnimation();
    }
    /// <summary>
    /// Keeps one wheel rolling until its beginExpectionRespinWheel flag turns true, then runs
    /// endCallBack; the flag is not cleared here, only by a later
    /// SetBeginExpectionRespinWheel(index) call.
    /// </summary>
    public IEnumerator InfiniteRollWheel(int index, float fRepeatTime,System.Action endCallBack)
    {
        var line = lines[index];
        do
        {

            line.GetComponent<SlotWheel_Respin>().StartRollCell();
            yield return new WaitForSeconds(fRepeatTime);

        }
        while (!beginExpectionRespinWheel[index]);
        endCallBack();
    }
    public void RollWheel(int nIndex, float fRepeatTime,float fLastMoveTime, int nTotalCount, SlotWheel_Respin.WheelMoveEnd callback = null, bool bLastMoveLinear = false)
    {
        // Indexes beyond the built columns are ignored, so strategies may ask for wheels that do
        // not exist.
        if (nIndex >= totalLine)
        {
            return;
        }
        var line = lines[nIndex];
        var lineScript = line.GetComponent<SlotWheel_Respin>();
        // A null callback keeps the handler set by an earlier roll, so it still fires for this
        // wheel.
        if (callback != null)
        {
            lineScript.OnWheelMoveEndMethod = callback;
        }
        lineScript.IsResultHaveBlank = ResultHaveBlank[nIndex];
        lineScript.TotalCount = nTotalCount;
        lineScript.SetMoveSpeedData(fRepeatTime, fLastMoveTime);
        // RepeatAction runs these callbacks over nTotalCount steps; the first passes true to
        // RollCells, and the third stops the respin anticipation loop, plays the stop clip and
        // passes bLastMoveLinear.
        StartCoroutine(RepeatAction(fRepeatTime, nTotalCount,
            (count) =>
            {
                lineScript.RollCells(count, true);
            },
            (count) =>
            {
            },
            (count) =>
            {
                AudioManager.Instance.StopSoundEffect(RespinAnticipationSoundClipBegin);
                AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
                lineScript.RollCells(count, bLastMoveLinear);
            }
            ));
    }

    void DoRoll()
    {
        // Every result roll goes through the expect-win path.
        DoExpectWinRoll();
    }

    private void DoNormalRoll()
    {
        int nTotalCountPerLine = GameDefines.ResultCellNumPerLine;
        int nExtraCount = 3;
        if (bIsForceToStop)
        {
            nExtraCount = 0;
        }
        for(int i = 0; i < totalLine;i++)
        {
            // Column i rolls the base count plus 3*i steps, so columns stop left to right; a
            // forced stop makes all counts equal.
            int nTotalCount = nTotalCountPerLine + i * nExtraCount;
            RollWheel(i, GameDefines.RepeatTime,0.05f, nTotalCount);
        }
        // Waits for the last column: with a base of 20, 3 columns and a 0.05 step, (20 + 6) * 0.05
        // = 1.3 s plus the last move time plus 0.2 s.
        float fDelayTime = ((nTotalCountPerLine + ((totalLine - 1) * nExtraCount)) * GameDefines.RepeatTime) + GameDefines.TheLastMoveTime + 0.2f;
        StartCoroutine(DelayAction(fDelayTime,
            () =>
            {
                float fDelaySpinTime = 0;
                // Auto spin pauses 0.5 s between rounds, but a win replaces that with its tier's
                // effect time.
                if(IsInState("AutoSpin"))
                {
                    fDelaySpinTime = 0.5f;
                }
                if(bWinGame)
                {
                    fDelaySpinTime = WinSoundPlayTime[(int)CurWinType];
                }
                Debug.Log("ShowResultCostTime:" + fDelaySpinTime);
                StopSpinSound();
                ShowSpinResult(fDelaySpinTime);
                SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
                // The handle is stored so Spin can cancel this delayed end during
                // SST_BEGINSHOWEFFECT.
                DelayShowEffectCoroutine = StartCoroutine(DelayAction(fDelaySpinTime,
                    () =>
                    {
                        OnShowEffectEnd();

                    }
                    ));
            }
            ));
    }


    private void DoExpectWinRoll()
    {
        int[] rolledCounts;
        float[] repeatTimes,lastMoveTimes;
        // The strategy fills per-wheel step counts, step times and last-move times; each array
        // needs at least three entries because wheels 0, 1 and 2 are read.
        expectWinStry.DoExpectWin(out rolledCounts, out repeatTimes, out lastMoveTimes);
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        RollWheel(0, repeatTimes[0],lastMoveTimes[0], rolledCounts[0],OnExpectWinWheelOneEnd,false);
        RollWheel(1, repeatTimes[1], lastMoveTimes[1], rolledCounts[1], OnExpectWinWheelTwoEnd,false);
        RollWheel(2, repeatTimes[2], lastMoveTimes[2], rolledCounts[2], OnExpectWinWheelThreeEnd,false);
    }
    /// <summary>
    /// Per-line stop notifications from the base class are ignored; this machine reacts through the
    /// per-wheel callbacks given to RollWheel.
    /// </summary>
    public override void OnLineStopped(int lineIdx)
    {
        
    }

    private void OnExpectWinWheelOneEnd()
    {
        // When wheel one stops with wheel two flagged, wheel one's expected tiles are marked, the
        // wheel-two lights and the first bonus clip start, and the anticipation loop replaces the
        // spin sound.
        if (bNeedWheelTwoExpectWin)
        {
            for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
            {
                lines[0].GetComponent<SlotWheel_Respin>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }
            ShowLightEffect(ExpectWinLightEffectArray2, true);
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0]);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            StopSpinSound();
        }
    }

    private void OnExpectWinWheelTwoEnd()
    {
        // The strategy runs first, so any flags it changes are already in place when they are read
        // below.
        expectWinStry.OnExpecteWinWheelTwoEnd();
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
            // Each ExpectWinArray list is read only if it exists, so a shorter list leaves that
            // wheel unmarked.
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                {
                    lines[0].GetComponent<SlotWheel_Respin>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }
            if (Globals.Instance.ExpectWinArray.Count > 1)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[1].Count; i++)
                {
                    lines[1].GetComponent<SlotWheel_Respin>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[1][i]);
                }
            }
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            StopSpinSound();
        }
        else
        {
            // Without a wheel-three expectation, wheel one's marks from the wheel-two stage are
            // turned off.
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                {
                    lines[0].GetComponent<SlotWheel_Respin>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 for a losing round, otherwise the current tier's effect time.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if(bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        return 0;
    }

    private void OnExpectWinWheelThreeEnd()
    {
        // Reached both from the normal wheel-three stop and from the respin wheel-three delay
        // coroutine.
        expectWinStry.OnExpectWinWheelThreeEnd();
    }


    

    public void OnShowEffectEnd()
    {
        // Resets the stop request, roll timer and buttons so the next Spin starts from
        // SST_SHOWEFFCTEND.
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0.0f;
        Debug.Log("Show Win Results End");

        bIsShowResultEnd = true;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);
        if ((CurWinType == RedHotRespin.WinType.WT_15X_20X) || (CurWinType == RedHotRespin.WinType.WT_20X_40X) || (CurWinType == RedHotRespin.WinType.WT_40X_MORE))
        {
            // Random.Range(0, 100) yields 0 to 99, so a chance of 30 opens the big-win wheel on 31
            // of 100 rolls; otherwise a rating prompt may open; either one stops auto spin.
            if (UnityEngine.Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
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
        // Called after all flags are reset, so the current state moves on from a finished round.
        GetCurState().OnSpinEnd();
    }

    #region ShowSpinResult
    public void ShowSpinResult(float time,bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            // spinResultData needs "user" and "expAndLevelAndBonus" entries; these casts run
            // before anything is shown.
            var user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            var expAndLevel = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);
            if (WinChips > 0)
            {
                SetWin(WinChips, time);
                if (updateUserChips)
                {
                    // The chip label updates 0.5 s later; UpdateUser runs just below in the same
                    // call, so the delayed action reads the server's chip total.
                    StartCoroutine(DelayAction(0.5f, () =>
                    {
                        PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                    }));
                }
            }
            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(expAndLevel);
            if (bWinGame)
            {
                HighlightResult();
                ShowWinEffects();
            }
        }
    }

    private void HighlightResult()
    {
        // Only one highlight coroutine runs at a time; ClearHighlightResult clears the handle so
        // the next win can start one.
        if (WinLinesHighlightCoroutine == null)
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
    }

    /// <summary>
    /// Each win's line lists a row offset per column; column j's row is WheelMiddleLineIndex plus
    /// that offset, and offsets past the last column are skipped.
    /// </summary>
    private void HighlightWinLines(bool bHighlight)
    {
        if (CurWins != null)
        {
            for (int i = 0; i < CurWins.Count; i++)
            {
                Win curWin = CurWins[i];
                for (int j = 0; j < curWin.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_Respin wheel = lines[j].GetComponent<SlotWheel_Respin>();
                        if (bHighlight)
                        {
                            wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + curWin.line[j], 1, 0);
                        }
                        else
                        {
                            wheel.StopShowChoice(GameDefines.WheelMiddleLineIndex + curWin.line[j]);
                        }

                    }
                }
            }
        }
    }


    /// <summary>
    /// Lights HighLightItems one by one, 0.4 s apart, in two passes with 0.5 s between; with 3
    /// columns a cycle is 1.2 + 0.5 + 1.2 + 1.0 = 3.9 s, and HighLightItems needs at least
    /// totalLine entries.
    /// </summary>
    IEnumerator ShowWinHighLight()
    {
        float waitTime = 0.4f;
        int nHighlightIndex = 0;
        while (true)
        {
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[i].gameObject.SetActive(true);
            }
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            yield return new WaitForSeconds(0.5f);
            nHighlightIndex = 0;
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[i].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    IEnumerator ShowWinLinesHighLight()
    {
        if (spinResultData == null)
        {
            yield return null;
        }
        // The server's "result" entry is parsed into DDSpinResult and its wins kept in CurWins for
        // later clearing.
        var result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
        CurWins = result.wins;
        float showAllLinesTime = 1.0f;
        float showPerItemTime = 1.0f;
        // Shows all wins together for 1 s, pauses 0.3 s, then each win alone for 1 s; with two
        // wins a cycle lasts 1.3 + 2 + 0.3 = 3.6 s and repeats until ClearHighlightResult stops
        // it.
        while (true)
        {
            for (int i = 0; i < CurWins.Count; i++)
            {
                Win curWin = CurWins[i];
                for (int j = 0; j < curWin.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        lines[j].GetComponent<SlotWheel_Respin>().ShowChoice(GameDefines.WheelMiddleLineIndex + curWin.line[j], showAllLinesTime, 1);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);
            for (int i = 0; i < CurWins.Count; i++)
            {
                Win curWin = CurWins[i];
                for (int j = 0; j < curWin.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        lines[j].GetComponent<SlotWheel_Respin>().ShowChoice(GameDefines.WheelMiddleLineIndex + curWin.line[j], showPerItemTime, 1);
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

    private void ShowWinEffects()
    {
        // Tiers up to 10x use the first rolling clip pair and red lights, 10x to 15x the second
        // pair, and above 15x add colourful lights, the counting popup and falling coins.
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
            case WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        // Machine lights come on for every tier that reached this switch.
        ShowLightEffect(MachineLightEffectArray, true);
    }

    public void StopWinEffects()
    {
        // The expectation light arrays are not touched here.
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        for (int i = 0; i < lightEffectArray.Length; i++)
        {
            // Disabling only deactivates the objects; Play is called only when enabling.
            lightEffectArray[i].gameObject.SetActive(bEnable);
            if (bEnable)
                lightEffectArray[i].Play();
        }
    }

    private void StopTextEffect()
    {
        // Stopping these counts leaves each label at whatever value it had reached.
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }
    #endregion


    public void Spin()
    {
        // Presses during SST_SHOWRESULTROLLING or SST_SHOWEFFCTEND fall through every branch and
        // do nothing.
        Debug.Log("I am in state:" + CurSpinState);
        //状态为Idle才启动正常的Spin
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            //启动Spin的时候需要判断本地chip是否足够。
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = 0.ToString();
                winPopupLabel.text = 0.ToString();
                // The bet is taken off the shown chip total at once; the server's own total
                // replaces it in ShowSpinResult.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet);
                // The request goes out before the roll starts; its reply arrives later through the
                // strategy callback.
                DoRemoteSpin();
                StartRoll();
            }
            else
            {
                // Without enough chips, auto spin stops, the machine returns to Idle and the
                // out-of-credit window opens.
                StopAutoSpin();
                GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();
            }

        }
        else if(CurSpinState == SpinStateType.SST_ROLLING)
        {
            Debug.Log("I am in rolling effect...");
            //置状态,使接受数据后马上停止Spin
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            Debug.Log("I am showing effect...");
            if(DelayShowEffectCoroutine != null)
            {
                // Stopped first so OnShowEffectEnd is not called a second time by the delayed
                // action.
                StopCoroutine(DelayShowEffectCoroutine);
            }
            StopAllEffect();
            OnShowEffectEnd();
        }        
    }

    //Spin不回弹
    public void StartToStopRolling()
    {
        // Only raises the flag; InfiniteRoll ends at its next check, and only if bGetResult is
        // also set.
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    private void PlayResultAnimation()
    {
        DoRoll();
    }

    public void RunRedHotRespin()
    {
        SimpleJson.JsonObject dataToSend = new SimpleJson.JsonObject();
        dataToSend["slotId"] = SlotID;
        dataToSend["betPerLine"] = totalBet;
        // The whole bet goes out as one line's bet, with betLines fixed at 1.
        dataToSend["betLines"] = 1;
        AnalyticsManager.LogSlotSpin(SlotID, totalBet);

        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, dataToSend, (data) =>
        {
            // The reply is handled only by the strategy, which decides results, tiers and
            // expectations.
            expectWinStry.AnalyzeSpinResult(data);
        });
    }

    public void SetWinType(float winTimes)
    {
        // Upper bounds are inclusive: 5 gives WT_LE_5X, 5.5 gives WT_5X_10X, 40 gives WT_20X_40X,
        // and 0 or less gives WT_NOWIN.
        if (winTimes <= 0)
        {
            CurWinType = WinType.WT_NOWIN;
        }
        else if (winTimes <= 5)
        {
            CurWinType = WinType.WT_LE_5X;
        }
        else if (winTimes <= 10)
        {
            CurWinType = WinType.WT_5X_10X;
        }
        else if (winTimes <= 15)
        {
            CurWinType = WinType.WT_10X_15X;
        }
        else if (winTimes <= 20)
        {
            CurWinType = WinType.WT_15X_20X;
        }
        else if (winTimes <= 40)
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
    }

    void DoRemoteSpin()
    {
        RunRedHotRespin();
    }
    #endregion

    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        // The button clip plays on every call, even when Spin ignores the press.
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    public void DoRespinRoll()
    {
        // With a respin pending the strategy runs it; otherwise the current state ends the spin.
        if (bNeedRespin)
        {
            expectWinStry.OnRespinRoll();
        }
        else
        {
            GetCurState().OnSpinEnd();
        }
    }

    public void SetBeginExpectionRespinWheel(int index,bool bBegin = false)
    {
        // The default false resets a wheel's flag; only indexes 0 to 2 exist.
        beginExpectionRespinWheel[index] = bBegin;
        
    }

    public void OnRespinWheelOneStop()
    {
        StartCoroutine(OnRespinWheelOneDelayEffectStop());

    }

    public IEnumerator OnRespinWheelOneDelayEffectStop()
    {
        // After 0.2 s, wheel one's expectation effect is swapped for wheel three's, and wheel
        // three's InfiniteRollWheel loop is released.
        yield return new WaitForSeconds(0.2f);

        RespinExpectEffect[0].gameObject.SetActive(false);
        RespinExpectEffect[2].gameObject.SetActive(true);
        RespinExpectEffect[2].Play();
        SetBeginExpectionRespinWheel(2, true);
    }

    public void OnRespinWheelThreeStart()
    {
        // The anticipation loop runs during a fixed 70-step roll; RollWheel's last-step callback
        // stops it.
        AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin,true);
        RollWheel(2, GameDefines.RepeatTime,GameDefines.TheLastMoveTime, 70, OnRespinWheelThreeStop);
    }
    public void OnRespinWheelThreeStop()
    {
        StartCoroutine(OnRespinWheelThreeDelayEffectStop());
    }


    public IEnumerator OnRespinWheelThreeDelayEffectStop()
    {
        // After 0.2 s the wheel-three effect is hidden and the strategy's wheel-three end runs.
        yield return new WaitForSeconds(0.2f);
        RespinExpectEffect[2].gameObject.SetActive(false);
        OnExpectWinWheelThreeEnd();
    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + GetCurState());
        (GetCurState() as ISlotMachineUI).OnSpinButtonPressed();
        // Set after forwarding, so the state's handler still sees the previous button value.
        bSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + GetCurState());
        (GetCurState() as ISlotMachineUI).OnSpinButtonReleased();
        bSpinButtonPressed = false;
    }

    void Update()
    {
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            // Times the rolling phase only; the timer resets when a stop is requested or a timeout
            // error is shown.
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > (NormalAutoStopTime))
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
        // Escape returns to the lobby only while idle, so a round in progress is never left.
        if ((Input.GetKeyDown(KeyCode.Escape)) && (CurSpinState == SpinStateType.SST_IDLE))
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }
}
