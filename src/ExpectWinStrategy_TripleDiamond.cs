/*
 * Expect-win decision that inspects three rows of wheels one and two: the middle line and the rows
 * directly above and below it. JudgeExpectWin takes the blank and target symbol ids as parameters
 * so subclasses reuse it with their own symbols. DoExpectWin here passes TDIT_BLANK and
 * TDIT_TRIPLEDIAMOND. The method fills the count and time arrays and clears the recorded cells. It
 * then records each (wheel, row) cell belonging to a qualifying pair between wheel one and wheel
 * two, and sets the slot's expect and bonus flags.
 */
using UnityEngine;

public class ExpectWinStrategy_TripleDiamond : ExpectWinStrategy
{
    public ExpectWinStrategy_TripleDiamond(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // 三倍钻石转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        this.JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime, 
                            (int)Globals.Instance.GetItemIdByEnumType(TripleDiamondItemType.TDIT_BLANK),
                            (int)Globals.Instance.GetItemIdByEnumType(TripleDiamondItemType.TDIT_TRIPLEDIAMOND));
    }

    /// <summary>
    /// WheelMiddleLineIndex must have a row on each side, since rows middle-1 and middle+1 of
    /// wheels one and two are read directly.
    /// </summary>
    public virtual void JudgeExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime,
                             int nBlankType,
                             int nWinType)
    {
        int startIndex = GameDefines.ResultCellNumPerLine;
        // Stagger of 8 cells per wheel; a forced stop makes it 0 so all wheels get startIndex.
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
        
        // Only the middle-line symbols of wheels two and three are cached; wheel one is read row
        // by row below.
        int secondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        int thirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];             
        // Both bonus flags are cleared before the rules can set them.
        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;

        // Empties the recorded cells before this spin's pairs are added.
        Globals.Instance.ClearExpectWinData();

        // 结果面板第一列，出现窗口中间行未出现的其他三倍钻石
        if ((Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex-1] == nWinType ||
            Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] == nWinType ||
            Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex+1] == nWinType)) 
        {
            //第二个滚目标图
            wheelCount[1] = startIndex + 80;
            // Reached when wheel one shows the target on any of its three rows. Wheel two runs to
            // S+80 with a third of RepeatTime, and wheel three gets S+49 unless a pair below
            // raises it.
            wheelCount[2] = startIndex + 49;
            repeatMoveTime[1] = Expect_SpeedTime;
            // Set whenever wheel one shows the target on any row, whether or not a pair follows.
            gameSlot.bNeedWheelTwoExpectWin = true;

            // Adds every wheel-one row holding the target, so one to three wheel-one cells can be
            // recorded.
            for (int i = 0; i < 3; i++)
            {
                if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1 + i] == nWinType)
                {
                    Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex - 1 + i);
                }
            }

            // The five checks below pair a target on wheel one with a non-blank on wheel two. The
            // pairs are: upper to upper, upper to middle, middle to middle, lower to lower and
            // lower to middle. Each match records the wheel-two cell and enables wheel three's
            // expect.
            bool bTriggerWheel3Expect = false;
            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] == nWinType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex - 1] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex - 1);
                bTriggerWheel3Expect = true;
            }

            // Example: target on wheel one's upper row and any non-blank on wheel two's middle
            // row. This records (1, middle) and turns on wheel three's expect.
            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] == nWinType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bTriggerWheel3Expect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] == nWinType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] != nBlankType)
            {
                // The wheel-two middle cell can be passed to AddExpectWinData up to three times,
                // once each from the upper, middle and lower checks.
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bTriggerWheel3Expect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] == nWinType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex + 1] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex + 1);
                bTriggerWheel3Expect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] == nWinType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] != nBlankType)
            {
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bTriggerWheel3Expect = true;
            }

            //第三个触发期待
            if (bTriggerWheel3Expect)
            {
                // At least one pair matched, so wheel three runs to S+160 with a third of
                // RepeatTime and Bonus2 is requested. This branch never sets Bonus3.
                wheelCount[2] = startIndex + 160;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
            }

        }
        else // 结果面板第一列的三个目标都未出现时
        if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex-1] != nBlankType ||
            Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] != nBlankType ||
            Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex+1] != nBlankType)
        {
            // Reached when wheel one has no target on any row but at least one non-blank. If all
            // three rows of wheel one are blank, nothing further happens and only the default
            // counts are returned.
            bool bTriggerWheel3Expect = false;
            // Mirror of the checks above: a non-blank on wheel one paired with the target on wheel
            // two, along the same five row pairs. Both cells of each match are recorded.
            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] != nBlankType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex - 1] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex - 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex - 1);
                bTriggerWheel3Expect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex - 1] != nBlankType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex - 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bTriggerWheel3Expect = true;
            }

            // Example: a non-blank in wheel one's middle and the target in wheel two's middle.
            // Both middle cells are recorded and wheel three gets its expect run.
            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex] != nBlankType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bTriggerWheel3Expect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] != nBlankType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex + 1] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex + 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex + 1);
                bTriggerWheel3Expect = true;
            }

            if (Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex + 1] != nBlankType &&
                Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex] == nWinType)
            {
                Globals.Instance.AddExpectWinData(0, GameDefines.WheelMiddleLineIndex + 1);
                Globals.Instance.AddExpectWinData(1, GameDefines.WheelMiddleLineIndex);
                bTriggerWheel3Expect = true;
            }            

            if (bTriggerWheel3Expect)
            {
                // Wheel two keeps its staggered count here. Only wheel three runs to S+120 with a
                // third of RepeatTime.
                wheelCount[2] = startIndex + 120;
                repeatMoveTime[2] = Expect_SpeedTime ;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;

                //第三个出图
                if (thirdWheelHit == secondWheelHit)
                {
                    // Bonus3 compares only the middle lines of wheels two and three, even when the
                    // triggering pair lay on another row.
                    gameSlot.bNeedPlayBonus3 = true;
                }
            }

        }


    }
}
