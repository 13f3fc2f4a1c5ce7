/*
 * Runs one three-reel slot machine scene. Start builds the reels, registers the spin states and
 * enables either the tournament or the challenge panel. A press in the idle state sends a spin
 * request to the server and starts rolling. Once the result has arrived and a stop is requested,
 * the reels land left to right, and the last reel to land plays the current spin's win effects. If
 * the response holds free spins, each one is rolled in turn before OnSpinEnd finishes the cycle.
 * The methods share state through CurSpinState, bGetResult, bStopSpinWhenRoll, spinResponse,
 * _curSpin, isInFreespin and _curFreespinIndex, so the order of the callbacks matters.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJson;
using TMPro;
using StarUtil;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;

/// <summary>
/// Extends the SlotMachine state machine; CurSpinState decides what each press of the spin button
/// does.
/// </summary>
public class RapidFireSevens : SlotMachine
{

    /// <summary>
    /// Horizontal gap between reel columns, used in InitArena's x formula.
    /// </summary>
    public float LineSepratorSpace = 0.2f;
    public float TileSepratorSpace;
    /// <summary>
    /// One wheel per reel column, by column index; reel 2 supplies the bonus tile, and OnWheelEnd
    /// dispatches on indexes 0 to 2.
    /// </summary>
    private SlotWheel_RapidFireSevens[] lineList;
    [HideInInspector]
    public int totalLine;
    private int totalCell;
    [HideInInspector]
    public bool bGetResult;
    /// <summary>
    /// Set by StartToStopRolling or by QuickRollWheel's delayed action; cleared in OnShowEffectEnd
    /// and at the start of each free spin roll.
    /// </summary>
    private bool bStopSpinWhenRoll;
    [HideInInspector]
    public long WinChips = 150L;
    private bool bWinGame;
    [HideInInspector]
    public bool bIsForceToStop;
    [HideInInspector]
    public bool bIsShowResultEnd = true;
    /// <summary>
    /// Seconds of rolling before Update asks to stop, provided a result has arrived.
    /// </summary>
    private float NormalAutoStopTime = 1f;
    /// <summary>
    /// Seconds without a server result before Update shows a connection error.
    /// </summary>
    private float MaxWaitStopTime = 30f;
    private Coroutine RollCoroutine;
    public Coroutine DelayShowEffectCoroutine;
    private Coroutine WinHighlightCoroutine;
    private Coroutine WinLinesHighlightCoroutine;
    /// <summary>
    /// Seconds of win effect for each WinType, indexed by the enum's ordinal (ten entries, WT_NOWIN
    /// to WT_15X_MORE); filled in Start.
    /// </summary>
    private float[] WinSoundPlayTime = new float[10];
    public ImageAnimator[] RedLightEffectArray;
    public ImageAnimator[] MachineLightEffectArray;
    public ImageAnimator[] ColorfulLightEffectArray;
    public ImageAnimator FreespinTextAnim;
    public Image FreespinBG;
    public ImageAnimator[] FireEffectArray;
    /// <summary>
    /// Color the breath lights return to when the free spin lights are turned off.
    /// </summary>
    private UnityEngine.Color OriBreathColor = new UnityEngine.Color(0.0f, 255f, 255f, 255f);
    public UnityEngine.Color FireColor = UnityEngine.Color.red;
    public Image[] BreathLights;
    public GameObject FreespinTipPanel;
    public GameObject FreespinWinCoinBurst;
    public ImageAnimator MegaWinAnimator;
    public TextMeshProUGUI FreespinMsgTextPro;
    /// <summary>
    /// Copied from each spin result; when true, ShowWinEffectsByWinNumber also starts the jackpot
    /// manager's win display.
    /// </summary>
    private bool bWinProgressive;
    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";
    /// <summary>
    /// Rolling time accumulated by Update, only while CurSpinState is SST_ROLLING.
    /// </summary>
    private float fCurRollTime;
    /// <summary>
    /// Tier of the whole response's fchips against cost, free spins included; it drives
    /// GetCurWinSoundPlayTime, the jackpot display length and the big win check.
    /// </summary>
    private RapidFireSevens.WinType CurWinType;
    [HideInInspector]
    public JsonObject spinResultData;
    [HideInInspector]
    public RapidFireSevensResponse spinResponse;
    private List<Win> CurWins;
    /// <summary>
    /// Running total of chips won across the first spin and every free spin of one round; StartRoll
    /// resets it.
    /// </summary>
    private long CurWinNumber;
    /// <summary>
    /// Pending callback that ends the win effects; Spin can complete it early during
    /// SST_BEGINSHOWEFFECT.
    /// </summary>
    private Timer _showWinEffectTimer;

    //BonusSound
    public AudioClip[] BonusSoundClipArray;
    public AudioClip FeatureBellSoundClip;
    public AudioClip BonusFireSoundClip;
    public AudioClip VoiceOverFreespinClip;
    public AudioClip FreespinBackgroundClip;
    public AudioClip MeageWinClip;

    /// <summary>
    /// Setup order: states first, so the machine is in Idle; then the game type, which InitArena's
    /// tile types read through Globals; then labels and reels.
    /// </summary>
    private void Start()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();
        this.InitStates();
        this.InitSlotType();
        this.infoPanel.gameObject.SetActive(false);
        this.ClosePayTable();
        this.InitLabels();
        this.InitArena();
        // Seconds per win tier; for example an 8x win falls in WT_6X_9X, index 6, which gives 10
        // seconds of effects.
        WinSoundPlayTime[0] = 0.0f;
        WinSoundPlayTime[1] = 1f;
        WinSoundPlayTime[2] = 1f;
        WinSoundPlayTime[3] = 4f;
        WinSoundPlayTime[4] = 5f;
        WinSoundPlayTime[5] = 8f;
        WinSoundPlayTime[6] = 10f;
        WinSoundPlayTime[7] = 12f;
        WinSoundPlayTime[8] = 15f;
        WinSoundPlayTime[9] = 21f;

        // With challenges off for this slot, the tournament is shown and set up with the current
        // bet. Otherwise the challenge panel is shown. The null checks only guard hiding the
        // unused panel.
        if (!EconomyController.Instance.GetSlotEconomy(this.SlotID).enableChallenge)
        {
            if (challengeManager != null)
            {
                this.challengeManager.gameObject.SetActive(false);
            }

            this.tournamentManager.gameObject.SetActive(true);
            this.tournamentManager.InitTournament(this.SlotID, this.totalBet);
            this.tournamentManager.UpdateBet(this.totalBet);
        }
        else
        {
            if (tournamentManager != null)
            {
                this.tournamentManager.gameObject.SetActive(false);
            }

            this.challengeManager.InitChallenge(this.SlotID, true);
            this.challengeManager.gameObject.SetActive(true);
        }

        InitJackpotManager(this.totalBet);
    }

    private void InitSlotType()
    {
        // Must run before InitArena, which asks Globals for random and blank tile ids.
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);
    }

    private void InitStates()
    {
        // States are registered under string names; GoToState and IsInState elsewhere depend on
        // these exact strings.
        this.AddState(new SlotMachineStateIdle<RapidFireSevens>(this, "Idle"));
        this.AddState(new SlotMachineStateSpinOnce<RapidFireSevens>(this, "SpinOnce"));
        this.AddState(new SlotMachineStateAutoSpin<RapidFireSevens>(this, "AutoSpin"));
        this.AddState(new SlotMachineStateRespin<RapidFireSevens>(this, "Respin"));
        this.AddState(new SlotMachineStateAutoRespin<RapidFireSevens>(this, "AutoRespin"));
        this.GoToState("Idle");
        Debug.Log("Init State End");
    }

    private void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        // Counts the win label from its current value up to val over time seconds.
        NumberCounter.Instance.SetTextCountTo(this.winLabel, val, time);
    }

    /// <summary>
    /// Phases of one spin cycle; Spin branches on these, and SST_FREESPIN makes presses fall
    /// through to the ignored case.
    /// </summary>
    public enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
        SST_FREESPIN
    }

    /// <summary>
    /// Ordinals index RollingSoundClipArray in pairs: a loop clip followed by its terminator clip.
    /// </summary>
    private enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_ROLLING3,
        RST_ROLLING3TERMINATOR,
        RST_NUM
    }

    private RapidFireSevens.SpinStateType CurSpinState;

    public void SetCurSpinState(RapidFireSevens.SpinStateType sst)
    {
        this.CurSpinState = sst;
    }

    /// <summary>
    /// Drops the reference to the delayed effect-end coroutine without stopping it.
    /// </summary>
    public override void InitIdle()
    {
        this.SetCurSpinState(RapidFireSevens.SpinStateType.SST_IDLE);
        DelayShowEffectCoroutine = null;
    }

    private void InitLabels()
    {
        this.InitBet();
        this.SetWin(0L);
    }

    /// <summary>
    /// Builds totalLine reels, each with totalCell tiles parented under a frame object. The tile
    /// height used here is half the prefab's ShapeHeight, so tiles sit at half-height steps.
    /// </summary>
    private void InitArena()
    {
        this.totalLine = GameDefines.MaxLineNum;
        this.totalCell = GameDefines.MaxCellsPerLine;
        this.lineList = new SlotWheel_RapidFireSevens[this.totalLine];
        float width = this.cellItemPrefab.GetComponent<SlotTile_RapidFireSevens>().ShapeWidth;
        float height = this.cellItemPrefab.GetComponent<SlotTile_RapidFireSevens>().ShapeHeight / 2.0f;
        Debug.Log("LeftTopLocPos:" + this.PanelLeftTop.localPosition);
        Debug.Log("BottomRightLocPos:" + this.PanelRightBottom.localPosition);
        List<int> numList = new List<int>();
        numList.Add(5);

        // Each reel gets a frame object "BaseNNN" holding the wheel object "LineNNN".
        for (int lineIndex = 0; lineIndex < this.totalLine; ++lineIndex)
        {
            GameObject frameObj = new GameObject();
            frameObj.name = "Base" + (lineIndex + 1).ToString("000");
            RectTransform frameRectTransform = frameObj.AddComponent<RectTransform>();
            frameObj.transform.SetParent(this.transform);
            frameObj.transform.localScale = Vector3.one;
            GameObject lineObj = new GameObject();
            lineObj.transform.parent = frameObj.transform;
            lineObj.AddComponent<RectTransform>();
            SlotWheel_RapidFireSevens slotWheel = lineObj.AddComponent<SlotWheel_RapidFireSevens>();
            Transform lineTransform = lineObj.transform;
            lineTransform.SetParent(frameObj.transform);
            frameRectTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            // Column x: left edge plus index times (width + gap) plus half a width; with width 100
            // and gap 0.2, reel 1 sits at left + 150.2.
            float x = this.PanelLeftTop.localPosition.x + lineIndex * (width + this.LineSepratorSpace) + width / 2f;
            float y = height;
            lineTransform.localPosition = new Vector3(x, y, 0.0f);
            lineTransform.localScale = Vector3.one;
            lineObj.name = "Line" + (lineIndex + 1).ToString("000");
            slotWheel.Items = new SlotTile_RapidFireSevens[this.totalCell];

            for (int itemIndex = 0; itemIndex < this.totalCell; ++itemIndex)
            {
                GameObject itemObj = UnityEngine.Object.Instantiate<GameObject>(this.cellItemPrefab);
                itemObj.name = "Tile" + (itemIndex + 1).ToString("000");
                Transform transform = itemObj.transform;
                SlotTile_RapidFireSevens slotTile = itemObj.GetComponent<SlotTile_RapidFireSevens>();
                // Even slots get a random symbol and odd slots a blank, so symbols and blanks
                // alternate down each reel.
                if (itemIndex % 2 == 0)
                    slotTile.SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, numList));
                else
                    slotTile.SetTileType(Globals.Instance.GetCurBlankItemId());
                slotWheel.Items[itemIndex] = slotTile;
                slotTile.idx = itemIndex;
                transform.SetParent(lineTransform);
                // Tile y is height minus index times height: tile 0 at +height, tile 1 at 0, tile
                // 2 at -height, and so on downward.
                transform.localPosition = Vector3.down * (itemIndex * height - height);
                transform.localScale = Vector3.one;
                transform.localRotation = Quaternion.identity;
                // Each tile's move-end event goes to its wheel, which is expected to raise
                // OnWheelMoveEnd when the reel finishes.
                slotTile.OnTileMoveEnd = new SlotTileBase.TileMoveEnd(slotWheel.OnLastTileMoveEnd);
            }

            slotWheel.Index = lineIndex;
            this.lineList[lineIndex] = slotWheel;

            // Registers per-reel ids through AddFreespinExceptID: 8 on reels 0 and 1, 9 on reels 1
            // and 2. How they are used is up to the wheel class.
            if (lineIndex == 0)
            {
                slotWheel.AddFreespinExceptID(8);
            }
            else if (lineIndex == 1)
            {
                slotWheel.AddFreespinExceptID(8);
                slotWheel.AddFreespinExceptID(9);
            }
            else if (lineIndex == 2)
            {
                slotWheel.AddFreespinExceptID(9);
            }

            // Wheel end goes to OnWheelEnd for the per-reel dispatch; the moves-left callback
            // plays the stop sound.
            slotWheel.OnWheelMoveEnd = new SlotWheelBase.WheelMoveEndMethod(this.OnWheelEnd);
            slotWheel.OnWheelMoveTimesLeft = new SlotWheelBase.OnWheelMoveTimesLeftMethod(this.OnWheelMoveTimesLeft);
        }
    }

    public void StopAllEffect()
    {
        // Clears sounds, win-line highlights, light effects, counting labels and falling coins
        // before a new roll.
        this.StopAllRollingSounds();
        this.ClearHighlightResult();
        this.StopWinEffects();
        this.StopTextEffect();
        this.FallDownCoinEffect.StopToFall();
    }

    private void ResetWheels()
    {
        foreach (SlotWheel_RapidFireSevens lineObj in this.lineList)
            lineObj.Reset();
    }

    private void SetWheelToFreespin(bool freespin)
    {
        foreach (SlotWheel_RapidFireSevens lineObj in this.lineList)
            lineObj.isInFreespin = freespin;
    }

    private void StartRoll()
    {
        // Effects are stopped and wheels reset before the roll coroutine starts, so no leftover
        // highlight runs on moving reels.
        this.StopAllEffect();
        this.ResetWheels();

        // bGetResult is not reset here; Spin clears it before sending the request.
        this.StartCoroutine(this.InfiniteRoll(GameDefines.RepeatTime));
        this.PlaySpinSound();
        this.SetCurSpinState(SpinStateType.SST_ROLLING);
        this.bIsForceToStop = false;
        this.bIsShowResultEnd = false;
        this.SetBetDownButtonActive(false);
        this.SetBetUpButtonActive(false);
        this.CurWinNumber = 0L;
        // Per-round totals and the free spin flag reset, so each new spin starts outside free
        // spins.
        this._curFreespinIndex = 0;
        this.winLabel.text = "0";
        this.isInFreespin = false;

        PlayerDataManager.Instance.SetHomeButtonActive(false);

        this.DelaySounds.Clear();
    }

    /// <summary>
    /// Loads a response from a local editor config file in place of the server and applies its
    /// first spin's matrix.
    /// </summary>
    private void FakeData()
    {
        StreamReader openFile = FileManager.OpenReadFileInEditor("Configs/RapidFireSevensResult.json");
        spinResponse = JsonHelper.DeserializeObject<RapidFireSevensResponse>(openFile.ReadToEnd());
        _curSpin = spinResponse.firstSpin;
        SetResultMatrix(_curSpin.matrix);
    }

    /// <summary>
    /// Restarts every reel's roll each fTime seconds. As a do-while it runs at least once, and it
    /// exits only when the result has arrived and a stop was requested. It then hands off to the
    /// landing roll.
    /// </summary>
    private IEnumerator InfiniteRoll(float fTime)
    {
        do
        {
            for (int i = 0; i < this.totalLine; ++i)
                this.lineList[i].StartRollCell();
            yield return new WaitForSeconds(fTime);
        }
        while (!this.bGetResult || !this.bStopSpinWhenRoll);
        this.PlayResultAnimation();
    }

    /// <summary>
    /// Rolls one free spin. The server result is already held, so the roll ends once the delayed
    /// action sets bStopSpinWhenRoll after time seconds. SST_FREESPIN makes Spin ignore presses
    /// meanwhile.
    /// </summary>
    private void QuickRollWheel(float time)
    {
        this.winPopupbox.gameObject.SetActive(false);
        this.FallDownCoinEffect.StopToFall();
        this.bIsForceToStop = false;
        this.bStopSpinWhenRoll = false;
        this.SetCurSpinState(RapidFireSevens.SpinStateType.SST_FREESPIN);
        this.StartCoroutine(this.InfiniteRoll(GameDefines.RepeatTime));
        this.StartCoroutine(this.DelayAction(time, () =>
        {
            this.bStopSpinWhenRoll = true;
        }));
    }

    private void OnWheelMoveTimesLeft(int count)
    {
        // Plays the stop sound only when the reel has exactly one move left.
        if (count != 1)
            return;
        AudioManager.Instance.PlaySoundEffect(this.StopSoundClip, false);
    }

    private void DoRoll()
    {
        this.DoExpectWinRoll();
    }

    /// <summary>
    /// Computes per-reel move counts, switches to SST_SHOWRESULTROLLING and starts all reel landing
    /// coroutines at once.
    /// </summary>
    private void DoExpectWinRoll()
    {
        int[] wheelCount;
        float[] repeatMoveTime;
        float[] lastMoveTime;
        this.JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime);
        this.SetCurSpinState(RapidFireSevens.SpinStateType.SST_SHOWRESULTROLLING);
        for (int lineIndex = 0; lineIndex < this.totalLine; ++lineIndex)
            this.StartCoroutine(this.lineList[lineIndex].RollWheel(wheelCount[lineIndex], repeatMoveTime[lineIndex], lastMoveTime[lineIndex]));
    }

    /// <summary>
    /// Every reel gets ResultCellNumPerLine + 1 moves plus 8 per reel index; with a base of N,
    /// reels need N, N+8 and N+16 moves, so they land left to right. On a forced stop the extra is
    /// 0, so all three need N. The arrays have fixed length 3.
    /// </summary>
    private void JudgeExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        int num = GameDefines.ResultCellNumPerLine + 1;
        int cellIndex = 8;
        if (this.bIsForceToStop)
            cellIndex = 0;
        wheelCount = new int[3] { num, num, num };
        repeatMoveTime = new float[3] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[3] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };
        for (int wheelIndex = 0; wheelIndex < this.totalLine; ++wheelIndex)
            wheelCount[wheelIndex] = num + wheelIndex * cellIndex;
    }

    /// <summary>
    /// Only reel 2's end carries logic; the handlers for reels 0 and 1 are empty.
    /// </summary>
    public void OnWheelEnd(SlotWheelBase wheel)
    {
        switch ((wheel as SlotWheel_RapidFireSevens).Index)
        {
            case 0:
                this.OnExpectWinWheelOneEnd();
                break;
            case 1:
                this.OnExpectWinWheelTwoEnd();
                break;
            case 2:
                this.OnExpectWinWheelThreeEnd();
                break;
        }
    }

    private void OnExpectWinWheelOneEnd()
    {
    }

    private void OnExpectWinWheelTwoEnd()
    {
    }

    /// <summary>
    /// Uses the whole response's tier, not the current spin's, and returns 0 when the round has no
    /// win.
    /// </summary>
    public float GetCurWinSoundPlayTime()
    {
        if (this.bWinGame)
            return this.WinSoundPlayTime[(int)this.CurWinType];
        return 0.0f;
    }

    /// <summary>
    /// Runs when reel 2 lands, for the first spin and for every free spin. If this spin has wins,
    /// it highlights them, adds its fchips to the running total and plays effects for the tier's
    /// duration. After that duration (0 with no wins) the timer clears everything and calls
    /// CheckFreespin.
    /// </summary>
    private void OnExpectWinWheelThreeEnd()
    {
        this.StopSpinSound();
        float totalPlayTime = 0.0f;
        if (this._curSpin.wins.Count > 0)
        {
            this.HighlightResult(this._curSpin.wins);
            this.CurWinNumber += _curSpin.fchips;
            totalPlayTime += this.ShowWinEffectsByWinNumber(_curSpin.fchips);
        }

        _showWinEffectTimer = Timer.Register(totalPlayTime, () =>
        {
            this.StopWinEffects();
            this.StopTextEffect();
            this.StopAllDelaySound();
            this.ClearHighlightResult();

            CheckFreespin();
        });
    }

    /// <summary>
    /// On show, restarts the animation and fades its image from half alpha to full over 0.5 seconds
    /// with DOTween.
    /// </summary>
    private void ShowFreespinTextAnim(bool bShow)
    {
        if (bShow)
        {
            this.FreespinTextAnim.gameObject.SetActive(true);
            this.FreespinTextAnim.Play(0);

            //Aplha: 0.5 -> 1
            Color c = Color.white;
            c.a = 0.5f;
            FreespinTextAnim.GetComponent<Image>().color = c;
            FreespinTextAnim.GetComponent<Image>().DOFade(1.0f, 0.5f);
        }
        else
        {
            this.FreespinTextAnim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// On show, tints the breath lights and fire effects with FireColor and shows the background at
    /// 30% alpha; on hide, restores OriBreathColor and hides both.
    /// </summary>
    private void ShowFreespinLight(bool bShow)
    {
        if (bShow)
        {
            foreach (var image in BreathLights)
                image.color = FireColor;
            FreespinBG.color = new Color(FireColor.r, FireColor.g, FireColor.b, 0.3f);
            FreespinBG.gameObject.SetActive(true);

            UtilityFunctions.SetImageAnimatorsColor(FireEffectArray, FireColor);
            UtilityFunctions.ShowImagesEffect(FireEffectArray, true);
        }
        else
        {
            FreespinBG.gameObject.SetActive(false);
            foreach (var image in BreathLights)
                image.color = OriBreathColor;

            UtilityFunctions.ShowImagesEffect(FireEffectArray, false);
        }
    }

    private bool isInFreespin;
    private RapidFireSevensResult _curSpin;
    private int _curFreespinIndex = 0;
    /// <summary>
    /// Three paths: the first spin ended with free spins pending, so play the intro and start them;
    /// the first spin ended with none, so finish; or one free spin ended, so advance to the next.
    /// </summary>
    private void CheckFreespin()
    {
        //Check free spin first
        if (!this.isInFreespin)
        {
            if (spinResponse.freeSpins.Count > 0)
            {
                // The bonus effect shows only if the tile at index 2 of reel 2 is the bonus type;
                // the intro sequence runs either way.
                var bonusTile = this.lineList[2].GetTileByIndex(2) as SlotTile_RapidFireSevens;
                if (bonusTile.GetTileType() == (int)RapidFireSevensItemType.RFSIT_BONUS)
                {
                    bonusTile.ShowBonusEffect(true);
                }
                AudioManager.Instance.PlaySoundEffect(this.BonusFireSoundClip, false);
                // Timeline from here: at 0 s the fire sound, at 1 s the bell, at 2 s the bell
                // stops and the voice, text, lights and tip panel appear, and at 3 s the
                // background loop starts and StartFreespin runs.
                this.StartCoroutine(DelayAction(1.0f, () =>
                {
                    //play featurebell
                    AudioManager.Instance.PlaySoundEffect(this.FeatureBellSoundClip, false);
                    this.StartCoroutine(DelayAction(1.0f, () =>
                    {
                        AudioManager.Instance.StopSoundEffect(this.FeatureBellSoundClip);
                        AudioManager.Instance.PlaySoundEffect(this.VoiceOverFreespinClip, false);
                        ShowFreespinTextAnim(true);
                        ShowFreespinLight(true);

                        this.FreespinTipPanel.gameObject.SetActive(true);
                        this.StartCoroutine(DelayAction(1.0f, () =>
                        {
                            AudioManager.Instance.PlaySoundEffect(FreespinBackgroundClip, true);
                            ShowFreespinTextAnim(false);
                            StartFreespin();
                        }));
                    }));
                }));

                // Set at once, before the delayed actions, so StartFreespin sees isInFreespin true
                // three seconds later.
                this.isInFreespin = true;
                SetWheelToFreespin(true);
            }
            else
            {
                OnFirstSpinEnd();
            }
        }
        else
        {
            OnOnceFreespinEnd();
        }
    }

    /// <summary>
    /// Loads freeSpins[_curFreespinIndex], applies its matrix and progressive flag, then after 0.5
    /// s rolls for 1.5 s. With three free spins, indexes 0, 1 and 2 are played, and index 3 leads
    /// to OnFreespinEnd.
    /// </summary>
    private void StartFreespin()
    {
        if (this.isInFreespin && _curFreespinIndex < this.spinResponse.freeSpins.Count)
        {
            this._curSpin = this.spinResponse.freeSpins[this._curFreespinIndex];
            this.SetResultMatrix(this._curSpin.matrix);
            bWinProgressive = _curSpin.winProgressive;
            this.StartCoroutine(this.DelayAction(0.5f, () =>
            {
                QuickRollWheel(1.5f);
            }));
        }
        else
        {
            OnFreespinEnd();
        }
    }

    private void OnOnceFreespinEnd()
    {
        // The index advances before the 0.5 s delay, so StartFreespin reads the next entry.
        _curFreespinIndex++;
        this.StartCoroutine(DelayAction(0.5f, () =>
        {
            StartFreespin();
        }));
    }

    private void OnFirstSpinEnd()
    {
        OnSpinEnd();
    }

    private void ShowFreespinMsg(string msg, float time)
    {
        // Shows the text, then after time seconds fades it out over 0.5 s.
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);

        this.StartCoroutine(DelayAction(time, () =>
        {
            FreespinMsgTextPro.DOFade(0, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    /// <summary>
    /// Restores alpha to 1 after the fade, so the next ShowFreespinMsg is visible.
    /// </summary>
    private void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);
        var c = FreespinMsgTextPro.color;
        c.a = 1;
        FreespinMsgTextPro.color = c;
    }

    private void OnFreespinEnd()
    {
        // Free spin winnings are the response total minus the first spin's chips; for example 5000
        // - 1000 = 4000.
        long totalWin = spinResponse.fchips - spinResponse.firstSpin.chips;
        string msg = "Free Spins Total Win:" + totalWin.ToString("#,##0") + "!";

        FreespinWinCoinBurst.SetActive(true);
        float time = 4.0f;

        // Winnings above ten times the cost trigger the mega win and extend the display to 10
        // seconds; 4000 against a cost of 300 is about 13, so it does.
        if (totalWin / spinResponse.cost > 10)
        {
            time = 10.0f;
            MegaWinAnimator.gameObject.SetActive(true);
            MegaWinAnimator.Play(0);
            AudioManager.Instance.PlaySoundEffect(MeageWinClip, false);
        }

        ShowFreespinMsg(msg, time);

        // The cleanup waits for the same time as the message, then ends the round through
        // OnSpinEnd.
        this.StartCoroutine(DelayAction(time, () =>
        {
            MegaWinAnimator.gameObject.SetActive(false);
            FreespinWinCoinBurst.SetActive(false);
            this.FreespinTipPanel.gameObject.SetActive(false);

            AudioManager.Instance.StopSoundEffect(this.FreespinBackgroundClip);
            AudioManager.Instance.StopSoundEffect(this.MeageWinClip);
            ShowFreespinLight(false);
            SetWheelToFreespin(false);

            this.OnSpinEnd();
        }));
    }

    /// <summary>
    /// Delay before OnShowEffectEnd: 0.5 s after a win plus 0.5 s in AutoSpin. A win in AutoSpin
    /// waits 1.0 s, and a manual spin with no win runs it at 0.
    /// </summary>
    private void OnSpinEnd()
    {
        float showSpinResultCostTime = 0.0f;
        float showEffectToEndTime = 0.0f;

        if (this.bWinGame)
            showSpinResultCostTime = 0.5f;
        if (this.IsInState("AutoSpin"))
            showEffectToEndTime = showSpinResultCostTime + 0.5f;
        else
            showEffectToEndTime = showSpinResultCostTime;

        Debug.Log("ShowResultCostTime:" + showSpinResultCostTime);

        this.StopSpinSound();

        this.ShowSpinResult(showSpinResultCostTime);
        Debug.Log("End of ShowSpin Result");

        this.SetCurSpinState(RapidFireSevens.SpinStateType.SST_BEGINSHOWEFFECT);

        // Stored so the pending end-of-effect call is reachable; InitIdle clears the reference.
        this.DelayShowEffectCoroutine = this.StartCoroutine(this.DelayAction(showEffectToEndTime, () =>
        {
            this.OnShowEffectEnd();
        }));
    }

    /// <summary>
    /// Closes the cycle: clears the stop flag and roll timer, marks the result shown, and
    /// re-enables the bet and home buttons. It then tells the current state the spin ended, which
    /// is where AutoSpin can continue.
    /// </summary>
    public void OnShowEffectEnd()
    {
        this.bStopSpinWhenRoll = false;
        this.SetCurSpinState(RapidFireSevens.SpinStateType.SST_SHOWEFFCTEND);
        this.fCurRollTime = 0.0f;
        Debug.Log("Show Win Results End");

        this.bIsShowResultEnd = true;
        this.SetBetDownButtonActive(true);
        this.SetBetUpButtonActive(true);
        PlayerDataManager.Instance.SetHomeButtonActive(true);

        if (this.CurWinType == RapidFireSevens.WinType.WT_15X_MORE)
        {
            // Range(0, 100) on ints yields 0 to 99, and the test is <=, so a chance of 30 matches
            // 31 of the 100 values. Either prompt stops auto spin before opening.
            if(UnityEngine.Random.Range(0, 100) <= EconomyController.Instance.Economy.bigWinWheel.pricing.chance)
            {
                this.StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(this.CurWinNumber);
            }
            else if (UserController.Instance.CanRateApp())
            {
                this.StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }

        this.GetCurState().OnSpinEnd();
    }

    public void ShowSpinResult(float time, bool updateUserChips = true)
    {
        // Returns quietly when no server response is held.
        if (spinResultData == null)
            return;

        // 用户信息.
        User user = JsonHelper.DeserializeObject<User>((JsonObject)this.spinResultData["user"]);

        // 经验、level、奖池信息
        LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)this.spinResultData["expAndLevelAndBonus"]);

        // The delayed update reads the user's chips after UpdateUser below has already run, so the
        // label counts to the new balance.
        if (WinChips > 0)
        {
            if (updateUserChips)
            {
                this.StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, time);
                }));
            }
        }

        UserController.Instance.UpdateUser(user);

        // Challenge data is read only when the slot economy enables challenges, the same condition
        // that adds the flag to the request.
        if (EconomyController.Instance.GetSlotEconomy(this.SlotID).enableChallenge)
        {
            ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)this.spinResultData["challenge"]);
            this.challengeManager.UpdateChallenge(challengeResult);
        }

        PlayerDataManager.Instance.UpdateLevelBarProgress();
        PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
    }

    /// <summary>
    /// Only one highlight loop runs at a time; ClearHighlightResult must null the handle before
    /// another can start.
    /// </summary>
    private void HighlightResult(List<Win> wins)
    {
        if (this.WinLinesHighlightCoroutine != null)
            return;
        this.WinLinesHighlightCoroutine = this.StartCoroutine(this.ShowWinLinesHighLight(wins));
    }

    /// <summary>
    /// Each win's line holds one row offset per reel, added to WheelMiddleLineIndex; offsets past
    /// totalLine are skipped. Acts on CurWins.
    /// </summary>
    private void HighlightWinLines(bool bHighlight)
    {
        if (this.CurWins == null)
            return;

        for (int i = 0; i < this.CurWins.Count; i++) {
			var win = this.CurWins[i];
			for (int j = 0; j < win.line.Count; j++) {
				if (j >= this.totalLine)
					continue;
				var lineI = this.lineList[j];
				if (bHighlight) {
					lineI.ShowChoice (GameDefines.WheelMiddleLineIndex + win.line [j], 1f, 0);
				} else {
					lineI.StopShowChoice (GameDefines.WheelMiddleLineIndex + win.line [j]);
				}
		    }
        }
    }

    /// <summary>
    /// Loops until stopped by ClearHighlightResult. It shows all wins together for 1 s, pauses 0.3
    /// s, shows each win alone for 1 s, then pauses 0.3 s. With two wins one cycle lasts 1.3 + 2 +
    /// 0.3 = 3.6 s.
    /// </summary>
    private IEnumerator ShowWinLinesHighLight(List<Win> wins)
    {
        if (this.spinResultData == null)
            yield return null;

        if (wins.Count <= 0)
            yield return null;

        float showAllLinesTime = 1.0f; //显示所有中奖项时显示时长
        float showPerItemTime = 1.0f;  //依次显示中奖项单个时显示时长

        while (true)
        {
            //Show highlight effects all together
            for (int index = 0; index < wins.Count; index++)
            {
                var win = wins[index];
                for (int i = 0; i < win.line.Count; i++)
                {
                    if (i >= this.totalLine)
                        continue;

                    var lineI = this.lineList[i];

                    lineI.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[i], showAllLinesTime, 1);
                }
            }
            yield return new WaitForSeconds(showAllLinesTime + 0.3f);

            //Show highlight effects one by one
            for (int index = 0; index < wins.Count; index++)
            {
                var win = wins[index];
                for (int i = 0; i < win.line.Count; i++)
                {
                    if (i >= this.totalLine)
                        continue;

                    var lineI = this.lineList[i];

                    lineI.ShowChoice(GameDefines.WheelMiddleLineIndex + win.line[i], showPerItemTime, 1);
                }

                yield return new WaitForSeconds(showPerItemTime);
            }
            yield return new WaitForSeconds(0.3f);
        }
    }

    private void ClearHighlightResult()
    {
        if(WinLinesHighlightCoroutine != null)
        {
            this.StopCoroutine(this.WinLinesHighlightCoroutine);
            this.WinLinesHighlightCoroutine = null;
        }
        this.HighlightWinLines(false);
    }

    /// <summary>
    /// Win tiers by multiple of the spin cost; the ordinal indexes WinSoundPlayTime.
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
        WT_MAXNUM
    }

    /// <summary>
    /// Each tier's lower bound is inclusive: 4.0 gives WT_4X_5X, 14.99 gives WT_12X_15X and 15.0
    /// gives WT_15X_MORE; zero or less is no win.
    /// </summary>
    private RapidFireSevens.WinType GetWinTypeBy(float winTimes)
    {
        RapidFireSevens.WinType winType;
        if (winTimes <= 0)
            winType = RapidFireSevens.WinType.WT_NOWIN;
        else if (winTimes < 1.0f)
            winType = RapidFireSevens.WinType.WT_LE_1X;
        else if (winTimes < 2.0f)
            winType = RapidFireSevens.WinType.WT_1X_2X;
        else if (winTimes < 4.0f)
            winType = RapidFireSevens.WinType.WT_2X_4X;
        else if (winTimes < 5.0f)
            winType = RapidFireSevens.WinType.WT_4X_5X;
        else if (winTimes < 6.0f)
            winType = RapidFireSevens.WinType.WT_5X_6X;
        else if (winTimes < 9.0f)
            winType = RapidFireSevens.WinType.WT_6X_9X;
        else if (winTimes < 12.0f)
            winType = RapidFireSevens.WinType.WT_9X_12X;
        else if (winTimes < 15.0f)
            winType = RapidFireSevens.WinType.WT_12X_15X;
        else
            winType = RapidFireSevens.WinType.WT_15X_MORE;
        return winType;
    }

    /// <summary>
    /// Divides winNum by the cost to pick a tier. Tiers below 5x light only the red lights. From 5x
    /// the popup counts up, coins fall and colorful lights play, and 15x and above use the third
    /// rolling sound pair. Returns the tier's seconds, which the caller uses as the effect timer;
    /// 2400 at cost 300 is 8x, WT_6X_9X, 10 s.
    /// </summary>
    private float ShowWinEffectsByWinNumber(long winNum)
    {
        var winTimes = (float)((double)winNum / spinResponse.cost);
        RapidFireSevens.WinType winType = this.GetWinTypeBy(winTimes);
        RapidFireSevens.RollingSoundType rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING1;
        RapidFireSevens.RollingSoundType rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING1;
        float time = this.WinSoundPlayTime[(int)winType];

        // The jackpot display gets its duration from CurWinType, the whole response's tier; for
        // tiers of 5x and above the switch below reactivates the popup hidden here.
        if (bWinProgressive && jackpotManager != null)
        {
            //Hide winpopup box
            this.winPopupbox.SetActive(false);
            jackpotManager.ShowJackPotWin(_curSpin.chips, this.WinSoundPlayTime[(int)this.CurWinType]);
        }

        switch (winType)
        {
            case RapidFireSevens.WinType.WT_LE_1X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING1;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING1TERMINATOR;

                this.ShowLightEffect(this.RedLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_1X_2X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING1;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING1TERMINATOR;
                this.ShowLightEffect(this.RedLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_2X_4X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING1;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING1TERMINATOR;
                this.ShowLightEffect(this.RedLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_4X_5X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING1;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING1TERMINATOR;
                this.ShowLightEffect(this.RedLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_5X_6X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING2;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING2TERMINATOR;
                this.winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(this.winPopupLabel, winNum, time);
                this.FallDownCoinEffect.StartToFall();
                this.ShowLightEffect(this.ColorfulLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_6X_9X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING2;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING2TERMINATOR;
                this.winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(this.winPopupLabel, winNum, time);
                this.FallDownCoinEffect.StartToFall();
                this.ShowLightEffect(this.ColorfulLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_9X_12X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING2;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING2TERMINATOR;
                this.winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(this.winPopupLabel, winNum, time);
                this.FallDownCoinEffect.StartToFall();
                this.ShowLightEffect(this.ColorfulLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_12X_15X:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING2;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING2TERMINATOR;
                this.winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(this.winPopupLabel, winNum, time);
                this.FallDownCoinEffect.StartToFall();
                this.ShowLightEffect(this.ColorfulLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_15X_MORE:
                rSoundType1 = RapidFireSevens.RollingSoundType.RST_ROLLING3;
                rSoundType2 = RapidFireSevens.RollingSoundType.RST_ROLLING3TERMINATOR;
                this.winPopupbox.SetActive(true);
                NumberCounter.Instance.SetTextCountTo(this.winPopupLabel, winNum, time);
                this.FallDownCoinEffect.StartToFall();
                this.ShowLightEffect(this.ColorfulLightEffectArray, true);
                break;
            case RapidFireSevens.WinType.WT_NOWIN:
                break;
            default:
                Debug.LogError("Unknown WinType");
                break;
        }

        // Counts the win label to the round's running total, not just this spin's win.
        this.SetWin(this.CurWinNumber, time);
        // Plays the tier's loop sound for the effect time, followed by its terminator clip.
        this.PlaySoundWhileTime(this.RollingSoundClipArray[(int)rSoundType1], time, this.RollingSoundClipArray[(int)rSoundType2]);
        this.CurSpinState = RapidFireSevens.SpinStateType.SST_BEGINSHOWEFFECT;

        return time;
    }

    public void StopWinEffects()
    {
        // Turns off all three light groups regardless of which the tier turned on.
        this.ShowLightEffect(this.RedLightEffectArray, false);
        this.ShowLightEffect(this.ColorfulLightEffectArray, false);
        this.ShowLightEffect(this.MachineLightEffectArray, false);
    }

    /// <summary>
    /// Enabling restarts each animation from frame 0; disabling only hides the objects.
    /// </summary>
    private void ShowLightEffect(ImageAnimator[] lightEffectArray, bool bEnable)
    {
        foreach (var image in lightEffectArray)
        {
            image.gameObject.SetActive(bEnable);
            if (bEnable)
                image.Play(0);
        }
    }

    /// <summary>
    /// Stops counting on the win, bet and popup labels and hides the popup.
    /// </summary>
    private void StopTextEffect()
    {
        NumberCounter.Instance.Stop(this.winLabel);
        NumberCounter.Instance.Stop(this.betLabel);
        NumberCounter.Instance.Stop(this.winPopupLabel);
        this.winPopupbox.SetActive(false);
    }

    /// <summary>
    /// Branches on CurSpinState. Idle starts a spin if chips cover the bet. Rolling forces a stop.
    /// Showing effects cuts them short. Any other state ignores the press.
    /// </summary>
    public void Spin()
    {
        Debug.Log("I am in state:" + this.CurSpinState);
        if (this.CurSpinState == RapidFireSevens.SpinStateType.SST_IDLE)
        {
            // Cleared before the request so a previous round's result cannot end this roll.
            this.bGetResult = false;
            if (this.totalBet <= UserController.Instance.User.player.chips)
            {
                this.winLabel.text = "" + 0;
                this.winPopupLabel.text = "" + 0;

                // The display deducts the bet at once; the real balance comes later from the
                // server's user data in ShowSpinResult.
                PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips - this.totalBet, false, 2f);

                // The request goes out before rolling starts; its callback arrives later and sets
                // bGetResult.
                this.DoRemoteSpin();
                this.StartRoll();

            }
            else
            {
                // Not enough chips: leaves auto spin, returns to Idle and opens the out-of-credit
                // window.
                this.StopAutoSpin();
                this.GoToState("Idle");
                PlayerDataManager.Instance.outOfCreditManager.Open();
            }
        }
        else if (this.CurSpinState == RapidFireSevens.SpinStateType.SST_ROLLING)
        {
            Debug.Log("I am in rolling effect...");
            this.bIsForceToStop = true;
            this.StartToStopRolling();
        }
        else
        {
            if (this.CurSpinState != RapidFireSevens.SpinStateType.SST_BEGINSHOWEFFECT)
                return;
            Debug.Log("I am showing effect...");

            if(jackpotManager != null)
                jackpotManager.CancelJackPotWinEffect();

            //Cancel WinEffect'Timer
            if (_showWinEffectTimer != null && !_showWinEffectTimer.isDone)
                _showWinEffectTimer.CompleteRightNow();
        }


    }

    /// <summary>
    /// The roll ends at InfiniteRoll's next check, and only once the result has also arrived; the
    /// spin button stays disabled meanwhile.
    /// </summary>
    public void StartToStopRolling()
    {
        this.bStopSpinWhenRoll = true;
        this.SetSpinButtonState(SlotMachine.SpinButtonStateType.SBST_DISABLE);
    }

    private void PlayResultAnimation()
    {
        this.DoRoll();
    }

    /// <summary>
    /// Sends slot id, the total bet as betPerLine and one bet line. The callback stores the raw
    /// data, parses the response, applies the first spin's matrix and computes the round's win
    /// tier.
    /// </summary>
    public void RunRapidFireSevens()
    {
        JsonObject jsonObject = new JsonObject();

        jsonObject["slotId"] = this.SlotID;
        jsonObject["betPerLine"] = this.totalBet;
        jsonObject["betLines"] = 1;
        if (EconomyController.Instance.GetSlotEconomy(this.SlotID).enableChallenge)
        {
            jsonObject["enableChallenge"] = true;
        }

        AnalyticsManager.LogSlotSpin(SlotID, totalBet);
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, jsonObject, (JsonObject data) => {

            // Cleared first so a failure in parsing below leaves no stale win amount.
            WinChips = 0;
            this.spinResultData = data;
            this.spinResponse = JsonHelper.DeserializeObject<RapidFireSevensResponse>((JsonObject)this.spinResultData["result"]);
            //wheel的第一次spin
            this._curSpin = this.spinResponse.firstSpin;

            this.SetResultMatrix(_curSpin.matrix);

            //判断渐进的中jackpot
            bWinProgressive = _curSpin.winProgressive;

            // From here Update or a forced stop can end the roll.
            this.bGetResult = true;
            this.WinChips = this.spinResponse.fchips;

            // The tier covers the whole round's fchips, free spins included; 600 at cost 300 is
            // 2.0, WT_2X_4X, so bWinGame is true.
            float winTimes = (float)this.spinResponse.fchips / (float)this.spinResponse.cost;
            this.CurWinType = this.GetWinTypeBy(winTimes);
            if (this.CurWinType != RapidFireSevens.WinType.WT_NOWIN)
            {
                this.bWinGame = true;

            }
            else
            {
                this.bWinGame = false;
            }

        });
    }

    private void DoRemoteSpin()
    {
        this.RunRapidFireSevens();
    }

    public override void DoSpin()
    {
        Debug.Log("Do Spin" + this.CurSpinState + "|" + this.CurSpinButtonState);
        AudioManager.Instance.PlaySoundEffect(this.SpinSoundClip, false);
        this.Spin();
    }

    public override void OnSpinButtonPressed()
    {
        Debug.Log("Current state:" + this.GetCurState());
        (this.GetCurState() as ISlotMachineUI).OnSpinButtonPressed();
        this.bSpinButtonPressed = true;
    }

    public override void OnSpinButtonReleased()
    {
        Debug.Log("Current state:" + this.GetCurState());
        (this.GetCurState() as ISlotMachineUI).OnSpinButtonReleased();
        this.bSpinButtonPressed = false;
    }

    private void Update()
    {
        // While rolling, after 1 s with a result it requests the stop. With no result it keeps
        // waiting, and once past 30 s it shows an error and resets the timer, so the error repeats
        // every 30 s until a result arrives.
        if (this.CurSpinState == RapidFireSevens.SpinStateType.SST_ROLLING)
        {
            this.fCurRollTime += Time.deltaTime;
            if (this.fCurRollTime > this.NormalAutoStopTime)
            {
                if (this.bGetResult)
                {
                    this.StartToStopRolling();
                    this.fCurRollTime = 0.0f;
                }
                else if (this.fCurRollTime > this.MaxWaitStopTime)
                {
                    Debug.Log("Time out: no response");
                    this.fCurRollTime = 0.0f;
                    MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
                }
            }
        }
        // The current spin state runs every frame, whatever the phase.
        this.GetCurState().Update(Time.deltaTime);
        // Escape returns to the lobby only when no spin is in progress.
        if (Input.GetKeyDown(KeyCode.Escape) && this.CurSpinState == RapidFireSevens.SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }

}
