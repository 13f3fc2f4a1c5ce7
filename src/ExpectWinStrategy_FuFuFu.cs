/*
 * Runs TripleDiamond's JudgeExpectWin with WRIT_BLANK as the dead symbol and WRIT_R7 as the
 * target. The three-row expect rules, counts and recorded cells all come from that shared method.
 */
using UnityEngine;

public class ExpectWinStrategy_FuFuFu : ExpectWinStrategy_TripleDiamond
{
    public ExpectWinStrategy_FuFuFu(SlotMachine gameSlot)
        : base(gameSlot)
    {
    }

    // 福福福转盘期待
    public override void DoExpectWin(out int[] wheelCount,
                             out float[] repeatMoveTime,
                             out float[] lastMoveTime)
    {
        this.JudgeExpectWin(out wheelCount, out repeatMoveTime, out lastMoveTime,
                            (int)Globals.Instance.GetItemIdByEnumType(FuFuFuItemType.WRIT_BLANK),
                            (int)Globals.Instance.GetItemIdByEnumType(FuFuFuItemType.WRIT_R7));
    }

}
