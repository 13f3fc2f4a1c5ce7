/*
 * Runs a three-reel slot machine: it builds the reels, asks the server for a spin result, rolls
 * the reels until that result arrives, then stops them in order and plays win effects sized by the
 * payout. Spin starts a spin from idle. The server reply fills spinResult and sets bGetResult, and
 * the reels keep rolling until that flag is set. Reel 0 then stops, and each reel's end callback
 * stops the next one. When the third reel stops, wins are scored, a bonus may run, and OnSpinEnd
 * hands control back to the current state-machine state. CurSpinState decides what a spin-button
 * press means at each stage.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJson;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.Global;

/// <summary>
/// Reel positions, result queues, win bands and the stop chain all index reels 0 to 2, so the
/// layout expects GameDefines.MaxLineNum to be three.
/// </summary>
public class TopDollar : SlotMachine
{
    //Effect data
    public ImageAnimator[] RedLightEffectArray;
    /// <summary>
    /// Switched on together with RedLightEffectArray or ColorfulLightEffectArray for every scored
    /// win, and off again in StopWinEffects.
    /// </summary>
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    /// <summary>
    /// Lights shown while reel 2 spins out its longer anticipation roll on a bonus, and hidden
    /// again before the bonus choice is shown.
    /// </summary>
    public ImageAnimator[] ExpectWinLightEffectArray3;

    //Gap data
    public float TileSepratorSpace = 0.05f;
    /// <summary>
    /// Horizontal gap added between reel columns in InitArena. TileSepratorSpace is not read in
    /// this class.
    /// </summary>
    public float LineSepratorSpace = 0.2f;

    //roll sound data
    public AudioClip[] BonusSoundClipArray;
    /// <summary>
    /// Played when a bonus is pending and reel 2 begins its long stop roll. It is stopped when the
    /// third reel's timer fires.
    /// </summary>
    public AudioClip ReelAnticipationSoundClip;
    /// <summary>
    /// Rings for the two seconds the bonus choice is shown on reel 2, just before BonusMgr.Init
    /// receives the bonus data.
    /// </summary>
    public AudioClip FeatureBellAC;

    /// <summary>
    /// Indexes into RollingSoundClipArray in start/terminator pairs. Each win band plays one
    /// looping clip for its duration and then the matching terminator clip.
    /// </summary>
    private enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM,
    }

    //Stop points 
    private float NormalAutoStopTime = 0.5f;
    /// <summary>
    /// Seconds the reels roll before Update starts stopping them once a result exists.
    /// MaxWaitStopTime is how long rolling may go on without a server reply before an error is
    /// shown.
    /// </summary>
    private float MaxWaitStopTime = 30.0f;

    /// <summary>
    /// Spin phases. Spin reads them to decide whether a press starts a spin, forces the reels to
    /// stop, or cuts the win display short. SST_SHOWRESULTROLLING and SST_SHOWEFFCTEND make Spin do
    /// nothing.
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
    /// Payout bands as a multiple of the spin cost, picked by GetWinTypeBy. WT_MAXNUM only sizes
    /// WinSoundPlayTime.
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

    [HideInInspector]
    public long WinChips = 150;

    /// <summary>
    /// Seconds of win display per WinType, filled in Start. The value also sets how long the win
    /// counter takes to count up.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    /// <summary>
    /// One wheel per reel, created in InitArena. Wheel Index equals its slot here, and OnWheelEnd
    /// relies on that.
    /// </summary>
    private SlotWheel_TopDollar[] lineList;
    [HideInInspector]
    public int totalLine;
    private int totalCell;

    [HideInInspector]
    public bool bGetResult = false;

    private bool bStopSpinWhenRoll = false;

    /// <summary>
    /// Set by the spin reply. When false, GetCurWinSoundPlayTime returns zero.
    /// </summary>
    private bool bWinGame = false;
    [HideInInspector]
    public bool bIsForceToStop = false;
    /// <summary>
    /// Per-reel stop flags for reels 0 to 2. Once a flag is set, later TryToStopWheel calls for
    /// that reel do nothing, and its InfiniteRoll loop can end. ResetWheels clears them each spin.
    /// </summary>
    private bool[] _wheelStop = new bool[3];
    [HideInInspector]
    public bool bIsShowResultEnd = true;

    public Coroutine DelayShowEffectCoroutine = null;
    private bool bWinProgressive = false;
    /// <summary>
    /// Non-null while the win highlight loop runs. HighlightResult uses it to avoid starting a
    /// second loop.
    /// </summary>
    private Coroutine WinLinesHighlightCoroutine = null;

    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    private SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    private float fCurRollTime = 0;
    /// <summary>
    /// Band of the whole spin payout, set when the reply arrives. It drives the big-win check in
    /// OnShowEffectEnd and the jackpot display time.
    /// </summary>
    private WinType CurWinType = WinType.WT_NOWIN;


    [HideInInspector]
    public JsonObject spinResultData;
    [HideInInspector]
    public TopDollarResponse spinResult;
    private long CurWinNumber;
    /// <summary>
    /// Timer for the current win display. Spin can complete it early, which runs its callback at
    /// once.
    /// </summary>
    private StarUtil.Timer _showWinEffectTimer;
    public SlotTile_TopDollar[] HighlightTile;
    public BonusManager BonusMgr;
    public GameObject CoinBurst;
    public ImageAnimator MegaWinAnimator;

    /// <summary>
    /// Sets up the player bar, states, game type, labels and reels. It shows either the tournament
    /// or the challenge panel, depending on the slot's economy setting. The bonus manager's finish
    /// callback is hooked here so that bonus winnings go through OnBonusOver.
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

        // Example: a payout of four times the cost falls in WT_3X_5X, so the counter runs for 3
        // seconds and the rolling sound loops for that long.
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0;
        WinSoundPlayTime[(int)WinType.WT_LE_3X] = 1;
        WinSoundPlayTime[(int)WinType.WT_3X_5X] = 3;
        WinSoundPlayTime[(int)WinType.WT_5X_7X] = 7;
        WinSoundPlayTime[(int)WinType.WT_7X_10X] = 10;
        WinSoundPlayTime[(int)WinType.WT_10X_MORE] = 21;

        // The challenge and tournament panels are exclusive. Only one is activated and initialised
        // for this slot ID.
        var config = EconomyController.Instance.GetSlotEconomy(SlotID);
        if (!config.enableChallenge)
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

        InitJackpotManager(totalBet);

        BonusMgr.OnBonusOver = OnBonusOver;
    }

    /// <summary>
    /// Sets the global game type from the slot ID. Globals then serves item IDs, blank IDs and
    /// result matrices for that type.
    /// </summary>
    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
    }
    /// <summary>
    /// Registers the five states under the names that GoToState and IsInState use elsewhere, then
    /// enters Idle.
    /// </summary>
    void InitStates()
    {
        AddState(new SlotMachineStateIdle<TopDollar>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<TopDollar>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<TopDollar>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<TopDollar>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<TopDollar>(this, "AutoRespin"));

        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Counts the win label up to val over time seconds instead of setting it at once.
    /// </summary>
    void SetWin(long val, float time = 2.0f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    public void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Called by the state machine on entering idle. It reopens Spin's idle branch and drops any
    /// stale show-effect coroutine reference.
    /// </summary>
    override public void InitIdle()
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
    /// Builds one wheel per reel under a fresh "BaseNNN" parent, fills it with tile instances,
    /// places the tiles, and wires the movement callbacks. It then loads the reel strips.
    /// </summary>
    void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lineList = new SlotWheel_TopDollar[totalLine];

        float cellWidth = cellItemPrefab.GetComponent<SlotTile_TopDollar>().ShapeWidth;
        float cellHeight = cellItemPrefab.GetComponent<SlotTile_TopDollar>().ShapeHeight;
        // Tiles are half a tile height apart, because odd cells hold blanks between the symbols.
        float cellSpaceHeight = cellHeight / 2;
        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);

        List<int> randomTypeList = new List<int>();
        for (int lineIdx = 0; lineIdx < totalLine; ++lineIdx)
        {
            GameObject baseGo = new GameObject();
            baseGo.name = "Base" + (lineIdx + 1).ToString("000");
            RectTransform baseGoTransform = baseGo.AddComponent<RectTransform>();
            baseGo.transform.SetParent(transform);
            baseGoTransform.localPosition = new Vector3(0, 0, 0);
            baseGo.transform.localScale = Vector3.one;


            GameObject lineGo = new GameObject();
            lineGo.transform.parent = baseGo.transform;
            lineGo.AddComponent<RectTransform>();
            SlotWheel_TopDollar lineContainer = lineGo.AddComponent<SlotWheel_TopDollar>();
            Transform lineContainerTransform = lineGo.transform;

            lineContainerTransform.SetParent(baseGo.transform);
            // Example with cellWidth 1, gap 0.2 and left edge -1.5: reels are centred at -1.0, 0.2
            // and 1.4.
            float posX = PanelLeftTop.localPosition.x + lineIdx * (cellWidth + LineSepratorSpace) + cellWidth / 2;
            float posY = cellHeight;
            lineContainerTransform.localPosition = new Vector3(posX, posY, 0);
            lineContainerTransform.localScale = Vector3.one;

            lineGo.name = "Line" + (lineIdx + 1).ToString("000");
            lineContainer.Items = new SlotTile_TopDollar[totalCell];
            //Cells
            for (int cellIdx = 0; cellIdx < totalCell; ++cellIdx)
            {
                GameObject cellItemGo = GameObject.Instantiate(cellItemPrefab);
                cellItemGo.name = "Tile" + (cellIdx + 1).ToString("000");
                Transform cellItemTransform = cellItemGo.transform;
                SlotTile_TopDollar cellItem = cellItemGo.GetComponent<SlotTile_TopDollar>();
                // Even cells get a symbol and odd cells a blank. Reels 0 and 2 draw through the
                // shared randomTypeList, reel 1 uses a plain random type, and Unity's integer
                // Random.Range excludes MaxCellTypeNum - 1.
                if (cellIdx % 2 == 0)
                {
                    if (lineIdx == 0 || lineIdx == 2)
                    {
                        cellItem.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, randomTypeList));

                    }
                    else
                    {
                        cellItem.SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                    }
                }
                else
                {
                    cellItem.SetTileType(Globals.Instance.GetCurBlankItemId());
                }

                lineContainer.Items[cellIdx] = cellItem;
                cellItem.idx = cellIdx;

                cellItemTransform.SetParent(lineContainerTransform);
                // Cell 0 sits half a spacing above the reel centre, cell 1 at the centre, and cell
                // 2 half a spacing below, and so on downwards.
                cellItemTransform.localPosition = Vector3.down * (cellIdx * cellSpaceHeight - cellSpaceHeight);
                cellItemTransform.localScale = Vector3.one;
                cellItemTransform.localRotation = Quaternion.identity;
                // Every tile reports the end of its move to its wheel, and the wheel reports to
                // OnWheelEnd. This callback chain drives the reel stop order.
                cellItem.OnTileMoveEnd = lineContainer.OnLastTileMoveEnd;
            }

            lineContainer.Index = lineIdx;
            lineList[lineIdx] = lineContainer;
            lineContainer.OnWheelMoveEnd = OnWheelEnd;
            lineContainer.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }

        InitWheelData();
    }

    /// <summary>
    /// Fills each wheel's endless strip from the TopDollar reel config, turning item names into
    /// IDs. Strip i goes to reel i, so the config must not list more strips than there are reels.
    /// </summary>
    private void InitWheelData()
    {
        TextAsset jsonText = Resources.Load("Configs/Slots/TopDollar") as TextAsset;
        SlotWheelData wheelData = JsonHelper.DeserializeObject<SlotWheelData>(jsonText.text);
        for (var i = 0; i < wheelData.wheelData.Count; ++i)
        {
            var wheelItemSet = wheelData.wheelData[i];
            var wheel = lineList[i];
            wheel.InfiniteCircleQueue.ShowItemsNum = GameDefines.MaxShowCellsPerLine;
            for (var j = 0; j < wheelItemSet.Count; ++j)
            {
                wheel.InfiniteCircleQueue.AddItem(Globals.Instance.GetItemIdByName(wheelItemSet[j]));
            }
            wheel.SetDefault();
        }
    }
    /// <summary>
    /// Clears sounds, highlight overlays, lights, counters and falling coins before a new spin.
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
        foreach (var wheel in lineList)
        {
            wheel.Reset();
        }

        for (var i = 0; i < _wheelStop.Length; ++i)
        {
            _wheelStop[i] = false;
        }
    }

    /// <summary>
    /// Resets the display and the reels, then starts one endless roll per reel. The win totals are
    /// zeroed here, so CurWinNumber only holds this spin's wins and any bonus wins. Bet and home
    /// buttons stay off until OnShowEffectEnd.
    /// </summary>
    private void StartRoll()
    {
        winLabel.text = "" + 0;
        winPopupLabel.text = "" + 0;
        StopAllEffect();
        ResetWheels();

        for (int lineId = 0; lineId < GameDefines.MaxLineNum; ++lineId)
        {
            StartCoroutine(InfiniteRoll(lineId, GameDefines.RepeatTime));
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

        // The end callbacks are reassigned every spin so that each wheel ends in OnWheelEnd.
        for (var i = 0; i < totalLine; ++i)
        {
            lineList[i].OnWheelMoveEnd = OnWheelEnd;
        }
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a spin reply from a local config file and loads it onto the reels like a server reply.
    /// It does not set bGetResult or the win fields.
    /// </summary>
    private void FakeData()
    {
        StreamReader sr = FileManager.OpenReadFileInEditor("Configs/TopDollar.json");
        spinResult = JsonHelper.DeserializeObject<TopDollarResponse>(sr.ReadToEnd());
        SetResultMatrix(spinResult.matrix);
        SetWheelResult(Globals.Instance.ResultMatrix);
    }
    /// <summary>
    /// Builds each reel's landing sequence: one random symbol on top, then that reel's result
    /// column, then random symbols up to MaxCellsPerLine. Example with 5 cells and 3 result cells:
    /// 1 + 3 + 1 items.
    /// </summary>
    private void SetWheelResult(int[,] resultMatrix)
    {
        var showExtraItemNum = 1;
        for (int lineId = 0; lineId < GameDefines.MaxLineNum; ++lineId)
        {

            var wheel = lineList[lineId];
            wheel.ResultCircleQueue.Clear();
            for (var i = 0; i < showExtraItemNum; ++i)
            {
                var t = Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, null);
                wheel.ResultCircleQueue.AddItem(t);
            }

            for (var i = 0; i < GameDefines.ResultCellNumPerLine; ++i)
            {
                var itemId = resultMatrix[lineId, i];
                wheel.ResultCircleQueue.AddItem(itemId);
            }

            for (var i = GameDefines.ResultCellNumPerLine + showExtraItemNum; i < GameDefines.MaxCellsPerLine; ++i)
            {
                var t = Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, null);
                wheel.ResultCircleQueue.AddItem(t);
            }
        }
    }
    /// <summary>
    /// Both helpers convert a string matrix with GetMatrixFrom and store it in Globals. Nothing in
    /// this class calls them.
    /// </summary>
    private void SetRespinResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetRespinResultMatrix(GetMatrixFrom(inMatrix));
    }

    private void SetSlidingResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetSlidingResultMatrix(GetMatrixFrom(inMatrix));
    }

    /// <summary>
    /// Steps the reel every fTime seconds. The do-while runs at least once, and it ends only after
    /// the result exists and this reel is marked as stopping.
    /// </summary>
    private IEnumerator InfiniteRoll(int index, float fTime)
    {
        do
        {
            lineList[index].StartRollCell();
            yield return new WaitForSeconds(fTime);
        }
        while (bGetResult == false || _wheelStop[index] == false);
    }

    /// <summary>
    /// Plays the stop click when the wheel reports one move left.
    /// </summary>
    private void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.PlaySoundEffect(StopSoundClip);
        }
    }

    /// <summary>
    /// Does nothing until the server result is in or if this reel is already stopping. Otherwise it
    /// marks the reel, which ends its InfiniteRoll loop, and rolls count more steps onto the
    /// result.
    /// </summary>
    private void TryToStopWheel(int wheelIdx, int count = 7, float repeatTime = 0.032f)
    {
        if (bGetResult == false || _wheelStop[wheelIdx]) return;

        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        _wheelStop[wheelIdx] = true;
        StartCoroutine(lineList[wheelIdx].RollWheel(count, repeatTime, GameDefines.TheLastMoveTime));
    }

    /// <summary>
    /// Stop chain: reel 0 ending stops reel 1, reel 1 ending stops reel 2, and reel 2 ending scores
    /// the spin. A stop already started by StartToStopRolling makes the chained call a no-op.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        switch ((wheel as SlotWheel_TopDollar).Index)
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
        TryToStopWheel(1, 7, 0.032f);
    }

    /// <summary>
    /// With a bonus, reel 2 rolls 100 steps at a third of the normal step time. This gives a long
    /// fast anticipation spin with its own sound and lights.
    /// </summary>
    private void OnExpectWinWheelTwoEnd()
    {
        var repeatCount = GameDefines.MaxCellsPerLine;
        var repeatTime = GameDefines.RepeatTime;
        if (HasBonus())
        {
            StopSpinSound();
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip);
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            repeatCount = 100;
            repeatTime = GameDefines.RepeatTime / 3f;
        }
        TryToStopWheel(2, repeatCount, repeatTime);
    }

    /// <summary>
    /// True only once a reply has arrived and it carries at least one bonus entry.
    /// </summary>
    private bool HasBonus()
    {
        if (!bGetResult || spinResult == null)
        {
            return false;
        }
        if (spinResult.bonus != null && spinResult.bonus.Count > 0)
        {
            return true;
        }
        return false;
    }

    public float GetCurWinSoundPlayTime()
    {
        if (bWinGame)
        {
            return WinSoundPlayTime[(int)CurWinType];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Runs when the third reel lands. Any win is highlighted, added to CurWinNumber and displayed.
    /// After the display time, or at once when there is no win, either the bonus starts or the spin
    /// ends.
    /// </summary>
    private void OnExpectWinWheelThreeEnd()
    {
        StopSpinSound();
        float time = 0;
        if (spinResult.wins.Count > 0)
        {
            HighlightResult();
            CurWinNumber += spinResult.fchips;
            time = ShowWinEffectsByWinNumber(spinResult.fchips);
        }

        // Spin can complete this timer early. The callback then runs at once and cuts the win
        // display short.
        _showWinEffectTimer = StarUtil.Timer.Register(time, () =>
        {
            ShowBigWinEffect(false);
            StopWinEffects();
            StopTextEffect();
            StopAllDelaySound();

            if (HasBonus())
            {
                ClearHighlightResult();
                AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
                ShowLightEffect(ExpectWinLightEffectArray3, false);
                var wheel = lineList[2];
                var showTime = 2.0f;


                AudioManager.Instance.PlaySoundEffect(FeatureBellAC);
                // Shows the bonus choice on reel 2's middle row for two seconds. BonusMgr starts
                // only after that delay, and it reports back through OnBonusOver.
                wheel.ShowChoice(GameDefines.WheelMiddleLineIndex, showTime, (int)showTime);
                StartDelayAction(showTime, () =>
                {
                    AudioManager.Instance.StopSoundEffect(FeatureBellAC);
                    BonusMgr.Init(spinResult.bonus);
                });
            }
            else
            {
                OnSpinEnd();
            }
        });
    }

    /// <summary>
    /// Asks the server to credit chips. The user record is refreshed only from the reply's "user"
    /// field.
    /// </summary>
    private void RemoteAddChips(long chips)
    {
        JsonObject jsonData = new JsonObject();
        jsonData["awardChips"] = chips;
        PomeloConnector.Instance.Execute(AppClient.SlotAddChipsRoute, jsonData,
           (data) =>
           {
               Debug.Log("Add awardChips succeed");
               var user = JsonHelper.DeserializeObject<User>(
               (JsonObject)data["user"]);
               Debug.LogError("after add:" + user.player.chips);
               UserController.Instance.UpdateUser(user);
           });
    }

    /// <summary>
    /// Runs when the bonus finishes. Bonus chips are added to this spin's total and credited on the
    /// server. They are then displayed with the same timed effects as a line win before the spin
    /// ends.
    /// </summary>
    private void OnBonusOver(long winChips)
    {
        CurWinNumber += winChips;
        RemoteAddChips(winChips);
        var winSoundPlayTime = 0f;
        winSoundPlayTime = ShowWinEffectsByWinNumber(winChips);

        _showWinEffectTimer = StarUtil.Timer.Register(winSoundPlayTime, () =>
        {
            ShowBigWinEffect(false);
            StopWinEffects();
            StopTextEffect();
            StopAllDelaySound();
            OnSpinEnd();
        });
    }

    private void ShowBigWinEffect(bool show)
    {
        if (show)
        {
            MegaWinAnimator.gameObject.SetActive(true);
            MegaWinAnimator.Play();
            CoinBurst.gameObject.SetActive(true);
        }
        else
        {
            MegaWinAnimator.gameObject.SetActive(false);
            CoinBurst.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Commits the spin total to WinChips and refreshes the result display. After a short pause it
    /// ends the effect phase. Example: a win during AutoSpin waits 0.5 + 0.5 = 1.0 s, and a loss
    /// outside AutoSpin waits 0 s.
    /// </summary>
    private void OnSpinEnd()
    {
        WinChips = CurWinNumber;

        var showResultCostTime = 0f;
        var showEffectCostTime = 0f;
        if (WinChips > 0)
        {
            showResultCostTime = 0.5f;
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
        StopSpinSound();
        ShowSpinResult(showResultCostTime);
        Debug.Log("End of ShowSpin Result");

        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(showEffectCostTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Re-enables the controls and marks the effect phase over, then tells the current state the
    /// spin ended. That state decides whether to go idle, respin or auto-spin again.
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

        // A 10x-or-more win may open the big win wheel. Unity's integer Random.Range returns 0 to
        // 99, so a chance of 10 passes on rolls 0 to 10. Otherwise the rating prompt may open.
        // Either one stops auto spin first.
        if (CurWinType == WinType.WT_10X_MORE)
        {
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
    /// Applies the stored spin reply: the chip text animation after 0.5 s when chips were won, the
    /// challenge progress when enabled, and the level bar and level-up window.
    /// </summary>
    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            var result = JsonHelper.DeserializeObject<DDSpinResult>(
                           (JsonObject)spinResultData["result"]);
            var user = JsonHelper.DeserializeObject<User>(
                           (JsonObject)spinResultData["user"]);
            var bonus = JsonHelper.DeserializeObject<LevelUpBonus>(
                           (JsonObject)spinResultData["expAndLevelAndBonus"]);

            if (WinChips > 0)
            {
                if (updateUserChips == true)
                {
                    StartCoroutine(DelayAction(0.5f, () =>
                    {
                        PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                    }));
                }
            }

            var config = EconomyController.Instance.GetSlotEconomy(SlotID);
            if (config.enableChallenge)
            {
                var challengeResult = JsonHelper.DeserializeObject<ChallengeResult>(
                   (JsonObject)spinResultData["challenge"]);
                challengeManager.UpdateChallenge(challengeResult);
            }

            // When the spin has a bonus, the user record is not taken from the spin reply.
            // RemoteAddChips refreshes it after the bonus is credited.
            if (!HasBonus()) UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(bonus);
        }
    }

    private void HighlightResult()
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    /// <summary>
    /// Copies each reel's middle tile onto an overlay tile at the same position. It then pulses all
    /// overlays every 1.1 s until ClearHighlightResult stops the coroutine.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        float showPerItemTime = 1f;
        for (int lineIdx = 0; lineIdx < GameDefines.MaxLineNum; ++lineIdx)
        {
            SlotTile_TopDollar tileInCenter = lineList[lineIdx].GetTileByIndex(GameDefines.WheelMiddleLineIndex) as SlotTile_TopDollar;
            HighlightTile[lineIdx].SetTileType(tileInCenter.GetTileType());
            HighlightTile[lineIdx].transform.position = tileInCenter.transform.position;
            HighlightTile[lineIdx].gameObject.SetActive(true);
        }

        while (true)
        {

            for (int lineidx = 0; lineidx < GameDefines.MaxLineNum; ++lineidx)
            {
                HighlightTile[lineidx].ShowChoice(showPerItemTime, 1);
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
    /// Upper bounds are exclusive, so exactly 3x lands in WT_3X_5X and exactly 10x in WT_10X_MORE.
    /// NaN fails every comparison and ends up as WT_10X_MORE.
    /// </summary>
    WinType GetWinTypeBy(float winTimes)
    {
        WinType retType;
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
    /// Picks the effects for winNum from its ratio to the spin cost. The counter animates to the
    /// running total CurWinNumber, not to winNum. Example: 400 chips on a cost of 100 is 4x, giving
    /// red lights, rolling sound 1 and 3 seconds. The return value is the time the caller waits
    /// before tearing the effects down.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        // With a cost of zero the ratio is infinite or NaN, and both map to WT_10X_MORE.
        float realWinTimes = (float)((double)winNum / (double)spinResult.cost);
        var winType = GetWinTypeBy(realWinTimes);
        var startSoundType = 0;
        var endSoundType = 0;
        var deltaCostedTime = WinSoundPlayTime[(int)winType];

        switch (winType)
        {
            case WinType.WT_LE_3X:
            case WinType.WT_3X_5X:
                {
                    startSoundType = (int)RollingSoundType.RST_ROLLING1;
                    endSoundType = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                    ShowLightEffect(RedLightEffectArray, true);
                    break;
                }
            case WinType.WT_5X_7X:
            case WinType.WT_7X_10X:
                {
                    startSoundType = (int)RollingSoundType.RST_ROLLING2;
                    endSoundType = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                    winPopupbox.SetActive(true);
                    NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, deltaCostedTime);
                    FallDownCoinEffect.StartToFall();
                    ShowLightEffect(ColorfulLightEffectArray, true);
                    break;
                }
            case WinType.WT_10X_MORE:
                {
                    startSoundType = (int)RollingSoundType.RST_ROLLING3;
                    endSoundType = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                    winPopupbox.SetActive(true);
                    NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, deltaCostedTime);
                    FallDownCoinEffect.StartToFall();
                    ShowLightEffect(ColorfulLightEffectArray, true);
                    ShowBigWinEffect(true);
                    break;
                }
            case WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        // On a progressive win the jackpot display replaces the popup. It uses CurWinType, the
        // band of the whole spin, for its duration.
        if (bWinProgressive && jackpotManager != null)
        {
            winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(CurWinNumber, WinSoundPlayTime[(int)CurWinType]);
        }
        ShowLightEffect(MachineLightEffectArray, true);

        SetWin(CurWinNumber, deltaCostedTime);
        PlaySoundWhileTime(RollingSoundClipArray[startSoundType], deltaCostedTime, RollingSoundClipArray[endSoundType]);

        // Keeps Spin in the branch that can cut this display short.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

        return deltaCostedTime;
    }

    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// Enabling starts each animator. Disabling only hides it.
    /// </summary>
    void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        var count = lightEffectArray.Length;
        for (var i = 0; i < count; ++i)
        {
            lightEffectArray[i].gameObject.SetActive(bEnable);
            if (bEnable)
            {
                lightEffectArray[i].Play();
            }
        }
    }

    /// <summary>
    /// Stops every running count-up so that a later SetWin or SetTextCountTo starts cleanly, and
    /// hides the popup.
    /// </summary>
    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);
        winPopupbox.SetActive(false);
    }
    /// <summary>
    /// What a press does depends on the phase. From idle it shows the chips minus the bet, requests
    /// a spin and starts rolling. While rolling it forces the reels to stop. While showing a win it
    /// completes the win timer and cancels the jackpot display. Without enough chips it stops auto
    /// spin and opens the out-of-credit window.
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
    /// A forced stop tries all reels at once, unless a bonus is pending. Then only reel 0 is
    /// stopped so that the chained anticipation on reel 2 still plays. A normal stop staggers the
    /// reels at 0, 0.3 and 0.6 s, and any reel the chain has already stopped is skipped.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;

        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);

        if (bIsForceToStop)
        {
            if (HasBonus())
            {
                TryToStopWheel(0);
                return;
            }
            for (int i = 0; i < GameDefines.MaxLineNum; ++i)
            {
                TryToStopWheel(i);
            }
            return;
        }

        if (HasBonus())
        {
            TryToStopWheel(0);
            return;
        }

        TryToStopWheel(0);
        StartCoroutine(DelayAction(0.3f, () =>
        {
            TryToStopWheel(1);
        }));

        StartCoroutine(DelayAction(0.6f, () =>
        {
            TryToStopWheel(2);
        }));

    }
    /// <summary>
    /// Sends the spin request with the whole bet as betPerLine over one line. The reply sets the
    /// result matrix and bGetResult, which unblocks the reels, and it fixes the win band and
    /// progressive flag for this spin.
    /// </summary>
    public void RunTopDollar()
    {
        JsonObject jsonData = new JsonObject();
        jsonData["slotId"] = SlotID;
        jsonData["betPerLine"] = totalBet;
        jsonData["betLines"] = 1;

        var config = EconomyController.Instance.GetSlotEconomy(SlotID);
        if (config.enableChallenge)
        {
            jsonData["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, totalBet);
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, jsonData,
            (data) =>
            {
                WinChips = 0;
                spinResultData = data;
                spinResult = JsonHelper.DeserializeObject<TopDollarResponse>(
                    (JsonObject)data["result"]);

                SetResultMatrix(spinResult.matrix);

                bGetResult = true;
                SetWheelResult(Globals.Instance.ResultMatrix);

                // Float ratio of total payout to cost. Example: 250 on 100 is 2.5, which is
                // WT_LE_3X and counts as a win.
                var gainRatio = (float)spinResult.fchips / (float)spinResult.cost;
                CurWinType = GetWinTypeBy(gainRatio);

                if (CurWinType != WinType.WT_NOWIN)
                {
                    bWinGame = true;
                }
                else
                {
                    bWinGame = false;
                }

                if (spinResult.winProgressive == true)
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
        RunTopDollar();
    }

    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);
        Spin();
    }

    /// <summary>
    /// Forwards the press to the current state, which decides whether to call DoSpin.
    /// bSpinButtonPressed records that the button is held until OnSpinButtonReleased clears it.
    /// </summary>
    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + GetCurState());
        (GetCurState() as ISlotMachineUI).OnSpinButtonPressed();
        bSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + GetCurState());
        (GetCurState() as ISlotMachineUI).OnSpinButtonReleased();
        bSpinButtonPressed = false;
    }

    /// <summary>
    /// While rolling, it starts stopping the reels once 0.5 s have passed and a result is in.
    /// Without a reply it shows a connection error at 30 s and resets the timer, so the error
    /// repeats every 30 s. The current state is updated every frame.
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

        // Escape returns to the lobby only from idle, so a spin in progress is never abandoned
        // this way.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }

        // The T and G keys roll reel 1 forward by four steps or reel 2 back by four steps.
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
