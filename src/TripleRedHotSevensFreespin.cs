/*
 * Runs a three-reel slot round with chained free spins, from the bet request through reel
 * animation, win presentation and the free-spin loop, to the handoff back to the
 * Idle/SpinOnce/AutoSpin state machine. Spin sends the request and starts InfiniteRoll. The server
 * callback stores the whole round (first spin plus a list of free spins) and sets bGetResult.
 * Update or a second press then sets bStopSpinWhenRoll, so the reels settle through JudgeExpectWin
 * and RollWheel. When the third reel stops, the win effects run on a timer, then CheckFreespin
 * either replays each stored free spin or finishes through OnSpinEnd. CurSpinState gates what a
 * spin press does at each stage.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using DG.Tweening;
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class TripleRedHotSevensFreespin : SlotMachine
{
    //类型声明
    private enum RollingSoundType
    {
        /// <summary>
        /// Loop and terminator clips come in pairs; each value indexes RollingSoundClipArray, and
        /// ShowWinEffectsByWinNumber picks one pair per win band.
        /// </summary>
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM,
    }

    /// <summary>
    /// Spin reads this to decide what a press means: start a round, hurry the stop, or cut the win
    /// effects short. Any other state ignores the press.
    /// </summary>
    private enum SpinStateType
    {
        SST_IDLE,//空闲状态
        SST_ROLLING,//转花状态

        SST_FREESPIN,//spin后准备出结果, 如空格无法阻止后续的1x spin
        SST_SHOWRESULTROLLING,//出结果时的滚动，如空格无法阻止

        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,//可以开始下一次spin
    }

    /// <summary>
    /// Bands of total win divided by cost, built by GetWinTypeBy; WT_MAXNUM is only the size of
    /// WinSoundPlayTime.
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
    }

    //属性与函数
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator[] FireEffectArray;
    public ImageAnimator[] ExpectWinLightEffectArray3;//额外准备出大奖的灯光效果

    //光效相关Array

    public float LineSepratorSpace = 0.2f;

    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;

    public bool isAuto;

    public float TileSepratorSpace;
    /// <summary>
    /// Set to 0 when a request is sent, then to the round total (fchips) from the response. It is
    /// later passed to the big-win wheel.
    /// </summary>
    private long WinChips = 150;//总赢得筹码
    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip[] ScatterSCArray;
    public AudioClip FeatureBellSoundClip;
    public AudioClip FreespinBGSound;
    public AudioClip FireSpawnSound;//火焰出现的音效

    public IList<HighlightLine> highlightLines = new List<HighlightLine>();
    public IList<VectorLine> winLines = new List<VectorLine>();

    /// <summary>
    /// One wheel per column, built by InitArena and indexed by the wheel's Index. JudgeExpectWin
    /// and OnWheelEnd treat indices 0, 1 and 2 as the three reels.
    /// </summary>
    private SlotWheel_TripleRedHotSevensFreespin[] lineList;
    [HideInInspector]
    public int totalLine;
    private int totalCell;
    /// <summary>
    /// Set only by the server callback. InfiniteRoll will not stop until this is true, so a round
    /// with no response keeps spinning.
    /// </summary>
    private bool bGetResult = false;
    /// <summary>
    /// Second condition InfiniteRoll checks after each roll step. It is set by StartToStopRolling
    /// or by QuickRollWheel's timer, and cleared in OnShowEffectEnd and QuickRollWheel.
    /// </summary>
    private bool bStopSpinWhenRoll = false;
    private bool bWinGame = false;
    private bool bWinProgressive = false;//本次Spin赢取Progressive
    [HideInInspector]
    public bool bIsForceToStop;

    /// <summary>
    /// Seconds of rolling before Update stops the reels once a result exists; past MaxWaitStopTime
    /// with no result, an error box is shown.
    /// </summary>
    float NormalAutoStopTime = 1f;
    float MaxWaitStopTime = 30.0f;

    Coroutine RollCoroutine;
    Coroutine DelayShowEffectCoroutine;//delay show effect coroutine.

    [HideInInspector]
    public bool bNeedWheelTwoExpectWin = false; //是否要第二转花准备出奖
    [HideInInspector]
    public bool bNeedWheelThreeExpectWin = false;//是否要第三转花准备出奖
    [HideInInspector]
    public bool bNeedPlayBonus2 = false; //Wheel2出现Bonus，需要播放声音；数值不是完全对应半转的数字，这是由于显示时半转问题
    [HideInInspector]
    public bool bNeedPlayBonus3 = false;//Wheel3出现Bonus，需要播放声音；数值不是完全对应半转的数字，这是由于显示时半转问题
    /// <summary>
    /// Plain accessors over bNeedPlayBonus2; nothing in this class reads or writes the flag itself.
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
    Coroutine WinHighlightCoroutine;
    Coroutine WinLinesHighlightCoroutine;

    /// <summary>
    /// Sized to GameDefines.MaxLineNum in Start and cleared before each request.
    /// </summary>
    protected bool[] ResultHaveBlank;

    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

    /// <summary>
    /// Starts as SST_IDLE, so the first Spin call can begin a round before any state callback runs.
    /// </summary>
    SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    float fCurRollTime;

    /// <summary>
    /// Band of the whole round (fchips over cost), set in the server callback. OnShowEffectEnd
    /// reads it to decide on the big-win prompts.
    /// </summary>
    WinType CurWinType;

    /// <summary>
    /// Raw response kept for ShowSpinResult, which reads the user, level and challenge parts; null
    /// until the first response arrives.
    /// </summary>
    private JsonObject spinResultData;
    private TripleRedHotSevenFsResponse spinResponse;
    
    /// <summary>
    /// Spin whose matrix, wins and chips are on show: firstSpin first, then each entry of
    /// spinResponse.freeSpins in turn.
    /// </summary>
    private TripleRedHotSevenFsSpin _curSpin;//当前Result

    //大量的time, num
    protected const int Expect_Second_Count = 80;//预备出奖时转到的格子数量
    protected const int Expect_Second_NoThird_Count = 49;//预备出奖时第二转不出奖转到的格子数量
    /// <summary>
    /// Extra cells the third reel travels when JudgeExpectWin sees two or more type-6 tiles on the
    /// first two reels.
    /// </summary>
    protected const int Expect_Second_Third_Count = 160;//预备出奖时第二转出奖转到的格子数量
    protected const int Expect_NoSecond_Third_Count = 120;//预备出奖时第二转不出奖，第三转出奖转到的格子数量
    /// <summary>
    /// A third of the normal step time, so the anticipated third reel steps three times as often.
    /// </summary>
    protected float Expect_SpeedTime = GameDefines.RepeatTime / 3f;//预备出奖时旋转速度

    /// <summary>
    /// Seconds the win count-up, rolling sound and effect timer last for each band, filled in
    /// Start.
    /// </summary>
    float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];

    //freesping index text
    TextMeshProUGUI FreespinMsgTextPro;
    GameObject FreespinCountGroup;
    Text FreespinCount;

    //Freespin data
    bool isInFreespin = false;
    /// <summary>
    /// Count of type-6 tiles seen on stopped reels in the current spin. OnWheelEnd uses it to chain
    /// the three scatter sounds, and it is reset per spin.
    /// </summary>
    int CurHitBonusNum = 0;

    /// <summary>
    /// Running total shown in the win label, summed over the first spin and every free spin of the
    /// round.
    /// </summary>
    private long CurWinNumber;
    /// <summary>
    /// Cost of the round from the response. Every win band is measured against it, free spins
    /// included.
    /// </summary>
    private long _curCost;
    int _curFreespinIndex;//Freespin每次spin的index
    int _curFreespinTotalCount;//Freespin总次数
    /// <summary>
    /// Holds the timer that ends win effects. Spin can complete it early so CheckFreespin runs at
    /// once.
    /// </summary>
    StarUtil.Timer _showWinEffectTimer;

    //freespin scene ui data
    public Image FreespinBG;
    public Image[] BreathLights;
    public Image FreespinMultiBG;
    public Image FreespinMultiImage;

    /// <summary>
    /// Sprites and colours are indexed by multiplier minus 2, so element 0 belongs to multiplier 2.
    /// </summary>
    public Sprite[] FreespinMultiSprites;
    public Color[] FreespinMultiColors;

    Color OriBreathColor = new Color(0, 255, 255, 255);

    /// <summary>
    /// Resolves the free-spin message, counter and win popup from the FreespinCanvas object by
    /// path. The popup is taken only if that child exists.
    /// </summary>
    protected override void InitBotData()
    {
        base.InitBotData();

        Transform CanvasT = GameObject.Find("FreespinCanvas").transform;
        FreespinMsgTextPro = CanvasT.Find("FreespinMsg").GetComponent<TextMeshProUGUI>();
        FreespinCountGroup = CanvasT.Find("FreespinCountBG").gameObject;
        FreespinCount = CanvasT.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();
        Transform WinBoxPopUp = CanvasT.Find("WinBoxPopUp");
        if (WinBoxPopUp != null)
        {
            winPopupbox = WinBoxPopUp.gameObject;
            winPopupLabel = CanvasT.Find("WinBoxPopUp/WinPopupText").GetComponent<Text>();
        }
    }

    /// <summary>
    /// Setup order: states and game type come before InitArena, which reads the GameDefines sizes
    /// and the blank tile id from Globals.
    /// </summary>
    void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();

        // Registers the three states and enters Idle.
        InitStates();
        InitSlotType();
        ResultHaveBlank = new bool[GameDefines.MaxLineNum];

        infoPanel.gameObject.SetActive(false);//稍微弄快一点点速度
        ClosePayTable();

        InitLabels();
        InitArena();

        //初始化WinsoundPlayTime
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0f;
        // Seconds per band; bigger bands get longer count-ups and sounds, from 1 s up to 21 s.
        WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1f;
        WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4f;
        WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5f;
        WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8f;
        WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10f;
        WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12f;
        WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15f;
        WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21f;

        // Only one of the two panels is shown: tournaments when the slot's economy has challenges
        // off, challenges when on.
        if (!EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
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
            challengeManager.InitChallenge(SlotID, true);
            challengeManager.gameObject.SetActive(true);
        }
        InitJackpotManager(totalBet);
    }

    /// <summary>
    /// Sets the global game type from SlotID and lets Globals configure itself for it.
    /// </summary>
    void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    private void InitStates()
    {
        AddState(new SlotMachineStateIdle<TripleRedHotSevensFreespin>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<TripleRedHotSevensFreespin>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<TripleRedHotSevensFreespin>(this, "AutoSpin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Animates the win label from its current value to val over time seconds.
    /// </summary>
    private void SetWin(long val, float time = 2.0f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    private void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Puts the spin state back to SST_IDLE so the next Spin call can start a round, and drops the
    /// delayed show-effect handle.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    private void InitLabels()
    {
        InitBet();
        SetWin(0, 2f);
    }

    //Arena manipulations
    private void InitArena()
    {
        // One wheel per line, each holding MaxCellsPerLine tiles.
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;

        lineList = new SlotWheel_TripleRedHotSevensFreespin[totalLine];

        // The step between tiles is half the prefab height, so a symbol and the blank after it
        // share one full tile height.
        float tileWidth = cellItemPrefab.GetComponent<SlotTile_TripleRedHotSevensFreespin>().ShapeWidth;
        // Half of the prefab height is used as the vertical step between tiles.
        float tileHeight = cellItemPrefab.GetComponent<SlotTile_TripleRedHotSevensFreespin>().ShapeHeight / 2;

        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);

        // Each reel gets an empty "BaseNNN" parent at the origin and a "LineNNN" child that
        // carries the wheel component and the tiles.
        for (int nLineId = 0; nLineId < totalLine; nLineId++)
        {
            GameObject wheelObj = new GameObject();
            wheelObj.name = "Base" + (nLineId + 1).ToString("000");
            RectTransform wheelParentTrans = wheelObj.AddComponent<RectTransform>();
            wheelObj.transform.SetParent(this.transform);
            wheelObj.transform.localScale = Vector3.one;

            GameObject nWheelObj = new GameObject();
            nWheelObj.transform.parent = wheelObj.transform;
            nWheelObj.AddComponent<RectTransform>();
            SlotWheel_TripleRedHotSevensFreespin newWheel = nWheelObj.AddComponent<SlotWheel_TripleRedHotSevensFreespin>();
            Transform newWheelTrans = nWheelObj.transform;
            newWheelTrans.SetParent(wheelObj.transform);
            wheelParentTrans.localPosition = new Vector3(0, 0, 0);

            // Column centre: the left edge plus one tile width and one gap per earlier column,
            // plus half a width. With a width of 100 and a gap of 0.2, column 2 sits at left +
            // 200.4 + 50.
            float xOffset = PanelLeftTop.localPosition.x + nLineId * (tileWidth + LineSepratorSpace) + tileWidth / 2;
            // Raises the wheel by one step so that tile 1, not tile 0, sits on the wheel centre.
            float yOffset = tileHeight;
            newWheelTrans.localPosition = new Vector3(xOffset, yOffset, 0);//新增的Wheel与Wheelbase中心对齐
            newWheelTrans.localScale = Vector3.one;

            nWheelObj.name = "Line" + (nLineId + 1).ToString("000");
            SlotWheel_TripleRedHotSevensFreespin wheel = newWheel;
            {
                wheel.Items = new SlotTile_TripleRedHotSevensFreespin[totalCell];
                for (int i = 0; i < totalCell; i++)
                {
                    GameObject newItem = Instantiate(cellItemPrefab) as GameObject;
                    newItem.name = "Tile" + (i + 1).ToString("000");
                    Transform newItemTrans = newItem.transform;
                    SlotTile_TripleRedHotSevensFreespin newItemTile = newItem.GetComponent<SlotTile_TripleRedHotSevensFreespin>();
                    // Even slots get a random symbol and odd slots a blank, so symbols and blanks
                    // alternate down the reel.
                    if (i % 2 == 0)
                    {
                        newItemTile.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                    }
                    else
                    {
                        newItemTile.SetTileType(Globals.Instance.GetCurBlankItemId());
                    }

                    newWheel.Items[i] = newItemTile;
                    newItemTile.idx = i;
                    newItemTrans.SetParent(newWheelTrans);
                    // Tile i sits at (1 - i) steps: tile 0 one step up, tile 1 at the centre, tile
                    // 2 one step down.
                    newItemTrans.localPosition = Vector3.down * (i * tileHeight - tileHeight);
                    newItemTrans.localScale = Vector3.one;
                    newItemTrans.localRotation = Quaternion.identity;

                    // Each tile reports the end of its move to its own wheel, and the wheel
                    // reports to this machine through the two callbacks below.
                    newItemTile.OnTileMoveEnd = newWheel.OnLastTileMoveEnd;
                }

                newWheel.Index = nLineId;
                lineList[nLineId] = newWheel;
                newWheel.OnWheelMoveEnd = OnWheelEnd;
                newWheel.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
            }
        }
    }

    /// <summary>
    /// Clears everything left from the last round: sounds, the line-highlight coroutine, lights,
    /// counters and falling coins.
    /// </summary>
    private void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    /// <summary>
    /// Called right after DoRemoteSpin. It starts the endless roll, enters SST_ROLLING and resets
    /// the per-round flags and free-spin counters.
    /// </summary>
    private void StartRoll()
    {
        // Must run first so the previous round's highlight coroutine and win sounds stop before
        // the reels move.
        StopAllEffect();

        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);

        // Clears the hurry-stop flag and both anticipation flags left from the last round.
        bIsForceToStop = false;
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);

        //freespin
        isInFreespin = false;
        // Free-spin progress restarts from index 0 for each new round; StartFreespin reads these.
        CurHitBonusNum = 0;
        _curFreespinIndex = 0;
        _curFreespinTotalCount = 0;

        CurWinNumber = 0;
        _curCost = 0;

        // The home button stays off until OnShowEffectEnd turns it back on.
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();
    }

    private void FakeData()
    {
        StreamReader sr = FileManager.OpenReadFileInEditor("Configs/TripleRedHotSevensFreespinResult.json");
        spinResponse = JsonHelper.DeserializeObject<TripleRedHotSevenFsResponse>(sr.ReadToEnd());
        _curSpin = spinResponse.firstSpin;

        _curCost = 1000;
        SetResultMatrix(_curSpin.matrix);
    }

    /// <summary>
    /// Restarts every wheel's cell roll once per fTime. It checks the exit only after each wait, so
    /// the reels always make at least one more step before PlayResultAnimation hands over to the
    /// final roll.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)//不停地Roll，直到有Result
    {
        while (true)
        {
            for (int i = 0; i < totalLine; i++)
            {
                lineList[i].StartRollCell();
            }
            yield return new WaitForSeconds(fTime);

            // Both flags are needed: a result must be in hand and a stop must have been requested.
            if (bGetResult && bStopSpinWhenRoll)
            {
                PlayResultAnimation();
                break;
            }
        }
    }

    /// <summary>
    /// Rolls the reels for a free spin. The stored result is already in place, so stopping just
    /// waits for the timer to set bStopSpinWhenRoll after time seconds.
    /// </summary>
    private void QuickRollWheel(float time)
    {
        bIsForceToStop = false;

        bStopSpinWhenRoll = false;
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

        // bGetResult is still true from the round's response, so once this fires InfiniteRoll
        // stops on its next check.
        StartCoroutine(DelayAction(time, () =>
        {
            bStopSpinWhenRoll = true;
        }));
    }

    /// <summary>
    /// Plays the stop click when a wheel reports one move left.
    /// </summary>
    private void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    //Wheel continues moving until times reaching 0
    private void DoRoll()
    {
        // Every final roll goes through the anticipation check.
        DoExpectWinRoll();
    }

    /// <summary>
    /// Works out each reel's remaining travel and speed, then starts all three final rolls at once.
    /// </summary>
    private void DoExpectWinRoll()
    {
        int[] wheelCount;
        float[] repeatMoveTime;
        float[] lastMoveTime;

        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime);

        // Reels now run to their result; a spin press in this state is ignored.
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        for (int i = 0; i < totalLine; i++)
        {
            StartCoroutine(lineList[i].RollWheel(wheelCount[i], repeatMoveTime[i], lastMoveTime[i]));
        }
    }

    //判断预备出奖效果
    private void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        // Base travel is one pass of the result cells. Each later reel adds expectMovingNum cells,
        // so the reels stop left to right.
        int oriMovingNum = GameDefines.ResultCellNumPerLine;//原始转动数量
        int expectMovingNum = 8;
        // A hurried stop removes the stagger, so all reels travel the same distance.
        if (bIsForceToStop)
        {
            expectMovingNum = 0;
        }

        // With ResultCellNumPerLine of 3, the counts are 3, 11 and 19, or 3, 3 and 3 when forced.
        wheelCount = new int[] { oriMovingNum, (oriMovingNum + expectMovingNum), (oriMovingNum + 2 * expectMovingNum) };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        // Sets the same staggered counts as the initializer above, one entry per wheel.
        for (int nLineId = 0; nLineId < totalLine; nLineId++)
        {
            wheelCount[nLineId] = oriMovingNum + nLineId * expectMovingNum;
        }

        // Counts type-6 tiles on the middle row of the first two reels only, since the third is
        // the one being anticipated.
        int nBonusCount = 0;
        //默认不预备出奖
        bNeedWheelThreeExpectWin = false;
        // Only the first two reels are checked (i stops before the last reel).
        for (int i = 0; i < totalLine - 1; i++)
        {
            for (int j = 1; j < GameDefines.ResultCellNumPerLine - 1; j++)//只有三行，取中间行的bonus
            {
                if (Globals.Instance.ResultMatrix[i, j] == 6)
                {
                    nBonusCount++;
                }
            }
        }

        // Two hits on the first two reels make the third reel travel 160 more cells at triple
        // speed. The flag also turns on the anticipation lights when reel two stops.
        if (nBonusCount >= 2)
        {
            wheelCount[2] = oriMovingNum + Expect_Second_Third_Count;
            repeatMoveTime[2] = Expect_SpeedTime;
            bNeedWheelThreeExpectWin = true;
        }
    }

    //Called when a wheel end
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        // Reads the tile that stopped on the middle row of this reel.
        int nWheelIndex = (wheel as SlotWheel_TripleRedHotSevensFreespin).Index;
        for (int j = 1; j < GameDefines.ResultCellNumPerLine - 1; j++)//只有三行，取中间行的bonus
        {
            if ((lineList[nWheelIndex].GetTileByIndex(j) as SlotTile_TripleRedHotSevensFreespin).GetTileType() == 6)
            {
                // The scatter sound plays on reel 0 for any hit. On reels 1 and 2 it plays only
                // when every earlier reel also hit, so the three clips rise in order.
                if (nWheelIndex == 0)
                {
                    AudioManager.Instance.PlaySoundEffect(ScatterSCArray[0]);
                }
                else if (nWheelIndex == 1)
                {
                    // Plays ScatterSCArray[1] only if at least one earlier reel has already hit.
                    if (CurHitBonusNum >= 1)
                    {
                        AudioManager.Instance.PlaySoundEffect(ScatterSCArray[1]);
                    }
                }
                else if (nWheelIndex == 2)
                {
                    if (CurHitBonusNum >= 2)
                    {
                        AudioManager.Instance.PlaySoundEffect(ScatterSCArray[2]);
                    }
                }

                // Counted after the sound check, so the check sees only the reels that stopped
                // before this one.
                CurHitBonusNum++;
            }
        }

        // Dispatches to the handler for the reel that stopped; only reels 1 and 2 have work.
        switch (nWheelIndex)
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

    private void OnExpectWinWheelOneEnd()
    {
    }

    /// <summary>
    /// When the third reel is anticipated, its lights and suspense sound start as soon as the
    /// second reel stops, and the normal spin sound is cut.
    /// </summary>
    private void OnExpectWinWheelTwoEnd()
    {
        if (bNeedWheelThreeExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            StopSpinSound();
        }
    }

    //Called when all the wheels end.
    private void OnExpectWinWheelThreeEnd()
    {
        // Turns off the anticipation lights and sound started by OnExpectWinWheelTwoEnd.
        if (bNeedWheelThreeExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray3, false);
            AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
        }

        StopSpinSound();

        // Stays 0 on a losing spin, so the timer below moves on to CheckFreespin with no win
        // display.
        float costTime = 0;

        if (_curSpin.chips > 0)
        {
            HighlightResult(_curSpin.wins);
            CurWinNumber += _curSpin.chips;
            costTime += ShowWinEffectsByWinNumber(_curSpin.chips);
        }

        // The effects run for the band's duration; Spin may complete this timer early. Either way
        // the lights and highlights are cleared before moving on.
        _showWinEffectTimer = StarUtil.Timer.Register(costTime, () =>
        {
            StopWinEffects();
            ClearHighlightResult();
            CheckFreespin();
        });
    }

    /// <summary>
    /// Decides the next step after a spin's effects: enter free spins, add to a running free-spin
    /// set, go on to the next free spin, or end the round.
    /// </summary>
    private void CheckFreespin()
    {
        float delayShowFreespinMultiTime = 0;

        // Branches on whether free-spin mode has been entered yet.
        if (!isInFreespin)
        {
            if (_curSpin.freeSpinCount > 0)
            {
                _curFreespinTotalCount += _curSpin.freeSpinCount;
                string msg = _curSpin.freeSpinCount + " Free Spins Awarded!";
                AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip);
                ShowFreespinMsg(msg, 2);

                // Free spins start 3 s after the 2 s award message, which leaves time for its 0.5
                // s fade.
                StartCoroutine(DelayAction(3, () =>
                {
                    AudioManager.Instance.PlaySoundEffect(FreespinBGSound, true);
                    StartFreespin();
                }));
                // Set at once, so a free spin that awards more takes the "More Free Spins" branch
                // instead of starting over.
                isInFreespin = true;
            }
            else
            {
                OnFirstSpinEnd();
            }
        }
        else
        {
            // A retrigger only grows the total shown. The loop itself runs over
            // spinResponse.freeSpins, whose length comes from the server.
            if (_curSpin.freeSpinCount > 0)
            {
                string msg = _curSpin.freeSpinCount + " More Free Spins Awarded!";
                ShowFreespinMsg(msg, 1.5f);
                _curFreespinTotalCount += _curSpin.freeSpinCount;
                ShowFreespinCount(_curFreespinIndex + 1, _curFreespinTotalCount);

                // Holds the next free spin until the 1.5 s message has shown.
                delayShowFreespinMultiTime = 1.5f;
                StartCoroutine(DelayAction(delayShowFreespinMultiTime, () =>
                {
                    OnOnceFreespinEnd();
                }));
            }
            else
            {
                OnOnceFreespinEnd();
            }
        }
    }

    /// <summary>
    /// Plays the free spin at _curFreespinIndex from the stored response, or ends free-spin mode
    /// once the list is used up. For example, with 10 stored free spins, indices 0 to 9 play and
    /// index 10 calls OnFreespinEnd.
    /// </summary>
    private void StartFreespin()
    {
        // Plays the next stored spin only while free-spin mode is on and the index is inside the
        // list.
        if (isInFreespin && _curFreespinIndex < spinResponse.freeSpins.Count)
        {
            _curSpin = spinResponse.freeSpins[_curFreespinIndex];
            SetResultMatrix(_curSpin.matrix);
            bWinProgressive = _curSpin.winProgressive;

            ShowFreespinCount(_curFreespinIndex + 1, _curFreespinTotalCount);

            BuyCreditButton.gameObject.SetActive(false);
            ShowFreespinLight(true);

            ShowFreespinMulti(_curSpin.multiplier);

            // The reels start half a second after the multiplier badge begins its 0.5 s grow-in.
            // SST_FREESPIN makes spin presses do nothing.
            StartCoroutine(DelayAction(0.5f, () =>
            {
                CurHitBonusNum = 0;
                SetCurSpinState(SpinStateType.SST_FREESPIN);
                QuickRollWheel(1.5f);
            }));
        }
        else
        {
            OnFreespinEnd();
        }
    }

    /// <summary>
    /// Advances to the next stored free spin. The multiplier badge shrinks over 0.5 s, and the next
    /// spin shows its own badge after that same delay.
    /// </summary>
    private void OnOnceFreespinEnd()
    {
        _curFreespinIndex++;
        HideFreespinMulti();
        StartCoroutine(DelayAction(0.5f, () =>
        {
            StartFreespin();
        }));
    }

    /// <summary>
    /// Shows the free-spin total, waits 2.5 s for the message, then restores the normal scene and
    /// finishes the round like any spin.
    /// </summary>
    private void OnFreespinEnd()
    {
        HideFreespinCount();
        BuyCreditButton.gameObject.SetActive(true);

        // The free-spin part of the round is the round total minus the first spin's chips. For
        // example, fchips 5000 and a first spin of 800 show "4,200".
        long freespinWin = spinResponse.fchips - spinResponse.firstSpin.chips;

        string msg = "Free Spins Total Win:" + freespinWin.ToString("#,##0") + "!";
        ShowFreespinMsg(msg, 2.5f);

        // Waits the same 2.5 s as the message before stopping the background loop and removing the
        // lights and badge.
        StartCoroutine(DelayAction(2.5f, () =>
        {
            AudioManager.Instance.StopSoundEffect(FreespinBGSound);
            ShowFreespinLight(false);
            HideFreespinMulti();
            OnSpinEnd();
        }));
    }

    private void OnFirstSpinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// Shared end of every round: applies the server's user data and then, after a short delay,
    /// hands control back to the current state.
    /// </summary>
    private void OnSpinEnd()
    {
        //等待winmeter停止后，再显示弹窗
        float time = 0;
        // The delay is 0.5 s for a win, plus 0.5 s more in AutoSpin. A winning auto spin waits 1.0
        // s; a losing manual spin goes on at once.
        float delayShowEffectTime = 0;
        if (bWinGame)
        {
            time = 0.5f;
        }

        // Adds an extra 0.5 s of delay while in AutoSpin.
        if (IsInState("AutoSpin"))
        {
            delayShowEffectTime = time + 0.5f;
        }
        else
        {
            delayShowEffectTime = time;
        }

        Debug.Log("ShowResultCostTime:" + time);

        StopSpinSound();
        ShowSpinResult(time);
        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        // The handle is kept so InitIdle can drop it.
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(delayShowEffectTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Re-enables the bet and home buttons. For a top-band round it may open the big-win wheel or a
    /// rating prompt, then tells the state machine the spin is over.
    /// </summary>
    private void OnShowEffectEnd()
    {
        bStopSpinWhenRoll = false;
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);
        fCurRollTime = 0f;
        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);

        PlayerDataManager.Instance.SetHomeButtonActive(true);
        // Only a round whose total is 15x the cost or more gets these prompts.
        if (CurWinType == WinType.WT_15X_MORE)
        {
            // Random.Range(0, 100) yields 0 to 99. With a chance of 10 the wheel opens on 11 of
            // the 100 values. Either prompt stops auto spin first.
            if (Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
            }
            else
            {
                if (UserController.Instance.CanRateApp())
                {
                    StopAutoSpin();
                    PlayerDataManager.Instance.ratingManager.Open();
                }
            }
        }

        // Must come last: the state may start the next auto spin, which needs SST_SHOWEFFCTEND
        // already set.
        GetCurState().OnSpinEnd();//auto spin的Results滚动完状态
    }

    /// <summary>
    /// Shows the counter as "index/total SPINS", e.g. (3, 10) gives "3/10 SPINS".
    /// </summary>
    private void ShowFreespinCount(int count, int totalCount = 0)
    {
        FreespinCount.text = count.ToString() + "/" + totalCount + " SPINS";
        FreespinCountGroup.gameObject.SetActive(true);
    }

    private void HideFreespinCount()
    {
        FreespinCountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Tints the breathing lights, the background and the fire effects with the current spin's
    /// multiplier colour, or puts the breathing lights back to OriBreathColor and hides the rest.
    /// </summary>
    private void ShowFreespinLight(bool bShow)
    {
        if (bShow)
        {
            int multi = _curSpin.multiplier;
            Color temp = GetColorByMulti(multi);
            foreach (Image img in BreathLights)
            {
                img.color = temp;
            }

            // The background takes the multiplier colour at 0.3 alpha.
            FreespinBG.color = new Color(temp.r, temp.g, temp.b, 0.3f);

            FreespinBG.gameObject.SetActive(true);

            SetImageAnimatorsColor(FireEffectArray, temp);
            ShowLightEffect(FireEffectArray, true);
        }
        else
        {
            FreespinBG.gameObject.SetActive(false);
            foreach (Image img in BreathLights)
            {
                img.color = OriBreathColor;
            }

            ShowLightEffect(FireEffectArray, false);
        }
    }

    /// <summary>
    /// Shows the message for time seconds, then fades it out over 0.5 s.
    /// </summary>
    private void ShowFreespinMsg(string msg, float time)
    {
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);
        StartCoroutine(DelayAction(time, () =>
        {
            // HideFreespinMsg runs after the fade and restores the alpha.
            FreespinMsgTextPro.DOFade(0, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    /// <summary>
    /// The alpha is set back to 1 after the fade to 0, so the next message shows at full opacity.
    /// </summary>
    private void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);
        Color tempColor = FreespinMsgTextPro.color;
        tempColor.a = 1;
        FreespinMsgTextPro.color = tempColor;
    }

    /// <summary>
    /// Sets the multiplier sprite and colour, then grows the badge from zero to full size over 0.5
    /// s with the fire sound.
    /// </summary>
    private void ShowFreespinMulti(int multi)
    {
        Sprite sprite = GetSpriteByMulti(multi);
        Color color = GetColorByMulti(multi);
        FreespinMultiImage.sprite = sprite;
        FreespinMultiBG.color = color;

        // Starts the badge at zero scale so it grows in.
        FreespinMultiBG.transform.localScale = Vector3.zero;
        FreespinMultiBG.gameObject.SetActive(true);
        AudioManager.Instance.PlaySoundEffect(FireSpawnSound);
        FreespinMultiBG.transform.DOScale(Vector3.one, 0.5f);
    }

    /// <summary>
    /// Maps a multiplier to its sprite as multiplier - 2; a multiplier below 2 or past the array
    /// gives null.
    /// </summary>
    private Sprite GetSpriteByMulti(int multi)
    {
        int index = multi - 2;
        Sprite temp = null;
        if (index >= 0 && index < FreespinMultiSprites.Length)
        {
            temp = FreespinMultiSprites[index];
        }
        return temp;
    }

    /// <summary>
    /// Same index rule as GetSpriteByMulti; out of range falls back to white.
    /// </summary>
    private Color GetColorByMulti(int multi)
    {
        int index = multi - 2;
        Color temp = Color.white;

        if (index >= 0 && index < FreespinMultiColors.Length)
        {
            temp = FreespinMultiColors[index];
        }

        return temp;
    }

    /// <summary>
    /// Snaps the badge to full scale before shrinking it to zero over 0.5 s and hiding it.
    /// </summary>
    private void HideFreespinMulti()
    {
        FreespinMultiBG.transform.localScale = Vector3.one;
        FreespinMultiBG.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
        {
            FreespinMultiBG.gameObject.SetActive(false);
        });
    }

    private void SetImageAnimatorsColor(ImageAnimator[] imgAnimatorArray, Color color)
    {
        foreach (ImageAnimator imageAnimator in imgAnimatorArray)
        {
            imageAnimator.GetComponent<Image>().color = color;
        }
    }

    /// <summary>
    /// Applies the server's account, level and challenge data once per round. It does nothing until
    /// a response has been stored.
    /// </summary>
    private void ShowSpinResult(float time)
    {
        // Skips everything until a response has been stored.
        if (spinResultData != null)
        {
            User user = JsonHelper.DeserializeObject<User>(spinResultData["user"]);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>(spinResultData["expAndLevelAndBonus"]);

            //each time when the spin result is got, StartWin Meter is invoke.
            if(WinChips > 0)
            {
                // The lambda reads the chip count when it fires, 0.5 s later, after UpdateUser
                // below has stored the new user.
                StartCoroutine(DelayAction(0.5f, ()=> {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                }));
            }

            // Stores the new user data from the response.
            UserController.Instance.UpdateUser(user);

            if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>(spinResultData["challenge"]);
                challengeManager.UpdateChallenge(challengeResult);
            }

            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Starts at most one highlight loop. ClearHighlightResult must stop the old one before a new
    /// spin's wins can be shown.
    /// </summary>
    private void HighlightResult(List<Win> wins)
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight(wins));
        }
    }

    IEnumerator ShowWinHighLight()//实现按转的高亮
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

    /// <summary>
    /// Loops until stopped. Each pass lights every winning line for 1 s and waits 1.3 s, then
    /// lights each win alone for 1 s, then pauses 0.3 s.
    /// </summary>
    IEnumerator ShowWinLinesHighLight(List<Win> wins)
    {
        if (wins.Count <= 0)
        {
            yield return null;
        }

        // Seconds for the all-lines flash and for each single-line flash.
        float showAllLinesTime = 1;
        float showPerItemTime = 1;

        // Runs until ClearHighlightResult stops the coroutine.
        while (true)
        {
            for (int i = 0; i < wins.Count; i++)//Win的数目，多条
            {
                Win winItem = wins[i];
                //以L1为基准，偏离多少线，单位为标准一行  
                for (int j = 0; j < winItem.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        int nHalfLineIndex = winItem.line[j];
                        lineList[j].ShowChoice(GameDefines.WheelMiddleLineIndex + nHalfLineIndex, showAllLinesTime, 1);
                    }
                }
            }

            // Waits 1.3 s: the 1 s flash plus 0.3 s.
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);//多Show了0.3f

            // Each win's line holds one row offset per reel, added to the middle-line index.
            // Offsets beyond the reel count are skipped.
            for (int i = 0; i < _curSpin.wins.Count; i++)//Win的数目，多条
            {
                Win winItem = _curSpin.wins[i];
                //以L1为基准，偏离多少线，单位为标准一行  
                for (int j = 0; j < winItem.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        int nHalfLineIndex = winItem.line[j];
                        lineList[j].ShowChoice(GameDefines.WheelMiddleLineIndex + nHalfLineIndex, showPerItemTime, 1);
                    }
                }

                yield return new WaitForSeconds(showPerItemTime);
            }
            
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Stops the line-highlight loop and clears the handle so HighlightResult can start a new one.
    /// </summary>
    private void ClearHighlightResult()
    {
        if (WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
    }

    /// <summary>
    /// Picks a band from winNum over the round cost and starts its sound, count-up and popup.
    /// Returns the band's duration so the caller's timer matches it.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)//返回waitTime
    {
        // With a cost of 300, a win of 1500 gives 5.0, which falls in WT_5X_6X: an 8 s count-up,
        // the popup and falling coins. A cost of 0 gives an infinite ratio, which lands in the top
        // band.
        float winMultiple = (float)((double)winNum / (double)_curCost);
        WinType WinEffectType = GetWinTypeBy(winMultiple);
        int nRollingSoundIndex = 0;//初始声音播放序号，分为三组，最后一位声音为tail音效
        int nRollingEndSoundIndex = 0;
        // The band's duration in seconds, taken from the table filled in Start.
        float waitTime = WinSoundPlayTime[(int)WinEffectType];
        switch (WinEffectType)
        {
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                nRollingSoundIndex = (int)RollingSoundType.RST_ROLLING1;
                nRollingEndSoundIndex = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
                nRollingSoundIndex = (int)RollingSoundType.RST_ROLLING2;
                nRollingEndSoundIndex = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, waitTime);

                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_15X_MORE:
                nRollingSoundIndex = (int)RollingSoundType.RST_ROLLING3;
                nRollingEndSoundIndex = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, waitTime);

                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        // Counts the win label up to the round's running total, not just this spin's chips.
        SetWin(CurWinNumber, waitTime);//设置winlabel
        // Halves the free-spin background loop under the win sound; StopWinEffects restores it to
        // 1.
        AudioManager.Instance.SetSoundVolume(FreespinBGSound, 0.5f);
        PlaySoundWhileTime(RollingSoundClipArray[nRollingSoundIndex], waitTime, RollingSoundClipArray[nRollingEndSoundIndex]);

        // Setting this lets a spin press complete the effect timer early.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

        // A progressive win replaces the popup with the jackpot display for the same duration.
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(_curSpin.chips, WinSoundPlayTime[(int)WinEffectType]);
        }
        return waitTime;
    }

    /// <summary>
    /// Undoes everything ShowWinEffectsByWinNumber started and marks the effects as finished.
    /// </summary>
    public void StopWinEffects()
    {
        AudioManager.Instance.SetSoundVolume(FreespinBGSound, 1);
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);

        FallDownCoinEffect.StopToFall();
        StopTextEffect();
        StopAllRollingSounds();
        CurSpinState = SpinStateType.SST_SHOWEFFCTEND;
    }

    /// <summary>
    /// Shows or hides every animator in the array; shown ones restart at frame 0.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator item in lightEffectArray)
        {
            item.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                item.Play(0);
            }
        }
    }

    /// <summary>
    /// Stops all running counters and hides the win popup.
    /// </summary>
    private void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// Starts or stops the roll.以及，一开始节点的声音
    /// </summary>
    public void Spin()
    {
        // Only SST_IDLE starts a round. The chips shown drop by the bet at once, and
        // ShowSpinResult later shows the server's figure.
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            bGetResult = false;
            // A bet larger than the player's chips stops auto spin, returns to Idle and opens the
            // out-of-credit window.
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = "" + 0; winPopupLabel.text = "" + 0;
                // Shows the balance minus the bet right away, before the server replies.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, false, 2);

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
            // Forcing the stop removes the reel stagger in JudgeExpectWin. The reels still wait
            // for the server result before settling.
            bIsForceToStop = true;
            StartToStopRolling();//只是改bStopSpinWhenRoll，因为Wheel会自动停
        }
        else if (CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if (jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }

            //在MaxStop时间内，判断是否需要快速停止
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                // Completing the timer runs its callback now, which clears effects and goes on to
                // CheckFreespin.
                _showWinEffectTimer.CompleteRightNow();
            }
        }
    }

    /// <summary>
    /// Requests the stop and disables the spin button until the state machine turns it back on.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    /// <summary>
    /// Runs the final, staggered roll to the result.
    /// </summary>
    private void PlayResultAnimation()//这里相当于一个轮子最后的转动
    {
        DoRoll();
    }

    /// <summary>
    /// Sends the spin request. The callback stores the whole round, shows the first spin's matrix
    /// and classifies the round total for the end-of-round prompts.
    /// </summary>
    public void RunTripleRedHotSevensFreespin()
    {
        JsonObject jsonObj = new JsonObject();
        jsonObj["slotId"] = SlotID;
        // The whole bet is sent as a bet per line over a single line.
        jsonObj["betPerLine"] = totalBet;
        jsonObj["betLines"] = 1;
        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            jsonObj["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, totalBet);

        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            ResultHaveBlank[i] = false;
        }

        // Cleared before sending, so effects checked before the reply see no win.
        WinChips = 0;
        // The response carries the first spin plus every free spin, so free spins need no further
        // requests.
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, jsonObj, (data) =>
        {
            TripleRedHotSevenFsResponse response = JsonHelper.DeserializeObject<TripleRedHotSevenFsResponse>(data["result"]);

            spinResultData = data;
            spinResponse = response;

            _curSpin = spinResponse.firstSpin;
            bWinProgressive = _curSpin.winProgressive;

            SetResultMatrix(_curSpin.matrix);
            bGetResult = true;
            // fchips is the round total, first spin and free spins included.
            WinChips = spinResponse.fchips;
            _curCost = spinResponse.cost;
            // For example, fchips 0 gives WT_NOWIN and bWinGame false; fchips 600 on a cost of 200
            // gives 3.0, WT_2X_4X.
            float winMultiple = (float)WinChips / (float)spinResponse.cost;
            CurWinType = GetWinTypeBy(winMultiple);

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

    /// <summary>
    /// Maps a win-to-cost ratio to its band. Each bound is exclusive at the top, so exactly 2.0 is
    /// WT_2X_4X and exactly 15.0 is WT_15X_MORE.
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
        RunTripleRedHotSevensFreespin();
    }

    /// <summary>
    /// Plays the button sound, then runs Spin, which acts on the current spin state.
    /// </summary>
    public override void DoSpin()//按下SPIN图标的实际执行
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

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

    /// <summary>
    /// Drives the rolling timeout, ticks the current state, and lets Escape leave to the lobby only
    /// while idle.
    /// </summary>
    void Update()
    {
        if (CurSpinState == SpinStateType.SST_ROLLING)//转动不会自动停，通过检查是否超过max时间或auto时间（如果是auto状态）
        {
            // Counts only while in SST_ROLLING; the timer is reset in OnShowEffectEnd.
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)//在没有结果前持续roll，有结果后在结果缓慢转动时转下一个状态  CurSpinState = SST_SHOWRESULTROLLING;
            {
                // Once a result is in and a second has passed, the reels are told to stop.
                if (bGetResult)
                {
                    StartToStopRolling();
                    fCurRollTime = 0;
                }
                else if (fCurRollTime > MaxWaitStopTime)
                {
                    Debug.Log("Time out: no response");
                    // Resetting the timer makes the error repeat every 30 s while no reply
                    // arrives, and the reels keep rolling.
                    fCurRollTime = 0;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }

        GetCurState().Update(Time.deltaTime);

        // Escape goes to the lobby only in SST_IDLE, so a round in progress is never left.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CurSpinState == SpinStateType.SST_IDLE)
            {
                SceneManager.Instance.EnterSceneAsync("Lobby");
            }
        }
    }
}
