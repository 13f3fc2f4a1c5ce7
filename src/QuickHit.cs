/*
 * Runs one slot-machine scene: it builds the reel columns, sends each spin to the server, and
 * keeps the reels spinning until a result has arrived and a stop has been requested. Then it rolls
 * each reel to its final stop and shows the win, sounds, lights and highlighted lines.
 * CurSpinState decides what a spin press does. bGetResult is set by the server callback in
 * RunQuickHit, and bStopSpinWhenRoll by StartToStopRolling, which Update or a second press
 * triggers. InfiniteRoll waits on both flags before calling DoExpectWinRoll. When the reel with
 * Index 4 ends, OnExpectWinWheelFifthEnd shows the result and schedules OnShowEffectEnd, which
 * re-enables controls and reports the end of the spin to the current state.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using SimpleJson;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.Controller;
public class QuickHit : SlotMachine
{
    /// <summary>
    /// Phases of one spin. Spin branches on SST_IDLE, SST_ROLLING and SST_BEGINSHOWEFFECT and
    /// ignores presses in the other two; in this class only InitIdle sets SST_IDLE again.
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
    /// Indexes into RollingSoundClipArray; ShowWinEffects pairs each looping clip with the
    /// terminator clip that follows it.
    /// </summary>
    enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_NUM
    }

    /// <summary>
    /// Recomputed in InitArena from the panel corners and the separator spacing.
    /// </summary>
    private Vector3 cellSize = new Vector3(1.6f, 1, 1);

    /// <summary>
    /// Horizontal gap between reel columns, used both in cellSize.x and in each column's x
    /// position.
    /// </summary>
    public float LineSepratorSpace = 0.2f;

    public IList<HighlightLine> highlightLines = new List<HighlightLine>();

    public IList<VectorLine> winLines = new List<VectorLine>();
    public ImageAnimator[] WhiteLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] BigWinLightEffectArray;
    /// <summary>
    /// Transform of each reel column, indexed by reel; each holds the SlotWheel_QuickHit stored at
    /// the same index in lineList.
    /// </summary>
    private Transform[] lines;
    public SlotTile_QuickHit[] items;
    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;
    public bool isAuto = false;
    public float TileSepratorSpace;
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public Transform FXCamera;
    public GameObject HightlightLinePre;
    /// <summary>
    /// Wheel components created in InitArena; entry i has Index i, which OnWheelEnd tests.
    /// </summary>
    private SlotWheel_QuickHit[] lineList;
    [HideInInspector]
    public int totalLine;
    private int totalCell;
    /// <summary>
    /// Cleared when Spin starts a new spin and set in the server callback; InfiniteRoll keeps
    /// rolling until both this and bStopSpinWhenRoll are true.
    /// </summary>
    private bool bGetResult;
    /// <summary>
    /// Set by StartToStopRolling and cleared in OnShowEffectEnd.
    /// </summary>
    private bool bStopSpinWhenRoll;
    private bool bWinGame;
    private bool bWinProgressive;
    [HideInInspector]
    public bool bIsForceToStop = false;
    private Coroutine RollCoroutine;
    /// <summary>
    /// Kept so that a spin press during effects can cancel the pending OnShowEffectEnd before
    /// calling it directly.
    /// </summary>
    private Coroutine DelayShowEffectCoroutine;

    private ExpectWinStrategy expectWinStry;
    private ExpectWinStrategyFactory expectWinStryFactory;

    Coroutine WinHighlightCoroutine;
    Coroutine WinLinesHighlightCoroutine;
    bool[] ResultHaveBlank;
    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    /// <summary>
    /// Win buckets chosen in RunQuickHit from fchips divided by cost; each upper bound is
    /// inclusive, so a ratio of exactly 5 is WT_LE_5X and 5.01 is WT_5X_10X.
    /// </summary>
    enum WinType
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
    private SpinStateType CurSpinState;
    private float fCurRollTime;
    private WinType CurWinType;
    private JsonObject spinResult;
    private int quickHitNum;
    /// <summary>
    /// Seconds per WinType, filled in Start. They set the length of the win counter, of the looping
    /// win sound and of the delay before OnShowEffectEnd.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    /// <summary>
    /// Reset to 0 when each spin request is sent and replaced by the server's fchips; the big-win
    /// wheel and the win popup also read it.
    /// </summary>
    private long WinChips = 150;
    /// <summary>
    /// Seconds of rolling after which Update requests a stop, provided the result has arrived.
    /// </summary>
    private float NormalAutoStopTime = 1f;
    /// <summary>
    /// While no result has arrived, Update shows a connection error once the roll time passes this
    /// value, then resets the timer; the reels keep rolling, so the error repeats about every 30 s.
    /// </summary>
    private float MaxWaitStopTime = 30f;
    /// <summary>
    /// Label i shows totalBet times QuickHitRewardMulti[i].
    /// </summary>
    public List<Text> QuickHitRewardTextList = new List<Text>();
    public GameObject[] RedDotGroupList = new GameObject[6];
    /// <summary>
    /// Red dot grid indexed [column, row], filled from the children of RedDotGroupList in
    /// InitRedDots.
    /// </summary>
    private GameObject[,] RedDotGroups = new GameObject[6, 3];

    /// <summary>
    /// The order matters: InitSlotType sets the game type and the jackpot economy before InitLabels
    /// reads the bet tier, and the tournament calls come after InitLabels because they read the
    /// totalBet it sets.
    /// </summary>
    void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();

        InitStates();
        InitSlotType();

        // One flag per reel column, sized from the same MaxLineNum that InitArena uses.
        ResultHaveBlank = new bool[GameDefines.MaxLineNum];
        infoPanel.gameObject.SetActive(false);
        ClosePayTable();
        InitLabels();
        InitArena();
        //初始化每个赢时间奖励
        WinSoundPlayTime[(int)WinType.WT_5X_10X] = 1.0f;
        WinSoundPlayTime[(int)WinType.WT_10X_15X] = 3.0f;
        WinSoundPlayTime[(int)WinType.WT_15X_20X] = 7.0f;
        WinSoundPlayTime[(int)WinType.WT_20X_40X] = 10.0f;
        WinSoundPlayTime[(int)WinType.WT_40X_MORE] = 15.0f;
        // WT_LE_5X is never assigned and stays 0, so small wins show instantly and wait no time
        // before OnShowEffectEnd (0.5 s in AutoSpin).
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 18.0f;
        InitRedDots();
        tournamentManager.InitTournament(SlotID, totalBet);
        tournamentManager.UpdateBet(totalBet);
    }
    private void InitSlotType()
    {
        // The game type is looked up from SlotID and then drives the global settings.
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);

        if (jackpotManager != null)
        {
            jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
        }
    }

    void InitStates()
    {
        // Registers the three states the machine switches between by name and starts in Idle.
        AddState(new SlotMachineStateIdle<QuickHit>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<QuickHit>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<QuickHit>(this, "AutoSpin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    void InitRedDots()
    {
        // Each group may have at most three children, and the list at most six groups, which are
        // the bounds of RedDotGroups.
        for (int i = 0; i < RedDotGroupList.Length; i++)
        {
            GameObject group = RedDotGroupList[i];
            for (int j = 0; j < group.transform.childCount; j++)
            {
                RedDotGroups[i, j] = group.transform.GetChild(j).gameObject;
                RedDotGroups[i, j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Walks the whole 6×3 grid, so every cell must have been filled by InitRedDots.
    /// </summary>
    void HideAllRedDots()
    {
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                RedDotGroups[i, j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// After the base class changes the bet, the reward labels are refreshed so they match the new
    /// totalBet.
    /// </summary>
    public override void SetBet()
    {
        base.SetBet();
        UpdateQuickHitReward();
    }
    void UpdateQuickHitReward()
    {
        for (int i = 0; i < QuickHitRewardTextList.Count; i++)
        {
            // For example, a totalBet of 1,000 with a multiplier of 50 shows "50,000".
            QuickHitRewardTextList[i].text = (totalBet * QuickHitRewardMulti[i]).ToString("#,##0");
        }

    }
    /// <summary>
    /// Filled by InitBet, which appends five multipliers on each call; label i reads entry i.
    /// </summary>
    List<int> QuickHitRewardMulti = new List<int>();
    protected override void InitBet()
    {
        QuickHitRewardMulti.Add(20);
        QuickHitRewardMulti.Add(50);
        QuickHitRewardMulti.Add(100);
        QuickHitRewardMulti.Add(200);
        QuickHitRewardMulti.Add(1000);
        // The tier is chosen from the player's chips: Key is a 1-based tier number, stored as a
        // 0-based betIndex, and Value is the total bet.
        var result = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);
        totalBet = result.Value;
        betIndex = result.Key - 1;
        bet = totalBet / lanes;
        betLabel.text = totalBet.ToString("#,##0");
        if (jackpotManager != null)
        {
            jackpotManager.UpdateBet(totalBet);
        }
        UpdateQuickHitReward();
    }

    /// <summary>
    /// Counts the win label up to val over time seconds, with thousands separators.
    /// </summary>
    void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time, "#,##0");
    }

    void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Returns the phase to idle so the next Spin starts a new spin, and drops the handle of the
    /// finished delay coroutine.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }
    void InitLabels()
    {
        InitBet();
        SetWin(0);
    }
    /// <summary>
    /// For each reel, creates a "Base" holder under this object and a "Line" child that carries a
    /// SlotWheel_QuickHit. Fills it with totalCell tiles cloned from the prefab, each showing a
    /// random symbol, and wires the tile and wheel callbacks back to this class.
    /// </summary>
    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;

        lines = new Transform[totalLine];
        lineList = new SlotWheel_QuickHit[totalLine];

        // Width per column is the panel span minus the gaps, divided by the reel count: a 10-unit
        // span, 5 reels and 0.2 spacing give (10 − 0.8) / 5 = 1.84.
        cellSize.x = ((float)PanelRightBottom.position.x - (float)PanelLeftTop.position.x - LineSepratorSpace * (GameDefines.MaxLineNum - 1)) / GameDefines.MaxLineNum;
        cellSize.y = ((float)PanelLeftTop.position.y - (float)PanelRightBottom.position.y) / GameDefines.MaxShowCellsPerLine;
        Debug.Log("cellSize:" + cellSize);
        // Tile layout uses the prefab's shape size, not cellSize.
        float cellWidth = cellItemPrefab.GetComponent<SlotTile_QuickHit>().ShapeWidth;
        float cellHeight = cellItemPrefab.GetComponent<SlotTile_QuickHit>().ShapeHeight;
        float halfCellHeight = cellHeight * 0.5f;
        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);

        for (int i = 0; i < totalLine; i++)
        {

            GameObject lineBase = new GameObject();
            lineBase.name = "Base" + (i + 1).ToString("000");
            RectTransform rt_base = lineBase.AddComponent<RectTransform>();
            lineBase.transform.SetParent(transform);
            lineBase.transform.localScale = Vector3.one;

            GameObject line = new GameObject();
            line.transform.parent = lineBase.transform;
            line.AddComponent<RectTransform>();
            SlotWheel_QuickHit lw = line.AddComponent<SlotWheel_QuickHit>();
            Transform tf_line = line.transform;
            lines[i] = tf_line;
            tf_line.SetParent(lineBase.transform);
            rt_base.localPosition = new Vector3(0, 0, 0);

            // With a left x of −4, cellWidth 1.6 and spacing 0.2, reel 0 is centred at −3.2 and
            // reel 1 at −1.4.
            float pivotx = PanelLeftTop.localPosition.x + i * (cellWidth + LineSepratorSpace) + cellWidth / 2;
            float pivoty = halfCellHeight;
            tf_line.localPosition = new Vector3(pivotx, pivoty, 0);
            tf_line.localScale = Vector3.one;
            line.name = "Line" + (i + 1).ToString("000");
            lw.Items = (new SlotTile_QuickHit[totalCell]);
            for (int j = 0; j < totalCell; j++)
            {
                GameObject o = Instantiate(cellItemPrefab) as GameObject;
                o.name = "Tile" + (j + 1).ToString("000");
                Transform to = o.transform;

                SlotTile_QuickHit item = o.GetComponent<SlotTile_QuickHit>();
                item.Width = cellWidth;
                item.Height = cellHeight;
                // Random.Range with int arguments excludes the upper bound, so the symbol is
                // already in 0…MaxCellTypeNum−1.
                item.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                lw.Items[j] = item;
                item.idx = j;

                to.SetParent(tf_line);
                // Tile 0 sits half a cell above the line pivot and each later tile one cell lower,
                // so the tiles form a downward column.
                to.localPosition = Vector3.down * ((j) * cellHeight - halfCellHeight);
                to.localScale = Vector3.one;
                to.localRotation = Quaternion.identity;
                // Every tile reports the end of its move to its wheel, which then raises
                // OnWheelMoveEnd and OnWheelMoveTimesLeft back into this class.
                item.OnTileMoveEnd = lw.OnLastTileMoveEnd;
            }
            lw.Index = i;
            lineList[i] = lw;
            lw.OnWheelMoveEnd = OnWheelEnd;
            lw.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
    }
    /// <summary>
    /// Clears everything left from the previous spin; called before a new roll and when the player
    /// skips the effects.
    /// </summary>
    void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }
    /// <summary>
    /// The bet and home buttons stay disabled until OnShowEffectEnd. quickHitNum is zeroed here and
    /// counted up in the server callback.
    /// </summary>
    void StartRoll()
    {
        StopAllEffect();

        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();
        quickHitNum = 0;
    }
    /// <summary>
    /// Restarts every reel's roll every fTime seconds and leaves only once a result has arrived and
    /// a stop has been requested, then rolls the reels to the final result.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
        do
        {
            for (int i = 0; i < totalLine; i++)
            {
                lines[i].GetComponent<SlotWheel_QuickHit>().StartRollCell();
            }
            yield return new WaitForSeconds(fTime);
        } while (!bGetResult || !bStopSpinWhenRoll);
        PlayResultAnimation();

    }
    /// <summary>
    /// Each reel reports its remaining moves, so the stop sound plays once per reel as it reaches
    /// its last move.
    /// </summary>
    void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }
    void DoRoll()
    {
        DoExpectWinRoll();
    }
    /// <summary>
    /// Gives reel i a final count of targetNum + 8·i, so with a target of 3 the reels end at 3, 11,
    /// 19, 27 and 35 and stop left to right; a forced stop gives every reel 3. The arrays have five
    /// entries, so totalLine must be at most five.
    /// </summary>
    void DoExpectWinRoll()
    {
        int targetNum = GameDefines.ResultCellNumPerLine;
        int delta = 8;
        if (bIsForceToStop)
        {
            delta = 0;
        }
        int[] finalNums = new int[] 
        { 
            targetNum, targetNum, targetNum, targetNum, targetNum
        };
        float[] waitTimes = new float[]
        { 
            GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime
        };
        float[] finalMoveTimes = new float[]
        {
            GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime
        };


        for (int i = 0; i < totalLine; i++)
        {
            finalNums[i] = targetNum + i * delta;
        }

        // From here Spin ignores presses until the fifth reel ends.
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        for (int i = 0; i < totalLine; i++)
        {
            StartCoroutine(lineList[i].RollWheel(finalNums[i], waitTimes[i], finalMoveTimes[i]));
        }
    }
    /// <summary>
    /// Only the reel with Index 4 starts the result display.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        if ((wheel as SlotWheel_QuickHit).Index == 4)
        {
            OnExpectWinWheelFifthEnd();
        }
    }
    /// <summary>
    /// A 10x–15x win waits 3 s before OnShowEffectEnd, or 3.5 s in AutoSpin; a spin with no win
    /// waits 0 s, or 0.5 s in AutoSpin.
    /// </summary>
    void OnExpectWinWheelFifthEnd()
    {
        float showResultCostTime = 0f;
        float showEffectCostTime = 0f;
        if (bWinGame)
        {
            showResultCostTime = WinSoundPlayTime[(int)CurWinType];
        }

        if (IsInState("AutoSpin"))
        {
            showEffectCostTime = showResultCostTime + 0.5f;
        }
        else
        {
            showEffectCostTime = showResultCostTime;
        }

        Debug.Log("ShowResultCostTime:" + showResultCostTime);
        Debug.Log("Begin of Stop Sound");
        StopSpinSound();
        ShowSpinResult(showResultCostTime);
        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        // The handle is kept so that Spin can cancel this delay when the player skips the effects.
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(showEffectCostTime, () => OnShowEffectEnd()));
    }

    /// <summary>
    /// Reached either after the delay or straight from Spin. It resets the roll flags and timer and
    /// re-enables the controls before the current state is told the spin ended.
    /// </summary>
    void OnShowEffectEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);
        if (CurWinType == WinType.WT_15X_20X || CurWinType == WinType.WT_20X_40X || CurWinType == WinType.WT_40X_MORE)
        {
            // Random.Range(0, 100) returns 0–99 and the test is <=, so a chance of 10 passes for
            // 11 values out of 100.
            if (UnityEngine.Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                // Both popups stop auto spin first, so it does not continue behind the window.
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
    /// Reads the updated user and the level bonus from the stored server data, starts the win
    /// counter, and then shows highlights and effects only for a winning spin.
    /// </summary>
    void ShowSpinResult(float time)
    {
        if (spinResult != null)
        {
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResult["user"]);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResult["expAndLevelAndBonus"]);
            if (WinChips > 0)
            {
                SetWin(WinChips, time);
                // After 0.5 s the chips text reads UserController's user, which UpdateUser below
                // has already replaced by then.
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time, false);
                }));
            }
            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();


            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);

            if (bWinGame)
            {
                HighlightResult();
                ShowWinEffects();
            }
        }
    }
    /// <summary>
    /// The cycling coroutine is started only when none is running, so repeated calls do not stack.
    /// </summary>
    void HighlightResult()
    {
        HighlightWinLines(true);
        if (WinLinesHighlightCoroutine == null)
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
    }

    /// <summary>
    /// With false, each reel's chosen row on every win line is un-highlighted. In both cases, cells
    /// marked 1 in scatterMatrix ([reel][row]) switch their quick-hit effect to the given flag; the
    /// win-line highlight itself is done by ShowWinLinesHighLight.
    /// </summary>
    void HighlightWinLines(bool bHighlight)
    {
        if (spinResult != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
            for (int i = 0; i < result.wins.Count; i++)
            {
                Win win = result.wins[i];
                for (int j = 0; j < win.line.Count; j++)
                {
                    // Entries past the reel count are skipped; the entry at index totalLine holds
                    // the line's match length.
                    if (j < totalLine)
                    {
                        SlotWheel_QuickHit lw = lines[j].GetComponent<SlotWheel_QuickHit>();
                        if (!bHighlight)
                        {
                            lw.StopShowChoice(win.line[j]);
                        }
                    }
                }
            }
            for (int i = 0; i < result.scatterWins.scatterMatrix.Count; i++)
            {
                List<int> line = result.scatterWins.scatterMatrix[i];
                for (int j = 0; j < line.Count; j++)
                {
                    if (line[j] == 1)
                    {
                        lines[i].GetComponent<SlotWheel_QuickHit>().ShowQuickHitEffect(j, bHighlight);
                    }
                }
            }
        }
    }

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
                nHighlightIndex++;
                nHighlightIndex = nHighlightIndex % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            yield return new WaitForSeconds(0.5f);
            nHighlightIndex = 0;
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex++;
                nHighlightIndex = nHighlightIndex % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            for (int i = 0; i < totalLine; i++)
            {
                HighLightItems[i].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }
    void ShowRedDotOfItem(int col, int row, bool active)
    {
        RedDotGroups[col, row].SetActive(active);
    }
    IEnumerator ShowRedDotInTime(int col, int row, float time)
    {
        ShowRedDotOfItem(col, row, true);
        yield return new WaitForSeconds(time);
        ShowRedDotOfItem(col, row, false);
    }
    void ShowRedDotWithinTime(int col, int row, float time)
    {
        StartCoroutine(ShowRedDotInTime(col, row, time));
    }

    /// <summary>
    /// Loops until ClearHighlightResult stops it. Every win line is shown together for 1 s with a
    /// 0.3 s gap, then each line alone for 1 s, then there is a 0.3 s pause.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        if (spinResult == null)
        {
            yield return null;
        }
        DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResult["result"]);
        float showAllLinesTime = 1.0f;
        float showPerItemTime = 1.0f;

        while (true)
        {
            for (int i = 0; i < result.wins.Count; i++)
            {
                Win win = result.wins[i];
                // win.line holds a row per reel followed by the match length, so with five reels
                // [1,0,2,2,1,3] highlights rows 1, 0 and 2 on reels 0–2. The red dots still light
                // on all five reels.
                int nWinLength = win.line[totalLine];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_QuickHit lw = lines[j].GetComponent<SlotWheel_QuickHit>();
                        if (j < nWinLength)
                        {
                            lw.ShowChoice(win.line[j], showAllLinesTime);
                        }
                        ShowRedDotWithinTime(j, win.line[j], showAllLinesTime);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);
            for (int i = 0; i < result.wins.Count; i++)
            {
                Win win = result.wins[i];
                int nWinLength = win.line[totalLine];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_QuickHit lw = lines[j].GetComponent<SlotWheel_QuickHit>();
                        if (j < nWinLength)
                        {
                            lw.ShowChoice(win.line[j], showPerItemTime);
                        }
                        ShowRedDotWithinTime(j, win.line[j], showPerItemTime);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }
    /// <summary>
    /// Stops the cycling, turns off the scatter effects and chosen rows, and hides every red dot.
    /// </summary>
    void ClearHighlightResult()
    {
        if (WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
        HighlightWinLines(false);
        HideAllRedDots();
    }
    /// <summary>
    /// Wins up to 10x loop the first rolling clip. 10x–15x adds the second clip and the big-win
    /// lights, and above 15x also adds the counting popup and the falling coins. Five or more
    /// quick-hit cells add the white lights. A progressive win replaces the popup with the jackpot
    /// display for the same duration.
    /// </summary>
    void ShowWinEffects()
    {
        switch (CurWinType)
        {
            case WinType.WT_LE_5X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType], 
                    RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
                break;
            case WinType.WT_5X_10X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1], WinSoundPlayTime[(int)CurWinType],
                    RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING1TERMINATOR]);
                break;
            case WinType.WT_10X_15X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType],
                    RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(BigWinLightEffectArray, true);
                break;
            case WinType.WT_15X_20X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType],
                    RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(BigWinLightEffectArray, true);
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0");
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_20X_40X:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType],
                    RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(BigWinLightEffectArray, true);
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0");
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_40X_MORE:
                PlaySoundWhileTime(RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2], WinSoundPlayTime[(int)CurWinType],
                    RollingSoundClipArray[(int)RollingSoundType.RST_ROLLING2TERMINATOR]);
                ShowLightEffect(BigWinLightEffectArray, true);
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, WinChips, WinSoundPlayTime[(int)CurWinType], "#,##0");
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }
        if (quickHitNum >= 5)
        {
            ShowLightEffect(WhiteLightEffectArray, true);
        }
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)CurWinType]);
        }
    }
    /// <summary>
    /// The machine lights are only turned off here, never on.
    /// </summary>
    public void StopWinEffects()
    {
        ShowLightEffect(WhiteLightEffectArray, false);
        ShowLightEffect(BigWinLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }
    void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (var lightEffect in lightEffectArray)
        {
            lightEffect.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                lightEffect.Play(0); 
            }
        }
    }
    /// <summary>
    /// Halts the running counters on the win, bet and popup labels wherever they are, and hides the
    /// popup.
    /// </summary>
    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// One button with three meanings: start a spin when idle, force the reels to stop while
    /// rolling, or skip to the end while effects play. In the other phases a press is ignored.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = "" + 0;
                winPopupLabel.text = "" + 0;
                // The chips shown are lowered locally before the server answers: 5,000 chips with
                // a 1,000 bet count down to 4,000.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, false, 2.0f, false);

                // The request goes out first, so the reels spin while the answer is pending.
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
        else if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            // Cancelling the pending delay keeps OnShowEffectEnd from running twice.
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
    /// Only sets the flag and disables the spin button; InfiniteRoll checks the flag at its next
    /// RepeatTime tick and stops only if the result has also arrived.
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

    public void RunQuickHit()
    {
        JsonObject sendData = new JsonObject();
        sendData["slotId"] = SlotID;
        // The bet is sent as 30 lines of totalBet / 30 each, so a 3,000 bet sends 100 per line.
        sendData["betPerLine"] = totalBet / 30;
        sendData["betLines"] = 30;

        AnalyticsManager.LogSlotSpin(SlotID, totalBet);

        string[,] resultMatrix = new string[(int)GameDefines.MaxLineNum, (int)GameDefines.ResultCellNumPerLine];
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
            ResultHaveBlank[i] = false;
        WinChips = 0;
        // The callback lowercases the symbol matrix ([reel][row]) for Globals, marks the result as
        // received, picks the WinType from the win-to-cost ratio, and counts quick-hit cells.
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, sendData, (JsonObject data) =>
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)data["result"]);
            spinResult = data;

            for (int i = 0; i < result.matrix.Count; i++)
            {
                List<string> row = result.matrix[i];
                for (int j = 0; j < row.Count; j++)
                {
                    string cell = row[j].ToLower();
                    resultMatrix[i, j] = cell;
                }
            }
            Globals.Instance.SetResultMatrix(resultMatrix);
            bGetResult = true;
            WinChips = result.fchips;
            // For example, fchips 1,200 with a cost of 100 gives 12, which falls in WT_10X_15X.
            float winMultiple = (float)WinChips / (float)result.cost;
            if (winMultiple <= 0)
            {
                CurWinType = WinType.WT_NOWIN;
            }
            else if (winMultiple <= 5)
            {
                CurWinType = WinType.WT_LE_5X;
            }
            else if (winMultiple <= 10)
            {
                CurWinType = WinType.WT_5X_10X;
            }
            else if (winMultiple <= 15)
            {
                CurWinType = WinType.WT_10X_15X;
            }
            else if (winMultiple <= 20)
            {
                CurWinType = WinType.WT_15X_20X;
            }
            else if (winMultiple <= 40)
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
            // Each cell marked 1 in scatterMatrix counts as one quick hit; ShowWinEffects adds the
            // white lights at five or more.
            foreach (List<int> line in result.scatterWins.scatterMatrix)
            {
                foreach (int bt in line)
                {
                    if (bt == 1)
                    {
                        quickHitNum++;
                    }
                }
            }
        });

    }
    void DoRemoteSpin()
    {
        RunQuickHit();
    }

    /// <summary>
    /// Plays the click sound and then runs Spin, which decides from the current phase what the
    /// press does.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    /// <summary>
    /// The current state must implement ISlotMachineUI; the pressed flag is kept for the base
    /// class.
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

    /// <summary>
    /// While rolling, requests a stop once 1 s has passed and the result is in; otherwise it
    /// reports a timeout after 30 s. It advances the state machine every frame, and Escape leaves
    /// for the lobby only when idle.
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
            if (CurSpinState == SpinStateType.SST_IDLE)
            {
                SceneManager.Instance.EnterSceneAsync("Lobby");
            }
        }
    }
}
