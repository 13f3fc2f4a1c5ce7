/*
 * One main-game reel column that moves down one cell per RollCells call, where count is the number
 * of steps left. Once count is within ResultCellNumPerLine, each entering tile takes its type from
 * the global result matrices at this wheel's idx, and its number too when the type is 12. Tiles
 * are found by idx, which is 0 for the newest top tile and rises downward. On the last step the
 * final tile reports the wheel's end through OnWheelMoveEnd, and the Lightning helpers start
 * respins on single tiles or reset and hide all of them.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class SlotWheel_LightningLink : MonoBehaviour
{
    public int idx;
    public SlotTile_LightningLink[] items;

    // 滚轮结束回调
    public delegate void OnWheelMoveEndMethod(int wheelIndex);
    /// <summary>
    /// The listener receives this wheel's idx, not the tile.
    /// </summary>
    public OnWheelMoveEndMethod OnWheelMoveEnd;

    //重新排序
    public void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime, bool isLinear = true)
    {
        List<SlotTile_LightningLink> tempItems = new List<SlotTile_LightningLink>();

        int sequenceIdx = 0;

        bool isLastMove = false;
        if (count == 1)
        {
            isLastMove = true;
        }

        //将要移动格子排到列表头
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i)
        {
            // This loop body runs once, for the bottom tile: it is parked above the column, given
            // idx 0 and drawn first among its siblings.
            tempItems.Add(items[i]);
            items[i].idx = sequenceIdx++;
            items[i].MoveToTop();
            items[i].transform.SetAsFirstSibling();

            // 显示结果
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                // Column count - 1 is read, so the results arrive last first. With 3 result cells,
                // count 3 places result 2 on top, and the next two steps push it down to idx 2
                // while results 1 and 0 follow, so at the end idx k holds result k.
                int type = Globals.Instance.ResultMatrix[idx, count - 1];
                items[i].SetTileType(type);

                // lightning link 设置数字
                if (type == 12)
                {
                    // The number is stored for later respins as well as shown now.
                    items[i].RespinTargetNumStr = Globals.Instance.NumberResultMatrix[idx, count - 1];
                    items[i].ShowNumberText(Globals.Instance.NumberResultMatrix[idx, count - 1]);
                }
            }
			else		//随机
            {
                items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        //将其他格子放到后边
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i)
        {
            // The other tiles keep their order and move down one idx, so A B C D becomes D A B C.
            tempItems.Add(items[i]);
            items[i].idx = sequenceIdx++;
        }
        items = tempItems.ToArray();


        //开始滚动
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (isLastMove && i == GameDefines.MaxCellsPerLine - 1)
            {
                // With isLinear true, even the last step keeps linear ease and the repeat time.
                // Only the last step's final tile gets the end flag and the WheelMoveEnd hook, so
                // the wheel reports its end once.
                items[i].TweenMoveTo(i, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? fRepeatMoveTime : fLastMoveTime, true);
                items[i].OnTileMoveEnd = WheelMoveEnd;
            }
            else
            {
                items[i].TweenMoveTo(i, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? fRepeatMoveTime : fLastMoveTime);
            }
        }
    }

    //start 时候的首次滚动
    //重新排序
    public void StartRollCell()
    {
        // Uses the same reordering as RollCells, but always with a random type, linear ease and
        // RepeatTime, and with no end hook.
        List<SlotTile_LightningLink> tempItems = new List<SlotTile_LightningLink>();

        int sequenceIdx = 0;

        //将要移动格子排到列表头
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i)
        {
            tempItems.Add(items[i]);
            items[i].idx = sequenceIdx++;
            items[i].MoveToTop();
            items[i].transform.SetAsFirstSibling();
            items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }

        //将其他格子放到后边
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i)
        {
            tempItems.Add(items[i]);
            items[i].idx = sequenceIdx++;
        }
        items = tempItems.ToArray();

        //开始滚动
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    /// <summary>
    /// Searches linearly by idx and returns null when no tile has that index, for example an index
    /// above MaxCellsPerLine - 1.
    /// </summary>
    public SlotTile_LightningLink GetHitTile(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                return items[i];
            }
        }
        return null;
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].ShowChoice(time, loopLimit);
                return;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].StopShowChoice();
                return;
            }
        }
    }

    // 有Lightning时才播放Lighting动画
    public void CheckAndShowLightningEffect(bool bShow)
    {
        // Only the result indices are checked, and the effect changes only on tiles of type 12.
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; i++)
        {
            var tmpTile = GetHitTile(i);
            if (tmpTile.GetTileType() == 12)
            {
                tmpTile.ShowLightningEffect(bShow);
            }
        }
    }

    public void ShowLightningEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (items[i].idx == index)
            {
                items[i].ShowLightningEffect(bShow);
                return;
            }
        }
    }

    //单格回调,派发整个滚轮回调
    void WheelMoveEnd(SlotTileBase tile)
    {
        // The tile argument is ignored, so listeners learn only which wheel stopped.
        if (OnWheelMoveEnd != null)
        {
            OnWheelMoveEnd(idx);
        }
    }

    #region LightningExtra
    /// <summary>
    /// The parameter idx hides the field of the same name, so inside this method idx means the
    /// parameter.
    /// </summary>
    public SlotTile_LightningLink GetTileByIdx(int idx)
    {
        foreach (var tile in items)
        {
            if (tile.idx == idx)
            {
                return tile;
            }
        }
        return null;
    }

    // 开始小滚轮滚动
    public float RespinTile(int index, int targetType, string targetNumStr, int rollTimes)
    {
        // Returns 0 when no tile has that index, so no spin time is counted for it.
        var tile = GetTileByIdx(index);
        if (tile != null)
        {
            return tile.StartRollSubWheel(targetType, targetNumStr, rollTimes);
        }
        return 0;
    }

    public void HideAllSubWheel()
    {
        foreach (var tile in items)
        {
            // Restores the shape image on every tile, including any whose sub wheel was left
            // showing after a non-ball result.
            tile.HideSubWheel();
        }
    }

    public void Reset()
    {
        foreach (var tile in items)
        {
            tile.Reset();
        }
    }
    #endregion
}
