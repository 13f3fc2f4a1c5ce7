/*
 * Decides, from the symbols on the middle line of the result matrix, how many cells each of three
 * wheels scrolls and which repeat time it uses. It also decides whether the wheel-two and
 * wheel-three expect effects and the Bonus2/Bonus3 plays are wanted, and writes those decisions as
 * flags on the shared slot machine. DoExpectWin builds fresh length-three arrays and staggers the
 * wheels. It then extends wheel two and wheel three when the first two symbols qualify. Subclasses
 * override DoExpectWin with per-game symbol rules.
 */
using UnityEngine;

public class ExpectWinStrategy
{
    protected DoubleDiamond gameSlot;
    /// <summary>
    /// Middle-line symbol ids of wheels one to three; they are filled only by GetWheelsHit.
    /// </summary>
    protected int nFirstWheelHit;
    protected int nSecondWheelHit;
    protected int nThirdWheelHit;
    /// <summary>
    /// A third of GameDefines.RepeatTime, used as the repeat time of any wheel given an expect run.
    /// </summary>
    protected float Expect_SpeedTime = GameDefines.RepeatTime / 3.0f;
    /// <summary>
    /// Extra counts added to startIndex: 80 for wheel two once wheel one shows the target, 49 for
    /// wheel three when only wheel two expects, 160 for wheel three when both expect, and 120 for
    /// wheel three when the target first appears on wheel two.
    /// </summary>
    protected const int Expect_Second_Count = 80;
    protected const int Expect_Second_NoThird_Count = 49;
    protected const int Expect_Second_Third_Count = 160;
    protected const int Expect_NoSecond_Third_Count = 120;

    public ExpectWinStrategy(SlotMachine inGameSlot)
    {
        // All strategies share this field, so the machine passed in must be a DoubleDiamond or
        // derived from it. The `as` cast gives null otherwise, and DoExpectWin reads gameSlot's
        // fields.
        gameSlot = inGameSlot as DoubleDiamond;
    }

    public void GetWheelsHit()
    {
        nFirstWheelHit = Globals.Instance.ResultMatrix[0, GameDefines.WheelMiddleLineIndex];
        nSecondWheelHit = Globals.Instance.ResultMatrix[1, GameDefines.WheelMiddleLineIndex];
        nThirdWheelHit = Globals.Instance.ResultMatrix[2, GameDefines.WheelMiddleLineIndex];
    }

    /// <summary>
    /// Default hooks that answer false; none of the strategies shown here overrides them.
    /// </summary>
    public virtual bool NeedWheelTwoExpectWin()
    {
        return false;
    }

    public virtual bool NeedWheelThreeExpectWin()
    {
        return false;
    }

    public virtual bool NeedPlayBonus3()
    {
        return false;
    }

    public virtual void DoExpectWin(out int[] wheelCount, out float[] repeatMoveTime, out float[] lastMoveTime)
    {
        // Every wheel's count starts from ResultCellNumPerLine, called S in the examples below.
        int startIndex = GameDefines.ResultCellNumPerLine;
        // Stagger of 8 cells per wheel, so the wheels get S, S+8 and S+16. A forced stop drops the
        // stagger to 0 and all three get S.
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

        // Both bonus flags are cleared first, so each call starts from no bonus.
        gameSlot.bNeedPlayBonus2 = false;
        gameSlot.bNeedPlayBonus3 = false;   

        //第一个为大钻石
        if (firstWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
        {
            // Wheel one showed the double diamond: wheel two runs to S+80 with a third of
            // RepeatTime, and wheel three gets S+49 unless the check below raises it.
            wheelCount[1] = startIndex + Expect_Second_Count;
            wheelCount[2] = startIndex + Expect_Second_NoThird_Count;
            repeatMoveTime[1] = Expect_SpeedTime;
            gameSlot.bNeedWheelTwoExpectWin = true;
            //第三个触发期待
            if (secondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY) && secondWheelHit != Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK))
            {
                // Wheel two landed neither a cherry nor a blank, so wheel three runs to S+160 with
                // the shortened repeat time and Bonus2 is requested.
                wheelCount[2] = startIndex + Expect_Second_Third_Count;
                repeatMoveTime[2] = Expect_SpeedTime;
                gameSlot.bNeedWheelThreeExpectWin = true;
                gameSlot.bNeedPlayBonus2 = true;
                //第三个出图
                if (thirdWheelHit == secondWheelHit || thirdWheelHit == Globals.Instance.GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND))
                {
                    // Bonus3 is set when wheel three matches wheel two or is itself the double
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
            // Wheel one holds a non-cherry, non-blank symbol and wheel two the double diamond.
            // Only wheel three expects, running to S+120, while wheel two keeps its staggered
            // count.
            wheelCount[2] = startIndex + Expect_NoSecond_Third_Count;
            repeatMoveTime[2] = Expect_SpeedTime;
            gameSlot.bNeedWheelThreeExpectWin = true;
            gameSlot.bNeedPlayBonus2 = true;

            //第三个出图
            if (thirdWheelHit == secondWheelHit)
            {
                // Here thirdWheelHit == secondWheelHit means wheel three is the double diamond
                // too.
                gameSlot.bNeedPlayBonus3 = true;
            }
        }
    }
}
