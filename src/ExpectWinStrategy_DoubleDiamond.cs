/*
 * Double-diamond form of the expect-win decision, using the same staggering and symbol rules as
 * the base DoExpectWin. It uses its own literal counts 75, 49, 150 and 87 in place of the base
 * constants. It also records the cells taking part by clearing Globals.Instance.ExpectWinArray and
 * adding (wheel, row) pairs through AddExpectWinData.
 */
using UnityEngine;

public class ExpectWinStrategy_DoubleDiamond : ExpectWinStrategy
{
    public ExpectWinStrategy_DoubleDiamond(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // 双钻石转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        int startIndex = GameDefines.ResultCellNumPerLine;
        // Stagger of 8 cells per wheel; a forced stop sets it to 0 so all three wheels share
        // startIndex.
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

        //大钻石脱出 触发Wheel2Expect
        //Wheel2 Expect 触发 Wheel3Expect   
        int firstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        Debug.Log("WheelMiddleLineIndex is:" + GameDefines.WheelMiddleLineIndex);
        int secondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int thirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];
             
        // Bonus flags are reset on every call before the rules below can set them.
        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        // Cleared before any AddExpectWinData, so cells recorded for the previous spin do not
        // remain.
        Globals.Instance.ExpectWinArray.Clear();
        //第一个为大钻石
        if (firstWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
        {
            // With startIndex S, wheel two runs to S+75 with a third of RepeatTime, and wheel
            // three gets S+49 unless raised below. Wheel one's middle cell is recorded as an
            // expect cell.
            wheelCount[1] = startIndex + 75;
            wheelCount[2] = startIndex + 49;
            repeatMoveTime[1] = GameDefines.RepeatTime / 3.0f;
            gameSlot.bNeedWheelTwoExpectWin = true;
            Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex);
            //第三个触发期待
            if (secondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY) && secondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK))
            {
                // Wheel two is neither cherry nor blank, so wheel three runs to S+150 and Bonus2
                // is requested. Wheel two's middle cell is recorded too.
                wheelCount[2] = startIndex + 150;
                repeatMoveTime[2] = GameDefines.RepeatTime / 3.0f;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                //第三个出图
                if (thirdWheelHit == secondWheelHit || thirdWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
                {
                    // Bonus3 is set when wheel three repeats wheel two or shows the double
                    // diamond.
                    gameSlot.bNeedPlayBonus3 = true;
                }
            }
        }
        //第一个没有滚到大钻石
        else if (firstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY) &&
                firstWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK) &&
                secondWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
        {
            // Only wheel three expects here, running to S+87. Nothing is added to ExpectWinArray
            // in this branch.
            wheelCount[2] = startIndex + 87;
            repeatMoveTime[2] = GameDefines.RepeatTime / 3.0f;
            gameSlot.bNeedWheelThreeExpectWin = true;
            gameSlot.bNeedPlayBonus2 = true;

            //第三个出图
            if (thirdWheelHit == secondWheelHit)
            {
                // Equality with wheel two means wheel three also shows the double diamond.
                gameSlot.bNeedPlayBonus3 = true;
            }
        }
    }

}
