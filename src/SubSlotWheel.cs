/*
 * Builds the small respin wheel and moves it down one cell per RollCells call. Earlier steps give
 * the entering tile a random sprite, while the step with count 1 gives it TargetTypeID, eases
 * every tile elastically and flags the final tile so the wheel's end is reported.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class SubSlotWheel : SlotWheelBase
{
    public override void Init()
    {
        Items = new SubSlotTile[TileNum];
        for (int i = 0; i < TileNum; ++i)
        {
            SubSlotTile tile = Instantiate(SlotTilePrfb, Vector3.zero, Quaternion.identity) as SubSlotTile;
            tile.transform.SetParent(transform);
            tile.transform.localScale = Vector3.one;
            tile.SetIndex(i);
            tile.SetRandomType();
            // Every tile reports its move end to OnLastTileMoveEnd.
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
            tempItems.Add(Items[i]);
            // This loop body runs once: the bottom tile is parked on top as idx 0, so with four
            // tiles A B C D becomes D A B C.
            Items[i].idx = sequenceIdx++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            // 显示结果
            if (count <= 1)
            {
                // Because the entering tile ends at idx 0, the owning tile reads this target from
                // index 0 when the sub wheel stops.
                Items[i].SetTileType(TargetTypeID);
            }
			else		//随机
            {
                (Items[i] as SubSlotTile).SetRandomType();
            }
        }

        //将其他格子放到后边
        for (int i = 0; i < TileNum - 1; ++i)
        {
            tempItems.Add(Items[i]);
            Items[i].idx = sequenceIdx++;
        }
        Items = tempItems.ToArray();

        //开始滚动
        for (int i = 0; i < TileNum; ++i)
        {
            if (isLastMove)
            {
                // Only the final tile of the last step passes the end flag.
                Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, i == TileNum - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }
        }
    }
}
