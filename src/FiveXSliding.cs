/*
 * Drives a three-wheel slot machine with symbol nudging and respins, built on the SlotMachine base
 * class. A spin request goes to the server through PomeloConnector while InfiniteRoll keeps every
 * wheel stepping. Once the response has set bGetResult and a stop has been requested,
 * JudgeExpectWin staggers the final roll lengths, and each wheel's end callback moves the sequence
 * on. After the third wheel lands, CheckSliding may nudge wheels from originMatrix to matrix, and
 * win effects run for a time set by the win multiple. CheckRespin then either chains the respins,
 * which move wheels 0 and 2 only, or ends the spin. CurSpinState, bGetResult, bStopSpinWhenRoll
 * and the wheel callbacks are shared state that Spin, Update and the coroutines all read and
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Model;
using SimpleJson;
using Assets.Casino.Scripts;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.PomeloClient;
using Assets.Casino.Scripts.Global;

/// <summary>
/// Expects GameDefines.MaxLineNum to be at most three, since JudgeExpectWin,
/// beginExpectionRespinWheel and CheckSliding use fixed three-element arrays indexed by wheel.
/// </summary>
public class FiveXSliding : SlotMachine
{
    #region Changeable references and parameters
    [Header("Effect Prefabs")]
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    /// <summary>
    /// Horizontal gap between adjacent wheels in InitArena; each wheel is offset by this gap plus
    /// one shape width.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    public ImageAnimator[] ExpectWinLightEffectArray2;
    public ImageAnimator[] ExpectWinLightEffectArray3;
    /// <summary>
    /// Indexed by wheel: element 0 plays while wheel 0 respins and element 2 plays while wheel 2
    /// respins.
    /// </summary>
    public ImageAnimator[] RespinExpectEffect;
    #endregion

    #region Save instance of slot wheels
    /// <summary>
    /// InitArena fills this with each wheel's transform, replacing any array set in the Inspector;
    /// lineList holds the matching wheel components in the same order.
    /// </summary>
    public Transform[] lines;
    SlotWheel_FiveXSliding[] lineList;
    [HideInInspector()]
    public int totalLine;
    int totalCell;
    [HideInInspector()]
    public bool bGetResult = false;
    /// <summary>
    /// Stop request set by StartToStopRolling, either from Update after the auto-stop time or from
    /// a second Spin press; it is cleared in OnShowEffectEnd.
    /// </summary>
    bool bStopSpinWhenRoll = false;
    public HighLightSlotTile[] HighLightItems;
    public GameObject HighLightMask;
    bool bWinGame = false;
    [HideInInspector()]
    public bool bIsForceToStop = false;
    Coroutine RollCoroutine = null;
    public float TileSepratorSpace = 0.0f;
    /// <summary>
    /// Per-wheel exit flag for InfiniteRollWheel; during a respin, wheel 2 keeps stepping until its
    /// entry turns true.
    /// </summary>
    bool[] beginExpectionRespinWheel = new bool[3];
    #endregion

    #region Show Result
    [HideInInspector()]
    public bool bIsShowResultEnd = true;
    public Coroutine DelayShowEffectCoroutine = null;
    [HideInInspector()]
    public bool bNeedWheelTwoExpectWin = false;
    [HideInInspector()]
    public bool bNeedWheelThreeExpectWin = false;
    [HideInInspector()]
    public bool bNeedPlayBonus2 = false;
    [HideInInspector()]
    public bool bNeedPlayBonus3 = false;
    #endregion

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

    public AudioClip[] BonusSoundClipArray;

    /// <summary>
    /// Seconds of rolling, counted in Update, before the wheels are told to stop if the result has
    /// arrived.
    /// </summary>
    float NormalAutoStopTime = 1.0f;

    /// <summary>
    /// Seconds of rolling without a result before Update shows a connection error; the count then
    /// restarts, so the error repeats at this interval while the response is still missing.
    /// </summary>
    float MaxWaitStopTime = 30.0f;

    public AudioClip ReelAnticipationSoundClip;
    public AudioClip RespinAnticipationSoundClipBegin;
    public AudioClip RespinAnticipationSoundClipEnd;
    Coroutine WinHighlightCoroutine;
    Coroutine WinLinesHighlightCoroutine;
    [HideInInspector()]
    public bool[] ResultHaveBlank;
    public AudioClip RespinFeatureBell;
    public AudioClip NudgeSoundClip;

    /// <summary>
    /// Indexes into RollingSoundClipArray in pairs; ShowWinEffectsByWinNumber picks one pair per
    /// win tier and passes both clips to PlaySoundWhileTime.
    /// </summary>
    enum RollingSoundType
    {
        RST_ROLLING1 = 0,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM
    }
    const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    /// <summary>
    /// Phase of the current spin as seen by Spin and Update. SST_IDLE allows a new spin,
    /// SST_ROLLING accepts a forced stop and drives the auto-stop timer, and SST_BEGINSHOWEFFECT
    /// lets a spin press skip the win display. SST_SHOWRESULTROLLING is set while the final roll
    /// runs, and SST_SHOWEFFCTEND after the effects end.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    }
    private SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    float fCurRollTime = 0.0f;
    /// <summary>
    /// Win tiers by multiple of the spin cost; the order matches WinSoundPlayTime, which Start
    /// fills with one display time per tier.
    /// </summary>
    enum WinType
    {
        WT_NOWIN = 0,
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
    float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    WinType CurWinType = WinType.WT_NOWIN;
    [HideInInspector()]
    public JsonObject spinResultData;
    [HideInInspector()]
    public FiveXSlidingResponse spinResult;
    /// <summary>
    /// Reset to 0 and then set to fchips on each response; ShowSpinResult schedules the chip text
    /// update only when this is positive.
    /// </summary>
    [HideInInspector()]
    public long WinChips = 150;
    List<Assets.Casino.Scripts.Model.Win> CurWins;
    /// <summary>
    /// Running total of chips won this spin, the first spin plus each respin; it is reset in
    /// StartRoll and shown in the win label.
    /// </summary>
    long CurWinNumber = 0;
    /// <summary>
    /// Respin list taken from the first spin of the latest response; an empty list sends
    /// CheckRespin straight to OnSpinEnd.
    /// </summary>
    List<FiveXSlidingSpin> curRespins;
    bool isInRespin = false;
    /// <summary>
    /// Position in curRespins of the respin being played; reset in StartRoll and advanced by
    /// OnOnceRespinEnd.
    /// </summary>
    int _curRespinIndex = 0;
    /// <summary>
    /// Timer that ends the current win display; Spin completes it early when pressed during
    /// SST_BEGINSHOWEFFECT.
    /// </summary>
    StarUtil.Timer _showWinEffectTimer;
    /// <summary>
    /// True when the current spin carries an originMatrix: the wheels land on that first, and
    /// CheckSliding then nudges them toward matrix.
    /// </summary>
    bool _bNeedSliding = false;
    /// <summary>
    /// The spin being resolved, either the first spin or the current respin; CheckSliding reads its
    /// matrix.
    /// </summary>
    FiveXSlidingSpin _curSpin = null;

    #region Implementation of the classic slot machine

    /// <summary>
    /// Order matters here: the states exist before anything can query them, ResultHaveBlank is
    /// allocated before a response can clear it, and InitArena builds the wheels that StartRoll and
    /// the wheel callbacks index into.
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
        // One display time in seconds per WinType, indexed by the enum's value; for example, a 7x
        // win is WT_6X_9X and shows for 10 seconds.
        WinSoundPlayTime[0] = 0.0f;
        WinSoundPlayTime[1] = 1.0f;
        WinSoundPlayTime[2] = 1.0f;
        WinSoundPlayTime[3] = 4.0f;
        WinSoundPlayTime[4] = 5.0f;
        WinSoundPlayTime[5] = 8.0f;
        WinSoundPlayTime[6] = 10.0f;
        WinSoundPlayTime[7] = 12.0f;
        WinSoundPlayTime[8] = 15.0f;
        WinSoundPlayTime[9] = 21.0f;

        tournamentManager.InitTournament(this.SlotID, totalBet);
        tournamentManager.UpdateBet(totalBet);
    }

    void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    void InitStates()
    {
        // Registers five states under the names that GoToState and IsInState use, then enters
        // Idle.
        AddState(new SlotMachineStateIdle<FiveXSliding>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<FiveXSliding>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<FiveXSliding>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<FiveXSliding>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<FiveXSliding>(this, "AutoRespin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Animates the win label toward val over time seconds through NumberCounter.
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
    /// Resets the spin phase so Spin accepts a new spin; it drops the reference to the
    /// delayed-effect coroutine without stopping it.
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
        // Builds each wheel at runtime: a Base holder parented to the machine, a Line child
        // carrying a SlotWheel_FiveXSliding, and totalCell tiles cloned from cellItemPrefab.
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lines = new Transform[totalLine];
        lineList = new SlotWheel_FiveXSliding[totalLine];
        float fShapeWidth = cellItemPrefab.GetComponent<SlotTile_FiveXSliding>().ShapeWidth;
        float fShapeHeight = cellItemPrefab.GetComponent<SlotTile_FiveXSliding>().ShapeHeight;
        float fHalfShapeHeight = fShapeHeight / 2.0f;
        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);
        List<int> excectCellTypeDic = new List<int>();
        excectCellTypeDic.Add((int)GameDefines.CellType.Mike);
        for (int i = 0; i < totalLine; i++)
        {
            GameObject lineBase = new GameObject();
            lineBase.name = "Base" + (i + 1).ToString("000");
            RectTransform rtLineBase = lineBase.AddComponent<RectTransform>();
            lineBase.transform.SetParent(this.transform);
            lineBase.transform.localScale = Vector3.one;
            //-----Create one line
            GameObject line = new GameObject();
            line.transform.parent = lineBase.transform;
            RectTransform rtLine = line.AddComponent<RectTransform>();
            SlotWheel_FiveXSliding wheel = line.AddComponent<SlotWheel_FiveXSliding>();
            Transform element = line.transform;
            lines[i] = element;
            element.SetParent(lineBase.transform);
            rtLineBase.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Wheels are laid left to right from PanelLeftTop, with the half width centring each
            // one on its column; for example, with a shape width of 100 and spacing 0.2, wheel 2
            // sits at left + 200.4 + 50.
            float fLocX = PanelLeftTop.localPosition.x + (LineSepratorSpace + fShapeWidth) * i + fShapeWidth / 2;
            float fLocY = fShapeHeight;
            element.localPosition = new Vector3(fLocX, fLocY, 0);
            element.localScale = Vector3.one;
            //========Create items in the line
            line.name = "Line" + (i + 1).ToString("000");
            wheel.Items = new SlotTile_FiveXSliding[totalCell];
            for (int j = 0; j < totalCell; j++)
            {
                GameObject tilebase = Instantiate(cellItemPrefab);
                tilebase.name = "Tile" + (j + 1).ToString("000");
                Transform cellTransform = tilebase.transform;
                SlotTile_FiveXSliding Tile = tilebase.GetComponent<SlotTile_FiveXSliding>();
                if (0 == j % 2)                   //All even cell are tiles , others are blank cells
                {

                    // Wheels 0 and 2 pass a list holding the Mike type to
                    // Globals.Instance.GetRandomTypeId. Wheel 1 uses Random.Range(int, int), whose
                    // upper bound is exclusive, giving ids 0 to MaxCellTypeNum - 2.
                    if (0 == i || 2 == i)
                    {
                        Tile.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, excectCellTypeDic));
                    }
                    else
                    {
                        Tile.SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                    }
                }
                else
                {
                    Tile.SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                wheel.Items[j] = Tile;
                Tile.idx = j;
                cellTransform.SetParent(element);
                // Cells sit half a shape height apart because symbols and blanks alternate; tile 0
                // is at +h/2, tile 1 at 0 and tile 2 at -h/2 relative to the line.
                cellTransform.localPosition = Vector3.down * (j * fHalfShapeHeight - fHalfShapeHeight);
                cellTransform.localScale = Vector3.one;
                cellTransform.localRotation = Quaternion.identity;
                // Each tile reports the end of its move to the wheel, which in turn raises
                // OnWheelMoveEnd; that callback is swapped during respins and restored in
                // StartRoll.
                Tile.OnTileMoveEnd = wheel.OnLastTileMoveEnd;
            }
            wheel.Index = i;
            lineList[i] = wheel;
            wheel.OnWheelMoveEnd = OnWheelEnd;
            wheel.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
    }

    /// <summary>
    /// Clears the visual and audio effects of a previous spin; it is called at the start of each
    /// spin and of each respin.
    /// </summary>
    public void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopWinEffects();
        StopTextEffect();
        FallDownCoinEffect.StopToFall(); 
    }

    void ResetWheels()
    {
        foreach (Transform wheelTrans in lines)
        {
            wheelTrans.GetComponent<SlotWheel_FiveXSliding>().Reset();
        }
    }

    /// <summary>
    /// Begins a fresh spin once the request has been sent. The per-spin flags and CurWinNumber are
    /// reset here, and the wheel end callbacks are reassigned because StartRespin replaces those of
    /// wheels 0 and 2.
    /// </summary>
    void StartRoll()
    {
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
        CurWinNumber = 0;
        _curRespinIndex = 0;
        for (int i=0;i<totalLine;i++)
        {
            lineList[i].OnWheelMoveEnd = OnWheelEnd;
        }

        PlayerDataManager.Instance.SetHomeButtonActive(false);

        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a spin response from Configs/FiveXSliding.json through
    /// FileManager.OpenReadFileInEditor and applies its matrices the way the server reply is
    /// applied, without touching bGetResult or the win fields.
    /// </summary>
    void FakeData()
    {
        StreamReader strReader = FileManager.OpenReadFileInEditor("Configs/FiveXSliding.json");
        spinResult = JsonHelper.DeserializeObject<FiveXSlidingResponse>(strReader.ReadToEnd());
        _curSpin = spinResult.firstSpin;
        curRespins = spinResult.firstSpin.respins;
        if (_curSpin.originMatrix != null && _curSpin.originMatrix.Count > 0)
        {
            _bNeedSliding = true;
            SetResultMatrix(_curSpin.originMatrix);
        }
        else
        {
            _bNeedSliding = false;
            SetResultMatrix(_curSpin.matrix);
        }
    }

    /// <summary>
    /// Converts the response's string rows through GetMatrixFrom and stores them in Globals for the
    /// respin wheels to land on.
    /// </summary>
    void SetRespinResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetRespinResultMatrix(GetMatrixFrom(inMatrix));
    }

    /// <summary>
    /// Stores the matrix that the wheels slide to after landing on originMatrix; CheckSliding sets
    /// it before scanning the tiles.
    /// </summary>
    void SetSlidingResultMatrix(List<List<string>> inMatrix)
    {
        Globals.Instance.SetSlidingResultMatrix(GetMatrixFrom(inMatrix));
    }

    /// <summary>
    /// Steps every wheel once per fTime seconds. The do-while guarantees at least one step, and the
    /// loop ends only when the result has arrived and a stop has been requested; the staggered
    /// final roll then begins.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime)
    {
        int i = 0;
        do
        {
            for (i = 0; i < totalLine; i++)
            {
                lines[i].GetComponent<SlotWheel_FiveXSliding>().StartRollCell();
            }
            yield return new WaitForSeconds(fTime);
        } while ((!bGetResult) || (!bStopSpinWhenRoll));

        PlayResultAnimation();
    }

    /// <summary>
    /// Same stepping for a single wheel, ended by its beginExpectionRespinWheel flag; the callback
    /// runs once after the flag is seen, up to fRepeatTime later.
    /// </summary>
    public IEnumerator InfiniteRollWheel(int index, float fRepeatTime, System.Action endCallBack)
    {
        Transform line = lines[index];
        do
        {
            line.GetComponent<SlotWheel_FiveXSliding>().StartRollCell();
            yield return new WaitForSeconds(fRepeatTime);
        } while (!beginExpectionRespinWheel[index]);
        endCallBack.Invoke();        
    }

    /// <summary>
    /// Wheel countdown hook: when any wheel has one move left, it ends the looping respin
    /// anticipation sound and plays the stop clip.
    /// </summary>
    void OnWheelMoveTimesLeft(int count)
    {
        if (count == 1)
        {
            AudioManager.Instance.StopSoundEffect(RespinAnticipationSoundClipBegin);
            AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
        }
    }

    void DoRoll()
    {
        DoExpectWinRoll();
    }

    /// <summary>
    /// Computes the final step counts, marks the final-roll phase, and starts one RollWheel
    /// coroutine per wheel; each wheel's end then reaches OnWheelEnd.
    /// </summary>
    void DoExpectWinRoll()
    {
        int[] wheelCount;
        float[] repeatMoveTime;
        float[] lastMoveTime;
        JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime);
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        for (int i = 0; i < totalLine; i++)
        {
            StartCoroutine(lineList[i].RollWheel(wheelCount[i], repeatMoveTime[i], lastMoveTime[i]));
        }
    }

    /// <summary>
    /// Each wheel rolls ResultCellNumPerLine + 1 steps plus 8 more per wheel index, so the wheels
    /// stop left to right; with a base of 6, for instance, the counts are 6, 14 and 22. A forced
    /// stop drops the extra steps so all three land together. The timing arrays hold the same value
    /// for every wheel.
    /// </summary>
    void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseWheelCount = GameDefines.ResultCellNumPerLine + 1;
        int plusWheelCount = 8;
        if (bIsForceToStop)
        {
            plusWheelCount = 0;
        }
        wheelCount = new int[3] { baseWheelCount, baseWheelCount, baseWheelCount };
        repeatMoveTime = new float[3] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[3] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };
        for (int i = 0; i < totalLine; i++)
        {
            wheelCount[i] = baseWheelCount + i * plusWheelCount;
        }
    }

    /// <summary>
    /// Dispatches a finished wheel by its index; only the end of the third wheel continues the spin
    /// flow.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        int index = (wheel as SlotWheel_FiveXSliding).Index;
        switch (index)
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

    /// <summary>
    /// When the second wheel is under anticipation, marks the wheel 0 cells listed in
    /// ExpectWinArray[0], lights effect group 2 and replaces the spin sound with the anticipation
    /// clip.
    /// </summary>
    void OnExpectWinWheelOneEnd()
    {
        if (bNeedWheelTwoExpectWin)
        {
            for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
            {
                lines[0].GetComponent<SlotWheel_FiveXSliding>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
            }
            ShowLightEffect(ExpectWinLightEffectArray2, true);
            AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[0], false);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);
            StopSpinSound();
        }
    }

    /// <summary>
    /// Closes the wheel-two anticipation. If the third wheel is also under anticipation, it marks
    /// the expected cells of wheels 0 and 1; otherwise it removes the marks on wheel 0. The Count
    /// checks skip wheels that have no entry.
    /// </summary>
    void OnExpectWinWheelTwoEnd()
    {
        if (bNeedWheelTwoExpectWin)
        {
            ShowLightEffect(ExpectWinLightEffectArray2, false);
            if (bNeedPlayBonus2)
            {
                AudioManager.Instance.PlaySoundEffect(BonusSoundClipArray[1], false);
            }
            AudioManager.Instance.StopSoundEffect(ReelAnticipationSoundClip);
        }
        if (bNeedWheelThreeExpectWin)
        {
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                {
                    lines[0].GetComponent<SlotWheel_FiveXSliding>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }
            if (Globals.Instance.ExpectWinArray.Count > 1)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[1].Count; i++)
                {
                    lines[1].GetComponent<SlotWheel_FiveXSliding>().ShowExpectWinEffect(Globals.Instance.ExpectWinArray[1][i]);
                }
            }
            ShowLightEffect(ExpectWinLightEffectArray3, true);
            AudioManager.Instance.PlaySoundEffect(ReelAnticipationSoundClip, false);
            StopSpinSound();
        }
        else
        {
            if (Globals.Instance.ExpectWinArray.Count > 0)
            {
                for (int i = 0; i < Globals.Instance.ExpectWinArray[0].Count; i++)
                {
                    lines[0].GetComponent<SlotWheel_FiveXSliding>().StopExpectWinEffect(Globals.Instance.ExpectWinArray[0][i]);
                }
            }
        }
    }

    /// <summary>
    /// Display time for the tier of the latest response, or 0 when that response was not a win.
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
    /// Runs after the last wheel lands on the first spin: nudge first, then show the first spin's
    /// wins, then move to respins when the display timer fires. Both lambdas capture delayTime, so
    /// without a win the timer waits the nudge time a second time.
    /// </summary>
    void OnExpectWinWheelThreeEnd()
    {
        StopSpinSound();
        float delayTime = 0.0f;
        delayTime = CheckSliding();
        StartCoroutine(DelayAction(delayTime, () =>
        {
            if (spinResult.firstSpin.wins.Count > 0)
            {
                CurWinNumber += spinResult.firstSpin.chips;
                delayTime = ShowWinEffectsByWinNumber(spinResult.firstSpin.chips);
            }
            _showWinEffectTimer = StarUtil.Timer.Register(delayTime, () =>
            {
                StopWinEffects();
                CheckRespin();
            });
        }));
    }

    /// <summary>
    /// Tile types that CheckSliding treats as nudge targets.
    /// </summary>
    private bool CheckIsNudgeTile(int tileType)
    {
        if (tileType == (int)GameDefines.CellType.Morgan
            || tileType == (int)GameDefines.CellType.PistolPete
            || tileType == (int)GameDefines.CellType.Poisonella
            || tileType == (int)GameDefines.CellType.Mike)
                return true;

        return false;
    }

    /// <summary>
    /// For a sliding spin, stores matrix as the slide target and scans rows 2 to
    /// ResultCellNumPerLine - 1 of each wheel for the first nudge tile. Its distance from
    /// WheelMiddleLineIndex is how far that wheel moves; for example, a middle index of 3 and a
    /// tile at row 5 give an offset of 2. Wheels with no such tile, or with it on the middle row,
    /// keep 0 and stay put. Returns the longest slide time plus 0.1 s, or 0 when nothing moves.
    /// </summary>
    private float CheckSliding()
    {
        if (_bNeedSliding)
        {
            SetSlidingResultMatrix(_curSpin.matrix);

            int[] indexArray = new int[3];
            for (int lineIndex = 0; lineIndex < lineList.Length; lineIndex++)
            {
                var line = lineList[lineIndex];
                for (int tileIndex = 2; tileIndex < GameDefines.ResultCellNumPerLine; tileIndex++)
                {
                    var tile = line.GetTileByIndex(tileIndex);
                    if (CheckIsNudgeTile(tile.GetTileType()))
                    {
                        // The break keeps only the first match per wheel, counting upward from row
                        // 2.
                        indexArray[lineIndex] = tileIndex - GameDefines.WheelMiddleLineIndex;
                        break;
                    }
                }
            }

            float curTime = 0.0f;
            float maxTime = 0.0f;
            for (int i = 0; i < indexArray.Length; i++)
            {
                if (indexArray[i] != 0)
                {
                    curTime = this.lineList[i].RollCellWithOffset(indexArray[i], 0.2f, 0.1f);
                    if (curTime > maxTime)
                        maxTime = curTime;
                }
            }

            if (maxTime > 0)
            {
                AudioManager.Instance.PlaySoundEffect(NudgeSoundClip, false);
                // Adds a short pause after the slowest slide before the win display starts.
                maxTime += 0.1f;
            }

            return maxTime;
        }

        return 0.0f;
    }

    /// <summary>
    /// Leaves 1.5 seconds for the feature bell before the first respin starts.
    /// </summary>
    private void CheckRespin()
    {
        if (curRespins.Count > 0)
        {
            isInRespin = true;
            AudioManager.Instance.PlaySoundEffect(RespinFeatureBell, false);
            StartCoroutine(DelayAction(1.5f, () =>
            {
                StartRespin();
            }));
        }
        else
        {
            OnSpinEnd();
        }
    }

    /// <summary>
    /// Plays the respin at _curRespinIndex, or ends the feature when the list is exhausted. Only
    /// wheels 0 and 2 move: wheel 0 rolls 70 steps while wheel 2 keeps stepping. Wheel 0's end
    /// callback is replaced so that its stop releases wheel 2 instead of running the first-spin
    /// flow.
    /// </summary>
    private void StartRespin()
    {
        if (isInRespin && _curRespinIndex < curRespins.Count)
        {
            StopAllEffect();
            AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin, true);

            SetCurSpinState(SpinStateType.SST_ROLLING);
            bIsForceToStop = false;
            bIsShowResultEnd = false;
            SetBetDownButtonActive(false);
            SetBetUpButtonActive(false);

            for (int i = 0; i < GameDefines.MaxLineNum; i++)
            {
                ResultHaveBlank[i] = false;
            }

            _curSpin = curRespins[_curRespinIndex];
            if (_curSpin.originMatrix != null && _curSpin.originMatrix.Count > 0)
            {
                _bNeedSliding = true;
                SetRespinResultMatrix(_curSpin.originMatrix);
            }
            else
            {
                _bNeedSliding = false;
                SetRespinResultMatrix(_curSpin.matrix);
            }

            // Marked ready at once because the respin matrix is already known from the first
            // response.
            bGetResult = true;
            lines[0].GetComponent<SlotWheel_FiveXSliding>().IsRespin = true;
            lines[2].GetComponent<SlotWheel_FiveXSliding>().IsRespin = true;
            RespinExpectEffect[0].gameObject.SetActive(true);
            RespinExpectEffect[0].Play(0);
            StartCoroutine(lineList[0].RollWheel(70, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
            lineList[0].OnWheelMoveEnd = OnRespinWheelOneStop;
            // The flag must be false before InfiniteRollWheel starts, or wheel 2 would leave its
            // loop after one step.
            SetBeginExpectionRespinWheel(2, false);
            StartCoroutine(InfiniteRollWheel(2, GameDefines.RepeatTime, OnRespinWheelThreeStart));
        }
        else
        {
            OnRespinEnd();
        }
    }

    /// <summary>
    /// Waits half a second between respins before advancing the index.
    /// </summary>
    private void OnOnceRespinEnd()
    {
        float delayTime = 0.5f;
        StartCoroutine(DelayAction(delayTime, () =>
        {
            _curRespinIndex++;
            StartRespin();
        }));
    }

    private void OnRespinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// Schedules OnShowEffectEnd after showResultTime, plus 0.5 s in auto spin; for example, a win
    /// during AutoSpin waits 1.0 s, and a loss outside it waits 0 s.
    /// </summary>
    void OnSpinEnd()
    {
        float showResultTime = 0.0f;
        float autoSpinEndTime = 0.0f;

        if (bWinGame)
        {
            showResultTime = 0.5f;
        }

        if (IsInState("AutoSpin"))
        {
            autoSpinEndTime = showResultTime + 0.5f;
        }
        else
        {
            autoSpinEndTime = showResultTime;
        }

        Debug.Log("ShowResultCostTime:" + showResultTime);
        StopSpinSound();
        ShowSpinResult(showResultTime);

        Debug.Log("End of ShowSpin Result");

        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);

        DelayShowEffectCoroutine = StartCoroutine(DelayAction(autoSpinEndTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Returns the machine to a spinnable phase and re-enables the bet and home buttons, then lets
    /// the current state decide what follows.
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

        if(CurWinType == WinType.WT_15X_MORE)
        {
            // Random.Range with ints excludes 100, so values run 0 to 99 and the <= test passes
            // for chance + 1 of the 100 values; a chance of 10 opens the wheel 11% of the time.
            // Only a top-tier win reaches this point, and both popups stop auto spin first.
            if(Random.Range(0,100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance) {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(CurWinNumber);
            }
            else if (UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }

        // The state gets control only after this method has reset the roll flags, the timer and
        // the buttons above.
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Applies the user, level and bonus data from the raw response, and does nothing before a
    /// response exists. The chip text update waits 0.5 s, animates over time seconds, and is
    /// scheduled only for a positive WinChips.
    /// </summary>
    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            DDSpinResult resultData = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            LevelUpBonus expAndLevelAndBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

            if (WinChips > 0)
            {
                if (updateUserChips)
                {
                    StartCoroutine(DelayAction(0.5f, () =>
                    {
                        PlayerDataManager.Instance.UpdatePlayerChipsText(
                            UserController.Instance.User.player.chips, true, time);
                    }));
                }
            }

            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(expAndLevelAndBonus);
        }
    }

    /// <summary>
    /// The null check keeps a single highlight loop running.
    /// </summary>
    void HighlightResult()
    {
        if (null == WinLinesHighlightCoroutine)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight());
        }
    }

    /// <summary>
    /// Each win's line holds one row offset per wheel, which is added to WheelMiddleLineIndex to
    /// find the cell; entries past the last wheel are ignored.
    /// </summary>
    void HighlightWinLines(bool bHighlight)
    {
        if (CurWins != null)
        {
            for (int i = 0; i < CurWins.Count; i++)
            {
                Assets.Casino.Scripts.Model.Win win = CurWins[i];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_FiveXSliding wheel = lines[j].GetComponent<SlotWheel_FiveXSliding>();
                        if (bHighlight)
                        {
                            wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], 1.0f, 0);
                        }
                        else
                        {
                            wheel.StopShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Endless chase: lights HighLightItems one by one every 0.4 s, twice round, then hides them
    /// all for a second; it ends only when its coroutine is stopped.
    /// </summary>
    IEnumerator ShowWinHighLight()
    {
        float waitTime = 0.4f;
        int nHighlightIndex = 0;
        while (true)
        {
            int i;
            for (i = 0; i < totalLine; i++)
            {
                HighLightItems[i].gameObject.SetActive(true);
            }
            for (i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            yield return new WaitForSeconds(0.5f);
            nHighlightIndex = 0;
            for (i = 0; i < totalLine; i++)
            {
                HighLightItems[nHighlightIndex].ShowHighLight(true);
                nHighlightIndex = (nHighlightIndex + 1) % totalLine;
                yield return new WaitForSeconds(waitTime);
            }
            for (i = 0; i < totalLine; i++)
            {
                HighLightItems[i].gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Loops until ClearHighlightResult stops it: all winning lines together for one second, a 1.3
    /// s pause, each win on its own for a second, then a 0.3 s gap. It exits at once when no
    /// response has been stored.
    /// </summary>
    IEnumerator ShowWinLinesHighLight()
    {
        if (spinResultData == null)
        {
            yield break;
        }

        DDSpinResult resultData = JsonHelper.DeserializeObject<DDSpinResult>((JsonObject)spinResultData["result"]);
        CurWins = resultData.wins;

        float showAllLinesTime = 1.0f;
        float showPerItemTime = 1.0f;
        while (true)
        {
            for (int i = 0; i < CurWins.Count; i++)
            {
                Assets.Casino.Scripts.Model.Win win = CurWins[i];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_FiveXSliding wheel = lines[j].GetComponent<SlotWheel_FiveXSliding>();
                        wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], showAllLinesTime, 1);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);
            for (int i = 0; i < CurWins.Count; i++)
            {
                Assets.Casino.Scripts.Model.Win win = CurWins[i];
                for (int j = 0; j < win.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        SlotWheel_FiveXSliding wheel = lines[j].GetComponent<SlotWheel_FiveXSliding>();
                        wheel.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[j], showPerItemTime, 1);
                    }
                }
                yield return new WaitForSeconds(showPerItemTime);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Stops the loop first so it cannot re-light cells after HighlightWinLines(false) clears them.
    /// </summary>
    void ClearHighlightResult()
    {
        if (WinLinesHighlightCoroutine != null)
        {
            StopCoroutine(WinLinesHighlightCoroutine);
            WinLinesHighlightCoroutine = null;
        }
        HighlightWinLines(false);
    }

    /// <summary>
    /// Each tier includes its lower bound and excludes its upper one: 1.0 is WT_1X_2X, 4.0 is
    /// WT_4X_5X and 15.0 is WT_15X_MORE. Zero or less is no win, and a NaN fails every comparison
    /// and falls into WT_15X_MORE.
    /// </summary>
    WinType GetWinTypeBy(float winTimes)
    {
        WinType type = WinType.WT_NOWIN;
        if (winTimes <= 0.0f)
        {
            type = WinType.WT_NOWIN;
        }
        else if (winTimes < 1.0f)
        {
            type = WinType.WT_LE_1X;
        }
        else if (winTimes < 2.0f)
        {
            type = WinType.WT_1X_2X;
        }
        else if (winTimes < 4.0f)
        {
            type = WinType.WT_2X_4X;
        }
        else if (winTimes < 5.0f)
        {
            type = WinType.WT_4X_5X;
        }
        else if (winTimes < 6.0f)
        {
            type = WinType.WT_5X_6X;
        }
        else if (winTimes < 9.0f)
        {
            type = WinType.WT_6X_9X;
        }
        else if (winTimes < 12.0f)
        {
            type = WinType.WT_9X_12X;
        }
        else if (winTimes < 15.0f)
        {
            type = WinType.WT_12X_15X;
        }
        else
        {
            type = WinType.WT_15X_MORE;
        }

        return type;
    }

    /// <summary>
    /// Maps a win to its tier, starts that tier's effects for WinSoundPlayTime seconds, and returns
    /// that time as the display length. For example, 700 chips on a cost of 100 is 7x, WT_6X_9X:
    /// the second rolling sound pair, a popup counting to 700 over 10 s, falling coins and
    /// colourful lights.
    /// </summary>
    float ShowWinEffectsByWinNumber(long winNum)
    {
        // The division is done in double before the result is cast to float.
        float winTimes = (float)((double)winNum / (double)spinResult.cost); 
        WinType winType = GetWinTypeBy(winTimes);

        int rollSoundIndex = 0;
        int terminatorSoundIndex = 0;
        float showTime = WinSoundPlayTime[(int)winType];
        switch (winType)
        {
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                rollSoundIndex = (int)RollingSoundType.RST_ROLLING1;
                terminatorSoundIndex = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                ShowLightEffect(RedLightEffectArray,true);
                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
                rollSoundIndex = (int)RollingSoundType.RST_ROLLING2;
                terminatorSoundIndex = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel,winNum,showTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray,true);
                break;
            case WinType.WT_15X_MORE:
                rollSoundIndex = (int)RollingSoundType.RST_ROLLING3;
                terminatorSoundIndex = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, showTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                break;
            case WinType.WT_NOWIN:
                //Do nothing
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        // The machine lights and the win label run for every tier, including no win, whose time is
        // 0.
        ShowLightEffect(MachineLightEffectArray,true);

        SetWin(CurWinNumber, showTime);
        PlaySoundWhileTime(RollingSoundClipArray[rollSoundIndex],showTime,RollingSoundClipArray[terminatorSoundIndex]);
        
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;

        return showTime;
    }

    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray,false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// Enabling an effect also restarts its animation from frame 0; disabling only hides it.
    /// </summary>
    void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator lightEffectObj in lightEffectArray)
        {
            lightEffectObj.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                lightEffectObj.Play(0);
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

    /// <summary>
    /// Spin button action chosen by phase. In idle it checks the balance, shows the chips less the
    /// bet, sends the request and starts rolling; while rolling it forces a stop; while effects
    /// show it ends the display timer early. Other phases ignore the press.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + CurSpinState);
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            // Cleared before the request goes out, since the reply sets it asynchronously.
            bGetResult = false;
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = string.Format("{0}", 0);
                winPopupLabel.text = string.Format("{0}", 0);
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, false, 2.0f, false);
                DoRemoteSpin();
                StartRoll();
            }
            else
            {
                // Not enough chips: auto spin is stopped and the out-of-credit window opens
                // instead.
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
            if(_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
            {
                _showWinEffectTimer.CompleteRightNow();
            }
        }
    }

    /// <summary>
    /// Ends InfiniteRoll once the result has also arrived, and disables the spin button.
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
    /// Sends the whole bet as betPerLine on a single line. The reply callback stores the raw data
    /// and the parsed response, picks the first spin and its respins, and loads originMatrix when
    /// present so the wheels can slide afterwards. It then sets bGetResult and classifies the total
    /// as fchips over cost.
    /// </summary>
    public void RunFiveXSliding()
    {
        JsonObject jsonObj = new JsonObject();
        jsonObj["slotId"] = SlotID;
        jsonObj["betPerLine"] = totalBet;
        jsonObj["betLines"] = 1;
        AnalyticsManager.LogSlotSpin(SlotID, totalBet);
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, jsonObj, (JsonObject data) =>
        {
            for (int i = 0; i < GameDefines.MaxLineNum; i++)
            {
                ResultHaveBlank[i] = false;
            }
            WinChips = 0;
            spinResultData = data;
            spinResult = JsonHelper.DeserializeObject<FiveXSlidingResponse>((JsonObject)data["result"]);
            FiveXSlidingSpinResult firstSpin = spinResult.firstSpin;
            _curSpin = spinResult.firstSpin;
            curRespins = firstSpin.respins;
            if (_curSpin.originMatrix != null && _curSpin.originMatrix.Count > 0)
            {
                _bNeedSliding = true;
                SetResultMatrix(firstSpin.originMatrix);
            }
            else
            {
                _bNeedSliding = false;
                SetResultMatrix(firstSpin.matrix);
            }
            bGetResult = true;

            WinChips = spinResult.fchips;
            // For example, fchips of 1500 on a cost of 100 give 15.0, which is WT_15X_MORE and
            // later reaches the big-win check in OnShowEffectEnd.
            float winTimes = (float)(spinResult.fchips) / (float)(spinResult.cost);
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

    void DoRemoteSpin()
    {
        RunFiveXSliding();
    }
    #endregion

    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
        Spin();
    }

    public void SetBeginExpectionRespinWheel(int index, bool bBegin)
    {
        beginExpectionRespinWheel[index] = bBegin;
    }

    /// <summary>
    /// Wheel 0 has stopped during a respin; after 0.2 s its effect moves to wheel 2, and the flag
    /// releases wheel 2's stepping loop.
    /// </summary>
    public void OnRespinWheelOneStop(SlotWheelBase wheel)
    {
        StartCoroutine(OnRespinWheelOneDelayEffectStop());
    }

    public IEnumerator OnRespinWheelOneDelayEffectStop()
    {
        yield return new WaitForSeconds(0.2f);
        RespinExpectEffect[0].gameObject.SetActive(false);
        RespinExpectEffect[2].gameObject.SetActive(true);
        RespinExpectEffect[2].Play(0);
        SetBeginExpectionRespinWheel(2, true);
    }

    /// <summary>
    /// Runs when wheel 2 leaves InfiniteRollWheel; it rolls 70 final steps and replaces wheel 2's
    /// end callback with OnRespinWheelThreeStop.
    /// </summary>
    public void OnRespinWheelThreeStart()
    {
        AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin, true);
        StartCoroutine(lineList[2].RollWheel(70, GameDefines.RepeatTime, GameDefines.TheLastMoveTime));
        lineList[2].OnWheelMoveEnd = OnRespinWheelThreeStop;
    }

    public void OnRespinWheelThreeStop(SlotWheelBase wheel)
    {
        StartCoroutine(OnRespinWheelThreeDelayEffectStop());
    }

    /// <summary>
    /// Ends one respin: nudge, add the respin's chips, and show effects for a positive win; after
    /// the display it clears the effects and goes to the next respin. As on the first spin, without
    /// a win the timer reuses the nudge delay.
    /// </summary>
    public IEnumerator OnRespinWheelThreeDelayEffectStop()
    {
        yield return new WaitForSeconds(0.2f);
        RespinExpectEffect[2].gameObject.SetActive(false);
        float delayTime = 0.0f;
        delayTime = CheckSliding();
        StartCoroutine(DelayAction(delayTime, () =>
        {
            FiveXSlidingSpin spin = curRespins[_curRespinIndex];
            long chips = spin.chips;
            CurWinNumber += chips;
            if (chips > 0)
            {
                delayTime = ShowWinEffectsByWinNumber(chips);
            }
            _showWinEffectTimer = StarUtil.Timer.Register(delayTime, () =>
            {
                StopWinEffects();
                ClearHighlightResult();
                OnOnceRespinEnd();
            });
        }));
    }

    /// <summary>
    /// Forwards the press to the current state, which must implement ISlotMachineUI or the cast
    /// throws.
    /// </summary>
    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + GetCurState());
        ((ISlotMachineUI)(GetCurState())).OnSpinButtonPressed();

        bSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + GetCurState());
        ((ISlotMachineUI)(GetCurState())).OnSpinButtonReleased();

        bSpinButtonPressed = false;

    }

    /// <summary>
    /// Drives the auto-stop. While rolling, once NormalAutoStopTime has passed, a received result
    /// triggers the stop, and after MaxWaitStopTime without one a connection error appears. The
    /// current state is updated every frame.
    /// </summary>
    void Update()
    {
        if (this.CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if(fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult)             //Stop phase
                {
                    StartToStopRolling();
                    fCurRollTime = 0.0f;
                }
                else if(fCurRollTime > MaxWaitStopTime)         //Time out phase
                {
                    Debug.Log("Time out: no response");
                    fCurRollTime = 0.0f;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }
        GetCurState().Update(Time.deltaTime);

        // Escape returns to the lobby only from idle, so it cannot leave a spin in progress.
        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }

        // The T key slides wheel 0 by -2 rows.
        if (Input.GetKeyDown(KeyCode.T))
        {
            lineList[0].RollCellWithOffset(-2, 0.1f, 0.1f);
        }
    }
}
