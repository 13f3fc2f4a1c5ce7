/*
 * Reuses TripleDiamond's JudgeExpectWin with WildRedSevens.WRIT_BLANK as the dead symbol and
 * WRIT_R7 as the target. The expect runs, recorded cells and bonus flags follow that shared
 * three-row logic.
 */
using UnityEngine;

public class ExpectWinStrategy_WildRedSeven : ExpectWinStrategy_TripleDiamond
{
    public ExpectWinStrategy_WildRedSeven(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // WILD红7转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        this.JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime,
                            (int)Globals.Instance.GetItemIdByEnumType(WildRedSevens.WRIT_BLANK),
                            (int)Globals.Instance.GetItemIdByEnumType(WildRedSevens.WRIT_R7));

    }

}
