/*
 * Builds a column of BigSlotTile instances and moves it down one cell per RollCells call, where
 * count is the number of steps left. On the step where count is 1, the entering tile takes
 * TargetTypeID, and TargetNumStr as well when that type is 11. On that same step every tile eases
 * elastically into place, and the final tile carries the end flag. The lightning helpers find
 * tiles by their idx, and Reset passes through to each tile.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class BigSlotWheel : SlotWheelBase
{
    public string TargetNumStr = "";

    public override void Init()
    {
        // Each tile is created from the prefab, parented under the wheel at unit scale, placed by
        // index and given a random sprite, and every tile reports its move end to
        // OnLastTileMoveEnd.
        Items = new BigSlotTile[TileNum];
        for (int i = 0; i < TileNum; ++i)
        {
            BigSlotTile tile = Instantiate(SlotTilePrfb, Vector3.zero, Quaternion.identity) as BigSlotTile;
            tile.transform.SetParent(transform);
            tile.transform.localScale = Vector3.one;
            tile.SetIndex(i);
            tile.SetRandomType();
            tile.OnTileMoveEnd = OnLastTileMoveEnd;
            Items[i] = tile;
        }
    }

    //用于结果判定
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> tempItems = new List<SlotTileBase>();

        int sequenceIdx = 0;

        bool isLastMove = false;
        if (count == 1)
        {
            isLastMove = true;
        }

        //将要移动格子排到列表头
        for (int i = TileNum - 1; i < TileNum; ++i)
        {
            // This loop body runs once, for the bottom tile: it is parked above the column, given
            // idx 0 and drawn first among its siblings.
            tempItems.Add(Items[i]);
            Items[i].idx = sequenceIdx++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            // 显示结果
            if (count <= 1)
            {
                Items[i].SetTileType(TargetTypeID);

                // 如果最后是Bonus则设置数字
                if (TargetTypeID == 11)
                {
                    (Items[i] as BigSlotTile).ShowNumberText(TargetNumStr);
                }
            }
            else		//随机
            {
                (Items[i] as BigSlotTile).SetRandomType();
            }
        }

        //将其他格子放到后边
        for (int i = 0; i < TileNum - 1; ++i)
        {
            // The remaining tiles keep their order and take idx 1 to TileNum - 1, so with four
            // tiles the order A B C D becomes D A B C.
            tempItems.Add(Items[i]);
            Items[i].idx = sequenceIdx++;
        }
        Items = tempItems.ToArray();

        //开始滚动
        for (int i = 0; i < TileNum; ++i)
        {
            if (isLastMove)
            {
                // Only the last step passes the end flag, and only for the final tile, so the
                // wheel signals its end once per spin.
                Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, i == TileNum - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }
        }
    }

    public void ShowLightningEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as BigSlotTile).ShowLightningEffect(bShow);
                return;
            }
        }
    }

    //显示Lightning特效
    public void CheckAndShowLightningEffect(bool bShow)
    {
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; i++)
        {
            var tmpTile = GetTileByIndex(i) as BigSlotTile;
            // Only the first ResultCellNumPerLine indices are checked, and the effect changes only
            // on tiles of type 11.
            if (tmpTile.GetTileType() == 11)
            {
                tmpTile.ShowLightningEffect(bShow);
            }
        }
    }

    // 重置状态
    public override void Reset()
    {
        foreach (var tile in Items)
        {
            tile.Reset();
        }
    }
}
