/*
 * Runs one reel column of tile objects and spins it step by step. Each step takes one tile off one
 * end, loads it with a new symbol, puts it at the other end and tweens every tile one slot. While
 * the reel spins, filler symbols come from InfiniteCircleQueue; near the stop, symbols come from
 * ResultCircleQueue. After each reorder Items is rebuilt so that its array order and each tile's
 * idx match the row the tile tweens to. Offset rolls, the roll-back after an expected respin, and
 * per-row highlight calls find tiles through that idx.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotWheel_Thor : SlotWheelBase
{
    /// <summary>
    /// Column of this wheel in Globals.Instance.ResultMatrix, which SetExpectRespin reads.
    /// </summary>
    public int Index;
    private float _repeatMoveTime = 0.1f;
    private float _lastMoveTime = 0.01f;
    private List<int> _exceptIDs = new List<int>();
    /// <summary>
    /// Supplies filler symbols during free spinning; ShowHead moves forward one symbol per step.
    /// </summary>
    public CircleQueue InfiniteCircleQueue = new CircleQueue();
    public CircleQueue ResultCircleQueue = new CircleQueue();

    /// <summary>
    /// When false, RollCellsEx never marks the final tween as the last tile move.
    /// </summary>
    [HideInInspector]
    public bool NeedEndEvent = true;
    public bool IsExpectRespin = false;
    /// <summary>
    /// Set by SetExpectRespin to 2, 1 or 0. RollBackToResult uses it to choose how far the tiles
    /// move back and how long that takes.
    /// </summary>
    private int expectRespinOffset = 0;
    public bool IsRespin = false;

    public override void Init()
    {
        _exceptIDs.Add(5);

        // The result queue shows exactly one column's worth of cells.
        ResultCircleQueue.ShowItemsNum = GameDefines.MaxCellsPerLine;
    }

    public void SetDefault()
    {
        // A random start offset, so reels do not all open on the same symbols.
        int initItemId = Random.Range(0, InfiniteCircleQueue.Length);
        InfiniteCircleQueue.ShowHead = initItemId;

        for (int i = 0; i < Items.Length; ++i)
        {
            Items[i].SetTileType(InfiniteCircleQueue.GetItemFromShowHead(i));
        }
    }

    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime)
    {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }

    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        SetMoveSpeedData(fRepeatMoveTime, fLastMoveTime);
        List<SlotTileBase> tileTmp = new List<SlotTileBase>();

        int i = 0;
        bool isLast = false;
        // When count is 1 this is the stopping step: it uses the elastic ease, the last-move time
        // and the last-tile flag.
        if (count == 1)
        {
            isLast = true;
        }

        // Starts at the last index, so only the bottom tile is taken and wrapped to the top.
        for (int index = GameDefines.MaxCellsPerLine - 1; index < GameDefines.MaxCellsPerLine; ++index)
        {
            tileTmp.Add(Items[index]);
            Items[index].idx = (i++);


            Items[index].MoveToTop();
            Items[index].transform.SetAsFirstSibling();

            // For counts 1 to MaxCellsPerLine the symbol is the result item at count - 1 from
            // ShowHead. A tile loaded at count k then moves down k - 1 more slots, so when count
            // falls to 1, row k - 1 shows result item k - 1.
            if (count > 0 && count <= GameDefines.MaxCellsPerLine)
            {
                Items[index].SetTileType(ResultCircleQueue.GetItemFromShowHead(count - 1));
            }
            else
            {
                // Larger or non-positive counts still spin and take the next filler symbol.
                InfiniteCircleQueue.MoveForward();
                Items[index].SetTileType(InfiniteCircleQueue.GetShowHeadItem());
            }
        }


        // The other tiles follow the wrapped one in their old order, and each idx goes up by one.
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine - 1; ++idxWithinLine)
        {
            tileTmp.Add(Items[idxWithinLine]);
            Items[idxWithinLine].idx = (i++);
        }

        // Items now runs from top row to bottom row, matching the tween targets below.
        Items = tileTmp.ToArray();

        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
                if (isLast)
                {
                    Items[idxWithinLine].TweenMoveTo(idxWithinLine, Ease.OutElastic, _lastMoveTime,
                        idxWithinLine == GameDefines.MaxCellsPerLine-1);
                }
                else
                {
                    Items[idxWithinLine].TweenMoveTo(idxWithinLine, Ease.Linear, _repeatMoveTime, false);
                }
        }

        // Runs after the tweens start, because the wrap above moved the recycled tile to first
        // sibling.
        SetX30TileToFront();
    }

    public void SetX30TileToFront()
    {
        for (int i = 0; i < Items.Length; ++i)
        {
            // Tiles of type 0 become the last sibling, so the UI draws them above their
            // neighbours.
            if(Items[i].GetTileType() == 0)
            {
                Items[i].transform.SetAsLastSibling();
            }
        }
    }

    public void StartRollCell()
    {
        List<SlotTileBase> tileTmp = new List<SlotTileBase>();

        int i = 0;
        // The same wrap as RollCells, but it always takes filler symbols and always uses
        // GameDefines.RepeatTime.
        for (int index = GameDefines.MaxCellsPerLine - 1; index < GameDefines.MaxCellsPerLine; ++index)
        {
            tileTmp.Add(Items[index]);
            Items[index].idx = (i++);


            Items[index].MoveToTop();
            Items[index].transform.SetAsFirstSibling();

            InfiniteCircleQueue.MoveForward();
            Items[index].SetTileType(InfiniteCircleQueue.GetShowHeadItem());
        }


        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine - 1; ++idxWithinLine)
        {
            tileTmp.Add(Items[idxWithinLine]);
            Items[idxWithinLine].idx = (i++);
        }

        Items = tileTmp.ToArray();

        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            Items[idxWithinLine].TweenMoveTo(idxWithinLine, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null)
    {
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            // Only the last tile carries the callback, so it fires once for the whole column.
            // Items and idx are left unchanged.
            if (callBack != null && idxWithinLine == GameDefines.MaxCellsPerLine - 1)
            {
                (Items[idxWithinLine] as SlotTile_Thor).TweenMoveToWithOffset(idxWithinLine, Ease.Linear, moveTime,
                    upOrDown ? -3 : -1, callBack);
            }
            else
            {
                (Items[idxWithinLine] as SlotTile_Thor).TweenMoveToWithOffset(idxWithinLine, Ease.Linear, moveTime,
                    upOrDown ? -3 : -1);
            }
        }
    }

    void RollCellsEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        SetMoveSpeedData(repeatMoveTime, lastMoveTime);

        List<SlotTileBase> tileTmp = new List<SlotTileBase>();

        // Upward step: the result queue moves backward, and the top tile wraps to the bottom slot.
        if (upOrDown)
        {
            ResultCircleQueue.MoveBackward();
            SlotTileBase tile = Items[0];
            tile.idx = GameDefines.MaxCellsPerLine - 1;
            tile.SetTileType(ResultCircleQueue.GetShowTailItem());
            // The wrapped tile is snapped into place with MoveTo rather than tweened, because it
            // jumps from top to bottom.
            tile.MoveTo(tile.idx);

            for (int idxWithinLine = 1; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
            {
                tileTmp.Add(Items[idxWithinLine]);
                Items[idxWithinLine].idx = (idxWithinLine - 1);
            }
            // The top tile goes last, and every other tile's idx drops by one to match.
            tileTmp.Add(tile);
            Items = tileTmp.ToArray();
        }
        else
        {
            int i = 0;
            int itemsCount = GameDefines.MaxCellsPerLine;
            // Downward step: the same wrap as RollCells, but the symbols come from the result
            // queue as it moves forward.
            SlotTileBase tile = Items[itemsCount - 1];
            tile.idx = (i++);
            tile.MoveToTop();
            tile.transform.SetAsFirstSibling();
            ResultCircleQueue.MoveForward();
            tile.SetTileType(ResultCircleQueue.GetShowHeadItem());
            tileTmp.Add(tile);

            for (int idxWithinLine = 0; idxWithinLine < itemsCount - 1; ++idxWithinLine)
            {
                tileTmp.Add(Items[idxWithinLine]);
                Items[idxWithinLine].idx = (i++);
            }
            Items = tileTmp.ToArray();
        }

        bool isLast = false;
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            // Only the final tile of the final step, when count is 1, is flagged as the last move,
            // and only when NeedEndEvent is set.
            if (NeedEndEvent && count==1 && idxWithinLine == GameDefines.MaxCellsPerLine - 1)
            {
                isLast = true;
            }

                Items[idxWithinLine].TweenMoveTo(idxWithinLine, Ease.Linear, repeatMoveTime, isLast);
        }

        SetX30TileToFront();
    }

    IEnumerator RollWheelEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        // count falls by one after each step, so RollCellsEx sees count 1 only on the final step.
        while (count > 0)
        {
            RollCellsEx(upOrDown, count, repeatMoveTime, lastMoveTime);
            // Each step waits as long as a tween lasts, so the next wrap starts as the previous
            // move finishes.
            yield return new WaitForSeconds(repeatMoveTime);
            count--;
        }
    }

    //返回剩余的时间
    public float RollCellWithOffset(int offset, float repeatMoveTime, float lastMoveTime)
    {
        int nOffset;

        nOffset = Mathf.Abs(offset);

        // The total time of all steps, for example offset -3 with 0.1 s per step gives 0.3 s. An
        // offset of 0 runs no step and returns 0.
        float passDur = nOffset * repeatMoveTime;

        // A negative offset rolls upward and a positive one rolls downward.
        StartCoroutine(RollWheelEx((offset < 0 ? true : false), nOffset, repeatMoveTime, lastMoveTime));

        return passDur;
    }

    public void RollBackToResult(float moveTime, TweenCallback callBack = null)
    {
        float transitTime = moveTime;
        // With an offset of 0 no tile moves, and the callback runs at once.
        if (expectRespinOffset > 0)
        {
            // The move time scales with the offset: offset 2 takes one moveTime, and offset 1
            // takes half of one.
            transitTime = (expectRespinOffset / 2.0f) * moveTime;

            for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
            {
                // Every idx drops by the offset, so the row lookups below follow the new
                // positions.
                Items[idxWithinLine].idx = (Items[idxWithinLine].idx - expectRespinOffset);
                if (callBack != null && idxWithinLine == GameDefines.MaxCellsPerLine - 1)
                {
                    (Items[idxWithinLine] as SlotTile_Thor).TweenMoveToWithOffset(idxWithinLine, Ease.Linear, transitTime,
                        -expectRespinOffset - 1, callBack);
                }
                else
                {
                    (Items[idxWithinLine] as SlotTile_Thor).TweenMoveToWithOffset(idxWithinLine, Ease.Linear, transitTime,
                        -expectRespinOffset - 1);
                }
            }
        }
        else if (callBack != null)
        {
            callBack();
        }
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            // Looks a tile up by its row idx, not its array position, and acts on the first match
            // only.
            if (Items[idxWithinLine].idx == index)
            {
                (Items[idxWithinLine] as SlotTile_Thor).ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            if (Items[idxWithinLine].idx == index)
            {
                (Items[idxWithinLine] as SlotTile_Thor).StopShowChoice();
                break;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            if (Items[idxWithinLine].idx == index)
            {
                (Items[idxWithinLine] as SlotTile_Thor).ShowExpectWinEffect();
                break;
            }
        }

    }

    public void StopExpectWinEffect(int index)
    {
        for (int idxWithinLine = 0; idxWithinLine < GameDefines.MaxCellsPerLine; ++idxWithinLine)
        {
            if (Items[idxWithinLine].idx == index)
            {
                (Items[idxWithinLine] as SlotTile_Thor).StopExpectWinEffect();
                break;
            }
        }
    }

    public override void Reset()
    {
        // Clears the respin state; expectRespinOffset must go back to 0 here, because
        // SetExpectRespin can leave it unchanged.
        IsExpectRespin = false;
        expectRespinOffset = 0;
        IsRespin = false;
    }

    public void SetExpectRespin()
    {
        IsExpectRespin = true;
        // Rows 0, 1 and 2 of this column are checked in order, and the first respin symbol sets
        // the offset. If none of them matches, the offset keeps its earlier value.
        if(Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 0]))
        {
            expectRespinOffset = 2;
        }
        else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 1]))
        {
            expectRespinOffset = 1;
        }
        else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 2]))
        {
            expectRespinOffset = 0;
        }
    }
}
