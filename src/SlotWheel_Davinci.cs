/*
 * Runs one reel column of SlotTile_Davinci tiles as a cascade, finding tiles by their slot idx
 * rather than array order. CancelItems marks removed tiles, gives the survivors new start and
 * target slots and plays the removal effects. SetDropItmesAndDrop then waits cancelEffectTime in a
 * coroutine, gives the removed tiles new types and calls DropAllCells to tween each tile that must
 * move. ResetAllCells prepares the initial fall with tiles stacked above the column, and
 * CancelItems must run before the delayed drop, which reads cancelItems.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotWheel_Davinci : MonoBehaviour
{
    public delegate void WheelMoveEnd();

    public int idx;
    public SlotTile_Davinci[] items;
    public int TotalCount;
    public bool IsResultHaveBlank;

    public WheelMoveEnd OnWheelMoveEndMethod;

    /// <summary>
    /// Longest tile fall found by SetDropItmesAndDrop.
    /// </summary>
    private float dropTime = 0f;

    public SlotWheel_Davinci()
    {
    }

    public bool IsCurrentTopOffsetHalf = true;

    /// <summary>
    /// 掉下所有 tile，返回最长的那个 tile 的掉落时间（用于全局控制数据等）
    /// </summary>
    public float DropAllCells(float fTileSpeed)
    {
        // Each tile's duration is its slot distance times fTileSpeed, so all fall at one rate; the
        // largest is returned.
        float fMoveTime = 0f;
        float fSingleMoveTime = 0f;

        for (int i = 0; i < items.Length; ++i)
        {
            if (items[i].NeedToMove())
            {
                items[i].ShowShapeImage();
                items[i].InitPosToStart();

                fSingleMoveTime = items[i].MoveDistance() * fTileSpeed;
                if (fSingleMoveTime > fMoveTime)
                {
                    fMoveTime = fSingleMoveTime;
                }

                // Only the last array entry reports to OnWheelMoveEnd, and only when it moves; its
                // handler is set just after its tween starts.
                if (i == items.Length - 1)
                {
                    items[i].TweenMoveTo(items[i].TargetPos, Ease.Linear, fSingleMoveTime, 0f, null); // 最后一个 cell 移动结束时调用本 wheel 的 OnWheelMoveEnd()
                    items[i].OnTileMoveEnd = new SlotTile_Davinci.TileMoveEnd(OnWheelMoveEnd);
                }
                else
                {
                    items[i].TweenMoveTo(items[i].TargetPos, Ease.Linear, fSingleMoveTime, 0f, null);
                }
            }
        }
        return fMoveTime;
    }

    public void ResetAllCells(int offsetNum)
    {
        float tilesHeight = items[0].SpriteHeight;

        for (var i = 0; i < items.Length; i++)
        {
            var tile = GetTileByIdx(i);
            // Tile i falls from slot 2i - 4 - offsetNum to slot i; with offsetNum 0, tile 0 falls
            // from -4 to 0 and tile 2 from 0 to 2.
            tile.StartPos = -4 + i * 2 - offsetNum;
            tile.TargetPos = i;
        }
    }

    public void SetTileType(int index, int type)
    {
        var tile = GetTileByIdx(index);
        if (tile != null)
        {
            tile.SetTileType(type);
        }
    }

    private bool IsCancelItem(int index, List<int> cancelItemIndices)
    {
        for (int i = 0; i < cancelItemIndices.Count; ++i)
        {
            if (index == cancelItemIndices[i])
                return true;
        }
        return false;
    }

    List<SlotTile_Davinci> cancelItems = new List<SlotTile_Davinci>();

    /// <summary>
    /// cancelItemIndices:需要消掉的 items 的 index
    /// </summary>
    /// <param name="cancelItemIndices"></param>
    public void CancelItems(List<int> cancelItemIndices)
    {
        SlotTile_Davinci item = null;
        int cancelCount = 0;
        cancelItems.Clear();
        // Walks from the bottom slot up so cancelCount is the number of removed tiles below each
        // survivor, its drop distance; removing slots 3 and 1 of 0..4 moves slot 2 to 3 and slot 0
        // to 2.
        for (int i = GameDefines.MaxCellsPerLine - 1; i >= 0; --i)
        {
            item = GetTileByIdx(i);
            if (IsCancelItem(i, cancelItemIndices))
            {
                cancelItems.Add(item);
                ++cancelCount;
                continue; // 将要掉下来的，不动，也不显示
            }

            item.StartPos = item.idx;
            item.TargetPos = item.idx + cancelCount;
        }

        for (int j = 0; j < cancelItems.Count; ++j)
        {
            item = cancelItems[j];
            // Removed tiles restack above the column two slots apart: with two removed, the lower
            // lands in slot 1 from -3 and the upper in slot 0 from -5.
            item.StartPos = cancelCount - 1 - j * 2 - 4;
            item.TargetPos = cancelCount - 1 - j;
            item.ShowCancelEffect(cancelEffectTime);
        }
    }

    /// <summary>
    /// Uses the positions CancelItems set and returns the fall time plus the effect time and a 0.5
    /// s margin; the drop itself starts later.
    /// </summary>
    public float SetDropItmesAndDrop(List<int> dropItemTypes, float speed)
    {
        dropTime = 0f;
        for (int i = 0; i < items.Length; ++i)
        {
            if (items[i].NeedToMove())
            {
                dropTime = Mathf.Max(dropTime, items[i].MoveDistance() * speed);
            }
        }
        StartCoroutine(DelayMoveCancelItems(cancelEffectTime, dropItemTypes, speed));
        return (dropTime + cancelEffectTime + 0.5f);
    }

    IEnumerator DelayMoveCancelItems(float time, List<int> dropItemTypes, float speed)
    {
        yield return new WaitForSeconds(time);

        // Logs when more new types are given than tiles were removed.
        if (cancelItems.Count < dropItemTypes.Count)
        {
            Debug.LogError("dropItemTypes:" + dropItemTypes.Count + ">cancelItems:" + cancelItems.Count);
        }

        // New types go to removed tiles in cancelItems order, lowest slot first.
        for (int i = 0; i < dropItemTypes.Count; ++i)
        {
            cancelItems[i].SetTileType(dropItemTypes[i]);
        }

        DropAllCells(speed);
    }


    /// <summary>
    /// Returns the first tile holding that slot, or null when none does.
    /// </summary>
    public SlotTile_Davinci GetTileByIdx(int idx)
    {
        foreach (SlotTile_Davinci i in items)
        {
            if (i.idx == idx)
            {
                return i;
            }
        }
        return null;
    }

    public void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime, bool isLinear)
    {

    }

    public void StopShowChoice(int index)
    {
        // Acts on the first of the first MaxCellsPerLine entries whose idx matches.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].StopShowChoice();
                return;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].ShowExpectWinEffect();
                return;
            }
        }
    }

    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].StopExpectWinEffect();
                return;
            }
        }
    }

    private void OnWheelMoveEnd()
    {
    }

    public void Reset()
    {
    }


    #region 八卦莲轮盘需求
    /// <summary>
    /// Length of the removal effect, and the delay before the new tiles drop.
    /// </summary>
    private float cancelEffectTime = 1f;
    #endregion
}
