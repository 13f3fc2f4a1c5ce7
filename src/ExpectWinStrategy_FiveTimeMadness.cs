/*
 * Expect-win strategy with no expect rules. It returns the staggered default counts (S, S+8, S+16,
 * or all S on a forced stop), with RepeatTime and TheLastMoveTime for every wheel. It leaves the
 * bonus flags, expect flags and recorded cells untouched.
 */
using UnityEngine;

public class ExpectWinStrategy_FiveTimeMadness : ExpectWinStrategy
{
    public ExpectWinStrategy_FiveTimeMadness(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // 五倍疯狂转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        int startIndex = GameDefines.ResultCellNumPerLine;
        int offset = 8;
        if (gameSlot.bIsForceToStop)
        {
            offset = 0;
        }
        wheelCount = new int[] { startIndex, startIndex, startIndex };
        repeatMoveTime = new float[] { GameDefines.RepeatTime, GameDefines.RepeatTime, GameDefines.RepeatTime };
        lastMoveTime = new float[] { GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime, GameDefines.TheLastMoveTime };

        for (int i = 0; i < gameSlot.totalLine; i++)
        {
            wheelCount[i] = startIndex + i * offset;
        }
    }

}
