/*
 * Expect-win decision for the game keyed to the IT_MB symbol. It shares the base staggering and
 * counts (80, 49, 160, 120) and records expect cells in ExpectWinArray. Only IT_BLANK is treated
 * as a dead symbol; cherries play no part.
 */
using UnityEngine;

public class ExpectWinStrategy_DoubleGold : ExpectWinStrategy
{
    public ExpectWinStrategy_DoubleGold(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // 大金钱转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        int startIndex = GameDefines.ResultCellNumPerLine;
        // Stagger of 8 cells per wheel, or 0 on a forced stop.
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

        //大金币脱出 触发Wheel2Expect
        //Wheel2 Expect 触发 Wheel3Expect   
        //Wheel3Expect  为大金币 才触发Bouns3
        int firstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        Debug.Log("WheelMiddleLineIndex is:" + GameDefines.WheelMiddleLineIndex);
        int secondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int thirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];
        
        // Both bonus flags start false on every call.
        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        // Recorded cells from the previous spin are dropped before new ones are added.
        Globals.Instance.ExpectWinArray.Clear();

        //第一个为大金币
        if (firstWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_MB))
        {
            //第二个滚到大金币
            wheelCount[1] = startIndex + 80;
            // Wheel one shows IT_MB: wheel two goes to S+80 with a third of RepeatTime, and wheel
            // three to S+49 unless raised below. Wheel one's middle cell is recorded.
            wheelCount[2] = startIndex + 49;
            repeatMoveTime[1] = Expect_SpeedTime;
            gameSlot.bNeedWheelTwoExpectWin = true;
            Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex);
            //第三个触发期待
            if ( secondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_BLANK))
            {
                // Any non-blank on wheel two extends wheel three to S+160 and requests Bonus2.
                // This branch has no Bonus3 check, so Bonus3 stays false.
                wheelCount[2] = startIndex + 160;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
            }
        }
        //第一个没有滚到大金币
        else if (firstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_BLANK) &&
                secondWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleGoldItemType.IT_MB))
        {
            // Wheel one is not blank and wheel two shows IT_MB, so wheel three runs to S+120. No
            // cells are recorded here.
            wheelCount[2] = startIndex + 120;
            repeatMoveTime[2] = Expect_SpeedTime;
            gameSlot.bNeedWheelThreeExpectWin = true;
            gameSlot.bNeedPlayBonus2 = true;

            //第三个出图
            if (thirdWheelHit == secondWheelHit)
            {
                // Wheel three equal to wheel two means it shows IT_MB as well.
                gameSlot.bNeedPlayBonus3 = true;
            }
        }
    }

}
