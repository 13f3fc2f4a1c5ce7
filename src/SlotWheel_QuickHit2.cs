/*
 * Drives one reel column by recycling its tiles. Each roll step takes the last tile in Items,
 * lifts it above the column, gives it a new symbol and puts it first, shifting every other tile's
 * idx down by one, then tweens all tiles to their slots. RollCells treats count as the steps
 * remaining: steps within ResultCellNumPerLine read this column's results from the global matrix,
 * and count 1 does the final elastic settle. The per-cell effect methods find the tile by idx and
 * forward the call to it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SlotWheel_QuickHit2 : SlotWheelBase {
    public int Index;

    public override void Init() {
    }

    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime) {
        List<SlotTileBase> NewItem = new List<SlotTileBase>();

        int index = 0;

        bool bIsLast = false;
        if (count == 1)
            bIsLast = true;

        // The loop runs once, so only the last tile wraps to the top.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i) {
            NewItem.Add(Items[i]);
            Items[i].idx = index++;

            Items[i].MoveToTop();
            // Moving it to the start of the UI hierarchy draws it beneath its later siblings.
            Items[i].transform.SetAsFirstSibling();
            if (count <= GameDefines.ResultCellNumPerLine) {
                // With three result cells, counts 3, 2 and 1 load rows 2, 1 and 0. Each new tile
                // pushes the earlier ones down, so after the last step idx i shows
                // ResultMatrix[Index, i].
                Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - 1]);
            } else {
                // Earlier steps get a random symbol from 0 up to but not including MaxCellTypeNum.
                Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        // The remaining tiles keep their order, each one position lower.
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i) {
            NewItem.Add(Items[i]);
            Items[i].idx = index++;
        }
        Items = NewItem.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            if (bIsLast) {
                Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, i == GameDefines.MaxCellsPerLine - 1);
            } else {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }
        }
    }

    /// <summary>
    /// Does the same wrap step with a random symbol and a linear tween, used to start a spin before
    /// results are known.
    /// </summary>
    public void StartRollCell() {
        List<SlotTileBase> NewItem = new List<SlotTileBase>();

        int index = 0;

        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i) {
            NewItem.Add(Items[i]);
            Items[i].idx = index++;

            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i) {
            NewItem.Add(Items[i]);
            Items[i].idx = index++;
        }
        Items = NewItem.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    public void ShowChoice(int index, float time, int loopLimit = 1) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            // The lookup is by visible idx, not array slot; an unmatched index does nothing.
            if (Items[i].idx == index) {
                (Items[i] as SlotTile_QuickHit2).ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            if (Items[i].idx == index) {
                (Items[i] as SlotTile_QuickHit2).StopShowChoice();
                break;
            }
        }
    }

    public void ShowQuickHitEffect(int index, bool bShow) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            if (Items[i].idx == index) {
                (Items[i] as SlotTile_QuickHit2).ShowQuickHitEffect(bShow);
                break;
            }
        }
    }

    public void ShowFreespinEffect(int index, bool bShow) {
        // Only the first MaxShowCellsPerLine entries are searched here.
        for (int i = 0; i < GameDefines.MaxShowCellsPerLine; ++i) {
            if (Items[i].idx == index) {
                (Items[i] as SlotTile_QuickHit2).ShowFreespinEffect(bShow);
                break;
            }
        }
    }

    /// <summary>
    /// Clears the flashes and both effects on every tile in the column.
    /// </summary>
    public override void Reset() {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            (Items[i] as SlotTile_QuickHit2).StopShowChoice();
            (Items[i] as SlotTile_QuickHit2).ShowQuickHitEffect(false);
            (Items[i] as SlotTile_QuickHit2).ShowFreespinEffect(false);
        }
    }
}
