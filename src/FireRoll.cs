/*
 * Runs one slot machine screen. It builds the reels, sends a spin request to the server and keeps
 * the reels rolling until the reply arrives. It then stops the reels in turn, plays win effects
 * scaled by the win multiple and, when the reply carries dice results, hands off to a bonus round
 * before the spin finishes. Spin() is the entry point; Update advances the roll timer and starts
 * stopping once the RunFireRoll callback sets bGetResult. Each reel's end callback stops the next
 * reel, so reels 0, 1 and 2 finish in order, and the last one leads through a timer to OnSpinEnd
 * and OnShowEffectEnd, sharing CurSpinState, bGetResult, _wheelStop and the win totals along the
 * way.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;

using Assets.Casino.Scripts;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.PomeloClient;

using SimpleJson;
using TMPro;
using StarUtil;
using Assets.Casino.Scripts.Global;

public class FireRoll : SlotMachine
{
    /// <summary>
    /// Horizontal gap added between reel columns when InitArena places them.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator[] ExpectWinLightEffectArray3;
    public float TileSepratorSpace;

    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip FeatureBellAC;

    [HideInInspector]
    public long WinChips = 150;
    [HideInInspector]
    public bool bGetResult = false;
    #region 中间结果计算相关
    SlotWheel_FireRoll[] lineList;
    [HideInInspector]
    public int totalLine;
    int totalCell;
    /// <summary>
    /// Set when stopping begins and cleared in OnShowEffectEnd.
    /// </summary>
    bool bStopSpinWhenRoll = false;
    [HideInInspector]
    public bool bIsForceToStop = false;
    [HideInInspector]
    public bool bIsShowResultEnd = true;

    /// <summary>
    /// Minimum roll time in seconds before Update may start stopping the reels once a result is in.
    /// </summary>
    float NormalAutoStopTime = 0.5f;
    /// <summary>
    /// Seconds without a server reply after which Update shows a connection error; the counter is
    /// then reset, so the error repeats every period while the reply stays missing.
    /// </summary>
    float MaxWaitStopTime = 30f;

    public Coroutine DelayShowEffectCoroutine = null;

    //大赢文本特效相关
    bool bWinProgressive = false;
    bool bWinGame = false;

    //高亮
    Coroutine WinLinesHighlightCoroutine = null;
    #endregion

    #region 声音相关
    /// <summary>
    /// Values are indices into RollingSoundClipArray, used in start/terminator pairs by
    /// ShowWinEffectsByWinNumber.
    /// </summary>
    enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM
    };
    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    #endregion

    #region 状态相关
    public enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    }
    /// <summary>
    /// Drives what Spin() does on a button press: start a spin in SST_IDLE, force a stop in
    /// SST_ROLLING, skip the win display in SST_BEGINSHOWEFFECT.
    /// </summary>
    SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    private float fCurRollTime;
    #endregion

    #region Result related
    //算中奖结果's
    [HideInInspector]
    public JsonObject spinResultData = null;
    [HideInInspector]
    public FireRollResponse spinResult = null;
    #endregion

    /// <summary>
    /// Running win for the current spin: the base-game fchips plus any bonus-round win added in
    /// OnBonusOver; StartRoll zeroes it.
    /// </summary>
    long CurWinNumber = 0;

    #region 结果展示
    StarUtil.Timer _showWinEffectTimer = null;
    /// <summary>
    /// Divisor that turns a win into a multiple; stays 100 until the first reply replaces it with
    /// the reply's cost.
    /// </summary>
    private long _curCost = 100;

    private enum WinType
    {
        WT_NOWIN,
        WT_LE_3X,
        WT_3X_5X,
        WT_5X_7X,
        WT_7X_10X,
        WT_10X_MORE,
        WT_MAXNUM,
    };

    WinType CurWinType = WinType.WT_NOWIN;

    /// <summary>
    /// Win display duration in seconds per WinType, filled in Start; it also serves as the delay
    /// before the spin continues.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    public SlotTile_FireRoll[] HighlightTile;
    public GameObject CoinBurst;
    public ImageAnimator MegaWinAnimator;
    #endregion

    #region 期待值相关
    /// <summary>
    /// One flag per reel (indices 0 to 2) marking that a stop has been issued; cleared in
    /// ResetWheels so each reel is stopped at most once per spin.
    /// </summary>
    private bool[] _wheelStop = new bool[3];
    #endregion

    /// <summary>
    /// 大转盘
    /// </summary>
    public RollDiceManager RollDiceMgr;

    /// <summary>
    /// Setup order matters: states must exist before GoToState, and InitArena must build lineList
    /// before anything touches reels. Exactly one of the tournament or challenge panel is
    /// activated, depending on the slot economy's enableChallenge flag.
    /// </summary>
    void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();
        InitStates();
        InitSlotType();
        infoPanel.gameObject.SetActive(false);
        ClosePayTable();
        InitLabels();
        InitArena();
        // Index order follows WinType: no win 0s, below 3x 1s, 3x-5x 3s, 5x-7x 7s, 7x-10x 10s, 10x
        // and more 21s.
        WinSoundPlayTime[0] = 0f;
        WinSoundPlayTime[1] = 1f;
        WinSoundPlayTime[2] = 3f;
        WinSoundPlayTime[3] = 7f;
        WinSoundPlayTime[4] = 10f;
        WinSoundPlayTime[5] = 21f;
        if (!EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            if (challengeManager != null)
                challengeManager.gameObject.SetActive(false);
            tournamentManager.gameObject.SetActive(true);
            tournamentManager.InitTournament(SlotID, totalBet);
            tournamentManager.UpdateBet(totalBet);
        }
        else
        {
            if (tournamentManager != null)
                tournamentManager.gameObject.SetActive(false);
            challengeManager.InitChallenge(SlotID, false);
            challengeManager.gameObject.SetActive(true);
        }
        InitJackpotManager(totalBet);
        // The dice bonus reports its total through this callback, which resumes the spin flow in
        // OnBonusOver.
        RollDiceMgr.OnBonusOver = OnBonusOver;
    }

    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
    }

    private void InitStates()
    {
        // Each state receives this machine; GetCurState() later forwards updates, button presses
        // and OnSpinEnd to whichever state is active.
        AddState(new SlotMachineStateIdle<FireRoll>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<FireRoll>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<FireRoll>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<FireRoll>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<FireRoll>(this, "AutoRespin"));
        GoToState("Idle");//一直处于IdleState, 可以变换state，但只有执行了idle才改变按钮态
    }

    private void SetWin(long val, float time = 2)
    {
        // Animates winLabel from its current value up to val over time seconds rather than setting
        // it at once.
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }
    public void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }
    /// <summary>
    /// Called when returning to idle; this is the only place besides initial construction that puts
    /// CurSpinState back to SST_IDLE, which Spin() and the Escape check in Update require.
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
    /// Builds one Base/Line object pair per reel and fills each line with MaxCellsPerLine tiles.
    /// Even tile slots get symbols and odd slots get the blank item, so symbols and blanks
    /// alternate down each reel.
    /// </summary>
    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lineList = new SlotWheel_FireRoll[totalLine];
        var cellWidth = cellItemPrefab.GetComponent<SlotTile_FireRoll>().ShapeWidth;
        var cellHeight = cellItemPrefab.GetComponent<SlotTile_FireRoll>().ShapeHeight;
        // Tiles are spaced by half a cell height because every other slot is a blank between two
        // symbols.
        float offsetY = cellHeight / 2;
        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);
        //选择题
        System.Collections.Generic.List<int> ChoosedIndexList = new System.Collections.Generic.List<int>();
        for (int i = 0; i < totalLine; ++i)
        {
            //基础对象用于移动，动画 Base
            GameObject parent = new GameObject();
            parent.name = "Base" + (i + 1).ToString("000");
            RectTransform MainRectTransform = parent.AddComponent<RectTransform>();
            parent.transform.SetParent(this.transform);
            parent.transform.localScale = Vector3.one;
            //真正生成下滚的对象 Line
            GameObject line_obj = new GameObject();
            line_obj.transform.parent = parent.transform;
            line_obj.AddComponent<RectTransform>();
            SlotWheel_FireRoll line = line_obj.AddComponent<SlotWheel_FireRoll>();
            //基础对象用于移动，动画 Base
            Transform lineTrans = line_obj.transform;
            lineTrans.SetParent(parent.transform);
            MainRectTransform.localPosition = new Vector3(0f, 0, 0);
            // Centre of column i: for i = 1 this is left edge + cellWidth + LineSepratorSpace +
            // cellWidth / 2, one column width plus one gap to the right of column 0.
            float posX = PanelLeftTop.localPosition.x + (i) * (cellWidth + LineSepratorSpace) + cellWidth / 2;
            float posY = cellHeight;
            lineTrans.localPosition = new Vector3(posX, posY, 0);
            lineTrans.localScale = Vector3.one;
            line_obj.name = "Line" + (i + 1).ToString("000");
            SlotWheel_FireRoll lineRes = line;
            lineRes.Items = new SlotTile_FireRoll[totalCell];
            for (int j = 0; j < totalCell; j++)
            {
                //生成图标到具体对象中 Line.Tile
                GameObject tile = Instantiate(cellItemPrefab) as GameObject;
                tile.name = "Tile" + (j + 1).ToString("000");
                Transform tileTrans = tile.transform;
                SlotTileBase tileRes = tile.GetComponent<SlotTile_FireRoll>();
                if (j % 2 == 0)
                {
                    //出现双钻部分
                    if (i == 0 || i == 2)
                    {
                        // The upper bound MaxCellTypeNum - 1 keeps the last item type out of the
                        // initial layout; reel 1 uses Unity's integer Random.Range, whose upper
                        // bound is exclusive, giving ids 0 to MaxCellTypeNum - 2.
                        tileRes.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, ChoosedIndexList));
                    }
                    else
                    {
                        tileRes.SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                    }
                }
                else
                {
                    //不出现双钻部分
                    tileRes.SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                lineRes.Items[j] = tileRes;
                //这个tile的idx,和wheel保持一致
                tileRes.idx = j;
                //设置具体图像父对象
                tileTrans.SetParent(lineTrans);
                //设置具体对象的基础坐标，后面会有轻微调整(上下偏一点)
                tileTrans.localPosition = Vector3.down * (j * offsetY - offsetY);
                tileTrans.localScale = Vector3.one;
                tileTrans.localRotation = Quaternion.identity;
                // Every tile reports its move end to its own reel, which decides when the reel as
                // a whole has stopped.
                tileRes.OnTileMoveEnd = new SlotTileBase.TileMoveEnd(lineRes.OnLastTileMoveEnd);
            }
            lineRes.Index = i;
            lineList[i] = lineRes;
            // Wiring both callbacks here lets reel ends chain the next reel's stop and lets the
            // stop sound play on the last move.
            lineRes.OnWheelMoveEnd = OnWheelEnd;
            lineRes.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
        InitWheelData();
    }

    /// <summary>
    /// Loads the reel strips from the FireRoll config, converting item names to ids. It indexes
    /// lineList by the config's reel index, so the config must not list more reels than InitArena
    /// created.
    /// </summary>
    private void InitWheelData()
    {
        SlotWheelData wheelData = JsonHelper.DeserializeObject<SlotWheelData>((Resources.Load("Configs/Slots/FireRoll") as TextAsset).text);
        for (int i = 0; i < wheelData.wheelData.Count; ++i)
        {
            var itemNameArr = wheelData.wheelData[i];
            SlotWheel_FireRoll wheel = lineList[i];
            wheel.InfiniteCircleQueue.ShowItemsNum = GameDefines.MaxShowCellsPerLine;
            for (int j = 0; j < itemNameArr.Count; j++)
            {
                wheel.InfiniteCircleQueue.AddItem(Globals.Instance.GetItemIdByName(itemNameArr[j]));
            }
            wheel.SetDefault();
        }
    }
    //清除所有结果，所有特效
    public void StopAllEffect()
    {
        // Called at the start of every roll so sounds, highlights, lights, counters and falling
        // coins from the previous spin never overlap the new one.
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }
    private void ResetWheels()
    {
        foreach (var line in lineList)
        {
            line.Reset();
        }
        for (int i = 0; i < _wheelStop.Length; i++)
        {
            _wheelStop[i] = false;
        }
    }
    /// <summary>
    /// Resets reels and per-spin flags, then starts one InfiniteRoll coroutine per reel. Spin()
    /// calls DoRemoteSpin before this, so the request is already out while the reels start.
    /// </summary>
    void StartRoll()
    {
        winLabel.text = "" + 0;
        winPopupLabel.text = "" + 0;
        StopAllEffect();
        ResetWheels();
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            // Each coroutine keeps nudging its reel every RepeatTime seconds until both the result
            // has arrived and that reel's stop was issued.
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
        WinChips = 0;
        for (int i = 0; i < totalLine; ++i)
        {
            // Reassigns the end callback each spin so reel ends always route to OnWheelEnd.
            lineList[i].OnWheelMoveEnd = OnWheelEnd;
        }
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a canned response from a local JSON file and applies it like a server reply, without
    /// touching bGetResult or the win fields.
    /// </summary>
    void FakeData()
    {
        StreamReader stream = FileManager.OpenReadFileInEditor("Configs/FireRoll.json");
        spinResult = JsonHelper.DeserializeObject<FireRollResponse>(stream.ReadToEnd());
        SetResultMatrix(spinResult.matrix);
        SetWheelResult(Globals.Instance.ResultMatrix);
    }

    /// <summary>
    /// Fills each reel's result queue from bottom to top: one random filler, then
    /// ResultCellNumPerLine symbols taken from that reel's row of resultMatrix, then random fillers
    /// until the queue holds MaxCellsPerLine items. The visible result therefore sits just above
    /// the single bottom filler.
    /// </summary>
    private void SetWheelResult(int[,] resultMatrix)
    {
        int itemNumOfLineBottom = 1;
        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            var wheel = lineList[i];
            wheel.ResultCircleQueue.Clear();
            for (int j = 0; j < itemNumOfLineBottom; j++)
            {
                int blankItemID = Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, null);
                wheel.ResultCircleQueue.AddItem(blankItemID);
            }
            //添加显示结果
            for (int k = 0; k < GameDefines.ResultCellNumPerLine; k++)
            {
                int itemID = resultMatrix[i, k];
                wheel.ResultCircleQueue.AddItem(itemID);
            }
            for (int k = GameDefines.ResultCellNumPerLine + itemNumOfLineBottom; k < GameDefines.MaxCellsPerLine; k++)
            {
                int itemID = Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, null);
                wheel.ResultCircleQueue.AddItem(itemID);
            }
        }
    }

    private void SetRespinResultMatrix(System.Collections.Generic.List<System.Collections.Generic.List<string>> inMatrix)
    {
        Globals.Instance.SetRespinResultMatrix(GetMatrixFrom(inMatrix));
    }
    private void SetSlidingResultMatrix(System.Collections.Generic.List<System.Collections.Generic.List<string>> inMatrix)
    {
        Globals.Instance.SetSlidingResultMatrix(GetMatrixFrom(inMatrix));
    }

    /// <summary>
    /// A do-while, so each reel rolls at least once even if the stop conditions already hold.
    /// </summary>
    IEnumerator InfiniteRoll(int index, float fTime)
    {
        do
        {
            lineList[index].StartRollCell();
            yield return new WaitForSeconds(fTime);
        }
        while (!bGetResult || !_wheelStop[index]);
    }

    /// <summary>
    /// count is the number of moves the reel has left; the stop sound plays on the final one.
    /// </summary>
    void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    /// <summary>
    /// No-op until the result is in, and no-op for a reel already stopped, so overlapping calls
    /// from StartToStopRolling, its delayed actions and the OnWheelEnd chain stop each reel exactly
    /// once. The first effective call also moves CurSpinState out of SST_ROLLING, which ends
    /// Update's auto-stop checks.
    /// </summary>
    void TryToStopWheel(int wheelIdx, int count = 7, float repeatTime = 0.032f)
    {
        if (bGetResult && !_wheelStop[wheelIdx])
        {
            SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
            _wheelStop[wheelIdx] = true;
            StartCoroutine(lineList[wheelIdx].RollWheel(count,repeatTime, GameDefines.TheLastMoveTime));
        }
    }

    /// <summary>
    /// Reel 0 ending stops reel 1, and reel 1 ending stops reel 2; reel 2 ending finishes the spin.
    /// Other reel indices are ignored.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        SlotWheel_FireRoll lineWheel = wheel as SlotWheel_FireRoll;
        switch (lineWheel.Index)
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
        if (wheelHasBonus(0))
        {
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0]);
        }
        // Chaining here means reel 1 is asked to stop only after reel 0 lands, unless an earlier
        // stop call already stopped it.
        TryToStopWheel(1);
    }
    void OnExpectWinWheelTwoEnd()
    {
        // The second bonus sound needs bonus symbols on both of the first two reels, so it marks a
        // possible third.
        if (wheelHasBonus(1) && wheelHasBonus(0))
        {
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[1]);
        }
        //判断是否最后一轮加速
        int blankItemNum = GameDefines.MaxCellsPerLine;
        float repeatTime = GameDefines.RepeatTime;
        // When at least two bonus symbols are already visible on the earlier reels, reel 2 spins
        // much longer (100 moves instead of MaxCellsPerLine) at three times the speed, with the
        // anticipation sound and lights, to build suspense before it lands.
        if (CheckNeedExpect())
        {
            ///快转
            StopSpinSound();
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            blankItemNum = 100;
            repeatTime = repeatTime / 3;
        }
        TryToStopWheel(2, blankItemNum, repeatTime);
    }
    bool wheelHasBonus(int lineIdx)
    {
        // Rows 1 to 3 are the visible result cells; SetWheelResult puts one filler item below them
        // at row 0.
        for (int i = 1; i <= 3; i++)
        {
            if (Globals.Instance.ResultMatrix[lineIdx, i] == (int)FireRollItemType.FRIT_BONUS)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Counts bonus cells, not reels, in visible rows 1 to 3 of every reel except the last.
    /// Example: one bonus on reel 0 row 2 and one on reel 1 row 1 gives 2, so anticipation plays;
    /// two bonuses on reel 0 alone also give 2.
    /// </summary>
    bool CheckNeedExpect()
    {
        int wheelNum = 0;
        for (int i = 0; i < totalLine - 1; i++)
        {
            for (int j = 1; j <= 3; j++)
            {
                if (Globals.Instance.ResultMatrix[i, j] == (int)FireRollItemType.FRIT_BONUS)
                {
                    wheelNum += 1;
                }
            }
        }
        if (wheelNum >= 2)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The bonus round is driven by the reply's dice results, not by the bonus symbols on the
    /// reels.
    /// </summary>
    bool HasBonus()
    {
        if (spinResult.diceResults != null && spinResult.diceResults.result.Count > 0)
        { 
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks up the duration by CurWinType, which is set from the server reply, and returns 0 when
    /// the spin has no win.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if (bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        return 0;
    }
    /// <summary>
    /// Runs when reel 2 lands. It plays the third bonus sound only when all three reels show a
    /// bonus (index 2), starts line highlights and win effects when the reply lists wins, and
    /// schedules the next step after the win display time. With no wins fWinTime stays 0, so the
    /// timer fires at once.
    /// </summary>
    void OnExpectWinWheelThreeEnd()
    {
        int bonusOfLine = 0;
        for (int i = 0; i < 3; i++)
        {
            if (wheelHasBonus(i)) bonusOfLine += 1;
        }
        if (bonusOfLine > 2)
        {
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[bonusOfLine - 1]);
        }
        StopSpinSound();
        float fWinTime = 0;
        if (spinResult.wins.Count > 0)
        {
            HighlightResult();
            CurWinNumber += spinResult.fchips;
            fWinTime = ShowWinEffectsByWinNumber(spinResult.fchips);
        }
        // Pressing spin during SST_BEGINSHOWEFFECT completes this timer early through
        // CompleteRightNow, so everything inside must tolerate running immediately.
        _showWinEffectTimer = Timer.Register(fWinTime, () =>
        {
            ShowBigWinEffect(false);
            StopWinEffects();
            StopTextEffect();
            StopAllDelaySound();
            // The same check that started the anticipation effects is repeated here to switch them
            // off.
            if (CheckNeedExpect())
            {
                ClearHighlightResult();
                AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
                ShowLightEffect(ExpectWinLightEffectArray3, false);
            }
            if (HasBonus())
            {
                // The bonus prompt is shown on reel 2's middle row for two seconds before the dice
                // bonus starts; the spin is finished later by OnBonusOver instead of OnSpinEnd.
                SlotWheel_FireRoll bonusLine = lineList[2];
                float fWaitChoiceHightlightTime = 2f;
                AudioManager.Instance.PlaySoundEffect(FeatureBellAC);
                bonusLine.ShowChoice(GameDefines.WheelMiddleLineIndex, fWaitChoiceHightlightTime, (int)fWaitChoiceHightlightTime);
                StartDelayAction(fWaitChoiceHightlightTime, () =>
                {
                    AudioManager.Instance.StopSoundEffect(FeatureBellAC);
                    PlayerDataManager.Instance.Show(false);
                    RollDiceMgr.Init(spinResult.diceResults.result, totalBet);
                });
            }
            else
            {
                OnSpinEnd();
            }
        });
    }

    #region big win
    /// <summary>
    /// Sends an award to the server and, on reply, replaces the local user with the returned one.
    /// </summary>
    void RemoteAddChips(long chips)
    {
        JsonObject body = new JsonObject();
        body.Add("awardChips", chips);
        PomeloConnector.Instance.Execute(AppClient.SlotAddChipsRoute, body, (data) =>
        {
            Debug.Log("Add awardChips succeed");
            User user = JsonHelper.DeserializeObject<User>((JsonObject)data["user"]);
            Debug.LogError("after add:" + user.player.chips);
            UserController.Instance.UpdateUser(user);
        });
    }
    #endregion

    /// <summary>
    /// Holds the user from the spin reply while a bonus is pending; ShowSpinResult stores it and
    /// OnBonusOver applies it after the bonus win is shown.
    /// </summary>
    User updatedUser;
    /// <summary>
    /// Adds the bonus total to CurWinNumber and shows effects sized by the bonus win alone. In the
    /// timer, OnSpinEnd runs first, and through ShowSpinResult it stores updatedUser, which the
    /// next line then applies.
    /// </summary>
    private void OnBonusOver(long winChips)
    {
        PlayerDataManager.Instance.Show(true);
        CurWinNumber += winChips;
        float fWinTime = 0;
        fWinTime = ShowWinEffectsByWinNumber(winChips);
        _showWinEffectTimer = Timer.Register(fWinTime, () =>
        {
            ShowBigWinEffect(false);
            StopWinEffects();
            StopTextEffect();
            StopAllDelaySound();
            OnSpinEnd();
            UserController.Instance.UpdateUser(updatedUser);
        });
    }

    private void ShowBigWinEffect(bool show)
    {
        if (show)
        {
            MegaWinAnimator.gameObject.SetActive(true);
            MegaWinAnimator.Play(0);
            CoinBurst.gameObject.SetActive(true);
        }
        else
        {
            MegaWinAnimator.gameObject.SetActive(false);
            CoinBurst.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Computes two delays: fUpdatePlayerChipTime is 0.5s when anything was won, and fShowEndTime
    /// adds another 0.5s in AutoSpin. Example: a win during AutoSpin waits 1.0s before
    /// OnShowEffectEnd, while a losing manual spin calls it after 0s.
    /// </summary>
    private void OnSpinEnd()
    {
        WinChips = CurWinNumber;
        float fUpdatePlayerChipTime = 0;
        float fShowEndTime = 0;
        if (WinChips > 0)
        {
            fUpdatePlayerChipTime = 0.5f;// 0.5s after sound played.
        }
        if (IsInState("AutoSpin"))
        {
            fShowEndTime = fUpdatePlayerChipTime + 0.5f;
        }
        else
        {
            fShowEndTime = fUpdatePlayerChipTime;
        }
        Debug.Log("ShowResultCostTime:" + fUpdatePlayerChipTime);
        StopSpinSound();
        ShowSpinResult(fUpdatePlayerChipTime);
        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(fShowEndTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Re-enables the bet and home buttons and then hands control to the active state's OnSpinEnd.
    /// On a win of 10x or more it may open the big win wheel, or otherwise the rating prompt;
    /// either one stops auto spin first.
    /// </summary>
    public void OnShowEffectEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0;
        Debug.Log("Show Win Results End");
        bIsShowResultEnd = true;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);
        if (CurWinType == WinType.WT_10X_MORE)
        {
            // Unity's integer Random.Range returns 0 to 99, and <= makes the odds chance + 1 in
            // 100; a chance of 30 passes for 31 of the 100 values.
            if (Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(CurWinNumber);
            }
            else if(UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Uses spinResultData from the latest reply and does nothing before the first reply. The chip
    /// text update runs 0.5s later, after UpdateUser below has run, so it reads the post-spin chip
    /// count.
    /// </summary>
    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (null != spinResultData)
        {
            var spinResult = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
            var user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            var levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);
            if (WinChips > 0)
            {
                if (updateUserChips)
                {
                    StartCoroutine(DelayAction(0.5f, () =>
                    {
                        PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                    }));
                }
            }
            if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                var challenge = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);
                challengeManager.UpdateChallenge(challenge);
            }
            // With a bonus pending, the user is only stored so the shown chips don't jump to the
            // final total before the bonus win is displayed.
            if (!HasBonus())
                UserController.Instance.UpdateUser(user);
            else
                updatedUser = user;
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Guard ensures only one highlight loop runs; ClearHighlightResult nulls the handle so the
    /// next win can start a new one.
    /// </summary>
    void HighlightResult()
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    /// <summary>
    /// Copies each reel's middle-row symbol and position into an overlay tile, then blinks all
    /// overlays every 1.1 seconds forever; only ClearHighlightResult ends the loop.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        float showPerItemTime = 1f;
        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            SlotTile_FireRoll tile = lineList[i].GetTileByIndex(GameDefines.WheelMiddleLineIndex) as SlotTile_FireRoll;
            HighlightTile[i].SetTileType(tile.GetTileType());
            HighlightTile[i].transform.position = tile.transform.position;
            HighlightTile[i].gameObject.SetActive(true);
        }
        while (true)
        {
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                HighlightTile[i].ShowChoice(showPerItemTime, loopLimit: 1);
            }
            yield return new WaitForSeconds(showPerItemTime + 0.1f);
        }
    }
    void ClearHighlightResult()
    {
        if (WinLinesHighlightCoroutine != null)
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
    /// Maps a win multiple to a band with lower bounds inclusive: 0 or less is no win, 2.9 is below
    /// 3x, 3 and 4.2 fall in 3x-5x, 9.99 is 7x-10x and exactly 10 is 10x or more.
    /// </summary>
    WinType GetWinTypeBy(float winTimes)
    {
        WinType type = WinType.WT_NOWIN;
        if (winTimes <= 0)
        {
            type = WinType.WT_NOWIN;
        }
        else
        {
            if (winTimes < 3)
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
        }
        return type;
    }

    /// <summary>
    /// Plays effects for winNum and returns how long they last. Example: winNum 750 with cost 100
    /// gives 7.5, so WT_7X_10X: the second rolling sound pair, the popup counting to 750 over 10
    /// seconds, coins and colourful lights, and a return of 10.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        float winTimes = (float)winNum / _curCost;
        WinType type = GetWinTypeBy(winTimes);
        //播放特效
        int startSoundIdx = 0;
        int endSoundIdx = 0;
        float soundTime = WinSoundPlayTime[(int)type];
        switch (type)
        {
            case WinType.WT_LE_3X:
            case WinType.WT_3X_5X:
                startSoundIdx = (int)RollingSoundType.RST_ROLLING1;
                endSoundIdx = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                ShowLightEffect(RedLightEffectArray, true);
                break;
            case WinType.WT_5X_7X:
            case WinType.WT_7X_10X:
                startSoundIdx = (int)RollingSoundType.RST_ROLLING2;
                endSoundIdx = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, soundTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                break;
            case WinType.WT_10X_MORE:
                startSoundIdx = (int)RollingSoundType.RST_ROLLING3;
                endSoundIdx = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, soundTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                ShowBigWinEffect(true);
                break;
            case WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }
        // The jackpot display replaces the popup and uses CurWinType from the reply rather than
        // the band computed above.
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)CurWinType]);
        }
        ShowLightEffect(MachineLightEffectArray, true);
        // Shows CurWinNumber, the running total, counted up over the effect time, not just winNum.
        SetWin(CurWinNumber, soundTime);
        PlaySoundWhileTime(RollingSoundClipArray[startSoundIdx], soundTime, RollingSoundClipArray[endSoundIdx]);
        // Set directly so a spin press during the effect is treated as a skip request.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;
        return soundTime;
    }
    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// Disabling only hides each animator; enabling restarts it from frame 0.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator lightEffect in lightEffectArray)
        {
            lightEffect.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                lightEffect.Play(0);
            }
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
    /// Acts on the current state. When idle it checks the bet against chips, shows the deducted
    /// balance, sends the request and starts rolling, or, short of chips, stops auto spin and opens
    /// the out-of-credit window. While rolling it requests an immediate stop, and during the win
    /// display it skips ahead.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + CurSpinState);
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            if (totalBet <= UserController.Instance.User.player.chips)
            {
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
            Debug.Log("I am in rolling effect...");
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            // The timer may already have fired, in which case only the jackpot effect is
            // cancelled.
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
            if (jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }
        }
    }

    /// <summary>
    /// Chooses how reels stop. When anticipation is needed only reel 0 is stopped, so reels 1 and 2
    /// follow through the OnWheelEnd chain and reel 2 gets its long spin. Otherwise a forced stop
    /// stops all reels at once, and a normal stop staggers reels 0, 1 and 2 by 0.3 seconds;
    /// reel-end chaining makes the later calls no-ops if a reel is already stopped.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
        if (bIsForceToStop)
        {
            if (CheckNeedExpect())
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
        }
        else
        {
            if (CheckNeedExpect())
            {
                TryToStopWheel(0);
                return;
            }
            TryToStopWheel(0);
            StartCoroutine(DelayAction(0.3f, () => {
                TryToStopWheel(1);
            }));
            StartCoroutine(DelayAction(0.6f, () => {
                TryToStopWheel(2);
            }));
        }
    }

    /// <summary>
    /// Sends one spin at totalBet with a single line. The reply callback stores the raw and parsed
    /// result, applies the matrix to the reel result queues, sets bGetResult so the reels may stop,
    /// and precomputes the win band and jackpot flag that the effect steps read later.
    /// </summary>
    public void RunFireRoll()
    {
        JsonObject body = new JsonObject();
        body.Add("slotId", SlotID);
        body.Add("betPerLine", totalBet);
        body.Add("betLines", 1);
        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge) {
            body.Add("enableChallenge", true);
        }
        AnalyticsManager.LogSlotSpin(SlotID, totalBet);
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, body, (data) =>
                {
                    WinChips = 0;
                    spinResultData = data;
                    spinResult = JsonHelper.DeserializeObject<FireRollResponse>((JsonObject)data["result"]);
                    SetResultMatrix(spinResult.matrix);
                    bGetResult = true;
                    SetWheelResult(Globals.Instance.ResultMatrix);
                    WinChips = spinResult.fchips;
                    // The cast makes this floating-point division; for example fchips 250 and cost
                    // 100 give 2.5, so the band is below 3x.
                    float winTimes = (float)spinResult.fchips / spinResult.cost;
                    _curCost = spinResult.cost;
                    CurWinType = GetWinTypeBy(winTimes);
                    if (CurWinType != WinType.WT_NOWIN)
                    {
                        bWinGame = true;
                    }
                    else
                    {
                        bWinGame = false;
                    }
                    if (spinResult.winProgressive)
                    {
                        bWinProgressive = true;
                    }
                    else
                    {
                        bWinProgressive = false;
                    }
               });
    }

    void DoRemoteSpin()
    {
        RunFireRoll();
    }
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }
    //不涉及转动
    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + GetCurState());
        ((ISlotMachineUI)GetCurState()).OnSpinButtonPressed();
        bSpinButtonPressed = true;
    }
    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + GetCurState());
        ((ISlotMachineUI)GetCurState()).OnSpinButtonReleased();
        bSpinButtonPressed = false;
    }

    /// <summary>
    /// While rolling, the first frame past NormalAutoStopTime with a result starts stopping;
    /// TryToStopWheel then changes the state so this branch stops running. The active state is
    /// ticked every frame in any spin state.
    /// </summary>
    void Update()
    {
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult)
                {
                    StartToStopRolling();
                    fCurRollTime = 0;
                }
                else
                {
                    if (fCurRollTime > MaxWaitStopTime)
                    {
                        Debug.Log("Time out: no response");
                        fCurRollTime = 0;
                        MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                    }
                }
            }
        }
        GetCurState().Update(Time.deltaTime);
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Leaving for the lobby is allowed only in SST_IDLE, not during a roll or win display.
            if (CurSpinState == SpinStateType.SST_IDLE)
            {
                SceneManager.Instance.EnterSceneAsync("Lobby");
            }
        }
    }
}
