/*
 * Reuses TripleDiamond's JudgeExpectWin with IT_BLANK as the dead symbol and IT_TL as the target.
 * This game's expect runs, recorded cells and bonus flags therefore follow that shared three-row
 * logic.
 */
using UnityEngine;

public class ExpectWinStrategy_TripleRedHotSeven : ExpectWinStrategy_TripleDiamond
{
    public ExpectWinStrategy_TripleRedHotSeven(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // 三倍红色7转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        this.JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime,
            (int)Globals.Instance.GetItemIdByEnumType(TripleRedHotSevensItemType.IT_BLANK),
            (int)Globals.Instance.GetItemIdByEnumType(TripleRedHotSevensItemType.IT_TL));

    }

}
