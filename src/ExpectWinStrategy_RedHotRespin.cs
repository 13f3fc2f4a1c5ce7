/*
 * Runs a spin that may carry a single respin. AnalyzeSpinResult parses the server result,
 * publishes the main matrix and win, and sets bNeedRespin when a respin object is present. While
 * that respin is pending, DoExpectWin primes wheel 1 and lengthens wheel 2's roll, and
 * OnExpecteWinWheelTwoEnd plays a three-stage anticipation animation on wheel 1.
 * OnExpectWinWheelThreeEnd schedules the result display, and OnRespinRoll loads the respin matrix,
 * adds its chips and rolls wheels 0 and 2. All state passes through gameSlot and Globals, so
 * AnalyzeSpinResult has to run first.
 */
using System.Collections.Generic;
using SimpleJson;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using DG.Tweening;

public class ExpectWinStrategy_RedHotRespin : RespinExpectWinStrategy
{
    public ExpectWinStrategy_RedHotRespin(SlotMachine inGameSlot) : base(inGameSlot)
    {
    }

    public override void AnalyzeSpinResult(JsonObject data)
    {
        // Fixed-size array, so rows or cells that result.matrix lacks stay null.
        string[,] viewMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];

        for (int i = 0; i < GameDefines.MaxLineNum; i++) gameSlot.ResultHaveBlank[i] = false;

        gameSlot.WinChips = 0;

        gameSlot.spinResultData = data;
        gameSlot.spinResult = JsonHelper.DeserializeObject<RHRSpinResult>(
            (JsonObject) data["result"]);
        RHRSpinResult result = (RHRSpinResult) gameSlot.spinResult;

        // Analyze whether needs respin
        if (result.respin != null)
        {
            // A non-null respin object marks the pending respin; this method never clears the
            // flag, and OnRespinRoll does.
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
        // Win as a multiple of the stake, e.g. 20 chips on a cost of 40 gives 0.5.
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

        wheelCount = new int[] {cellNum, cellNum, cellNum};
        repeatMoveTime = new float[] {GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime};
        lastMoveTime = new float[]
            {GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime};

        // Later wheels roll 8 more cells each; a forced stop drops the append to 0, so every wheel
        // rolls only cellNum cells.
        for (var index = 0; index < gameSlot.totalLine; index++)
        {
            wheelCount[index] = cellNum + index * otherWheelAppendCount;
        }

        // With a respin pending, wheel 1 is prepared for the anticipation sequence and wheel 2
        // rolls 120 extra cells. For example, with 3 cells per line wheel 2 rolls 3 + 16 + 120 =
        // 139 cells, far longer than the other two wheels.
        if (gameSlot.bNeedRespin)
        {
            gameSlot.lines[1].GetComponent<SlotWheel_Respin>().SetExpectRespin();
            wheelCount[2] += 120;
        }
    }

    public override void OnExpecteWinWheelTwoEnd()
    {
        // Runs only when a respin is pending. Wheel 1 rolls up, then down, then back to its
        // result, at 1.5 s per stage. Each stage starts from the previous stage's callback, so the
        // end clip replaces the start clip about 4.5 s after the chain begins.
        if (gameSlot.bNeedRespin)
        {
            gameSlot.StopSpinSound();
            AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipBegin,true);
            gameSlot.lines[1].GetComponent<SlotWheel_Respin>().RollCellUpDown(true, 1.5f, () =>
            {
                gameSlot.lines[1].GetComponent<SlotWheel_Respin>().RollCellUpDown(false, 1.5f, () =>
                {
                    gameSlot.lines[1].GetComponent<SlotWheel_Respin>().RollBackToResult(1.5f, () =>
                    {
                        AudioManager.Instance.StopSoundEffect(gameSlot.RespinAnticipationSoundClipBegin);
                       AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipEnd,false);
                    });
                });
            });
        }
    }

    public override void OnExpectWinWheelThreeEnd()
    {
        float showResultCostTime = gameSlot.GetCurWinSoundPlayTime();
        float showResultTotalTime = 0f;
        // Auto-play states hold the result 0.5 s beyond the win sound, e.g. a 1.2 s sound gives
        // 1.7 s.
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
            // With a respin pending, the bell plays and the display starts 1 s later, passing
            // false to ShowSpinResult instead of true.
            AudioManager.Instance.PlaySoundEffect(gameSlot.RespinFeatureBell, false);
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
        gameSlot.StopAllEffect();
        AudioManager.Instance.PlaySoundEffect(gameSlot.RespinAnticipationSoundClipBegin,true);
        gameSlot.SetCurSpinState(RedHotRespin.SpinStateType.SST_ROLLING);
        gameSlot.bIsForceToStop = false;
        gameSlot.bIsShowResultEnd = false;
        gameSlot.SetBetDownButtonActive(false);
        gameSlot.SetBetUpButtonActive(false);
        // Each spin has only one respin, so the pending flag is cleared as soon as it starts.
        gameSlot.bNeedRespin = false;

        string[,] viewMatrix = new string[GameDefines.MaxLineNum, GameDefines.ResultCellNumPerLine];
        for (int i = 0; i < GameDefines.MaxLineNum; i++)
            gameSlot.ResultHaveBlank[i] = false;

        // Reads result.respin without a null check, so this is only valid after AnalyzeSpinResult
        // found a respin.
        RHRSpinResult result = (RHRSpinResult) gameSlot.spinResult;
        for (int y = 0; y < result.respin.matrix.Count; y++)
        {
            List<string> row = result.respin.matrix[y];

            for (int x = 0; x < row.Count; x++)
            {
                string viewType = row[x].ToLower();
                viewMatrix[y, x] = viewType;
            }
        }

        Globals.Instance.SetRespinResultMatrix(viewMatrix);
        gameSlot.bGetResult = true;
        // Adds the respin's chips to the main spin's total, while the win type uses the respin's
        // chips alone.
        gameSlot.WinChips += result.respin.chips;
        float winType = (float)result.respin.chips / result.cost;
        gameSlot.SetWinType(winType);
        // Only wheels 0 and 2 roll: wheel 0 for a finite count, and wheel 2 endlessly until its
        // own stop logic fires through OnRespinWheelThreeStart.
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
