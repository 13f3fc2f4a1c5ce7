/*
 * Runs one slot machine scene: builds the wheels, sends a spin request, keeps the wheels rolling
 * until the server reply has arrived and a stop was asked for, then stops them staggered and plays
 * line wins, a diamond-count jackpot meter and free spins. A spin passes Spin, RunQuickHit,
 * StartRoll, InfiniteRoll, DoExpectWinRoll, OnWheelEnd per wheel, OnExpectWinWheelFifthEnd when
 * wheel index 4 stops, CheckFreespin, OnSpinEnd and OnShowEffectEnd, which returns control to the
 * current state object. Free spins rerun this path with results already in the first reply. Update
 * and Spin set the shared flags bGetResult, bStopSpinWhenRoll and CurSpinState, which coroutines
 * and timers poll.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using StarUtil;
using SimpleJson;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using DG.Tweening;
using TMPro;

public class QuickHit2 : SlotMachine
{
    /// <summary>
    /// Phase of the current spin. Spin reacts only in SST_IDLE (start), SST_ROLLING (force stop)
    /// and SST_BEGINSHOWEFFECT (skip the win display), and Update only counts roll time in
    /// SST_ROLLING. Free spins use SST_FREESPIN, so the timed auto stop in Update does not run for
    /// them.
    /// </summary>
    private enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,

        SST_FREESPIN,
    }

    //卷轴声音的类型.
    private enum RollingSoundType
    {
        /// <summary>
        /// Values are used as indexes into RollingSoundClipArray in pairs, a rolling clip followed
        /// by its terminator clip, so the order of members must match the order of clips in that
        /// array.
        /// </summary>
        RST_ROLLING1,   //正常速度
        RST_ROLLING1TERMINATOR, //停止音效
        RST_ROLLING2,   //加快速度
        RST_ROLLING2TERMINATOR, //停止音效
        RST_ROLLING3,   //超级加快
        RST_ROLLING3TERMINATOR, //停止音效

        RST_NUM,

    };

    //结果的类型
    private enum WinType
    {
        /// <summary>
        /// Values are used as indexes into WinSoundPlayTime, so WT_NOWIN maps to slot 0 and
        /// WT_10X_MORE to slot 5.
        /// </summary>
        WT_NOWIN,   //没有中奖
        WT_LE_3X,   //中奖的倍数<=3倍
        WT_3X_5X,   //中奖倍数在3-5倍之间
        WT_5X_7X,   //中奖倍数在5-7倍之间
        WT_7X_10X,  //中奖倍数在7-10倍之间
        WT_10X_MORE,    //中奖倍数在10倍以上
        WT_MAXNUM,
    };

    public SlotTile_QuickHit2[] items;
    public float TileSepratorSpace;
    public bool isAuto;

    private Vector3 cellSize = new Vector3(1.6f, 1, 1); //默认尺寸
    public float LineSepratorSpace = 0.2f;  //轮盘之间的间隔

    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

    /// <summary>
    /// Read by Spin and Update to decide what a button press or a frame does; changed only through
    /// SetCurSpinState or the direct assignment in ShowWinEffectsByWinNumber.
    /// </summary>
    private SpinStateType CurSpinState;
    private SlotWheel_QuickHit2[] lineList;

    [HideInInspector]
    public int totalLine;
    private int totalCell;
    /// <summary>
    /// Total chips of the last reply; RunQuickHit sets it to 0 before sending and to the reply's
    /// fchips when it arrives, and ShowSpinResult and the big win wheel read it.
    /// </summary>
    private long WinChips = 150;
    private bool bGetResult;    //是否收到服务器的回复了，剩下就是播放结果了.
    private bool bStopSpinWhenRoll = false;     //是否停止了，我们使用这个参数去控制快速停止.

    /// <summary>
    /// After NormalAutoStopTime seconds of rolling, Update stops the wheels if the reply is in;
    /// after MaxWaitStopTime seconds without a reply it shows a connection error.
    /// </summary>
    private float NormalAutoStopTime = 1.0f;
    private float MaxWaitStopTime = 30.0f;
    private float fCurRollTime = 0.0f;
    private WinType CurWinType = WinType.WT_NOWIN;
    private bool bWinGame = false;  //可能不是中奖,之前连线设计现在只有quickhit.
    private bool bWinProgressive = false;       //是否是中奖的progressive.
    [HideInInspector]
    public bool bIsForceToStop = false;     //是否强行停止.
    private Coroutine RollCoroutine = null;

    private Coroutine DelayShowEffectCoroutine = null;

    /// <summary>
    /// Seconds of win count-up and rolling sound per WinType, filled in Start; index 0 (no win)
    /// stays 0.
    /// </summary>
    private float[] WinSoundPlayTime = new float[6];
    [HideInInspector]
    public bool bNeedWheelTwoExpectWin = false; //wheel3是否需要进行quickhit turelyexpectwin.
    [HideInInspector]
    public bool bNeedWheelThreeExpectWin = false;   //wheel4是否需要进行quickhit turelyexpectwin.

    public List<TextMeshProUGUI> QuickHitRewardTextList = new List<TextMeshProUGUI>();
    /// <summary>
    /// Bet multipliers for the reward meters; UpdateQuickHitReward reads only the first three,
    /// since meters 3 and 4 show jackpot values from the jackpot item manager.
    /// </summary>
    private List<int> QuickHitRewardMulti = new List<int>();

    //红色点show，左上角开始，顺时针从1-18，共6个group.
    public GameObject[] RedDotGroupList = new GameObject[6];
    /// <summary>
    /// Red dot objects addressed as [group, child]; InitRedDots fills it from RedDotGroupList, and
    /// ShowWinLinesHighLight uses the wheel index as the group and the row as the child.
    /// </summary>
    private GameObject[,] RedDotGroups = new GameObject[6, 3];

    private Coroutine WinHighlightCoroutine = null;

    private Coroutine WinLinesHighlightCoroutine = null;

    private List<GameObject> CurDiamondHighlights = new List<GameObject>();

    /// <summary>
    /// Faster per-tile time used by JudgeExpectWin for wheels that roll on in anticipation, three
    /// times the normal repeat speed.
    /// </summary>
    float Expect_SpeedTime = GameDefines.RepeatTime / 3;

    SimpleJson.JsonObject spinResult;

    QuickHitMegaDiamondResponse spinResponse;
    DDSpinResult _curSpin = null;
    /// <summary>
    /// Count of cells marked 1 in the scatter matrix; StartRoll resets it but free spins do not, so
    /// it grows across a free spin sequence, and five or more turns on the white light effect.
    /// </summary>
    int quickHitNum = 0;

    private TextMeshProUGUI FreespinMsgTextPro;
    private GameObject FreespinCountGroup;
    private Text FreespinCount;

    private bool isInFreespin = false;
    /// <summary>
    /// Running total of line wins shown in the win label; it adds each free spin's fchips to the
    /// first spin's.
    /// </summary>
    private long CurWinNumber = 0;
    /// <summary>
    /// Bet the win multiple is measured against; set from totalBet when the reply arrives and used
    /// to classify wins and the free spin total.
    /// </summary>
    private long _curCost = 0;
    private int _curFreespinIndex = 0;
    private int _curFreespinTotalCount = 0;

    /// <summary>
    /// Timer that ends the win display; Spin completes it early when pressed during
    /// SST_BEGINSHOWEFFECT.
    /// </summary>
    private Timer _showWinEffectTimer;

    public AudioClip FeatureBellSoundClip;
    public AudioClip FreespinBackgroundClip;
    public AudioClip MeageWinClip;

    public AudioClip NormalSpinBG;
    public AudioClip DiamondAppearSC;
    public AudioClip FreespinBeginSC;

    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;

    public GameObject FreespinWinCoinBurst;
    public ImageAnimator MegaWinAnimator;

    public GameObject DiamondHighlightPrfb;
    public Transform MachineFront;

    public ImageAnimator[] WhiteLightEffectArray;
    public ImageAnimator[] BigWinLightEffectArray;

    public ImageAnimator[] DiamondAppearEffect;
    public ImageAnimator[] FreespinReelEffect;
    public ImageAnimator[] MeterHighlightEffect;
    public ImageAnimator[] JackpotWinReelEffect;

    public GameObject JackpotWinObj;
    public Image JackpotDiamondNumImg;
    public Sprite[] JackpotDiamondNumSprs;
    /// <summary>
    /// Diamonds counted on the stopped wheels in the current spin or free spin; tile types 9, 10
    /// and 11 add 1, 2 and 3.
    /// </summary>
    int _curDiamondNum = 0;

    public GameObject[] MeterOverlays;//show during before unlock by bet;

    public GameObject WinMeterText;//show win meter text

    JackpotItemManager _jackpotItemMgr;
    private List<JackpotItem> _jackPotItems = new List<JackpotItem>();
    /// <summary>
    /// Bet thresholds filled in InitBet; below the first, meter 3 is locked, below the second,
    /// meter 4 is locked, and CheckScatterWin caps the reachable meter the same way.
    /// </summary>
    public long[] _unLockJackpotBet = new long[2];

    Tweener _jackpotNumTweener = null;
    public TextMeshProUGUI JackpotWinNumText;
    public GameObject Congrats;
    Tweener _congratsTweener = null;

    /// <summary>
    /// Reward meter hit by the current diamond count, or -1 for none; values 3 and 4 are the
    /// jackpot meters, and the big win popup is skipped while it is not -1.
    /// </summary>
    int _curHitJackpotIndex = -1;
    /// <summary>
    /// Count of tile type 12 seen so far as the wheels stop, used to pick the bonus sound per
    /// wheel.
    /// </summary>
    int _curBonusNum;

    /// <summary>
    /// Looks up the free spin message, counter and win popup by path under the object named
    /// FreespinCanvas; the popup fields are set only when a WinBoxPopUp child exists.
    /// </summary>
    protected override void InitBotData()
    {
        base.InitBotData();

        Transform canvasTf = GameObject.Find("FreespinCanvas").transform;

        FreespinMsgTextPro = canvasTf.Find("FreespinMsg").GetComponent<TextMeshProUGUI>();
        FreespinCountGroup = canvasTf.Find("FreespinCountBG").gameObject;
        FreespinCount = canvasTf.Find("FreespinCountBG/FreespinCount").GetComponent<Text>();

        Transform winpopupTf = canvasTf.Find("WinBoxPopUp");
        if (winpopupTf != null)
        {
            winPopupbox = winpopupTf.gameObject;
            winPopupLabel = canvasTf.Find("WinBoxPopUp/WinPopupText").GetComponent<Text>();
        }
    }
    // Use this for initialization
    void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();

        // States come first so that GoToState("Idle") works before the labels and the wheels are
        // built; InitLabels runs InitBet, which needs QuickHitRewardTextList to hold at least five
        // texts.
        InitStates();
        InitSlotType();

        infoPanel.gameObject.SetActive(false);
        ClosePayTable();
        InitLabels();
        InitArena();

        // Seconds of win display per WinType index, from 1 s for a small win up to 21 s for ten
        // times the bet or more.
        WinSoundPlayTime[1] = 1;
        WinSoundPlayTime[2] = 3;
        WinSoundPlayTime[3] = 7;
        WinSoundPlayTime[4] = 10;
        WinSoundPlayTime[5] = 21;

        InitRedDots();

        tournamentManager.InitTournament(SlotID, totalBet);
        tournamentManager.UpdateBet(totalBet);
    }

    void InitSlotType()
    {
        // Game type is set globally before the jackpot manager gets this slot's economy.
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);

        if (jackpotManager != null)
        {
            jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
        }
    }

    //设置状态
    void InitStates()
    {
        //基本状态 只有想不想stop 播放声音.
        AddState(new SlotMachineStateIdle<QuickHit2>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<QuickHit2>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<QuickHit2>(this, "AutoSpin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    void InitRedDots()
    {
        for(int i = 0;i < RedDotGroupList.Length; i++)
        {
            GameObject curGroup = RedDotGroupList[i];
            // Each group's children fill one row of RedDotGroups, so a group may not have more
            // than three children, the array's second size.
            for(int j = 0;j < curGroup.transform.childCount; j++)
            {
                RedDotGroups[i, j] = curGroup.transform.GetChild(j).gameObject;
                RedDotGroups[i, j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the fixed 6 by 3 grid, so every slot of RedDotGroups must be filled by InitRedDots.
    /// </summary>
    void HideAllRedDots()
    {
        for(int i = 0;i < 6; i++)
        {
            for(int j = 0; j < 3; j++)
            {
                RedDotGroups[i, j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// After the base class changes the bet, the jackpot items and the meter texts and locks are
    /// brought up to the new bet.
    /// </summary>
    public override void SetBet()
    {
        base.SetBet();
        if(_jackpotItemMgr != null)
        {
            _jackpotItemMgr.UpdateBet(totalBet);
        }
        UpdateQuickHitReward();
    }

    void UpdateQuickHitReward()
    {
        // Meters 0 to 2 show the bet times 10, 30 and 50; for a bet of 1,000 they read 10,000,
        // 30,000 and 50,000.
        for (int i = 0; i < 3; i++)
        {
            QuickHitRewardTextList[i].text = (totalBet * QuickHitRewardMulti[i]).ToString("#,##0");
        }

        // The overlay covers meter 3 while the bet is below the first threshold; with the
        // thresholds set in InitBet, a bet of 75,000 unlocks it and 150,000 also unlocks meter 4.
        if(totalBet >= _unLockJackpotBet[0])
        {
            MeterOverlays[3].SetActive(false);
        }
        else
        {
            MeterOverlays[3].SetActive(true);
        }

        if (totalBet >= _unLockJackpotBet[1])
        {
            MeterOverlays[4].SetActive(false);
        }
        else
        {
            MeterOverlays[4].SetActive(true);
        }
    }

    protected override void InitBet()
    {
        // Multipliers must be added before UpdateQuickHitReward reads them at the end of this
        // method; calling InitBet twice would append a second set behind the first.
        QuickHitRewardMulti.Add(10);
        QuickHitRewardMulti.Add(30);
        QuickHitRewardMulti.Add(50);
        QuickHitRewardMulti.Add(100);
        QuickHitRewardMulti.Add(200);

        // The tier lookup returns a 1-based tier number as Key and the bet as Value, so the index
        // is shifted to 0-based.
        var betPair = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);
        totalBet = betPair.Value;
        betIndex = betPair.Key - 1;

        // Per-lane bet by integer division of the total bet.
        bet = totalBet / lanes;
        betLabel.text = totalBet.ToString("#,##0");

        if (jackpotManager != null)
        {
            jackpotManager.UpdateBet(totalBet);
        }

        // Thresholds must be set before UpdateQuickHitReward below compares the bet with them.
        _unLockJackpotBet[0] = 75000;
        _unLockJackpotBet[1] = 150000;

        // Items are added top jackpot first, so item 0 drives meter 4 and item 1 drives meter 3;
        // CheckScatterWin and the end-of-win timer use 4 minus the meter index to reach the
        // matching item.
        _jackpotItemMgr = new JackpotItemManager(SlotID);
        //因为服务器是按照抽象的jackpot来说话的，所以这里的Jackpot大小顺序还是和服务器一样
        _jackpotItemMgr.AddItem("QUICKHITMEGADIAMOND", QuickHitRewardTextList[4]);
        _jackpotItemMgr.AddItem("QUICKHITMEGADIAMOND-2", QuickHitRewardTextList[3]);

        _jackpotItemMgr.Start();

        UpdateQuickHitReward();
    }

    /// <summary>
    /// Counts the win label up to val over time seconds.
    /// </summary>
    void SetWin(long val, float time = 2.0f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Back to idle, so the next Spin call sends a new request; the stale show-effect coroutine
    /// handle is dropped.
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

    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lineList = new SlotWheel_QuickHit2[totalLine];

        // Panel width less the gaps, split evenly among the wheels; the tiles below take their
        // size from the prefab's ShapeWidth and ShapeHeight instead.
        cellSize.x = (PanelRightBottom.position.x - PanelLeftTop.position.x - LineSepratorSpace * (GameDefines.MaxLineNum - 1)) / GameDefines.MaxLineNum;
        cellSize.y = (PanelLeftTop.position.y - PanelRightBottom.position.y) / GameDefines.MaxShowCellsPerLine;
        Debug.Log("cellSize:" + cellSize);

        // Tile size from the prefab decides both wheel spacing and tile spacing.
        float width = cellItemPrefab.GetComponent<SlotTile_QuickHit2>().ShapeWidth;
        float height = cellItemPrefab.GetComponent<SlotTile_QuickHit2>().ShapeHeight;

        float verticalOffset = height / 2;

        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);

        for (int i = 0; i < totalLine; ++i)
        {

            //构造总的Info
            GameObject lineBase = new GameObject();
            // Each wheel sits under its own base object, named Base001, Base002 and so on.
            lineBase.name = "Base" + (i + 1).ToString("000");

            RectTransform baseTransform = lineBase.AddComponent<RectTransform>();
            lineBase.transform.SetParent(transform);
            lineBase.transform.localScale = Vector3.one;

            //构造当前行的Info
            GameObject line = new GameObject();
            line.transform.parent = lineBase.transform;
            line.AddComponent<RectTransform>();
            SlotWheel_QuickHit2 curWheel = line.AddComponent<SlotWheel_QuickHit2>();
            Transform curWheelTransform = line.transform;
            curWheelTransform.SetParent(lineBase.transform);

            //设置位置 局部坐标
            baseTransform.localPosition = new Vector3(0, 0, 0);

            // Wheel centres step by tile width plus gap from the panel's left edge; with width
            // 1.6, gap 0.2 and left edge -4, wheel 0 sits at -3.2 and wheel 1 at -1.4.
            float x = PanelLeftTop.localPosition.x + i * (width + LineSepratorSpace) + width / 2;
            float y = verticalOffset;

            curWheelTransform.localPosition = new Vector3(x, y, 0);
            curWheelTransform.localScale = Vector3.one;

            //添加Cell添加到行
            line.name = "Line" + (i + 1).ToString("000");
            SlotWheel_QuickHit2 s1 = curWheel;
            {
                // Each wheel holds totalCell tiles, more than the visible rows, so some tiles lie
                // outside the window.
                s1.Items = new SlotTile_QuickHit2[totalCell];//注意这个地方的总行数一定要大于显示所需的行数，因为需要显示之外的数据做随机数来源
                for (int j = 0; j < totalCell; ++j)
                {
                    GameObject OneCell = Instantiate(cellItemPrefab);
                    OneCell.name = "Tile" + (j + 1).ToString("000");

                    Transform curCellTransform = OneCell.transform;

                    SlotTile_QuickHit2 oneCellItem = OneCell.GetComponent<SlotTile_QuickHit2>();
                    oneCellItem.Width = width;
                    oneCellItem.Height = height;
                    // Start faces are random types from 0 to MaxCellTypeNum minus 1 until
                    // SetResultMatrix supplies real results.
                    oneCellItem.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                    s1.Items[j] = oneCellItem;
                    oneCellItem.idx = j;

                    //添加Cell的副本进去.
                    curCellTransform.SetParent(curWheelTransform);

                    //we use unity default coord system.
                    curCellTransform.localPosition = Vector3.down * (j * height - verticalOffset);
                    curCellTransform.localScale = Vector3.one;
                    curCellTransform.localRotation = Quaternion.identity;

                    // Each tile reports the end of its move to its wheel, and the wheel reports to
                    // this class through the two callbacks wired below.
                    oneCellItem.OnTileMoveEnd = s1.OnLastTileMoveEnd;   //Set the end of tile's movement
                }

                s1.Index = i;   //set the current line num.
                lineList[i] = s1;
                // OnWheelEnd runs as each wheel comes to rest; OnWheelMoveTimesLeft plays the stop
                // sound when one move is left.
                s1.OnWheelMoveEnd = OnWheelEnd;
                s1.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
            }

        }

    }

    /// <summary>
    /// Clears sounds, highlights, win lights, counters and falling coins from the previous spin
    /// before a new roll.
    /// </summary>
    private void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall();
    }

    void StartRoll()
    {
        // Old effects are stopped first so that the previous spin's highlight coroutine and sounds
        // do not overlap the new roll.
        StopAllEffect();

        //do rolling.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

        AudioManager.Instance.PlaySoundEffect(NormalSpinBG, true);
        PlaySpinSound();

        //开始旋转
        SetCurSpinState(SpinStateType.SST_ROLLING);

        //重置
        bIsForceToStop = false;
        // Expect-win flags and force stop are cleared for each new spin, as are the free spin,
        // diamond, jackpot and bonus counters below.
        bNeedWheelTwoExpectWin = false;
        bNeedWheelThreeExpectWin = false;

        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);

        // Only a new paid spin clears quickHitNum; free spins keep adding to it.
        quickHitNum = 0;

        _curFreespinIndex = 0;
        _curFreespinTotalCount = 0;
        CurWinNumber = 0;
        _curCost = 0;

        _curDiamondNum = 0;

        isInFreespin = false;

        JackpotWinNumText.text = "0";
        _curHitJackpotIndex = -1;

        _curBonusNum = 0;

        // Stops the idle timer that would shut off the spin background music; OnShowEffectEnd
        // restarts it.
        _startToCheckSpinBGMStoped = false;
        _spinBGMTimeSinceLastSpin = 0;

        PlayerDataManager.Instance.SetHomeButtonActive(false);

        // Pending delayed sounds from the last spin are dropped.
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a stored reply from Configs/QuickHit2.json and installs its first spin as RunQuickHit
    /// would, with a fixed cost of 30.
    /// </summary>
    void FakeData()
    {
        //Move to respone json file.
        var reader = FileManager.OpenReadFileInEditor("Configs/QuickHit2.json");
        spinResponse = JsonHelper.DeserializeObject<QuickHitMegaDiamondResponse>(reader.ReadToEnd());
        _curSpin = spinResponse.firstSpin;
        _curCost = 30;

        SetResultMatrix(_curSpin.matrix);
    }

    //Infinite Rolling.
    IEnumerator InfiniteRoll(float fTime)
    {
        // Every wheel is nudged again every fTime seconds; the check comes after the wait, so at
        // least one round runs even if both flags are already set.
        do
        {
            for (int i = 0; i < totalLine; ++i)
            {
                lineList[i].StartRollCell();   //向下滚动，1000个间隔.
            }

            yield return new WaitForSeconds(fTime);
        }

        //这个是经典游戏里改变停止控制条件的典型例子
        while (!bGetResult || !bStopSpinWhenRoll);  //我们需要获得响应并停止，或者直接停止.
        // Starts the real stop, with results already placed by SetResultMatrix.
        PlayResultAnimation();  //到这一步说明已经收到了结果，接下来播放结果动画.
        //结束Roll.

    }

    /// <summary>
    /// Starts one free spin: clears the last free spin's popup, diamonds, jackpot index and bonus
    /// count, rolls, and asks for the stop after time seconds, since bGetResult is still true from
    /// the first reply.
    /// </summary>
    void QuickRollWheel(float time)
    {
        winPopupLabel.text = 0.ToString();
        _curDiamondNum = 0;
        _curHitJackpotIndex = -1;
        winPopupbox.gameObject.SetActive(false);
        FallDownCoinEffect.StopToFall();

        bIsForceToStop = false;
        // Clearing this before InfiniteRoll starts keeps the loop running until the delayed action
        // below sets it again.
        bStopSpinWhenRoll = false;

        _curBonusNum = 0;

        //开始旋转
        SetCurSpinState(SpinStateType.SST_FREESPIN);

        //do rolling.
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));

        StartCoroutine(DelayAction(time, () =>
        {
            bStopSpinWhenRoll = true;
        }));
    }

    /// <summary>
    /// count is the number of moves the wheel has left; the stop sound plays on the last one.
    /// </summary>
    private void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
        }
    }

    void DoRoll()
    {
        DoExpectWinRoll();
    }

    /// <summary>
    /// Works out how far and how fast each wheel still moves, then starts all wheels stopping
    /// together.
    /// </summary>
    void DoExpectWinRoll()
    {
        //判断是否是符合ExpectWinRoll
        int[] wheelCount;
        float[] repeatMoveTime;
        float[] lastMoveTime;
        // Arrays come back with five entries, so totalLine must not exceed five.
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime);

        //开始滚动，结束后收尾.
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);

        // Each wheel rolls in its own coroutine and calls OnWheelEnd when it stops.
        for (int i = 0; i < totalLine; ++i)
        {
            StartCoroutine(lineList[i].RollWheel(wheelCount[i], repeatMoveTime[i], lastMoveTime[i]));
        }
    }

    /// <summary>
    /// 判断是否Expect Win.
    /// </summary>
    /// <param name="wheelCount">每一行走动多少个tile</param>
    /// <param name="repeatMoveTime">每个Tile再重复走的时候需要耗费的时间.</param>
    /// <param name="lastMoveTime">Wheel最后移动一格需要耗费的时间.</param>
    void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        // Extra moves per wheel index give a staggered stop from left to right.
        int baseWheelMoveCount = GameDefines.ResultCellNumPerLine;  //正常的加上和上面4个图标间随机需要走的
        int baseWheel4MoveCount = 8;

        // On a forced stop the stagger is removed and every wheel moves the same base count.
        if (bIsForceToStop)
        {
            baseWheel4MoveCount = 0;
        }

        //repeatMoveTime和lastMoveTime每行都相同，后续也有更多的转法
        wheelCount = new int[] { baseWheelMoveCount, baseWheelMoveCount, baseWheelMoveCount, baseWheelMoveCount, baseWheelMoveCount };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < totalLine; ++i)
        {
            // With base count B, wheel 0 moves B tiles, wheel 1 B+8, up to wheel 4 at B+32.
            wheelCount[i] = baseWheelMoveCount + i * baseWheel4MoveCount;
        }

        int diamondCount = 0;

        for (int i = 0; i < totalLine - 1; ++i)   //前面0,1,2是正常显示轮盘
        {
            // Diamonds are counted from the result matrix, as a running total over the wheels so
            // far.
            for (int j = 0; j < GameDefines.ResultCellNumPerLine; ++j)
            {
                int tileType = Globals.Instance.ResultMatrix[i, j];
                if (tileType == 9 || tileType == 10 || tileType == 11)
                {
                    // Type 9 adds 1, type 10 adds 2 and type 11 adds 3 diamonds.
                    diamondCount += (tileType - 9 + 1);
                }
            }

            // Once the total reaches 5, every later wheel also matches, since the count only
            // grows. Example: 3 diamonds on wheel 0 and 2 on wheel 1 reach 5 at i = 1, so wheel 2
            // gets 60 extra moves at the fast speed, and wheel 3 then gets 120.
            if (diamondCount >= 5)
            {
                wheelCount[i + 1] += i * 60;   //最后一个轮盘和两个轮盘之前对应的差
                repeatMoveTime[i + 1] = Expect_SpeedTime;
            }
        }
    }

    //返回的是轮盘.
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        // Handles one wheel coming to rest: counts its diamonds, plays diamond and bonus effects
        // and sounds, and after wheel index 4 starts the result display.
        SlotWheel_QuickHit2 tempWheel = wheel as SlotWheel_QuickHit2;
        int index = tempWheel.Index;

        // Only the visible result rows are checked, not the spare tiles outside the window.
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; ++i)
        {
            SlotTile_QuickHit2 curTile = wheel.GetTileByIndex(i) as SlotTile_QuickHit2;
            int curTileType = curTile.GetTileType();
            if (curTileType == 9 || curTileType == 10 || curTileType == 11)
            {
                int curDiamondCount = curTileType - 9 + 1;
                _curDiamondNum += curDiamondCount;
                DiamondAppearEffect[index].gameObject.SetActive(true);
                DiamondAppearEffect[index].Play();
                AudioManager.Instance.PlaySoundEffect(DiamondAppearSC, false);
            }

            if(curTileType == 12)
            {
                FreespinReelEffect[index].gameObject.SetActive(true);
                FreespinReelEffect[index].Play();

                // Type 12 is the free spin tile; its count across the wheels so far picks the
                // bonus sound.
                _curBonusNum++;
                // Sounds play only for wheels 1 to 3, using clip index minus 1, and only if at
                // least index bonus tiles are out; for example, bonus tiles on wheels 0 and 1 give
                // a count of 2 at wheel 1 and play clip 0.
                if (index > 0 && index < 4 && _curBonusNum >=index)
                {

                    AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[index - 1], false );
                }
                
            }
        }

        // Five diamonds reach a reward meter, so the anticipation sound restarts at each wheel
        // that stops after that point, replacing the spin sound.
        if(_curDiamondNum >= 5)
        {
            if (index < 4)
            {
                StopSpinSound();
                AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
                AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);
            }
        }

        // The win display begins only after wheel index 4, which has the most moves in the
        // stagger.
        if (index == 4)
        {
            //最后一个清空circle中的能量
            OnExpectWinWheelFifthEnd();
        }
    }

    /// <summary>
    /// Runs after the last wheel stops: shows the diamond meter hit, waits 0 or 1 s, then shows the
    /// line win and jackpot count, and registers a timer that clears everything and goes on to the
    /// free spin check.
    /// </summary>
    private void OnExpectWinWheelFifthEnd()
    {
        ClearDiamondEffect();
        AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);

        StopSpinSound();

        // Returns 1 s if a meter was hit, so the meter effect shows alone first, otherwise 0.
        float delayTime = CheckScatterWin();
       
        // The delay is read now; the new value given to delayTime inside the lambda only sets the
        // count time and the timer below.
        StartCoroutine(DelayAction(delayTime, () =>
        {
            UtilityFunctions.ShowImagesEffect(JackpotWinReelEffect, false);

            //这里处理space的.
            if (_curSpin.fchips > 0)
            {
                // Line wins are highlighted and added to the running total, and the display time
                // comes from the win multiple; with no line win the timer below keeps the 0 or 1 s
                // from CheckScatterWin.
                HighlightResult(_curSpin);
                CurWinNumber += _curSpin.fchips;
                delayTime = ShowWinEffectsByWinNumber(_curSpin.fchips);
            }

            if (_curDiamondNum >= 5)
            {
                //高亮结果线
                ShowJackpotWinEffect(_curDiamondNum);
                // The jackpot text counts up to the scatter chips over the same time as the line
                // win display.
                NumberCounterForTM.Instance.SetTextCountTo(JackpotWinNumText, _curSpin.scatterWins.chips, delayTime);
            }

            // This timer ends the win display, either after delayTime or at once when Spin
            // completes it.
            _showWinEffectTimer = Timer.Register(delayTime, () =>
            {
                //kill loop effect
                if(_congratsTweener != null)
                {
                    // Killing with completion ends the endless yoyo tweens started in
                    // CheckScatterWin.
                    _congratsTweener.Kill(true);
                }

                Congrats.SetActive(false);

                if(_jackpotNumTweener != null)
                {
                    _jackpotNumTweener.Kill(true);
                }

                // A jackpot meter that was hit shows the chips won until now; the item is reloaded
                // from the server and turned back on so it shows live values again.
                if(_curHitJackpotIndex >= 3)
                {
                    _jackpotItemMgr.ResetDataFromServer();
                    _jackpotItemMgr.SetItemActive(4-_curHitJackpotIndex, true);
                }

                StopWinEffects();
                StopTextEffect();
                StopAllDelaySound();

                //停掉移动
                ClearHighlightResult();
                ClearScatterWinEffect();
                CheckFreespin();

            }, null, false, false);
        
        }));
    }

    /// <summary>
    /// Counts quick-hit cells and, with five or more diamonds, picks and highlights a reward meter,
    /// starts its pulse and the Congrats pulse, and returns the delay the caller waits before the
    /// line win.
    /// </summary>
    private float CheckScatterWin()
    {
        float ret = 0;
        // Cells marked 1 count toward quickHitNum, which is not reset here and adds up across free
        // spins.
        foreach (var list in _curSpin.scatterWins.scatterMatrix )
        {
            foreach(var item in list )
            {
                if(item == 1)
                {
                    quickHitNum++;
                }
            }
        }

        if(_curDiamondNum >= 5)
        {
            for(int i = 0;i < totalLine; ++i)
            {
                var curWheel = lineList[i];
                for (int j = 0; j < GameDefines.ResultCellNumPerLine; ++j)
                {
                    var curTile = curWheel.GetTileByIndex(j) as SlotTile_QuickHit2;
                    int curTileType = curTile.GetTileType();
                    if (curTileType == 9 || curTileType == 10 || curTileType == 11)
                    {
                        PlayDiamondEffect(curTileType - 9, curTile.transform.position);
                    }
                }
            }

            //在这里分类.
            int unLockNum = 4;

            // Locked meters cap the result: 4 meters open at the top bet, 3 from the first
            // threshold, and only up to index 2 below it.
            if(totalBet < _unLockJackpotBet[0])
            {
                unLockNum = 2;
            }
            else if(totalBet < _unLockJackpotBet[1])
            {
                unLockNum = 3;
            }
            
            // Five diamonds hit meter 0, six meter 1, and so on; with eight diamonds and a bet
            // below the first threshold, index 3 is capped to 2.
            int curDiamondNumIndex = _curDiamondNum - 5;

            if (curDiamondNumIndex > unLockNum ) //look up effect index
            {
                curDiamondNumIndex = unLockNum;
            }

            MeterHighlightEffect[curDiamondNumIndex].gameObject.SetActive(true);
            MeterHighlightEffect[curDiamondNumIndex].Play();
            _curHitJackpotIndex = curDiamondNumIndex;

            // Meters 3 and 4 are jackpots; the meter text is set to the won chips and its jackpot
            // item is paused so it does not overwrite the text.
            if (curDiamondNumIndex >= 3)
            {
                QuickHitRewardTextList[curDiamondNumIndex].text = _curSpin.scatterWins.chips.ToString("#,##0");

                //hook-up jackpot manager
                _jackpotItemMgr.SetItemActive(4 - curDiamondNumIndex, false);
            }

            // Both pulses loop without end until the end-of-win timer kills them.
            _jackpotNumTweener = QuickHitRewardTextList[curDiamondNumIndex].rectTransform.DOScale(1.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            Congrats.SetActive(true);
             _congratsTweener = Congrats.transform.DOScale(1f, 0.5f).SetLoops(-1, LoopType.Yoyo);

            UtilityFunctions.ShowImagesEffect(JackpotWinReelEffect, true);

            // One second lets the meter effect show before the line win follows.
            ret = 1;
        }

        return ret;
    }

    private void ClearDiamondEffect()
    {
        foreach(var diamondEffect in DiamondAppearEffect)
        {
            diamondEffect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes pooled diamond highlights, meter effects and the jackpot panel, and puts every meter
    /// text back to visible at normal scale after the pulse.
    /// </summary>
    private void ClearScatterWinEffect()
    {
        ClearCurDiamondEffect();
        foreach (var meterEffect in MeterHighlightEffect )
        {
            meterEffect.gameObject.SetActive(false);
        }

        ClearJackpotWinEffect();
        WinMeterText.SetActive(false);
        foreach (var txt in QuickHitRewardTextList)
        {
            txt.gameObject.SetActive(true);
            txt.rectTransform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Shows the sprite for the diamond count, growing its parent from zero to full size over 0.5
    /// s; counts at or above the sprite count use the last sprite.
    /// </summary>
    private void ShowJackpotWinEffect(int diamondNum)
    {
        if(diamondNum >= JackpotDiamondNumSprs.Length)
        {
            Debug.LogError("Too much diamondNum:" + diamondNum);
            diamondNum = JackpotDiamondNumSprs.Length;
        }

        // Sprites are 1-based by count, so five diamonds use sprite 4.
        JackpotDiamondNumImg.sprite = JackpotDiamondNumSprs[diamondNum - 1];
        JackpotDiamondNumImg.SetNativeSize();
        JackpotDiamondNumImg.transform.parent.localScale = Vector3.zero;
        JackpotDiamondNumImg.transform.parent.DOScale(1f, 0.5f);
        JackpotWinObj.SetActive(true);
    }

    private void ClearJackpotWinEffect()
    {
        JackpotWinObj.SetActive(false);
    }

    /// <summary>
    /// Marks every visible free spin tile (type 12) on all wheels.
    /// </summary>
    private void ShowFreespinTileEffect()
    {
        for(int i = 0;i < totalLine; ++i)
        {
            var curWheel = lineList[i];
            for(int j = 0;j < GameDefines.ResultCellNumPerLine; ++j)
            {
                var curTile = curWheel.GetTileByIndex(j) as SlotTile_QuickHit2;
                if(curTile.GetTileType() == 12 )
                {
                    curTile.ShowFreespinEffect(true);
                }
            }
        }
    }

    /// <summary>
    /// Resetting the wheels also removes the free spin tile marks.
    /// </summary>
    private void ClearFreespinTileEffect()
    {
        for(int i = 0;i < totalLine; ++i)
        {
            lineList[i].Reset();
        }
    }

    /// <summary>
    /// Decides what follows a finished spin: on the paid spin it either starts the free spins or
    /// ends the spin; during free spins it adds any retriggered spins and moves to the next one.
    /// </summary>
    private void CheckFreespin()
    {
        float clearTime = 0;
        // First entry means this was the paid spin.
        if (isInFreespin == false)
        {
            //Freespin
            if (_curSpin.freeSpinCount > 0)
            {
                ShowFreespinTileEffect();
                // Free spin tiles stay marked for 1 s.
                StartCoroutine(DelayAction(1, () =>
                {
                    ClearFreespinTileEffect();
                }));

                AudioManager.Instance.StopSoundEffect(NormalSpinBG);
                AudioManager.Instance.PlaySoundEffect(FreespinBeginSC, false);

                _curFreespinTotalCount = _curSpin.freeSpinCount;
                string tipMsg = _curFreespinTotalCount + " Free Spins Awarded!";

                AudioManager.Instance.PlaySoundEffect(FeatureBellSoundClip,false);
                ShowFreespinMsg(tipMsg, 2);
                // The message shows for 2 s and fades over 0.5 s, so the free spin music and the
                // first free spin start at 3 s.
                StartCoroutine(DelayAction(3, () =>
                {
                    AudioManager.Instance.PlaySoundEffect(FreespinBackgroundClip, true);
                    StartFreespin();
                }));

                // Set right away, so the next CheckFreespin treats its spin as a free spin.
                isInFreespin = true;
            }
            else
            {
                OnFirstSpinEnd();
            }
        }
        else
        {
            // A free spin that awards more spins adds them to the total and waits 2.5 s for the
            // message before moving on.
            if (_curSpin.freeSpinCount > 0)
            {
                ShowFreespinTileEffect();
                StartCoroutine(DelayAction(1f, () =>
                {
                     ClearFreespinTileEffect();
                }));


                AudioManager.Instance.PlaySoundEffect(FreespinBeginSC, false);

                string tipMsg = _curSpin.freeSpinCount + " More Free Spins Awarded!";
                clearTime = 2.5f;
                ShowFreespinMsg(tipMsg, clearTime);
                // The counter shows the current spin out of the new total; with 10 awarded, on
                // spin 4 winning 5 more, it reads 4/15.
                _curFreespinTotalCount += _curSpin.freeSpinCount;
                ShowFreespinCount(_curFreespinIndex + 1, _curFreespinTotalCount);

                StartCoroutine(DelayAction(clearTime, () =>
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
    /// Plays the next free spin from the list in the first reply, or ends the sequence once the
    /// index passes the end of that list.
    /// </summary>
    private void StartFreespin()
    {
        // The list length, not _curFreespinTotalCount, decides when free spins end.
        if (isInFreespin
            && _curFreespinIndex < spinResponse.freeSpins.Count)
        {
            _curSpin = spinResponse.freeSpins[_curFreespinIndex];
            SetResultMatrix(_curSpin.matrix);
            ShowFreespinCount(_curFreespinIndex + 1, _curFreespinTotalCount);
            SetCurSpinState(SpinStateType.SST_FREESPIN);
            // Each free spin rolls for 1.5 s before its stop.
            QuickRollWheel(1.5f);
        }
        else
        {
            OnFreespinEnd();
        }
    }

    /// <summary>
    /// Moves to the next free spin after a 0.5 s pause.
    /// </summary>
    private void OnOnceFreespinEnd()
    {
        _curFreespinIndex++;

        StartCoroutine(DelayAction(0.5f, () =>
        {
            StartFreespin();
        }));
    }

    /// <summary>
    /// Shows the total free spin win, with a mega win animation if large, then ends the spin after
    /// the display time.
    /// </summary>
    private void OnFreespinEnd()
    {
        HideFreespinCount();

        // Total chips of the whole reply minus the paid spin's chips leaves the free spin part.
        long winChipSpent = spinResponse.fchips - spinResponse.firstSpin.chips;
        string tipMsg = "Free Spins Total Win:" + winChipSpent.ToString("#,##0") + "!";
        FreespinWinCoinBurst.SetActive(true);

        float clearTime = 4.0f;

        // Integer division, so the win must reach 11 times the cost: with a cost of 30,000,
        // 330,000 gives 11 and plays the mega win, but 329,999 gives 10 and does not.
        if (winChipSpent / _curCost > 10)
        {
            clearTime = 10.0f;
            MegaWinAnimator.gameObject.SetActive(true);
            MegaWinAnimator.Play();
            AudioManager.Instance.PlaySoundEffect(MeageWinClip, false);
        }

        ShowFreespinMsg(tipMsg, clearTime);

        StartCoroutine(DelayAction(clearTime, () =>
        {
            MegaWinAnimator.gameObject.SetActive(false);
            FreespinWinCoinBurst.SetActive(false);
            AudioManager.Instance.StopSoundEffect(FreespinBackgroundClip);
            AudioManager.Instance.StopSoundEffect(MeageWinClip);

            OnSpinEnd();
        }));
    }

    private void OnFirstSpinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// Updates the player from the reply, then waits clearTime before the spin counts as finished.
    /// </summary>
    private void OnSpinEnd()
    {
        float delayHid = 0;
        float clearTime = 0;

        // Winning spins show the result 0.2 s longer.
        if (bWinGame)
        {
            delayHid = 0.2f;
        }

        // In auto spin a further 0.5 s gap lies between the result and the next spin.
        if (IsInState("AutoSpin"))
        {
            clearTime = delayHid + 0.5f;
        }
        else
        {
            clearTime = delayHid;
        }

        Debug.Log("ShowResultCostTime:" + delayHid);

        StopSpinSound();
        ShowSpinResult(delayHid);

        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        // State becomes SST_BEGINSHOWEFFECT, and OnShowEffectEnd runs after clearTime.
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(clearTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Ends a spin: clears the stop flag, re-enables the bet buttons and home button, starts the 10
    /// s music timer, may offer the big win wheel or the rating window, and lets the current state
    /// act.
    /// </summary>
    private void OnShowEffectEnd()
    {
        // Cleared here so the next InfiniteRoll does not stop before a new stop request.
        bStopSpinWhenRoll = false;

        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);

        //courentRollTime 快照
        fCurRollTime = 0;

        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);

        _startToCheckSpinBGMStoped = true;

        PlayerDataManager.Instance.SetHomeButtonActive(true);

        // CurWinType comes from the whole reply's chips over its cost, including free spins.
        if (CurWinType == WinType.WT_10X_MORE)
        {
            // Random.Range returns 0 to 99, so with <= a chance value of 20 passes for 21 of the
            // 100 values.
            if (UnityEngine.Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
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

        // The current state, idle, single spin or auto spin, decides what comes next.
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Counter text reads "current/total SPINS".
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
    /// Shows msg, then after time seconds fades it out over 0.5 s and hides it.
    /// </summary>
    private void ShowFreespinMsg(string msg, float time)
    {
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);

        StartCoroutine(DelayAction(time, () =>
        {
            FreespinMsgTextPro.DOFade(0, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    /// <summary>
    /// Restores full alpha after the fade, so the next message is visible.
    /// </summary>
    private void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);

        var clr = FreespinMsgTextPro.color;
        clr.a = 1f;
        FreespinMsgTextPro.color = clr;
    }

    
    /// <summary>
    /// Uses the raw reply kept by RunQuickHit; nothing happens before a reply has arrived.
    /// </summary>
    private void ShowSpinResult(float time)
    {
        if (spinResult != null)
        {
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResult["user"]);
            LevelUpBonus levelBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResult["expAndLevelAndBonus"]);

            // The win label counts to the whole reply's chips over time seconds.
            if (WinChips > 0)
            {
                SetWin(WinChips, time);
                // The delayed callback reads the player's chips after UpdateUser below has stored
                // the user from the reply.
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                }));
            }

            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelBonus);
        }
    }

    /// <summary>
    /// Marks quick-hit cells and starts the looping line display if it is not already running.
    /// </summary>
    void HighlightResult(DDSpinResult ddSpinResult)
    {
        //这里加一个flash效果显示对应赢得的线.
        HighlightWinLines(ddSpinResult);

        // The handle is cleared only by ClearHighlightResult, so a second call while the loop runs
        // starts nothing new.
        if(WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight(ddSpinResult.wins));
        }
    }

    /// <summary>
    /// scatterMatrix is indexed [wheel][row]; each cell set to 1 gets the quick-hit effect on that
    /// wheel and row.
    /// </summary>
    void HighlightWinLines(DDSpinResult ddSpinResult)
    {
        if(ddSpinResult != null)
        {
            for(int i = 0;i < ddSpinResult.scatterWins.scatterMatrix.Count; i++)
            {
                var list = ddSpinResult.scatterWins.scatterMatrix[i];
                for(int j = 0;j < list.Count; j++)
                {
                    if(list[j] == 1)
                    {
                        lineList[i].ShowQuickHitEffect(j, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// col is the red dot group index, row the dot within it.
    /// </summary>
    void ShowRedDotOfItem(int col, int row, bool active)
    {
        RedDotGroups[col, row].SetActive(active);
    }

    /// <summary>
    /// Shows one red dot for time seconds, then hides it.
    /// </summary>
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

    //这里播放右对第1索引的highlight效果

    IEnumerator ShowWinLinesHighLight(List<Win> wins)
    {
        
        // Loops until ClearHighlightResult stops it: all wins together for 1 s, a 1.3 s pause,
        // then each win alone for 1 s, then 0.3 s before repeating.
        float showAllLinesTime = 1.0f;
        float showPerItemTime = 1.0f;

        while (true)
        {
            //先找到有几条线显示几条线，然后一条条显示.
            for (int i = 0; i < wins.Count; ++i)
            {
                Win tempWin = wins[i];
                // Each win's line list holds one row per wheel, then the number of wheels in the
                // win at index totalLine. Example with five wheels: [1,0,2,2,1,3] highlights rows
                // 1, 0 and 2 on wheels 0 to 2.
                int max_line_num = tempWin.line[totalLine];
                for (int j = 0; j < tempWin.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        var curWheel = lineList[j];
                        // Only wheels inside the win's length get the tile highlight.
                        if (j < max_line_num)
                        {
                            curWheel.ShowChoice(tempWin.line[j], showAllLinesTime);
                        }

                        // Red dots show on every wheel of the line, including wheels past the
                        // win's length.
                        ShowRedDotWithinTime(j, tempWin.line[j], showAllLinesTime );
                    }
                }
            }

            // All wins shown together first, with 0.3 s extra before the single-win phase.
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            // The single-win phase shows one win at a time, in the order of the list.
            for (int i = 0; i < wins.Count; ++i)
            {
                Win tempWin = wins[i];
                int max_line_num = tempWin.line[totalLine];
                for (int j = 0; j < tempWin.line.Count; ++j)
                {
                    if (j < totalLine)
                    {
                        var curWheel = lineList[j];
                        if (j < max_line_num)
                        {                         
                            curWheel.ShowChoice(tempWin.line[j], showPerItemTime);                        
                        }

                        ShowRedDotWithinTime(j, tempWin.line[j], showPerItemTime);
                    }
                }

                yield return new WaitForSeconds(showPerItemTime);   //每条线显示getsetime
            }

            yield return new WaitForSeconds(0.3f);

        }
    }

    /// <summary>
    /// Stops the line display loop and resets wheels and red dots; clearing the handle lets
    /// HighlightResult start a new loop.
    /// </summary>
    void ClearHighlightResult()
    {
        if(WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }

        for (int i = 0; i < totalLine; ++i)
        {
            lineList[i].Reset();
        }

        HideAllRedDots();
    }

    /// <summary>
    /// Spawns a pooled diamond highlight at the tile's world position under MachineFront and plays
    /// the effect for index 0 to 2; ClearCurDiamondEffect returns these to the pool.
    /// </summary>
    void PlayDiamondEffect(int index, Vector3 worldPos)
    {
        GameObject diamondHighlight = GameObjectPoolManager.Spawn(DiamondHighlightPrfb, worldPos, Quaternion.identity);
        diamondHighlight.transform.SetParent(MachineFront);
        diamondHighlight.transform.localScale = Vector3.one;
        diamondHighlight.GetComponent<DiamondHighlight_QuickHit2>().PlayDiamondEffect(index);
        CurDiamondHighlights.Add(diamondHighlight);
    }
    void ClearCurDiamondEffect()
    {
        foreach (var diamond in CurDiamondHighlights)
        {
            GameObjectPoolManager.Destroy(diamond);
        }
        CurDiamondHighlights.Clear();
    }

    /// <summary>
    /// Maps a win multiple to a band: below 3, below 5, below 7, below 10, and 10 or more. A
    /// multiple of exactly 3.0 falls in WT_3X_5X.
    /// </summary>
    private WinType GetWinTypeBy(float winTimes)
    {
        WinType retType = WinType.WT_NOWIN;
        if (winTimes <= 0)
        {
            retType = WinType.WT_NOWIN;
        }
        else if (winTimes < 3)
        {
            retType = WinType.WT_LE_3X;
        }
        else if (winTimes < 5)
        {
            retType = WinType.WT_3X_5X;
        }
        else if (winTimes < 7)
        {
            retType = WinType.WT_5X_7X;
        }
        else if (winTimes < 10)
        {
            retType = WinType.WT_7X_10X;
        }
        else
        {
            retType = WinType.WT_10X_MORE;
        }

        return retType;
    }

    /// <summary>
    /// Plays the sounds, lights, coins and popup for a line win by its multiple of the cost, counts
    /// the running total into the win label, and returns how long that display lasts.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        // Double division keeps fractions; a 180,000 win at a 30,000 cost is 6.0, WT_5X_7X, which
        // gives 7 s of rolling sound, big win lights and falling coins.
        float winTimes = (float)((double)winNum / _curCost);

        WinType type = GetWinTypeBy(winTimes);
        int curRollingSoundIndex = 0;
        int RollingSoundTernator = 0;

        float sound_play_time = WinSoundPlayTime[(int)type];

        switch (type)
        {
            case WinType.WT_LE_3X:
                curRollingSoundIndex = (int)RollingSoundType.RST_ROLLING1;
                RollingSoundTernator = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                break;
            case WinType.WT_3X_5X:

                curRollingSoundIndex = (int)RollingSoundType.RST_ROLLING1;
                RollingSoundTernator = (int)RollingSoundType.RST_ROLLING1TERMINATOR;

                break;
            case WinType.WT_5X_7X:
                curRollingSoundIndex = (int)RollingSoundType.RST_ROLLING2;
                RollingSoundTernator = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                ShowLightEffect(BigWinLightEffectArray, true);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_7X_10X:
                curRollingSoundIndex = (int)RollingSoundType.RST_ROLLING2;
                RollingSoundTernator = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                ShowLightEffect(BigWinLightEffectArray, true);
                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_10X_MORE:
                curRollingSoundIndex = (int)RollingSoundType.RST_ROLLING3;
                RollingSoundTernator = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                ShowLightEffect(BigWinLightEffectArray, true);

                // The big win popup is skipped when a reward meter was hit, which has its own
                // display.
                if(_curHitJackpotIndex == -1)
                {
                    winPopupbox.SetActive(true);
                    NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, sound_play_time);
                }

                FallDownCoinEffect.StartToFall();
                break;
            case WinType.WT_NOWIN:
                //Never come here
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;

        }

        // Counts to the running total, so during free spins the label keeps the wins of earlier
        // spins.
        SetWin(CurWinNumber, sound_play_time);

        // Free spin music is lowered during the win sound; StopWinEffects restores it.
        AudioManager.Instance.SetSoundVolume(FreespinBackgroundClip, 0.5f);
        // The rolling clip plays for sound_play_time, then its terminator clip follows.
        PlaySoundWhileTime(RollingSoundClipArray[curRollingSoundIndex], sound_play_time, RollingSoundClipArray[RollingSoundTernator]);

        // Lets a Spin press skip the rest of the display.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

        if (quickHitNum >= 5)
        {
            ShowLightEffect(WhiteLightEffectArray, true);
        }


        //visual show
        return sound_play_time;
    }

    /// <summary>
    /// Restores free spin music volume and turns off both light sets.
    /// </summary>
    public void StopWinEffects()
    {
        AudioManager.Instance.SetSoundVolume(FreespinBackgroundClip, 1.0f);
        ShowLightEffect(WhiteLightEffectArray, false);
        ShowLightEffect(BigWinLightEffectArray, false);
    }

    /// <summary>
    /// Turns every animator in the array on or off, starting playback when turning on.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (var lightEffect in lightEffectArray)
        {
            lightEffect.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                lightEffect.Play();
            }
        }
    }

    /// <summary>
    /// Halts running count-ups on the win, bet and popup labels and hides the popup.
    /// </summary>
    private void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);

        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// Handles a spin press by phase: start a paid spin when idle, ask for a stop while rolling, or
    /// skip the win display while it shows.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState == SpinStateType.SST_IDLE)     //这个表示空闲中，我们需要发起Spin请求
        {

            // Cleared before sending, so InfiniteRoll waits for the new reply.
            bGetResult = false;

            // A bet equal to the player's chips is allowed.
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = 0.ToString();
                winPopupLabel.text = 0.ToString();
                // Shows the chips after the bet at once; the real balance comes from the reply in
                // ShowSpinResult.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, false, 2.0f);

                // The request goes out before the roll starts, and the roll loop waits for its
                // reply.
                DoRemoteSpin();

                StartRoll();        //开始滚动，这个在Spin原语中，所有继承这个基类的子类都是使用相同的操作. 即使是对eventbag的修改.

            }
            else
            {
                // Not enough chips: auto spin stops, the machine returns to idle and the
                // out-of-credit window opens.
                StopAutoSpin();
                GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();

            }

        }
        else if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            // A second press while rolling stops the wheels as soon as the reply is in and removes
            // the stagger in JudgeExpectWin.
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if(CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if(jackpotManager != null)
            {
                jackpotManager.CancelJackPotWinEffect();
            }

            if(_showWinEffectTimer != null)
            {
                if(_showWinEffectTimer.isDone == false)
                {
                    // Completing the timer runs its cleanup and the free spin check at once.
                    _showWinEffectTimer.CompleteRightNow();
                }
            }
        }
    }

    /// <summary>
    /// InfiniteRoll exits once bGetResult is also true; the spin button is disabled until the state
    /// changes it.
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
    /// Sends the spin request and, on reply, stores the result, places the tiles, sets bGetResult
    /// and classifies the whole win against the reply's cost.
    /// </summary>
    public void RunQuickHit()
    {
        SimpleJson.JsonObject payload = new SimpleJson.JsonObject();
        payload["slotId"] = SlotID;
        // Sent as 30 lines at an integer share of the bet; a bet of 75,000 gives 2,500 per line.
        payload["betPerLine"] = totalBet / 30;
        payload["betLines"] = 30;

        AnalyticsManager.LogSlotSpin(SlotID, totalBet);

        //这两个参数在服务器还没有响应的时候是需要置为原先的值.
        WinChips = 0;
        //Run remote request.
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, payload, (data) =>
        {
            // The reply's result holds the paid spin, the free spin list and totals; the raw data
            // is kept for ShowSpinResult.
            QuickHitMegaDiamondResponse quickHitResponse = JsonHelper.DeserializeObject<QuickHitMegaDiamondResponse>((JsonObject)data["result"]);
            spinResult = data;
            spinResponse = quickHitResponse;
            _curSpin = spinResponse.firstSpin;
            bWinProgressive = _curSpin.winProgressive;

            // Tiles are set before bGetResult, so the wheels stop on this result.
            SetResultMatrix(_curSpin.matrix);

            bGetResult = true;
            // Total of the whole reply, including free spins.
            WinChips = quickHitResponse.fchips;
            // The cost used by later win effects is the bet at reply time.
            _curCost = totalBet;

            // The type here uses the reply's cost, while ShowWinEffectsByWinNumber uses _curCost.
            float winTimes = (float)quickHitResponse.fchips / quickHitResponse.cost;

            CurWinType = GetWinTypeBy(winTimes);
            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }

            if (_curSpin.winProgressive )
            {
                bWinProgressive = true;
            }
            else
            {
                bWinProgressive = false;
            }
        }
        );
    }

    private void DoRemoteSpin()
    {

        RunQuickHit();

    }

    /// <summary>
    /// Plays the press sound, then handles the press by phase in Spin.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        //进来就检测是否应该播放声音.
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
        Spin();
    }

    //SpinButton PointDown
    public override void OnSpinButtonPressed()
    {
        ((ISlotMachineUI)GetCurState()).OnSpinButtonPressed();
        // Tracks the held button after the state handles the press.
        bSpinButtonPressed = true;
    }

    //SpinButton PointUp
    public override void OnSpinButtonReleased()
    {
        ((ISlotMachineUI)GetCurState()).OnSpinButtonReleased();
        // Clears the held button after the state handles the release.
        bSpinButtonPressed = false;
    }

    // Update is called once per frame
    private float _spinBGMTimeSinceLastSpin = 0f;
    /// <summary>
    /// Set in OnShowEffectEnd and cleared in StartRoll, so spin music stops after 10 s without a
    /// new spin.
    /// </summary>
    private bool _startToCheckSpinBGMStoped = false;
    void Update()
    {
        // Timed auto stop runs only in SST_ROLLING, so paid spins stop by themselves about 1 s
        // after the reply.
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                // With the reply in, the stop is asked for and the timer reset.
                if (bGetResult == true)
                {
                    StartToStopRolling();
                    fCurRollTime = 0;
                }
                else
                {
                    //如果超过该时间都没有返回结果，说明连接出现错误.
                    if (fCurRollTime > MaxWaitStopTime)
                    {
                        Debug.Log("Time out: no response");
                        // The timer restarts, so the error shows again every 30 s while the reply
                        // is still missing.
                        fCurRollTime = 0;
                        MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");

                    }
                }

            }
        }

        if(_startToCheckSpinBGMStoped)
        {
            _spinBGMTimeSinceLastSpin += Time.deltaTime;
            // Ten seconds after the last spin ends, the looping spin music stops.
            if(_spinBGMTimeSinceLastSpin > 10f)
            {
                AudioManager.Instance.StopSoundEffect(NormalSpinBG);
                _startToCheckSpinBGMStoped = false;
            }
        }

        // The current state and the jackpot items tick every frame.
        GetCurState().Update(Time.deltaTime);

        if(_jackpotItemMgr != null)
        {
            _jackpotItemMgr.Update(Time.deltaTime);
        }

        // Escape returns to the lobby only while idle.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }

        // T spawns a diamond highlight with effect index 1 on wheel 1's third tile.
        if(Input.GetKeyDown(KeyCode.T))
        {
            var tileItem = lineList[1].GetTileByIndex(2) as SlotTile_QuickHit2;
            PlayDiamondEffect(1, tileItem.transform.position);
        }
    }

}
