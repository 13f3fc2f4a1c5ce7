using UnityEngine;
using SimpleJson;

#region Expect Win

//기대할 수 있는 당첨 계열.
public class RespinExpectWinStrategy
{
    #region Member Variable

    protected RedHotRespin gameSlot = null;

    #endregion Member Variable

    #region Method

    public RespinExpectWinStrategy(SlotMachine inGameSlot)
    {
        this.gameSlot = inGameSlot as RedHotRespin;
    }

    public virtual void AnalyzeSpinResult(JsonObject data)
    {

    }
    
    /// <summary>
    /// Does the expect win.
    /// </summary>
    /// <param name="wheelCount">Wheel count.</param>
    /// <param name="repeatMoveTime">Repeat move time.</param>
    /// <param name="lastMoveTime">Last move time.</param>
    public virtual void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        // Default strategy: each later reel scrolls ExpectCellCount more steps to stretch
        // anticipation.
        int BaseCellCountPerLine = GameDefines.ResultCellNumPerLine;
        int ExpectCellCount = 8;

        if (gameSlot.bIsForceToStop == true)
        {
            // A forced stop removes the extra steps so every reel stops after the base count.
            ExpectCellCount = 0;
        }

        wheelCount = new int[] { BaseCellCountPerLine, BaseCellCountPerLine, BaseCellCountPerLine };

        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        // Arrays hold three reels; totalLine above 3 would index out of range.
        for (int i = 0; i < gameSlot.totalLine; i++)
        {
            // With base 3, reels get 3, 11 and 19 steps; the actual base comes from
            // ResultCellNumPerLine.
            wheelCount[i] = BaseCellCountPerLine + i * ExpectCellCount;
        }
    }

    #endregion Method

    #region Callback

    /// <summary>
    /// Called when the second wheel ends while a win is expected.
    /// </summary>
    public virtual void OnExpecteWinWheelTwoEnd()
    {
    }

    /// <summary>
    /// Called when the third wheel ends while a win is expected.
    /// </summary>
    public virtual void OnExpectWinWheelThreeEnd()
    {

    }

    public virtual void OnRespinRoll()
    {
    }

    #endregion Callback
}

#endregion Expect Win
