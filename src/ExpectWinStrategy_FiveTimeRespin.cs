/*
 * Runs a spin that may carry a list of follow-up respins. AnalyzeSpinResult parses the server
 * result, publishes the main symbol matrix and win, and raises bNeedRespin when the respin list is
 * not empty. DoExpectWin sizes each wheel's roll and rewinds RespinCount, and
 * OnExpectWinWheelThreeEnd schedules the result display. Each OnRespinRoll call then consumes the
 * next respin entry, adds its chips and rolls wheels 0 and 2. State passes through gameSlot fields
 * (spinResult, bNeedRespin, WinChips) and the Globals matrices, so AnalyzeSpinResult must run
 * before the other methods read spinResult.
 */
using System.Collections.Generic;
using SimpleJson;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using DG.Tweening;

public class ExpectWinStrategy_FiveTimeRespin : RespinExpectWinStrategy
{
    /// <summary>
    /// Position of the next entry in result.respin that OnRespinRoll will play; DoExpectWin sets it
    /// back to 0, and each played respin advances it by one.
    /// </summary>
    private int RespinCount = 0;

    public ExpectWinStrategy_FiveTimeRespin(SlotMachine inGameSlot) : base(inGameSlot)
    {
    }

    public override void AnalyzeSpinResult(JsonObject data)
    {
        // The array size comes from GameDefines, so rows or cells that result.matrix lacks stay
        // null, while a larger server matrix would throw IndexOutOfRangeException.
        string[,] viewMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < GameDefines.MaxLineNum; i++) gameSlot.ResultHaveBlank[i] = false;

        // Cleared before parsing, so if deserialization throws, no win from the previous spin
        // remains.
        gameSlot.WinChips = 0;

        gameSlot.spinResultData = data;
        gameSlot.spinResult = JsonHelper.DeserializeObject<FTSpinResult>(
            (JsonObject)data["result"]);
        FTSpinResult result = (FTSpinResult)gameSlot.spinResult;
		
        // Analyze whether needs respin
        if (result.respin.Count > 0)
        {
            // This method never clears the flag; OnRespinRoll clears it once the last respin entry
            // is consumed.
            gameSlot.bNeedRespin = true;
        }
        
        for (int y = 0; y < result.matrix.Count; y++)
        {
            List<string> row = result.matrix[y];

            for (int x = 0; x < row.Count; x++)
            {
                // Lowercasing gives the view matrix one casing whatever the server sends.
                string viewType = row[x].ToLower();
                viewMatrix[y, x] = viewType;
            }
        }

        Globals.Instance.SetResultMatrix(viewMatrix);
        gameSlot.bGetResult = true;
        gameSlot.WinChips = result.chips;
        // Win as a multiple of the stake, e.g. 150 chips on a cost of 50 gives 3.0.
        float winType = (float) result.chips / result.cost;
        gameSlot.SetWinType(winType);
    }

    public override void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        var cellNum = GameDefines.ResultCellNumPerLine;
        var otherWheelAppendCount = 8;
        if (gameSlot.bIsForceToStop)
        {
            otherWheelAppendCount = 0;
        }

        // Fixed at three entries, one per wheel; the loop below overwrites only the first
        // totalLine of them.
        wheelCount = new int[] {cellNum, cellNum, cellNum};
        repeatMoveTime = new float[] {GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime};
        lastMoveTime = new float[]
            {GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime};

        // Each later wheel rolls 8 more cells than the one before it, so with 3 cells per line the
        // counts are 3, 11 and 19; after a forced stop the append is 0 and every wheel rolls 3.
        for (var index = 0; index < gameSlot.totalLine; index++)
        {
            wheelCount[index] = cellNum + index * otherWheelAppendCount;
        }

        // Rewinds the respin cursor so this spin's respins start from the first entry.
        RespinCount = 0;
    }

    public override void OnExpecteWinWheelTwoEnd()
    {
    }

    public override void OnExpectWinWheelThreeEnd()
    {
        float showResultCostTime = gameSlot.GetCurWinSoundPlayTime();
        float showResultTotalTime = 0f;
        // Auto-play states hold the result 0.5 s beyond the win sound, e.g. a 2.0 s sound gives
        // 2.5 s before OnShowEffectEnd.
        if (gameSlot.IsInState("AutoSpin") || gameSlot.IsInState("AutoRespin"))
        {
            showResultTotalTime = showResultCostTime + 0.5f;
        }
        else
        {
            showResultTotalTime = showResultCostTime;
        }

        gameSlot.StopSpinSound();
        if (gameSlot.bNeedRespin)
        {
            AudioManager.Instance.PlaySoundEffect(gameSlot.RespinFeatureBell, false);
            // With a respin pending, the bell plays first and the display waits 1 s;
            // ShowSpinResult then gets false rather than the true passed when no respin follows.
            gameSlot.StartCoroutine(gameSlot.DelayAction(1.0f, () =>
            {
                gameSlot.ShowSpinResult(showResultCostTime, false);
                gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_BEGINSHOWEFFECT);
                gameSlot.DelayShowEffectCoroutine =
                    gameSlot.StartCoroutine(gameSlot.DelayAction(
                        showResultTotalTime, () => { gameSlot.OnShowEffectEnd(); }));
            }));
        }
        else
        {
            gameSlot.ShowSpinResult(showResultCostTime, true);
            gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_BEGINSHOWEFFECT);
            gameSlot.DelayShowEffectCoroutine =
                gameSlot.StartCoroutine(gameSlot.DelayAction(showResultTotalTime,
                    () => { gameSlot.OnShowEffectEnd(); }));
        }
    }

    public override void OnRespinRoll()
    {
        // Resets the shared flags and locks the bet buttons before the respin matrix is loaded.
        gameSlot.StopAllEffect();
        AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipBegin,true);
        gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_ROLLING);
        gameSlot.bIsForceToStop = false;
        gameSlot.bIsShowResultEnd = false;
        gameSlot.SetBetDownButtonActive(false);
        gameSlot.SetBetUpButtonActive(false);

        string[,] viewMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
            gameSlot.ResultHaveBlank[i] = false;

        FTSpinResult result = (FTSpinResult) gameSlot.spinResult;
        // Once every entry has been used, only the resets above take effect and no wheel moves.
        if(RespinCount < result.respin.Count)
        {
            for (int y = 0; y < result.respin[RespinCount].matrix.Count; y++)
            {
                List<string> row = result.respin[RespinCount].matrix[y];

                for (int x = 0; x < row.Count; x++)
                {
                    string viewType = row[x].ToLower();
                    viewMatrix[y, x] = viewType;
                }
            }

            Globals.Instance.SetRespinResultMatrix(viewMatrix);
            gameSlot.bGetResult = true;
            // WinChips accumulates over the main spin and every respin, while the win type below
            // reflects this respin's chips alone.
            gameSlot.WinChips += result.respin[RespinCount].chips;
            float winType = (float)result.respin[RespinCount].chips / result.cost;
            gameSlot.SetWinType(winType);
            RespinCount++;
            // With 5 entries, the fifth call leaves RespinCount at 5 and clears bNeedRespin,
            // ending the chain.
            if (RespinCount >= result.respin.Count)
            {
                gameSlot.bNeedRespin = false;    
            }
            // Only wheels 0 and 2 are marked and rolled, and wheel 1 stays put. Wheel 0 gets a
            // finite roll that ends in OnRespinWheelOneStop. Wheel 2 starts an endless roll
            // coroutine that reports through OnRespinWheelThreeStart.
            gameSlot.lines[0].GetComponent<SlotWheel_Respin>().IsRespin = true;
            gameSlot.lines[2].GetComponent<SlotWheel_Respin>().IsRespin = true;
            gameSlot.RespinExpectEffect[0].gameObject.SetActive(true);
            gameSlot.RespinExpectEffect[0].Play();
            gameSlot.RollWheel(0, GameDefines.RepeatTime, GameDefines.TheLastMoveTime, 70,
                gameSlot.OnRespinWheelOneStop);
            gameSlot.SetBeginExpectionRespinWheel(2);
            gameSlot.StartCoroutine(gameSlot.InfiniteRollWheel(2, GameDefines.RepeatTime,
                gameSlot.OnRespinWheelThreeStart));
        }
    }
}
