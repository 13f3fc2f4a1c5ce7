/*
 * Plays a cascading slot game whose outcome comes entirely from the server. Spin sends the bet
 * through the PomeloConnector. The reply callback stores the response and win tier, and StartRoll
 * drops the first board. OnFirstSpinResultDropEnd then walks the result list one step at a time:
 * it highlights winning lines, removes framed tiles and drops replacements, and calls itself again
 * after each drop. A free-spin award caches the board, plays each free spin through StartFreespin
 * and OnFreespinResultsDropEnd, then restores the cache and resumes. Shared index fields, the win
 * meter and the list of drawn lines connect these steps, and chained DelayAction coroutines
 * provide all the timing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using UnityEngine.UI;
using Vectrosity;

using DG.Tweening;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using SimpleJson;
using Assets.Casino.Scripts.PomeloClient;
using TMPro;
using Object = UnityEngine.Object;

/// <summary>
/// Builds on SlotMachine's named states (AddState, GoToState, GetCurState), which receive this
/// class's per-frame updates, button presses and spin-end calls; CurSpinState here only gates Spin
/// and the Escape key.
/// </summary>
public class DavinciDiamond : SlotMachine
{
    public Canvas   SlotCanvas;
    public Camera   UICamera;
    public float    lineWidth = 4.0f;
    /// <summary>
    /// One transform per column, filled in InitArena; the index is the column number used by every
    /// result matrix and line-win lookup.
    /// </summary>
    Transform[]     lines;
    public HighLightSlotTile[]    HighLightItems;

    public IList<HighlightLine> highlightLines = new List<HighlightLine>();
    /// <summary>
    /// Every VectorLine drawn for a scatter or line highlight is added here so ClearHighlightResult
    /// can destroy them all at once.
    /// </summary>
    public IList<VectorLine> winLines = new List<VectorLine>();

    public bool     isAuto;


    /// <summary>
    /// Recomputed in InitArena from the panel corners, while the tile layout itself uses the prefab
    /// sprite size.
    /// </summary>
    Vector3 cellSize = new Vector3(1.6f, 1f, 1f);

    public float    TileSepratorSpace;
    /// <summary>
    /// Gap between adjacent columns, added to the sprite width when InitArena places each column.
    /// </summary>
    public float    LineSepratorSpace = 0.2f;

    public AudioClip[]    BonusSoundClipArray;

    public AudioClip    ReelAnticipationSoundClip;
    public AudioClip[]    GemSelectClipArray;
    public AudioClip[]    MajorSymbolClipArray;
    public AudioClip    GemDisappearClip;
    public AudioClip    MajorSymbolDisappearClip;
    public AudioClip    FeatureBellClip;
    public AudioClip    FreespinBackgroundClip;
    public GameObject   FreespinCountGroup;
    public Text         FreespinCount;
    public TextMeshProUGUI        FreespinMsgTextPro;
    public Gradient     LineColorGradient;


    /// <summary>
    /// Holds the same wheels as lines, but as components, so DisplayOneLineResult reaches tiles
    /// without GetComponent.
    /// </summary>
    private SlotWheel_Davinci[] lineList;

    [HideInInspector]
    public  int         totalLine;
    int                 totalCell;

    /// <summary>
    /// Set in the spin callback when the win tier is above WT_NOWIN; it adds a 0.5 second count-up
    /// and wait before OnSpinEnd.
    /// </summary>
    bool                bWinGame;

    [HideInInspector]
    public bool         bIsForceToStop;

    Coroutine           RollCoroutine;

    [HideInInspector]
    public bool         bNeedWheelTwoExpectWin;
    [HideInInspector]
    public bool         bNeedWheelThreeExpectWin;
    [HideInInspector]
    public bool         bNeedPlayBonus2;
    [HideInInspector]
    public bool         bNeedPlayBonus3;

    Coroutine           WinHighlightCoroutine;

    public bool NeedPlayBounus2 { get { return bNeedPlayBonus2; } set { bNeedPlayBonus2 = value; } }
    public bool NeedPlayBounus3 { get { return bNeedPlayBonus3; } set { bNeedPlayBonus3 = value; } }
    private const string DOUBLEDIAMONDS = "DOUBLEDIAMONDS";

    private enum RollingSoundType
    {
        RST_ROLLING1,
        RST_ROLLING1TERMINATOR,
        RST_ROLLING2,
        RST_ROLLING2TERMINATOR,
        RST_NUM,
    }

    enum SpinStateType
    {
        SST_IDLE,
        SST_ROLLING,
        SST_SHOWRESULTROLLING,
        SST_BEGINSHOWEFFECT,
        SST_SHOWEFFCTEND,
    }

    /// <summary>
    /// Win tiers by total win divided by spin cost, assigned in CalcWinType; the numeric values
    /// also index WinSoundPlayTime.
    /// </summary>
    enum WinType
    {
        WT_NOWIN    = 0,
        WT_LE_5X     = 1,
        WT_5X_10X    = 2,
        WT_10X_15X   = 3,
        WT_15X_20X   = 4,
        WT_20X_40X   = 5,
        WT_40X_MORE  = 6,
        WT_MAXNUM           = 7
    }

    /// <summary>
    /// Only SST_IDLE, SST_ROLLING and SST_SHOWEFFCTEND are set in this class, and Spin refuses to
    /// start unless the state is SST_IDLE.
    /// </summary>
    SpinStateType           CurSpinState;
    WinType                 CurWinType;

    /// <summary>
    /// Raw server reply kept for ShowSpinResult, which reads its user, level and challenge parts.
    /// </summary>
    SimpleJson.JsonObject   spinResultData;
    DVSpinResponse          spinResponse;

    /// <summary>
    /// Cascade steps of the base spin. Each entry holds a board matrix, its line wins, the chips
    /// for that step, the drops that refill the board to reach it, and an optional free-spin award.
    /// </summary>
    List<DVSpinResult>      firstSpinResults;
    List<DVSpinResult>      CurFreeSpinResults;

    /// <summary>
    /// Free spins from the response, each with its own cascade list; CurFreespinIndex walks through
    /// it.
    /// </summary>
    List<DVSpin>            freeSpinList;
    DVSpin                  curFreeSpin;

    /// <summary>
    /// Total win for the spin; RunDavinciDiamond sets it to 0 before the request and to the
    /// response fchips in the callback.
    /// </summary>
    long                    WinChips = 150;

    /// <summary>
    /// Position in firstSpinResults, advanced one step per cascade in OnFirstSpinResultDropEnd.
    /// </summary>
    int                     CurSpinResultIndex;
    /// <summary>
    /// Index into freeSpinList of the free spin being played.
    /// </summary>
    int                     CurFreespinIndex;
    /// <summary>
    /// Cascade position inside the current free spin's results, reset to 0 by StartFreespin.
    /// </summary>
    int                     CurFreespinResultIndex;
    /// <summary>
    /// Total free spins awarded this spin, including retriggers; StartRoll resets it, and it is the
    /// denominator of the spin counter.
    /// </summary>
    int                     CurFreespinTotalCount;

    public Image            FreespinBG;

    /// <summary>
    /// Seven slots indexed by WinType; Start fills every tier except WT_NOWIN, which stays 0.
    /// </summary>
    float[]                 WinSoundPlayTime = new float[7];

    /// <summary>
    /// Cycles through 0, 1 and 2 in PlayWinSound, so both clip arrays need at least three entries.
    /// </summary>
    int CurWinSoundIndex;

    /// <summary>
    /// Cache of the base-game tile types, indexed [column, row], taken before free spins start and
    /// written back by OnFreeSpinEnd.
    /// </summary>
    int[,]                  CurRestoreMatrix = new int[5,3];

    /// <summary>
    /// Running win shown during the cascade: each finished step adds its chips before the next step
    /// drops.
    /// </summary>
    long                    curWinMeter;


    /// <summary>
    /// Scene setup runs in a fixed order: player bar, states, game type, hidden panels, labels and
    /// board, then the win-sound table and the challenge or tournament panel.
    /// </summary>
    void Start ()
    {
        PlayerDataManager.Instance.gameObject.SetActive(true);
        PlayerDataManager.Instance.InitPlayerBar();

        InitStates();
        InitSlotType();

        infoPanel.gameObject.SetActive(false);

        ClosePayTable();

        InitLabels();
        InitArena();

        // Fills the value for each win tier, in WinType order.
        WinSoundPlayTime[(int)WinType.WT_LE_5X]        = 1f;
        WinSoundPlayTime[(int)WinType.WT_5X_10X]       = 3f;
        WinSoundPlayTime[(int)WinType.WT_10X_15X]      = 7f;
        WinSoundPlayTime[(int)WinType.WT_15X_20X]      = 10f;
        WinSoundPlayTime[(int)WinType.WT_20X_40X]      = 15f;
        WinSoundPlayTime[(int)WinType.WT_40X_MORE]     = 18f;


        // Slots without challenges show the tournament panel and pass it the current bet;
        // otherwise the challenge panel is initialised and shown in its place.
        if (!EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            if (null != challengeManager)
            {
                challengeManager.gameObject.SetActive(false);
            }

            tournamentManager.gameObject.SetActive(true);
            tournamentManager.InitTournament(SlotID, totalBet);
            tournamentManager.UpdateBet(totalBet);
        }
        else
        {
            if (null != tournamentManager)
            {
                tournamentManager.gameObject.SetActive(false);
            }
            challengeManager.InitChallenge(SlotID, false);
            challengeManager.gameObject.SetActive(true);
        }
        // The jackpot manager gets the same bet on both paths.
        InitJackpotManager(totalBet);
    }

    /// <summary>
    /// Stores the game type for SlotID in GameDefines.CurGameType and has Globals initialise for
    /// that type.
    /// </summary>
    void InitSlotType()
    {
        GameDefines.CurGameType = Globals.Instance.GetGameTypeBySlotID(SlotID);
        Globals.Instance.InitGlobalsByGameType(GameDefines.CurGameType);

        Debug.Log("Slot ID:" + SlotID + " Jackpot manager is:" + jackpotManager);
    }


    /// <summary>
    /// Registers the three states under the names GoToState, Spin and the base class switch by,
    /// then enters Idle.
    /// </summary>
    void InitStates()
    {
        AddState(new SlotMachineStateIdle<DavinciDiamond>(this, "Idle"));
        AddState(new SlotMachineStateSpinOnce<DavinciDiamond>(this, "SpinOnce"));
        AddState(new SlotMachineStateAutoSpin<DavinciDiamond>(this, "AutoSpin"));

        GoToState("Idle");
        Debug.Log("Init State End");
    }

    /// <summary>
    /// Animates winLabel counting up to val over time seconds; the base game uses the default 2,
    /// free spins use 1.
    /// </summary>
    void SetWin(long val, float time = 2f)
    {
        Debug.Log("Set Win");
        NumberCounter.Instance.SetTextCountTo(winLabel, val, time);
    }

    void SetCurSpinState(SpinStateType sst)
    {
        CurSpinState = sst;
    }

    /// <summary>
    /// Setting CurSpinState back to SST_IDLE here is what lets Spin accept the next spin.
    /// </summary>
    public override void InitIdle()
    {
        SetCurSpinState(SpinStateType.SST_IDLE);
    }

    void InitLabels()
    {
        InitBet();
        SetWin(0);
    }

    /// <summary>
    /// Builds the board. Each column gets a Base parent and a child wheel holding MaxCellsPerLine
    /// tiles from cellItemPrefab, each with a random type until the first result arrives.
    /// </summary>
    void InitArena()
    {
        totalLine   = GameDefines.MaxLineNum;
        totalCell   = GameDefines.MaxCellsPerLine;
        lines       = new Transform[totalLine];

        lineList        = new SlotWheel_Davinci[totalLine];


        // Column width is the panel width minus the gaps, split evenly: a 900-wide panel with five
        // columns and 0.2 gaps gives (900 - 0.8) / 5 = 179.84.
        cellSize.x = (PanelRightBottom.position.x - PanelLeftTop.position.x - LineSepratorSpace * (GameDefines.MaxLineNum-1))/GameDefines.MaxLineNum;
        cellSize.y = (PanelLeftTop.position.y - PanelRightBottom.position.y)/GameDefines.MaxShowCellsPerLine;

        Debug.Log("cellSize:" + cellSize);

        // Tile size comes from the first sprite of the prefab, so every tile is laid out at that
        // sprite's rect size.
        float width = cellItemPrefab.GetComponent<SlotTile_Davinci>().sprites[0].rect.width;
        float height = cellItemPrefab.GetComponent<SlotTile_Davinci>().sprites[0].rect.height;

        for (int i1 = 0; i1 < totalLine; i1++)
        {
            GameObject baseLine  = new GameObject();
            baseLine.name        = "Base" + (i1 + 1).ToString("000");
            RectTransform baseTransform      = baseLine.AddComponent<RectTransform>();
            baseLine.transform.SetParent(this.transform);
            baseLine.transform.localScale = Vector3.one;

            GameObject line      = new GameObject();
            line.transform.parent = baseLine.transform;
            line.AddComponent<RectTransform>();
            

            SlotWheel_Davinci lineScript = line.AddComponent<SlotWheel_Davinci>();
            lineScript.idx = i1;

            
            Transform eachLine = line.transform;
            lines[i1] = eachLine;
            eachLine.SetParent(baseLine.transform);

            baseTransform.localPosition = new Vector3(0f,0f,0f);
            // Column i starts i * (width + gap) right of the panel's left position, plus half a
            // width to centre it; with width 100 and gap 0.2, column 2 sits at left + 250.4.
            float startX = PanelLeftTop.localPosition.x + i1 * (width + LineSepratorSpace) + width / 2.0f;
            // Every column is raised by one tile height, so tile 0 sits at height and tile 1 at 0.
            float startY    = height;

            eachLine.localPosition      = new Vector3(startX, startY, 0);
            eachLine.localScale         = Vector3.one;
            line.name            = "Line" + (i1 + 1).ToString("000");

            lineScript.items             = new SlotTile_Davinci[totalCell];

            for (int i = 0; i < totalCell; i++)
            {
                GameObject item         = Instantiate(cellItemPrefab);
                item.name              = "Tile" + (i + 1).ToString("000");
                Transform eachCell     = item.transform;
                SlotTile_Davinci itemScript    = item.GetComponent<SlotTile_Davinci>();

                itemScript.Width = width;
                itemScript.Height = height;
                itemScript.slotMachine  = this;
                itemScript.LineIdx = i1;
                // Gives each tile a random type from 0 to MaxCellTypeNum - 1; StartFirstSpinDrop
                // overwrites these with the server's matrix.
                itemScript.SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);

                itemScript.lineScript   = lineScript;

                lineScript.items[i] = itemScript;
                itemScript.idx = i;

                eachCell.SetParent(eachLine);
                // Row i sits i tile heights below row 0, so higher row indices are lower on
                // screen, which DisplayOneLineResult relies on when comparing rows.
                eachCell.localPosition = Vector3.down * (i * height);
                eachCell.localScale =  Vector3.one;
                eachCell.localRotation = Quaternion.identity;
            }

            lineScript.idx = i1;    
            lineList[i1] = lineScript;
        }
    }

    /// <summary>
    /// Copies each tile's type into CurRestoreMatrix as [column, row] so the base-game board can be
    /// put back after free spins replace it.
    /// </summary>
    void CacheCurBoardData()
    {
        for (int i = 0; i < totalLine; i++)
        {
            for (int j = 0; j < totalCell; j++)
            {
                SlotWheel_Davinci wheel = lines[i].GetComponent<SlotWheel_Davinci>();
                CurRestoreMatrix[i, j] = wheel.GetTileByIdx(j).GetTileType();
            }
        }
    }

    /// <summary>
    /// Writes a [column, row] type matrix straight into the tiles with no drop animation;
    /// OnFreeSpinEnd uses it with the cached board.
    /// </summary>
    void SetBoardData(int[,] dataMatrix)
    {
        for (int i = 0; i < totalLine; i++)
        {
            for (int j = 0; j < totalCell; j++)
            {
                SlotWheel_Davinci wheel = lines[i].GetComponent<SlotWheel_Davinci>();
                wheel.GetTileByIdx(j).SetTileType(dataMatrix[i, j]);
            }
        }
    }

    /// <summary>
    /// Resizes a RectTransform while keeping its pivot fixed by splitting the change by pivot: with
    /// pivot (0.5, 0.5) and 20 more width, offsetMin.x moves 10 left and offsetMax.x 10 right; with
    /// pivot x 0, all 20 go right.
    /// </summary>
    static void SetSize(RectTransform trans, Vector2 size)
    {
        var oldSize = trans.rect.size;
        var deltaSize = size - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }

    /// <summary>
    /// Clears what remains from the previous spin: rolling sounds, highlight lines, counting labels
    /// and the falling-coin effect.
    /// </summary>
    void StopAllEffect()
    {
        StopAllRollingSounds();
        ClearHighlightResult();
        StopTextEffect();

        FallDownCoinEffect.StopToFall();
    }


    /// <summary>
    /// Starts the base-game animation. It resets both indices, reads the result lists and writes
    /// the first result's board into the tiles, then drops every column and waits for the slowest
    /// one.
    /// </summary>
    void StartFirstSpinDrop()
    {
        CurFreespinIndex    = 0;
        CurSpinResultIndex  = 0;

        firstSpinResults = spinResponse.firstSpin.spinResults;
        freeSpinList = spinResponse.bonusSpins;

        if (firstSpinResults.Count > 0)
        {
            DVSpinResult firstSpinResult = firstSpinResults[0];

            //First Time Set Item Type
            for (int i = 0; i < firstSpinResult.matrix.Count; i++)
            {
                // matrix[i] is column i and entry j is its row; names are lowercased before the
                // item id lookup.
                List<string> oneResultLine = firstSpinResult.matrix[i];
                for (int j = 0; j < oneResultLine.Count; j++)
                {
                    lines[i].GetComponent<SlotWheel_Davinci>().SetTileType(j, Globals.Instance.GetItemIdByName(oneResultLine[j].ToLower()));
                }
            }
        }

        float totalTimeToEnd = 0.0f;
        float timeToEnd      = 0.0f;

        for (int i = 0; i < totalLine; i++)
        {
            SlotWheel_Davinci wheelScript = lines[i].GetComponent<SlotWheel_Davinci>();

            // Each column resets and drops with 0.15 as DropAllCells' argument. The returned times
            // are kept as a maximum so the callback fires after the last column lands; times 1.2,
            // 1.5 and 1.3 wait 1.5.
            wheelScript.ResetAllCells(i);
            timeToEnd   = wheelScript.DropAllCells(0.15f);
            if (timeToEnd > totalTimeToEnd)
            {
               totalTimeToEnd = timeToEnd;
            }
        }

        // Passing true makes the first landing check for a free-spin award before showing line
        // wins.
        StartCoroutine(DelayAction(totalTimeToEnd, () =>
        {
            OnFirstSpinResultDropEnd(true);
        }));
    }

    /// <summary>
    /// Shows the counter as current/total, for example 2/10 SPINS; the total grows when free spins
    /// are retriggered.
    /// </summary>
    void ShowFreespinCount(int count, int totalCount = 0)
    {
        FreespinCount.text        = count + "/" + totalCount + " SPINS";
        FreespinCountGroup.gameObject.SetActive(true);
    }

    void HideFreespinCount()
    {
        FreespinCountGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades the free-spin background in from alpha 0, or fades it out and deactivates it when that
    /// fade completes.
    /// </summary>
    void ShowFreespinBG(bool bShow, float time)
    {
        if (bShow)
        {
            FreespinBG.gameObject.SetActive(true);
            Color thisColor = FreespinBG.color;
            // Alpha is forced to 0 first so the fade in starts from transparent even if a previous
            // fade out was cut short.
            thisColor.a     = 0;

            FreespinBG.color = thisColor;
            FreespinBG.DOFade(1, time);
        }
        else
        {
            FreespinBG.DOFade(0, time).OnComplete(() =>
            {
                FreespinBG.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Shows msg, waits time seconds, fades the text out over 0.5 seconds and then calls
    /// HideFreespinMsg.
    /// </summary>
    void ShowFreespinMsg(string msg, float time)
    {
        FreespinMsgTextPro.SetText(msg);
        FreespinMsgTextPro.gameObject.SetActive(true);

        StartCoroutine(DelayAction(time, () =>
        {
            FreespinMsgTextPro.DOFade(0, 0.5f).OnComplete(HideFreespinMsg);
        }));
    }

    /// <summary>
    /// Restores full alpha after hiding, because ShowFreespinMsg fades the text to 0 and the next
    /// message would otherwise stay invisible.
    /// </summary>
    void HideFreespinMsg()
    {
        FreespinMsgTextPro.gameObject.SetActive(false);
        Color thisColor = FreespinMsgTextPro.color;
        thisColor.a = 1f;

        FreespinMsgTextPro.color = thisColor;
    }

    /// <summary>
    /// Advances the clip index before playing, so after StartRoll sets it to 0 the first cascade
    /// plays entry 1, then 2, then 0. Tiers above WT_LE_5X use the major-symbol clips.
    /// </summary>
    void PlayWinSound()
    {
        CurWinSoundIndex = (CurWinSoundIndex + 1) % 3;

        if (CurWinType > WinType.WT_LE_5X)
        {
            AudioManager.Instance.PlaySoundEffect(MajorSymbolClipArray[CurWinSoundIndex]);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(GemSelectClipArray[CurWinSoundIndex]);
        }
    }

    /// <summary>
    /// Stops the clip at the current index in the array chosen by the same tier rule, so it matches
    /// only the clip played since the last PlayWinSound.
    /// </summary>
    void StopWinSound()
    {
        if (CurWinType > WinType.WT_LE_5X)
        {
            AudioManager.Instance.StopSoundEffect(MajorSymbolClipArray[CurWinSoundIndex]);
        }
        else
        {
            AudioManager.Instance.StopSoundEffect(GemSelectClipArray[CurWinSoundIndex]);
        }
    }


    /// <summary>
    /// Plays the free spin at CurFreespinIndex, or finishes the feature once the index reaches the
    /// end of freeSpinList. OnFreespinResultsDropEnd increments the index and calls back here after
    /// each free spin.
    /// </summary>
    void StartFreespin()
    {
        if (CurFreespinIndex >= freeSpinList.Count)
        {
            OnFreeSpinEnd();
            return;
        }

        curFreeSpin             = freeSpinList[CurFreespinIndex];
        CurFreeSpinResults      = curFreeSpin.spinResults;

        
        CurFreespinResultIndex = 0;

        // A one second pause separates free spins; the counter shows the 1-based spin number
        // against the total awarded.
        StartCoroutine(DelayAction(1.0f, () =>
        {
            ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);
            StartDropFreespinResults();
        }));
    }


    /// <summary>
    /// Same landing sequence as StartFirstSpinDrop, but for the current free spin's first result,
    /// and it ends in OnFreespinResultsDropEnd.
    /// </summary>
    void StartDropFreespinResults()
    {
        if (CurFreeSpinResults.Count > 0)
        {
            DVSpinResult firstSpinResult = CurFreeSpinResults[0];

            //First Time Set Item Type
            for (int i = 0; i < firstSpinResult.matrix.Count; i++)
            {
                List<string> oneResultLine = firstSpinResult.matrix[i];
                for (int j = 0; j < oneResultLine.Count; j++)
                {
                    lines[i].GetComponent<SlotWheel_Davinci>().SetTileType(j, Globals.Instance.GetItemIdByName(oneResultLine[j].ToLower()));
                }
            }
        }

        float totalTimeToEnd = 0.0f;
        float timeToEnd = 0.0f;

        for (int i=0;i<totalLine;i++)
        {
            SlotWheel_Davinci wheelScript = lines[i].GetComponent<SlotWheel_Davinci>();

            wheelScript.ResetAllCells(i);
            timeToEnd   = wheelScript.DropAllCells(0.15f);
            if (timeToEnd > totalTimeToEnd)
            {
                totalTimeToEnd = timeToEnd;
            }
        }

        StartCoroutine(DelayAction(totalTimeToEnd, OnFreespinResultsDropEnd));
    }



    /// <summary>
    /// Type ids treated as gem symbols when choosing the disappear sound; an id may be in neither
    /// group.
    /// </summary>
    bool IsGemType(int typeNum)
    {
        if (typeNum == 4 || typeNum == 5 || typeNum == 6 || typeNum == 7)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Type ids treated as major symbols when choosing the disappear sound.
    /// </summary>
    bool IsMajorType(int typeNum)
    {
        if (typeNum == 1 || typeNum == 2 || typeNum == 3
          || typeNum == 9)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles one landed cascade step of the base game. With needToProcessFreespin true, a
    /// free-spin award on this step hands control to the free-spin sequence. Otherwise it draws the
    /// step's line wins; if another step follows, it banks the chips, animates the drop and calls
    /// itself again. After the last step it shows the result and ends the spin.
    /// </summary>
    void OnFirstSpinResultDropEnd(bool needToProcessFreespin)
    {        
        if (needToProcessFreespin)
        {
            Freespin freeSpin = firstSpinResults[CurSpinResultIndex].freespin;

            // A positive free-spin count starts the feature and returns; this step's line wins
            // wait until OnFreeSpinEnd restores the board and calls back with false.
            if (freeSpin!=null && freeSpin.count > 0)
            {

                DisplayScatterWin(freeSpin.matrix);

                CurFreespinIndex      = 0;

                // Added rather than assigned, so later retriggers build on the same total shown in
                // the counter.
                CurFreespinTotalCount += freeSpin.count;

                // The board must be cached before any free spin overwrites the tiles, because
                // OnFreeSpinEnd restores from this copy.
                CacheCurBoardData();


                AudioManager.Instance.PlaySoundEffect(FeatureBellClip);

                // Timeline from the bell: the message appears at 0.5 s for 2.5 s, the background
                // fades in and highlights clear at 3.0 s, and the first free spin and looping
                // music start at 3.5 s.
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    string msg = freeSpin.count + " Free Spins Awarded!";
                    ShowFreespinMsg(msg, 2.5f);
                }));

                StartCoroutine(DelayAction(3.0f, () =>
                {
                    ShowFreespinBG(true, 0.5f);
                    ClearHighlightResult();
                }));

                StartCoroutine(DelayAction(3.5f, () =>
                {                   
                    StartFreespin();
                    AudioManager.Instance.PlaySoundEffect(FreespinBackgroundClip, true);
                }));

                return;
            }
        }

        
        // Per-column list of row indices to remove after the highlight; a tile on several winning
        // lines is added once per line.
        List<List<int>> cancelItemMatrix = new List<List<int>>();

        bool hasGem = false;
        bool hasMajor = false;

        for (int i = 0; i < totalLine; i++)
        {
            cancelItemMatrix.Add(new List<int>());
        }

        if (firstSpinResults[CurSpinResultIndex].lineWins.Count > 0)
        {
            for (int i = 0; i < firstSpinResults[CurSpinResultIndex].lineWins.Count; i++)
            {
                LineWin lineWin         = firstSpinResults[CurSpinResultIndex].lineWins[i];
                // The last entry of line is the number of leading columns in the win, and the
                // entries before it are row indices per column. For [1, 0, 2, 2, 1, 3], the rows
                // are 1, 0, 2, 2, 1 and columns 0 to 2 are framed and queued for removal.
                int frameCoverCnt       = lineWin.line[lineWin.line.Count - 1];
                WinLineData wld         = new WinLineData();

                for (int j=0;j<lineWin.line.Count-1;j++)
                {
                    if (j<frameCoverCnt)
                    {
                        cancelItemMatrix[j].Add(lineWin.line[j]);

                        wld.FrameDatas[j]   = true;

                        SlotWheel_Davinci wheel = lines[j].GetComponent<SlotWheel_Davinci>();

                        // Reads the type of a tile about to be removed so the gem or major
                        // disappear sound can be chosen.
                        CheckGemAndMajor(wheel.GetTileByIdx(lineWin.line[j]).GetTileType(), ref hasGem, ref hasMajor);
                    }

                    // Every column gets its row, framed or not, so the line is drawn across the
                    // whole board.
                    wld.IndexDatas[j]   = lineWin.line[j];
                }

                DisplayOneLineResult(ref wld);
            }
        }

        // When another step follows, this step's chips go into the meter before advancing; steps
        // worth 200 and 300 show 200, then 500.
        if (CurSpinResultIndex+1 < firstSpinResults.Count)
        {
            curWinMeter += firstSpinResults[CurSpinResultIndex].chips;
            SetWin(curWinMeter);

            CurSpinResultIndex++;
            // The next step's drops list the new symbols per column; they fall after a one second
            // highlight pause.
            if (firstSpinResults[CurSpinResultIndex].drops.Count > 0)
            {
                PlayWinSound();

                StartCoroutine(DelayAction(1, () =>
                {
                    // Highlights are cleared before the framed tiles are removed and the
                    // replacements fall.
                    ClearHighlightResult();
                    

                    for (int j = 0; j < totalLine; j++)
                    {
                        SlotWheel_Davinci wheel = lines[j].GetComponent<SlotWheel_Davinci>();
                        wheel.CancelItems(cancelItemMatrix[j]);
                    }

                    // wheelDrops[j] holds the new symbol names for column j; columns with no names
                    // are skipped, and the wait is the longest drop time.
                    var wheelDrops      = firstSpinResults[CurSpinResultIndex].drops;
                    
                    float totalTimeToEnd = 0.0f;
                    float timeToEnd = 0.0f;

                    for (int j = 0; j < wheelDrops.Count; j++)
                    {
                        List<string> dropItemNames = wheelDrops[j];
                        List<int> dropItemIds = new List<int>();

                        foreach (var name in dropItemNames)
                        {
                            dropItemIds.Add(Globals.Instance.GetItemIdByName(name.ToLower()));
                        }

                        if (dropItemIds.Count > 0)
                        {
                            timeToEnd = lines[j].GetComponent<SlotWheel_Davinci>().SetDropItmesAndDrop(dropItemIds, 0.1f);
                            if (timeToEnd > totalTimeToEnd)
                            {
                                totalTimeToEnd = timeToEnd;
                            }
                        }
                    }

                    if (hasGem)
                    {
                        AudioManager.Instance.PlaySoundEffect(GemDisappearClip);
                    }

                    if (hasMajor)
                    {
                        AudioManager.Instance.PlaySoundEffect(MajorSymbolDisappearClip);
                    }

                    // After the slowest column lands, the disappear sounds stop and the new step
                    // is processed, again checking it for free spins.
                    StartCoroutine(DelayAction(totalTimeToEnd, () =>
                    {
                        AudioManager.Instance.StopSoundEffect(GemDisappearClip);
                        AudioManager.Instance.StopSoundEffect(MajorSymbolDisappearClip);

                        OnFirstSpinResultDropEnd(true);
                    }));
                }));

                return;
            }
        }
        else
        {
            // showTextDelay is both the win-label count-up time in ShowSpinResult and the wait
            // before OnSpinEnd; a spin with no win uses 0 for both.
            float showTextDelay = 0.0f;

            if (bWinGame)
            {
                showTextDelay = 0.5f;
            }

            ShowSpinResult(showTextDelay);
            StartCoroutine(DelayAction(showTextDelay, () =>
            {
                OnSpinEnd();
            }));
        }
    }

    /// <summary>
    /// Raises whichever flag matches type; flags are never lowered, so one gem anywhere in a step
    /// plays the gem sound.
    /// </summary>
    void CheckGemAndMajor(int type, ref bool hasGem, ref bool hasMajor)
    {
        if (IsGemType(type))
        {
            hasGem = true;
        }
        if (IsMajorType(type))
        {
            hasMajor = true;
        }
    }

    /// <summary>
    /// Free-spin counterpart of OnFirstSpinResultDropEnd. It handles retrigger awards, scatter wins
    /// and line wins on the current free-spin step, then drops into the next step or moves on to
    /// the next free spin. A retrigger stays in this sequence: it adds to the total and delays the
    /// next drop by 2 seconds.
    /// </summary>
    void OnFreespinResultsDropEnd()
    {
        List<List<int>> cancelItemMatrix = new List<List<int>>();
        for (int i = 0; i < totalLine; i++)
        {
            cancelItemMatrix.Add(new List<int>());
        }

        bool hasGem     = false;
        bool hasMajor   = false;
            

        float delayWinEffectTime = 0;

        // A retrigger adds its count to the total, refreshes the counter, and marks its flagged
        // cells for removal and framing.
        if (CurFreeSpinResults[CurFreespinResultIndex].freespin != null && CurFreeSpinResults[CurFreespinResultIndex].freespin.count > 0)
        {
            string msg = CurFreeSpinResults[CurFreespinResultIndex].freespin.count + " More Free Spins Awarded!";

            ShowFreespinMsg(msg, 1.5f);

            delayWinEffectTime = 2.0f;

            CurFreespinTotalCount += CurFreeSpinResults[CurFreespinResultIndex].freespin.count;
            ShowFreespinCount(CurFreespinIndex + 1, CurFreespinTotalCount);

            List<List<int>> scatterMatrix = CurFreeSpinResults[CurFreespinResultIndex].freespin.matrix;
            for (int i = 0; i < scatterMatrix.Count; i++)
            {
                List<int> scatterRow = scatterMatrix[i];
                for (int j = 0; j < scatterRow.Count; j++)
                {
                    // These matrices are [column][row] with 1 marking a cell;
                    // [[0,1,0],[0,0,0],[1,0,0]] flags row 1 of column 0 and row 0 of column 2.
                    if (scatterRow[j] == 1)
                    {
                        cancelItemMatrix[i].Add(j);
                        SlotWheel_Davinci wheel = lines[i].GetComponent<SlotWheel_Davinci>();
                        CheckGemAndMajor(wheel.GetTileByIdx(j).GetTileType(), ref hasGem, ref hasMajor);
                    }
                }
            }

            DisplayScatterWin(scatterMatrix);
        }


        // scatterMatrix cells are removed and sounded the same way, and the frame is drawn only if
        // at least one cell is flagged.
        if (CurFreeSpinResults[CurFreespinResultIndex].scatterMatrix.Count > 0)
        {
            bool foundScatter           = false;
            List<List<int>> scatterMatrix = CurFreeSpinResults[CurFreespinResultIndex].scatterMatrix;
            for (int i = 0; i < scatterMatrix.Count; i++)
            {
                List<int> scatterRow = scatterMatrix[i];
                for (int j = 0; j < scatterRow.Count; j++)
                {
                    if (scatterRow[j] == 1)
                    {
                        cancelItemMatrix[i].Add(j);
                        foundScatter = true;
                        SlotWheel_Davinci wheel = lines[i].GetComponent<SlotWheel_Davinci>();
                        CheckGemAndMajor(wheel.GetTileByIdx(j).GetTileType(), ref hasGem, ref hasMajor);
                    }
                }
            }

            if (foundScatter)
            {
                DisplayScatterWin(scatterMatrix);
            }
        }

        if (CurFreeSpinResults[CurFreespinResultIndex].lineWins.Count > 0)
        {
            for (int i = 0; i < CurFreeSpinResults[CurFreespinResultIndex].lineWins.Count; i++)
            {
                LineWin lineWin         = CurFreeSpinResults[CurFreespinResultIndex].lineWins[i];
                // Same layout as in the base game: a row per column, then the framed column count.
                int frameCoverCnt       = lineWin.line[lineWin.line.Count - 1];
                WinLineData wld         = new WinLineData();

                Debug.Log(frameCoverCnt);

                for (int j = 0; j < lineWin.line.Count - 1; j++)
                {
                    if (j < frameCoverCnt)
                    {
                        cancelItemMatrix[j].Add(lineWin.line[j]);

                        wld.FrameDatas[j] = true;
                        SlotWheel_Davinci wheel = lines[j].GetComponent<SlotWheel_Davinci>();
                        CheckGemAndMajor(wheel.GetTileByIdx(lineWin.line[j]).GetTileType(), ref hasGem, ref hasMajor);
                    }

                    wld.IndexDatas[j] = lineWin.line[j];
                }

                DisplayOneLineResult(ref wld);
            }
        }


        // When more steps remain in this free spin, the chips are banked and the index advances,
        // then it waits 1 second plus any retrigger message time before removing tiles.
        if (CurFreespinResultIndex + 1 < CurFreeSpinResults.Count)
        {
            curWinMeter += CurFreeSpinResults[CurFreespinResultIndex].chips;
            SetWin(curWinMeter, 1f);

            CurFreespinResultIndex++;

            if (CurFreeSpinResults[CurFreespinResultIndex].drops.Count > 0)
            {
                PlayWinSound();

                StartCoroutine(DelayAction(1 + delayWinEffectTime, () =>
                {
                    ClearHighlightResult();

                    for (int j = 0; j < totalLine; j++)
                    {
                        SlotWheel_Davinci wheel = lines[j].GetComponent<SlotWheel_Davinci>();
                        wheel.CancelItems(cancelItemMatrix[j]);
                    }

                    var wheelDrops = CurFreeSpinResults[CurFreespinResultIndex].drops;
                    
                    float totalTimeToEnd = 0.0f;
                    float timeToEnd = 0.0f;

                    for (int j = 0; j < wheelDrops.Count; j++)
                    {
                        List<string> dropItemNames = wheelDrops[j];
                        List<int> dropItemIds = new List<int>();

                        foreach (var name in dropItemNames)
                        {
                            dropItemIds.Add(Globals.Instance.GetItemIdByName(name.ToLower()));
                        }

                        if (dropItemIds.Count > 0)
                        {
                            timeToEnd = lines[j].GetComponent<SlotWheel_Davinci>().SetDropItmesAndDrop(dropItemIds, 0.1f);
                            if (timeToEnd > totalTimeToEnd)
                            {
                                totalTimeToEnd = timeToEnd;
                            }
                        }
                    }

                    if (hasGem)
                    {
                        AudioManager.Instance.PlaySoundEffect(GemDisappearClip);
                    }

                    if (hasMajor)
                    {
                        AudioManager.Instance.PlaySoundEffect(MajorSymbolDisappearClip);
                    }

                    StartCoroutine(DelayAction(totalTimeToEnd, () =>
                    {
                        AudioManager.Instance.StopSoundEffect(GemDisappearClip);
                        AudioManager.Instance.StopSoundEffect(MajorSymbolDisappearClip);

                        OnFreespinResultsDropEnd();
                    }));
                }));
            }
        }
        else
        {
            // After the last step of this free spin, it moves to the next one, or ends the feature
            // when none remain.
            CurFreespinIndex++;
            StartFreespin();
        }
    }

    /// <summary>
    /// Ends the free-spin feature. It shows the feature's total win and fades the background out,
    /// then restores the cached base board and resumes the base step's line wins.
    /// </summary>
    void OnFreeSpinEnd()
    {

        HideFreespinCount();

        // The feature win is the whole spin's win minus the base spin's chips: fchips 5000 with
        // base chips 1200 shows 3,800.
        long freespinWin = spinResponse.fchips - spinResponse.firstSpin.chips;

        string msg = "Free Spins Total Win:" + freespinWin.ToString("#,##0") + "!";
        ShowFreespinMsg(msg, 2.5f);
        StartCoroutine(DelayAction(2.5f, () =>
        {
            ShowFreespinBG(false, 1.0f);
        }));

        // At 3.5 s, after the 1 second fade that began at 2.5 s, the music stops and the board is
        // restored. The base step resumes with false so the award is not processed twice.
        StartCoroutine(DelayAction(3.5f, () =>
        {
            AudioManager.Instance.StopSoundEffect(FreespinBackgroundClip);
            SetBoardData(CurRestoreMatrix);
            OnFirstSpinResultDropEnd(false);
        }));
    }

    /// <summary>
    /// Called from the server callback. It clears the previous spin's effects, locks the bet and
    /// home buttons, resets the counters and win display, then starts the drop.
    /// </summary>
    void StartRoll()
    {
        
        StopAllEffect();
        
        bIsForceToStop              = false;

        SetBetDownButtonActive(false);
        SetBetUpButtonActive(false);


        CurWinSoundIndex            = 0;
        CurFreespinTotalCount       = 0;

        winLabel.text = "0";
        curWinMeter = 0;
        
        PlayerDataManager.Instance.SetHomeButtonActive(false);
        DelaySounds.Clear();

        StartFirstSpinDrop();
    }


    /// <summary>
    /// Applies the server's end-of-spin data: win count-up, player chips, user record, challenge
    /// progress and level bar. It does nothing when no reply has been stored.
    /// </summary>
    void ShowSpinResult(float time)
    {
        if (spinResultData != null)
        {

            User user = JsonHelper.DeserializeObject<User>((JsonObject)spinResultData["user"]);
            LevelUpBonus levelUpBonus = JsonHelper.DeserializeObject<LevelUpBonus>((JsonObject)spinResultData["expAndLevelAndBonus"]);

            if (WinChips > 0)
            {
                SetWin(WinChips, time);

                // The chip display update fires 0.5 s later, after UpdateUser below has run, so it
                // reads the updated user's chips.
                StartCoroutine(DelayAction(0.5f, () =>
                {
                    PlayerDataManager.Instance.UpdatePlayerChipsText(Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips, true, time);
                }));
            }


            Assets.Casino.Scripts.Controller.UserController.Instance.UpdateUser(user);

            // The challenge part of the reply is read only when the slot has challenges enabled.
            if (true == Assets.Casino.Scripts.Controller.EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
            {
                ChallengeResult challengeResult = JsonHelper.DeserializeObject<ChallengeResult>((JsonObject)spinResultData["challenge"]);
                challengeManager.UpdateChallenge(challengeResult);
            }

            PlayerDataManager.Instance.UpdateLevelBarProgress();
            PlayerDataManager.Instance.ShowLevelUpWindow(levelUpBonus);
        }
    }

    /// <summary>
    /// Finishes a spin by unlocking the bet and home buttons. For wins above 15 times the cost, it
    /// may open the big-win wheel or the rating prompt, each of which stops auto spin. The current
    /// state is notified last.
    /// </summary>
    void OnSpinEnd()
    {
        SetCurSpinState(SpinStateType.SST_SHOWEFFCTEND);

        SetBetDownButtonActive(true);
        SetBetUpButtonActive(true);

        PlayerDataManager.Instance.SetHomeButtonActive(true);

        if (CurWinType >= WinType.WT_15X_20X)
        {
            // Random.Range with int bounds returns 0 to 99, so a chance of 10 passes on 11 of 100
            // rolls; the rating prompt is tried only when this roll fails.
            if ((UnityEngine.Random.Range(0, 100) <= Assets.Casino.Scripts.Controller.EconomyController.Instance.Economy.bigWinWheel.pricing.chance))
            {
                StopAutoSpin();
                PlayerDataManager.Instance.bigWinWheelManager.Open(WinChips);
            }
            else if (Assets.Casino.Scripts.Controller.UserController.Instance.CanRateApp())
            {
                StopAutoSpin();
                PlayerDataManager.Instance.ratingManager.Open();
            }
        }

        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Samples LineColorGradient at a random point between 0 and 1.
    /// </summary>
    Color GetLineRandomColor()
    {
        return LineColorGradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
    }

    /// <summary>
    /// Frames every cell flagged 1 in a [column][row] matrix as one discrete VectorLine and keeps
    /// it in winLines for clearing.
    /// </summary>
    void DisplayScatterWin(List<List<int>> scatterMatrix)
    {
        List<Vector3> lineVectors = new List<Vector3>();

        for (int i = 0; i < scatterMatrix.Count; i++)
        {
            List<int> scatterRow = scatterMatrix[i];
            for (int j = 0; j < scatterRow.Count; j++)
            {
                if (scatterRow[j] == 1)
                {
                    SlotWheel_Davinci wheel = lines[i].GetComponent<SlotWheel_Davinci>();
                    SlotTile_Davinci tile   = wheel.GetTileByIdx(j);

                    lineVectors.AddRange(tile.GetFrameVectors(lineWidth));
                }
            }
        }

        // A discrete line treats each pair of points as a separate segment, so the frame points
        // from different tiles are not joined to each other.
        var vectorLine = new VectorLine("scatterWin", lineVectors, null, lineWidth, LineType.Discrete);
        vectorLine.SetColor(GetLineRandomColor());
        vectorLine.Draw();

        winLines.Add(vectorLine);
    }

    /// <summary>
    /// Draws one winning line as discrete segments between neighbouring columns. Each segment
    /// follows the centre-to-centre line of two tiles. It starts or ends on a tile's edge when that
    /// tile is framed, so the line meets the frame instead of crossing it. wld is passed by ref so
    /// the chosen colour stays with the caller's data.
    /// </summary>
    void DisplayOneLineResult(ref WinLineData wld)
    {
        List<Vector3> lineVectors = new List<Vector3>();

        if (!wld.HasSetColor)
        {
            Color setColor  = GetLineRandomColor();

            wld.LineColor   = setColor;
            wld.HasSetColor = true;
        }

        SlotTile_Davinci curTile = null;
        SlotTile_Davinci preTile = null;


        // Walks every column, so IndexDatas needs a row for each; segments are added only from the
        // second column on.
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
        {
            int idx = wld.IndexDatas[i];
            curTile = lineList[i].GetTileByIdx(idx);

            if (i > 0)
            {

                // An equal or smaller row index means the current tile is level with or above the
                // previous one, because rows run downwards.
                int preIdx  = wld.IndexDatas[i - 1];

                Vector3 interPoint;
                //pre line is below current line
                if (idx <= preIdx)
                {
                    // A framed previous tile starts the segment where the centre line leaves its
                    // top edge, or its right edge if the top is not crossed.
                    if (wld.FrameDatas[i - 1])
                    {
                        //Do edge to edge
                        if (UtilityFunctions.LineIntersectionPoint3D(preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                                                                    preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint))
                        {
                            lineVectors.Add(interPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight),
                                                                    preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint))
                        {
                            lineVectors.Add(interPoint);
                        }
                    }
                    else
                    {
                        lineVectors.Add(preTile.GetAnchorPos());
                    }


                    // A framed current tile ends the segment on its bottom edge or, failing that,
                    // its left edge.
                    if (wld.FrameDatas[i])
                    {
                        if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft),
                                                                    curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint))
                        {
                            lineVectors.Add(interPoint);

                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                                                                    curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint))
                        {
                            lineVectors.Add(interPoint);
                        }
                    }
                    else
                    {
                        lineVectors.Add(curTile.GetAnchorPos());

                        // On the last column, an unframed tile gets an extra segment from its
                        // centre to its right anchor.
                        if (i == GameDefines.MaxLineNum - 1)
                        {
                            lineVectors.Add(curTile.GetAnchorPos());
                            lineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Right));
                        }
                    }
                }
                else
                {
                    // When the current tile is lower, the segment leaves the previous frame
                    // through its bottom or right edge and enters the current frame through its
                    // top or left edge.
                    if (wld.FrameDatas[i - 1])
                    {
                        if (UtilityFunctions.LineIntersectionPoint3D(preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft),
                                                                    preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint))
                        {
                            lineVectors.Add(interPoint);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight),
                                                                    preTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomRight),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint))
                        {
                            lineVectors.Add(interPoint);
                        }
                    }
                    else
                    {
                        lineVectors.Add(preTile.GetAnchorPos());
                    }


                    if (wld.FrameDatas[i])
                    {
                        Vector3 interPoint1;
                        if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                                                                    curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopRight),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint1))
                        {
                            lineVectors.Add(interPoint1);
                        }
                        else if (UtilityFunctions.LineIntersectionPoint3D(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.TopLeft),
                                                                    curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.BottomLeft),
                                                                    preTile.GetAnchorPos(),
                                                                    curTile.GetAnchorPos(),
                                                                    out interPoint1))
                        {
                            lineVectors.Add(interPoint1);
                        }
                    }
                    else
                    {
                        lineVectors.Add(curTile.GetAnchorPos());

                        if (i == GameDefines.MaxLineNum - 1)
                        {
                            lineVectors.Add(curTile.GetAnchorPos());
                            lineVectors.Add(curTile.GetAnchorPos(SlotTile_Davinci.TileAnchorType.Right));
                        }
                    }
                }


            }

            // Framed tiles add their outline after the connecting segment, drawn with the same
            // width.
            if (wld.FrameDatas[i])
            {
                //Add top tile frame
                lineVectors.AddRange(curTile.GetFrameVectors(lineWidth));
            }

            preTile = curTile;
        }

        // All segments and frames form one VectorLine in the line's colour, which is tracked in
        // winLines.
        var line = new VectorLine("winLine", lineVectors, null, lineWidth, LineType.Discrete);
        line.SetColor(wld.LineColor);
        line.Draw();

        winLines.Add(line);
    }

    /// <summary>
    /// Destroys every drawn highlight line and empties the list; with none drawn, it only clears an
    /// empty list.
    /// </summary>
    void ClearHighlightResult()
    {
        for (int i = 0; i < winLines.Count; i++)
        {
            VectorLine line = winLines[i];
            VectorLine.Destroy(ref line);
        }

        winLines.Clear();
    }

    /// <summary>
    /// Stops the count-ups on the win, bet and popup labels and hides the win popup.
    /// </summary>
    void StopTextEffect()
    {
        NumberCounter.Instance.Stop(winLabel);
        NumberCounter.Instance.Stop(betLabel);
        NumberCounter.Instance.Stop(winPopupLabel);

        winPopupbox.SetActive(false);
    }

    /// <summary>
    /// Starts a spin only from SST_IDLE. Without enough chips for totalBet, it returns to Idle and
    /// opens the out-of-credit window. Otherwise it zeroes the win labels, shows the balance minus
    /// the bet before the server answers, and sends the request.
    /// </summary>
    public void Spin()
    {
        if (CurSpinState != SpinStateType.SST_IDLE)
        {
            return;
        }


        if (totalBet > Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips)
        {
            GoToState("Idle");
            PlayerDataManager.Instance.outOfCreditManager.Open();
            return;
        }

        winLabel.text       = "" + 0;
        winPopupLabel.text  = "" + 0;
        PlayerDataManager.Instance.UpdatePlayerChipsText(Assets.Casino.Scripts.Controller.UserController.Instance.User.player.chips - totalBet);

        SetCurSpinState(SpinStateType.SST_ROLLING);
        DoRemoteSpin();
    }

    /// <summary>
    /// Sends the spin request; the reply callback stores the response, total win and win tier
    /// before StartRoll animates the result.
    /// </summary>
    public void RunDavinciDiamond()
    {
        JsonObject content              = new JsonObject();
        content["slotId"]               = SlotID;
        // The bet is sent as 20 lines at totalBet / 20 per line, so a total bet of 1000 sends 50
        // per line.
        content["betPerLine"]           = totalBet / 20;
        content["betLines"]             = 20;

        if (EconomyController.Instance.GetSlotEconomy(SlotID).enableChallenge)
        {
            content["enableChallenge"] = true;
        }

        Assets.Casino.Scripts.Global.AnalyticsManager.LogSlotSpin(SlotID, totalBet);


        // WinChips stays 0 until the reply sets it from fchips.
        WinChips = 0;
        PomeloConnector.Instance.Execute(AppClient.SlotSpinRoute, content, (JsonObject data) =>
        {
            Debug.Log(data);

            DVSpinResponse tmpSpinResp = JsonHelper.DeserializeObject<DVSpinResponse>((JsonObject)data["result"]);

            spinResultData          = data;
            spinResponse            = tmpSpinResp;
            WinChips = tmpSpinResp.fchips;

            #region Win Times computing

            // Win multiple of the spin cost: fchips 1200 at cost 100 gives 12, which CalcWinType
            // files under WT_10X_15X.
            float winTimes  = (float)(tmpSpinResp.fchips) / (float)(tmpSpinResp.cost);
            
            CalcWinType (winTimes);
            if (CurWinType != WinType.WT_NOWIN)
            {
                bWinGame = true;
            }
            else
            {
                bWinGame = false;
            }
            #endregion
            // The animation starts only inside the callback, once the whole result is known.
            StartRoll();
        });
    }

    /// <summary>
    /// Upper bounds are inclusive: exactly 5 is WT_LE_5X, 5.01 is WT_5X_10X, and any multiple of 0
    /// or less is WT_NOWIN. It sets CurWinType as well as returning it.
    /// </summary>
    WinType CalcWinType(float winTimes)
    {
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

        return CurWinType;
    }


    void DoRemoteSpin()
    {
        RunDavinciDiamond();
    }

    /// <summary>
    /// Plays the spin sound before Spin's checks, so it sounds even when the spin is refused.
    /// </summary>
    public override void DoSpin()
    {

        Debug.Log("Do Spin" + CurSpinState + "|" + CurSpinButtonState);

        AudioManager.Instance.PlaySoundEffect(SpinSoundClip);

        Spin();
    }

    /// <summary>
    /// Forwards the press to the current state, which must implement ISlotMachineUI, then sets
    /// bSpinButtonPressed.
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


    #region Update

    /// <summary>
    /// Runs the current state's update each frame; Escape loads the lobby only while the machine is
    /// idle, so a spin in progress is never left mid-animation.
    /// </summary>
    void Update()
    {
        GetCurState().Update(Time.deltaTime);

        if (Input.GetKeyDown(KeyCode.Escape) && CurSpinState == SpinStateType.SST_IDLE)
        {
            SceneManager.Instance.EnterSceneAsync("Lobby");
        }
    }

    #endregion
}
