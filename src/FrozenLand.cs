/*
 * Runs a slot machine with a hold-and-respin feature. At start it builds the wheels and tiles. A
 * spin sends a request to the server and keeps the wheels rolling until the reply has arrived and
 * a stop is asked for, then rolls them into the result matrix. After each stop, unheld wheels
 * showing a wild or X2 in the middle row are frozen and held, and the win is shown for a time set
 * by the win-to-cost ratio. Any respins that came in the same reply then roll only the unheld
 * wheels. The flags bGetResult and bStopSpinWhenRoll and the phase in CurSpinState link the
 * network callback, the per-frame Update timer, the rolling coroutine and the wheel-end callbacks,
 * until OnShowEffectEnd hands control back to the current state object.
 */
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using StarUtil;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class FrozenLand : SlotMachine
{
    /// <summary>
    /// Pairs of indexes into RollingSoundClipArray, one pair per win tier group;
    /// ShowWinEffectsByWinNumber passes the first of a pair to PlaySoundWhileTime as the clip for
    /// the count-up time and the second as the clip given after it.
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
    /// Phases of one spin. SST_ROLLING comes from StartRoll or StartRespin, SST_SHOWRESULTROLLING
    /// once wheels roll toward the result, SST_BEGINSHOWEFFECT while results are shown,
    /// SST_SHOWEFFCTEND after OnShowEffectEnd, and SST_IDLE again from InitIdle; Spin and Update
    /// branch on it.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE = 0,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    }

    /// <summary>
    /// Win tiers by the ratio of won chips to spin cost, each including its lower bound;
    /// GetWinTypeBy maps a ratio to a tier, and WT_MAXNUM only sizes WinSoundPlayTime.
    /// </summary>
    private enum WinType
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
        WT_MAXNUM
    }

    // UI Objects
    public ImageAnimator[] RedLightEffectArray;     // for effects
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator[] ExpectWinLightEffectArray2;     // for effects
    public ImageAnimator[] ExpectWinLightEffectArray3;
    public ImageAnimator[] RespinExpectEffect;
    /// <summary>
    /// Horizontal gap added between neighbouring wheels when InitArena lays them out.
    /// </summary>
    public float LineSepratorSpace = 0.2f;

    public float TileSepratorSpace;

    public AudioClip[] BonusSoundClipArray;
    public AudioClip ReelAnticipationSoundClip;
    public AudioClip RespinAnticipationSoundClipBegin;
    public AudioClip RespinAnticipationSoundClipEnd;
    public AudioClip RespinFeatureBell;
    public AudioClip IceFormClip;

    public ImageAnimator[] FrozenWheelArray;
    public GameObject CoinBurst;
    public ImageAnimator MegaWinAnimator;

    /// <summary>
    /// Wheels built by InitArena, indexed left to right; each wheel's Index equals its slot here,
    /// which OnWheelEnd, CheckRespin and the highlight loop rely on.
    /// </summary>
    private SlotWheel_FrozenLand[] lineList;
    [HideInInspector]
    public int totalLine;

    private int totalCell;
    [HideInInspector]
    public long WinChips = 150; // Init chips
    [HideInInspector]
    public bool bIsShowResultEnd = true;
    [HideInInspector]
    public bool bGetResult = false;
    private bool bStopSpinWhenRoll = false;
    private bool bWinGame = false;

    [HideInInspector]
    private bool bWinProgressive = false;

    [HideInInspector]
    public bool bIsForceToStop = false; // when use hits the spin button during rolling, it should be set to true
    /// <summary>
    /// After this many seconds of rolling, Update stops the wheels if the reply is in; if the reply
    /// is still missing after MaxWaitStopTime seconds, an error box is shown instead.
    /// </summary>
    private float NormalAutoStopTime = 1.0f;
    private float MaxWaitStopTime = 30.0f;

    private Coroutine RollCoroutine;
    /// <summary>
    /// Seconds of win display for each WinType, filled in Start; ShowWinEffectsByWinNumber returns
    /// the entry, and it sets how long a win stays up before CheckRespin runs.
    /// </summary>
    private float[] WinSoundPlayTime = new float[(int)WinType.WT_MAXNUM];
    public Coroutine DelayShowEffectCoroutine;

    private Coroutine WinHighlightCoroutine;
    private Coroutine WinLinesHighlightCoroutine;
    private SpinStateType CurSpinState = SpinStateType.SST_IDLE;
    private float fCurRollTime;
    private WinType CurWinType = WinType.WT_NOWIN;
    [HideInInspector]
    public SimpleJson.JsonObject spinResultData;
    [HideInInspector]
    public FrozenLandResponse spinResult;
    private List<Win> CurWins = new List<Win>();
    /// <summary>
    /// Chips won so far in this paid spin, summed over the first spin and every respin in
    /// OnWheelEndJudge and reset by StartRoll.
    /// </summary>
    private long CurWinNumber;
    /// <summary>
    /// Respin results delivered with the first spin's reply; _curRespinIndex is the next one to
    /// play.
    /// </summary>
    private List<FrozenLandSpin> curRespins;
    private bool isInRespin = false;
    private int _curRespinIndex = 0;
    /// <summary>
    /// Index of the wheel whose stop triggers OnWheelEndJudge: the last wheel for a full spin, and
    /// after CheckRespin the highest-indexed wheel that still rolls.
    /// </summary>
    private int _curEndWheelIndex = 2;
    private StarUtil.Timer _showWinEffectTimer;
    /// <summary>
    /// Wheels that roll in the next respin, rebuilt by CheckRespin after every stop.
    /// </summary>
    private List<int> _curRespinWheels = new List<int>();
    /// <summary>
    /// Wheels held by a wild or X2 in the middle row; the frozen check and CheckRespin skip them,
    /// and StartRoll empties the list for a new paid spin.
    /// </summary>
    private List<int> _preWildWheels = new List<int>();

    /// <summary>
    /// Spin whose matrix and wins are being shown: the first spin, then each respin in turn.
    /// </summary>
    private FrozenLandSpin _curSpin;
    /// <summary>
    /// States and game type are set up before the labels and wheels, and the win-time table is
    /// filled before any spin can read it; the tournament and jackpot managers then get the current
    /// bet.
    /// </summary>
    private void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();
        InitStates();
        InitSlotType();
        infoPanel.gameObject.SetActive(false);
        ClosePayTable();
        InitLabels();
        InitArena();
        // Init Time
        WinSoundPlayTime[(int)WinType.WT_NOWIN] = 0.0f;
        WinSoundPlayTime[(int)WinType.WT_LE_1X] = 1.0f;
        WinSoundPlayTime[(int)WinType.WT_1X_2X] = 1.0f;
        WinSoundPlayTime[(int)WinType.WT_2X_4X] = 4.0f;
        WinSoundPlayTime[(int)WinType.WT_4X_5X] = 5.0f;
        WinSoundPlayTime[(int)WinType.WT_5X_6X] = 8.0f;
        WinSoundPlayTime[(int)WinType.WT_6X_9X] = 10.0f;
        WinSoundPlayTime[(int)WinType.WT_9X_12X] = 12.0f;
        WinSoundPlayTime[(int)WinType.WT_12X_15X] = 15.0f;
        WinSoundPlayTime[(int)WinType.WT_15X_MORE] = 21.0f;
        tournamentManager.InitTournament(SlotID, totalBet);
        tournamentManager.UpdateBet(totalBet);
        InitJackpotManager(totalBet);
    }

    private void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    private void InitStates()
    {
        // Registers the state objects by name; GoToState, IsInState and GetCurState below work
        // with these names, and the machine starts in Idle.
        AddState(new SlotMachineStateIdle<FrozenLand>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<FrozenLand>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<FrozenLand>(this, "AutoSpin"));
        AddState(new SlotMachineStateRespin<FrozenLand>(this, "Respin"));
        AddState(new SlotMachineStateAutoRespin<FrozenLand>(this, "AutoRespin"));
        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Counts the win label up to val over time seconds through NumberCounter.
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
    /// Run when the idle state is entered; drops the delayed-effect coroutine handle that OnSpinEnd
    /// stored.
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
    /// Builds each wheel as a base object holding a wheel object with a SlotWheel_FrozenLand. With
    /// wheel width w, wheel i's centre x is PanelLeftTop.x + i * (w + LineSepratorSpace) + w / 2;
    /// for w = 100 and a 0.2 gap, wheel 1 sits at PanelLeftTop.x + 150.2.
    /// </summary>
    private void InitArena()
    {
        totalLine = GameDefines.MaxLineNum;
        totalCell = GameDefines.MaxCellsPerLine;
        lineList = new SlotWheel_FrozenLand[totalLine];
        float wheelWidth = cellItemPrefab.GetComponent<SlotTile_FrozenLand>().ShapeWidth;
        // Half a tile's shape height is the step between tile positions on a wheel and also the
        // wheel's vertical offset.
        float wheelHeight = cellItemPrefab.GetComponent<SlotTile_FrozenLand>().ShapeHeight / 2.0f;
        Debug.Log("LeftTopLocPos:" + PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + PanelRightBottom.localPosition);
        for (int i = 0; i < totalLine; i++)
        {
            // Wheel base which contains wheel
            GameObject wheelBaseInst = new GameObject();
            wheelBaseInst.name = "Base" + (i + 1).ToString("000");
            RectTransform rectTransformInst = wheelBaseInst.AddComponent<RectTransform>();
            wheelBaseInst.transform.SetParent(this.transform);
            wheelBaseInst.transform.localScale = Vector3.one;
            GameObject wheelInst = new GameObject();
            wheelInst.transform.parent = wheelBaseInst.transform;
            RectTransform wheelRectTransformInst = wheelInst.AddComponent<RectTransform>();  // actual contents
            SlotWheel_FrozenLand wheelInstBehaviour = wheelInst.AddComponent<SlotWheel_FrozenLand>();
            Transform wheelInstTransform = wheelInst.transform;
            wheelInstTransform.SetParent(wheelBaseInst.transform);
            rectTransformInst.localPosition = new Vector3(0, 0, 0);
            float wheelLocalPosX = PanelLeftTop.localPosition.x + i * (wheelWidth + LineSepratorSpace);
            wheelLocalPosX += wheelWidth / 2.0f;
            float wheelLocalPosY = wheelHeight;
            wheelInstTransform.localPosition = new Vector3(wheelLocalPosX, wheelLocalPosY, 0);
            wheelInstTransform.localScale = Vector3.one;
            wheelInst.name = "Line" + (i + 1).ToString("000");
            SlotWheel_FrozenLand CurWheelInstBehaviour = wheelInstBehaviour;
            CurWheelInstBehaviour.Items = new SlotTile_FrozenLand[totalCell];
            for (int y = 0; y < totalCell; y++)
            {
                GameObject obj = Instantiate(cellItemPrefab);
                obj.name = "Tile" + (y + 1).ToString("000");
                Transform objTransform = obj.transform;

                SlotTile_FrozenLand slotTileInstBehaviour = obj.GetComponent<SlotTile_FrozenLand>();
                // Even positions get a random symbol from 0 to MaxCellTypeNum - 1 and odd
                // positions the blank item, so a new wheel alternates symbols and blanks.
                if (y % 2 == 0)
                {
                    slotTileInstBehaviour.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                }
                else
                {
                    slotTileInstBehaviour.SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                wheelInstBehaviour.Items[y] = slotTileInstBehaviour;
                slotTileInstBehaviour.idx = y;
                objTransform.SetParent(wheelInstTransform);

                // Tile y goes to -(y - 1) * wheelHeight: tile 0 sits one step above the wheel
                // origin, tile 1 on it, and later tiles below.
                objTransform.localPosition = Vector3.down * (y * wheelHeight - wheelHeight);
                objTransform.localScale = Vector3.one;
                objTransform.localRotation = Quaternion.identity;
                // Each tile reports the end of its move to its wheel's OnLastTileMoveEnd.
                slotTileInstBehaviour.OnTileMoveEnd = new SlotTileBase.TileMoveEnd(CurWheelInstBehaviour.OnLastTileMoveEnd);
            }
            wheelInstBehaviour.Index = i;
            lineList[i] = wheelInstBehaviour;
            // The wheel calls OnWheelEnd when it stops and OnWheelMoveTimesLeft with its remaining
            // move count.
            wheelInstBehaviour.OnWheelMoveEnd = OnWheelEnd;
            wheelInstBehaviour.OnWheelMoveTimesLeft = OnWheelMoveTimesLeft;
        }
    }

    /// <summary>
    /// ClearHighlightResult also resets every wheel, besides stopping the highlight loop.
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
        foreach (SlotWheel_FrozenLand swi in lineList)
        {
            swi.Reset();
        }
    }

    /// <summary>
    /// Runs right after the request is sent. Old effects and ice overlays are cleared before the
    /// rolling coroutine starts. The per-spin respin bookkeeping is reset so CheckRespin starts
    /// with no held wheels and the last wheel as the end trigger.
    /// </summary>
    private void StartRoll()
    {
        StopAllEffect();
        ResetWheels();
        ClearFrozenWheelEffect();
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime));
        PlaySpinSound();
        SetCurSpinState(SpinStateType.SST_ROLLING);
        bIsForceToStop = false;
        bIsShowResultEnd = false;
        bNeedRespin = false;
        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);
        winLabel.text = "0";
        CurWinNumber = 0;
        _curRespinIndex = 0;
        _curEndWheelIndex = 2;
        _curRespinWheels.Clear();
        _preWildWheels.Clear();
        isInRespin = false;
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a spin result from a test JSON file opened in the editor and sets it up as the first
    /// spin, the way the server reply callback does.
    /// </summary>
    private void FakeData()
    {
        StreamReader sr = FileManager.OpenReadFileInEditor("Configs/FrozenLand_test.json");
        spinResult = JsonHelper.DeserializeObject<FrozenLandResponse>(sr.ReadToEnd());
        _curSpin = spinResult.firstSpin;
        curRespins = spinResult.firstSpin.respins;
        SetResultMatrix(_curSpin.matrix);
    }

    /// <summary>
    /// Converts the string matrix with GetMatrixFrom and stores it in Globals as the respin result.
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
    /// Steps the listed wheels, or all wheels when the list is null, every fTime seconds. It exits
    /// only when both bGetResult and bStopSpinWhenRoll are true, then starts the final roll into
    /// the result. The body runs at least once, so each listed wheel moves even if both flags are
    /// already set.
    /// </summary>
    IEnumerator InfiniteRoll(float fTime, List<int> wheelIndexList = null)
    {
        if (wheelIndexList == null)
        {
            wheelIndexList = new List<int>();
            for (int i = 0; i < totalLine; i++)
            {
                wheelIndexList.Add(i);
            }
        }
        do
        {
            for (int i = 0; i < wheelIndexList.Count; i++)
            {
                lineList[wheelIndexList[i]].StartRollCell();
            }
            yield return new WaitForSeconds(fTime);
        } while (bGetResult == false || bStopSpinWhenRoll == false);
        PlayResultAnimation();
    }

    /// <summary>
    /// Rolls only the listed wheels for a respin. bGetResult is still true from the first reply,
    /// which already held every respin, so setting bStopSpinWhenRoll after time seconds is what
    /// lets InfiniteRoll finish.
    /// </summary>
    private void QuickRollWheel(float time, List<int> wheelIndexList)
    {
        winPopupLabel.text = 0 + string.Empty;
        winPopupbox.gameObject.SetActive(false);
        FallDownCoinEffect.StopToFall();
        bIsForceToStop = false;
        // Cleared before the coroutine starts so the new roll is not ended at once by the flag
        // left from the previous stop.
        bStopSpinWhenRoll = false;
        PlaySpinSound();
        StartCoroutine(InfiniteRoll(GameDefines.RepeatTime, wheelIndexList));
        StartCoroutine(DelayAction(time, () =>
        {
            bStopSpinWhenRoll = true;
        }));
    }

    /// <summary>
    /// When a wheel has one move left, the looping anticipation sound started by StartRespin stops
    /// and the stop sound plays.
    /// </summary>
    private void OnWheelMoveTimesLeft(int count)
    {
        if(count == 1)
        {
            AudioManager.Instance.StopSoundEffect(RespinAnticipationSoundClipBegin);
            AudioManager.Instance.PlaySoundEffect(StopSoundClip, false);
        }
    }

    private void DoRoll()
    {
        DoExpectWinRoll();
    }

    /// <summary>
    /// Rolls wheels into the result with the move counts from JudgeExpectWin; during a respin only
    /// the wheels in _curRespinWheels roll, so held wheels keep their wild or X2 tile.
    /// </summary>
    private void DoExpectWinRoll()
    {
        JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime);
        SetCurSpinState(SpinStateType.SST_SHOWRESULTROLLING);
        if (isInRespin)
        {
            for (int i = 0; i < _curRespinWheels.Count; i++)
            {
                int idx = _curRespinWheels[i];
                StartCoroutine(lineList[idx].RollWheel((int)wheelCount[idx], repeatMoveTime[idx], lastMoveTime[idx]));
            }
        }
        else
        {
            for (int i = 0; i < totalLine; i++)
            {
                StartCoroutine(lineList[i].RollWheel((int)wheelCount[i], repeatMoveTime[i], lastMoveTime[i]));
            }
        }
    }

    /// <summary>
    /// Wheel i gets baseTime + i * diffTimes moves, so the wheels stop left to right. With a
    /// baseTime of 4 the counts are 4, 12 and 20; after a forced stop diffTimes is 0, so all are 4
    /// and they stop together. The arrays hold three entries, one per wheel.
    /// </summary>
    private void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int baseTime = GameDefines.ResultCellNumPerLine + 1;
        int diffTimes = 8;
        if (bIsForceToStop)
        {
            diffTimes = 0; // when pressing spin bt, force it stop rightnow
        }
        wheelCount = new int[] { baseTime, baseTime, baseTime };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };
        for (int i = 0; i < totalLine; i++)
        {
            wheelCount[i] = baseTime + i * diffTimes;
        }
    }

    /// <summary>
    /// Called by each wheel as it stops. Only the stop of the wheel at _curEndWheelIndex runs
    /// OnWheelEndJudge, because that wheel has the most moves and so stops last.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        int curWheelIndex = (wheel as SlotWheel_FrozenLand).Index;
        switch (curWheelIndex)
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

        if (_curEndWheelIndex == curWheelIndex)
        {
            OnWheelEndJudge();
        }
    }

    private void OnExpectWinWheelOneEnd()
    {
    }

    private void OnExpectWinWheelTwoEnd()
    {
    }

    private void OnExpectWinWheelThreeEnd()
    {
    }

    /// <summary>
    /// Looks for a wild or X2 in the middle row of each unheld wheel. The ice animation plays only
    /// while fewer than totalLine - 1 wheels are already held, and any new freeze adds a one-second
    /// pause before wins show. The display then lasts the time from ShowWinEffectsByWinNumber, or
    /// zero with no win, before the timer clears effects and calls CheckRespin; Spin can complete
    /// the timer early.
    /// </summary>
    private void OnWheelEndJudge()
    {
        StopSpinSound();
        bool bFrozenWheel = false;
        float delayTime = 0.0f;
        for (int i = 0; i < totalLine; i++)
        {
            if (_preWildWheels.Contains(i))
            {
                continue;
            }

            SlotTile_FrozenLand item = lineList[i].GetTileByIndex(GameDefines.WheelMiddleLineIndex) as SlotTile_FrozenLand;
            if (item.GetTileType() == (int)FrozenLandItemType.FLIT_WILD || item.GetTileType() == (int)FrozenLandItemType.FLIT_X2)
            {
                if (_preWildWheels.Count < totalLine - 1)
                {
                    FrozenWheelArray[i].gameObject.SetActive(true);
                    FrozenWheelArray[i].Play();
                    AudioManager.Instance.PlaySoundEffect(IceFormClip, false);
                    bFrozenWheel = true;
                }
            }
        }

        if (bFrozenWheel)
        {
            delayTime = 1.0f;
        }

        StartCoroutine(DelayAction(delayTime, () =>
        {
            float showWinTime = 0.0f;
            if (_curSpin.chips > 0)
            {
                HighlightResult(_curSpin.wins);
                // Added before the effects start so SetWin counts up to the running total
                // including this spin.
                CurWinNumber += _curSpin.chips;
                showWinTime = ShowWinEffectsByWinNumber(_curSpin.chips);
            }
            _showWinEffectTimer = StarUtil.Timer.Register(showWinTime, delegate
            {
                ShowBigWinEffect(false);
                StopWinEffects();
                ClearHighlightResult();
                CheckRespin();
            });
        }));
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

    private void ClearFrozenWheelEffect()
    {
        for (int i = 0; i < FrozenWheelArray.Length; i++)
        {
            FrozenWheelArray[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Splits unheld wheels into those that roll again and those newly held, which get their wild
    /// or X2 effect. With no wheels held before and a wild only on wheel 1, _curRespinWheels
    /// becomes 0 and 2 and _curEndWheelIndex 2. If a respin from the reply is left, it starts 1.5
    /// seconds after the bell; otherwise the spin ends.
    /// </summary>
    private void CheckRespin()
    {
        _curRespinWheels.Clear();
        for (int i = 0; i < totalLine; i++)
        {
            if (_preWildWheels.Contains(i))
            {
                continue;
            }

            SlotTile_FrozenLand item = lineList[i].GetTileByIndex(GameDefines.WheelMiddleLineIndex) as SlotTile_FrozenLand;
            if (item.GetTileType() != (int)FrozenLandItemType.FLIT_WILD && item.GetTileType() != (int)FrozenLandItemType.FLIT_X2)
            {
                _curRespinWheels.Add(i);
                _curEndWheelIndex = i;
            }
            else
            {
                _preWildWheels.Add(i);
                if(item.GetTileType() == (int)FrozenLandItemType.FLIT_WILD)
                {
                    item.ShowWildEffect(true);
                }
                else if(item.GetTileType() == (int)FrozenLandItemType.FLIT_X2)
                {
                    item.ShowTwoXWildEffect(true);
                }
            }
        }

        if (curRespins.Count > 0 && _curRespinIndex < curRespins.Count)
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
    /// Loads the next respin's matrix and rolls the unheld wheels for 1.5 seconds. It then advances
    /// _curRespinIndex so CheckRespin can tell when every respin has been played.
    /// </summary>
    private void StartRespin()
    {
        if (isInRespin == true)
        {
            StopAllEffect();
            AudioManager.Instance.PlaySoundEffect(RespinAnticipationSoundClipBegin, true);
            SetCurSpinState(SpinStateType.SST_ROLLING);
            _curSpin = curRespins[_curRespinIndex];
            SetResultMatrix(_curSpin.matrix);
            ResetWheels();
            QuickRollWheel(1.5f, _curRespinWheels);
            ++_curRespinIndex;
        }
        else
        {
            OnRespinEnd();
        }
    }

    private void OnRespinEnd()
    {
        OnSpinEnd();
    }

    /// <summary>
    /// ShowResultCostTime is 0.5 seconds for a winning reply and serves both as the chip count-up
    /// time passed to ShowSpinResult and as the base delay. AutoSpin adds 0.5, so a winning auto
    /// spin reaches OnShowEffectEnd after one second and a losing manual spin after a zero delay.
    /// </summary>
    private void OnSpinEnd()
    {
        float ShowResultCostTime = 0.0f;
        float delayShowEffectTime = 0.0f;
        if (bWinGame)
        {
            ShowResultCostTime = 0.5f;
        }
        if (IsInState("AutoSpin"))
        {
            delayShowEffectTime = ShowResultCostTime + 0.5f;
        }
        else
        {
            delayShowEffectTime = ShowResultCostTime;
        }

        Debug.Log("ShowResultCostTime:" + ShowResultCostTime);
        StopSpinSound();
        ShowSpinResult(ShowResultCostTime);
        Debug.Log("End of ShowSpin Result");
        SetCurSpinState(SpinStateType.SST_BEGINSHOWEFFECT);
        DelayShowEffectCoroutine = StartCoroutine(DelayAction(delayShowEffectTime, () =>
        {
            OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Clears bStopSpinWhenRoll so the next InfiniteRoll keeps rolling until a new stop is asked
    /// for. It then re-enables the bet and home buttons and hands over to the current state's
    /// OnSpinEnd.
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
        if(CurWinType == WinType.WT_15X_MORE)
        {
            // Random.Range with ints returns 0 to 99, so a chance of 10 opens the big win wheel on
            // rolls 0 through 10, 11 in 100; otherwise the rating prompt may open, and either one
            // stops auto spin first.
            if(UnityEngine.Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(CurWinNumber);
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
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Reads the user and level-up data from the stored reply and does nothing when no reply is
    /// stored. The chip text update is delayed 0.5 seconds, so it runs after the UpdateUser call
    /// below, and it counts up over time seconds.
    /// </summary>
    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        if (spinResultData != null)
        {
            DDSpinResult result = JsonHelper.DeserializeObject<DDSpinResult>((SimpleJson.JsonObject)spinResultData["result"]);
            User user = JsonHelper.DeserializeObject<User>((SimpleJson.JsonObject)spinResultData["user"]);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((SimpleJson.JsonObject)spinResultData["expAndLevelAndBonus"]);
            if(WinChips > 0)
            {
                if (updateUserChips)
                {
                    StartCoroutine(DelayAction(0.5f, () =>
                    {
                        PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time, false);
                    }));
                }
            }

            UserController.Instance.UpdateUser(user);
            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Starts the endless highlight loop only when none is running; ClearHighlightResult stops it
    /// and clears the handle.
    /// </summary>
    private void HighlightResult(List<Win> wins)
    {
        if (WinLinesHighlightCoroutine == null)
        {
            WinLinesHighlightCoroutine = StartCoroutine(ShowWinLinesHighLight(wins));
        }
    }

    /// <summary>
    /// Repeats until stopped. All win lines light together for a second plus a 0.3-second gap, then
    /// each win lights alone for a second, then another 0.3-second gap. line[j] is the row offset
    /// from the middle row on wheel j, and entries past totalLine are skipped.
    /// </summary>
    private IEnumerator ShowWinLinesHighLight(List<Win> wins)
    {
        if(wins.Count <= 0)
        {
            yield return null;
        }
        float showAllLinesTime = 1f;
        float showPerItemTime = 1f;
        while (true)
        {
            for (int render = 0; render < wins.Count; render++)
            {
                Win curWin = wins[render];
                for (int j = 0; j < curWin.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        lineList[j].ShowChoice(GameDefines.WheelMiddleLineIndex + curWin.line[j], showAllLinesTime);
                    }
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            for (int render = 0; render < wins.Count; render++)
            {
                Win curWin = wins[render];
                for (int j = 0; j < curWin.line.Count; j++)
                {
                    if (j < totalLine)
                    {
                        lineList[j].ShowChoice(GameDefines.WheelMiddleLineIndex + curWin.line[j], showPerItemTime);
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
        ResetWheels();
    }

    /// <summary>
    /// Each tier includes its lower bound: 1 gives WT_1X_2X, 5.5 gives WT_5X_6X, 15 or more gives
    /// WT_15X_MORE, and zero or less is no win.
    /// </summary>
    private WinType GetWinTypeBy(float winTimes)
    {
        WinType curWinType;
        if (winTimes <= 0)
        {
            curWinType = WinType.WT_NOWIN ;
        }
        else if (winTimes < 1)
        {
            curWinType = WinType.WT_LE_1X;
        }
        else if (winTimes < 2)
        {
            curWinType = WinType.WT_1X_2X;
        }
        else if (winTimes < 4)
        {
            curWinType = WinType.WT_2X_4X;
        }
        else if (winTimes < 5)
        {
            curWinType = WinType.WT_4X_5X;
        }
        else if (winTimes < 6)
        {
            curWinType = WinType.WT_5X_6X;
        }
        else if (winTimes < 9)
        {
            curWinType = WinType.WT_6X_9X;
        }
        else if (winTimes < 12)
        {
            curWinType = WinType.WT_9X_12X;
        }
        else if (winTimes < 15)
        {
            curWinType = WinType.WT_12X_15X;
        }
        else
        {
            curWinType = WinType.WT_15X_MORE;
        }
        return curWinType;
    }

    /// <summary>
    /// Chooses effects for one spin's win by its ratio to the spin cost and returns the display
    /// time. For example, 600 won on a cost of 100 is 6, which is WT_6X_9X: the popup counts to 600
    /// over 10 seconds with falling coins and colourful lights, and the second sound pair plays.
    /// Tiers from 9 times up also show the mega win animation.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        float winTimes = (float)((double)winNum / (double)spinResult.cost);
        WinType spinWinType = GetWinTypeBy(winTimes);
        int soundIdx = 0;
        int soundIdx2 = 0;
        float roundTime = WinSoundPlayTime[(int)spinWinType];
        switch (spinWinType)
        {
            case WinType.WT_LE_1X:
            case WinType.WT_1X_2X:
            case WinType.WT_2X_4X:
            case WinType.WT_4X_5X:
                soundIdx = (int)RollingSoundType.RST_ROLLING1;
                soundIdx2 = (int)RollingSoundType.RST_ROLLING1TERMINATOR;
                ShowLightEffect(RedLightEffectArray, true);
                break;
            case WinType.WT_5X_6X:
            case WinType.WT_6X_9X:
                soundIdx = (int)RollingSoundType.RST_ROLLING2;
                soundIdx2 = (int)RollingSoundType.RST_ROLLING2TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, roundTime);
                FallDownCoinEffect.StartToFall();
                ShowLightEffect(ColorfulLightEffectArray, true);
                break;
            case WinType.WT_9X_12X:
            case WinType.WT_12X_15X:
            case WinType.WT_15X_MORE:
                soundIdx = (int)RollingSoundType.RST_ROLLING3;
                soundIdx2 = (int)RollingSoundType.RST_ROLLING3TERMINATOR;
                winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(winPopupLabel, winNum, roundTime);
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

        // On a progressive win the popup is hidden and the jackpot manager shows the whole reply's
        // WinChips, timed by the tier of the whole reply rather than this spin's tier.
        if (bWinProgressive == true)
        {
            if (jackpotManager != null)
            {
                winPopupbox.SetActive(false);
                jackpotManager.ShowJackPotWin(WinChips, WinSoundPlayTime[(int)CurWinType]);
            }
        }
        ShowLightEffect(MachineLightEffectArray, true);
        // Counts to the running total CurWinNumber, not only this spin's win.
        SetWin(CurWinNumber, roundTime);
        PlaySoundWhileTime(RollingSoundClipArray[soundIdx], roundTime, RollingSoundClipArray[soundIdx2]);
        // Set so that a spin press during the display reaches the branch of Spin that cuts the
        // timer short.
        CurSpinState = SpinStateType.SST_BEGINSHOWEFFECT;
        return roundTime;
    }

    /// <summary>
    /// Turns off the three light groups; the mega win animation is hidden separately when the
    /// display timer ends.
    /// </summary>
    public void StopWinEffects()
    {
        ShowLightEffect(RedLightEffectArray, false);
        ShowLightEffect(ColorfulLightEffectArray, false);
        ShowLightEffect(MachineLightEffectArray, false);
    }

    /// <summary>
    /// Switches each animator's object on or off and starts playback when switching on.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (ImageAnimator imageAnimator in lightEffectArray)
        {
            imageAnimator.gameObject.SetActive(bEnable);
            if (bEnable)
            {
                imageAnimator.Play();
            }
        }
    }

    /// <summary>
    /// Stops count-ups on the win, bet and popup labels and hides the popup.
    /// </summary>
    private void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);

        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// Handles a spin press by phase. When idle it checks the bet against the player's chips, shows
    /// the balance less the bet, sends the request and starts rolling. While rolling it forces an
    /// early stop, and while a win is shown it ends the display timer and any jackpot effect.
    /// Presses in other phases do nothing.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + CurSpinState);
        if (CurSpinState == SpinStateType.SST_IDLE)
        {
            // Cleared before the request is sent so the reply's true value cannot be overwritten
            // afterwards.
            bGetResult = false;
            if (totalBet <= UserController.Instance.User.player.chips)
            {
                winLabel.text = 0 + string.Empty;
                winPopupLabel.text = 0 + string.Empty;
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - totalBet, 
                        false, 2f);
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
        else if(CurSpinState == SpinStateType.SST_ROLLING)
        {
            // Makes JudgeExpectWin give every wheel the same move count so all wheels stop
            // together.
            bIsForceToStop = true;
            StartToStopRolling();
        }
        else if(CurSpinState == SpinStateType.SST_BEGINSHOWEFFECT)
        {
            if(_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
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
    /// Lets InfiniteRoll exit once the result is in and disables the spin button meanwhile.
    /// </summary>
    public void StartToStopRolling()
    {
        bStopSpinWhenRoll = true;
        SetSpinButtonState(SpinButtonStateType.SBST_DISABLE);
    }

    private void PlayResultAnimation()
    {
        DoRoll();
    }

    /// <summary>
    /// Sends the whole bet as betPerLine on one line. The reply callback stores the raw reply and
    /// the first spin, passes its matrix to the result store and sets bGetResult, which Update and
    /// InfiniteRoll wait for. The reply's total fchips against its cost sets WinChips, CurWinType
    /// and bWinGame for the end-of-spin steps.
    /// </summary>
    public void RunFrozenLand()
    {
        SimpleJson.JsonObject requestData = new SimpleJson.JsonObject();
        requestData["slotId"] = SlotID;
        requestData["betPerLine"] = totalBet;
        requestData["betLines"] = 1;

        // 统计
        AnalyticsManager.LogSlotSpin(SlotID, totalBet);

        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, requestData,
            (SimpleJson.JsonObject data) =>
            {
                WinChips = 0;
                spinResultData = data;
                spinResult = JsonHelper.DeserializeObject<FrozenLandResponse>((SimpleJson.JsonObject)data["result"]);
                FrozenLandSpin firstSpin = spinResult.firstSpin;
                _curSpin = spinResult.firstSpin;
                curRespins = firstSpin.respins;
                SetResultMatrix(firstSpin.matrix);
                bGetResult = true;
                WinChips = spinResult.fchips;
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

    private void DoRemoteSpin()
    {
        RunFrozenLand();
    }

    /// <summary>
    /// Plays the spin click and runs Spin whatever the phase.
    /// </summary>
    public override void DoSpin()
    {
        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(SpinSoundClip, false);
        Spin();
    }

    /// <summary>
    /// Forwards to the current state object and keeps bSpinButtonPressed in step with the button.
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
    /// While rolling, the wheels are stopped once the roll timer passes one second and the reply is
    /// in. With no reply, the error box appears when the timer passes 30 seconds; the timer then
    /// restarts, so the box comes back every 30 seconds. The current state ticks each frame, and
    /// Escape goes to the lobby only when idle.
    /// </summary>
    void Update()
    {
        if (CurSpinState == SpinStateType.SST_ROLLING)
        {
            fCurRollTime += Time.deltaTime;
            if (fCurRollTime > NormalAutoStopTime)
            {
                if (bGetResult == true)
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

        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            if (CurSpinState == SpinStateType.SST_IDLE)
            {
                SceneManager.Instance.EnterSceneAsync("Lobby");
            }
        }
    }
}
