/*
 * Drives one reel column of a slot game by recycling a fixed set of tiles: each step moves one
 * tile from one end of Items to the other, gives it a new symbol and tweens every tile to its new
 * row. Filler symbols come from InfiniteCircleQueue and landing symbols from ResultCircleQueue,
 * whose read head moves as the reel steps. Multi-step rolls run as a coroutine that makes one step
 * per repeat interval. A respin-expectation offset, set by SetExpectRespin and cleared by Reset,
 * decides how far RollBackToResult pulls the tiles back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotWheel_FireRoll : SlotWheelBase
{
    /// <summary>
    /// Defaults only; SetMoveSpeedData overwrites both at the start of every RollCells and
    /// RollCellsEx call.
    /// </summary>
    private float _repeatMoveTime = 0.1f;
    private float _lastMoveTime = 0.01f;
    private readonly List<int> _exceptIDs = new List<int>();

    /// <summary>
    /// Supplies filler symbols while spinning; its ShowHead is advanced one step per roll.
    /// </summary>
    public CircleQueue InfiniteCircleQueue = new CircleQueue();
    /// <summary>
    /// Supplies the landing symbols; Init sizes its visible window to one column.
    /// </summary>
    public CircleQueue ResultCircleQueue = new CircleQueue();

    public int Index;
    public bool IsExpectRespin;
    private int expectRespinOffset = 0;
    public bool IsRespin;

    /// <summary>
    /// When false, RollCellsEx never flags its final tween, so the last step of a multi-step roll
    /// ends like any other.
    /// </summary>
    [HideInInspector] public bool NeedEndEvent = true;

    public override void Init()
    {
        _exceptIDs.Add(5);
        ResultCircleQueue.ShowItemsNum = GameDefines.MaxCellsPerLine;
    }

    /// <summary>
    /// Starts the filler queue at a random position so reels don't all show the same strip, then
    /// fills tiles top to bottom from that head.
    /// </summary>
    public void SetDefault()
    {
        int randNum = UnityEngine.Random.Range(0, InfiniteCircleQueue.Length);
        InfiniteCircleQueue.ShowHead = randNum;

        for (int i = 0; i < Items.Length; i++)
        {
            Items[i].SetTileType(InfiniteCircleQueue.GetItemFromShowHead(i));
        }
    }

    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime)
    {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }

    /// <summary>
    /// One downward step: the bottom tile wraps to the top and the rest shift down one row, so
    /// Items stays in top-to-bottom row order with idx equal to array position. If a caller steps
    /// count down from MaxCellsPerLine to 1, the wrapped tile receives result items
    /// MaxCellsPerLine-1, then MaxCellsPerLine-2, down to 0, so the column finally reads result
    /// items 0, 1, 2… from the top.
    /// </summary>
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        SetMoveSpeedData(fRepeatMoveTime, fLastMoveTime);

        List<SlotTileBase> slotTiles = new List<SlotTileBase>();
        int index = 0;
        int len = GameDefines.MaxCellsPerLine;
        bool lastMove = false;
        if (count == 1) lastMove = true;

        // This loop runs exactly once, handling only the bottom tile.
        for (int i = (GameDefines.MaxCellsPerLine - 1); i < GameDefines.MaxCellsPerLine; i++)
        {
            slotTiles.Add(Items[i]);
            Items[i].idx = index++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            // Outside 1..MaxCellsPerLine (for example 0 or a large remaining count) the reel is
            // still spinning, so a filler symbol is drawn instead.
            if (count > 0 && count <= GameDefines.MaxCellsPerLine)
            {
                Items[i].SetTileType(ResultCircleQueue.GetItemFromShowHead(count - 1));
            }                
            else
            {
                InfiniteCircleQueue.MoveForward();
                Items[i].SetTileType(InfiniteCircleQueue.GetShowHeadItem());
            }
                
        }

        for (int i = 0; i < (GameDefines.MaxCellsPerLine - 1); i++)
        {
            slotTiles.Add(Items[i]);
            Items[i].idx = index++;
        }

        Items = slotTiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            // Only the final step (count 1) uses the elastic ease and the last-move time, and only
            // the bottom tile passes true as the last argument.
            if(lastMove)
            {
                Items[i].TweenMoveTo(i, Ease.OutElastic, _lastMoveTime, i == (GameDefines.MaxCellsPerLine - 1));
                continue;
            }
            Items[i].TweenMoveTo(i, Ease.Linear, _repeatMoveTime, false);
        }
    }

    /// <summary>
    /// Same wrap-and-shift step as RollCells, but always draws filler symbols and uses the fixed
    /// GameDefines.RepeatTime.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> slotTiles = new List<SlotTileBase>();
        int index = 0;
        int len = GameDefines.MaxCellsPerLine;
        for (int i = (GameDefines.MaxCellsPerLine - 1); i < GameDefines.MaxCellsPerLine; i++)
        {
            slotTiles.Add(Items[i]);
            Items[i].idx = index++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            InfiniteCircleQueue.MoveForward();
            Items[i].SetTileType(InfiniteCircleQueue.GetShowHeadItem());
        }

        for (int i = 0; i < (GameDefines.MaxCellsPerLine - 1); i++)
        {
            slotTiles.Add(Items[i]);
            Items[i].idx = index++;
        }

        Items = slotTiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime, false);
        }
    }

    /// <summary>
    /// Tweens every tile with an offset of -3 when upOrDown is true and -1 otherwise; the callback
    /// goes only to the bottom tile's tween.
    /// </summary>
    public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if(callBack != null && i == GameDefines.MaxCellsPerLine - 1)
                (Items[i] as SlotTile_FireRoll).TweenMoveToWithOffset(i, Ease.Linear, moveTime, upOrDown ? -3 : -1, callBack);
            else
                (Items[i] as SlotTile_FireRoll).TweenMoveToWithOffset(i, Ease.Linear, moveTime, upOrDown ? -3 : -1);
        }
    }

    /// <summary>
    /// One step through the result queue in either direction. Unlike RollCells, lastMoveTime is
    /// stored but never used for the tween.
    /// </summary>
    void RollCellsEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        SetMoveSpeedData(repeatMoveTime, lastMoveTime);

        List<SlotTileBase> slotTiles = new List<SlotTileBase>();

        if (upOrDown)
        {
            //From Top to Bottom
            ResultCircleQueue.MoveBackward();

            //Move
            SlotTileBase first = Items[0];
            // The top tile is teleported to the bottom row without a tween and receives the result
            // queue's tail item after the queue moved backward.
            first.idx = GameDefines.MaxCellsPerLine - 1;
            first.SetTileType(ResultCircleQueue.GetShowTailItem());
            first.MoveTo(first.idx); //move out of screen and hided it in current queue.

            for (int i = 1; i < GameDefines.MaxCellsPerLine; i++)
            {
                slotTiles.Add(Items[i]);
                Items[i].idx = i - 1;
            }
            slotTiles.Add(first);
            Items = slotTiles.ToArray();
        }
        else
        {
            //From Bottom to Top

            int index = 0;
            int len = GameDefines.MaxCellsPerLine;
            // Mirror of the other branch: the bottom tile wraps to the top and takes the new head
            // item after the queue moved forward.
            SlotTileBase last = Items[len - 1];
            last.idx = index++;
            last.MoveToTop();
            last.transform.SetAsFirstSibling();
            ResultCircleQueue.MoveForward();
            last.SetTileType(ResultCircleQueue.GetShowHeadItem());
            slotTiles.Add(last);

            for (int i = 0; i < (len - 1); i++)
            {
                slotTiles.Add(Items[i]);
                Items[i].idx = index++;
            }

            Items = slotTiles.ToArray();
        }

        //Refresh
        bool bLastMove = false;
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            // Set only for the bottom tile on the final step, so at most one tween carries the end
            // flag.
            if(NeedEndEvent && count == 1 && i == GameDefines.MaxCellsPerLine - 1)
            {
                bLastMove = true;
            }

            Items[i].TweenMoveTo(i, Ease.Linear, repeatMoveTime, bLastMove);
        }
    }

    /// <summary>
    /// Each step waits repeatMoveTime before the next, matching the step tween length.
    /// </summary>
    IEnumerator RollWheelEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        while (count > 0)
        {
            RollCellsEx(upOrDown, count, repeatMoveTime, lastMoveTime);
            yield return new WaitForSeconds(repeatMoveTime);
            count--;
        }
    }

    /// <summary>
    /// Negative offsets roll with upOrDown true. The returned duration lets callers wait it out,
    /// e.g. offset -3 at 0.1 s gives 0.3 s; offset 0 starts a coroutine that ends at once and
    /// returns 0.
    /// </summary>
    public float RollCellWithOffset(int offset, float repeatMoveTime, float lastMoveTime)
    {
        int count = Mathf.Abs(offset);
        float time = count * repeatMoveTime;
        StartCoroutine(RollWheelEx(offset < 0, count, repeatMoveTime, lastMoveTime));
        return time;
    }

    public void RollBackToResult(float moveTime, TweenCallback callBack = null)
    {
        float time = moveTime;
        // When the offset is zero, nothing moves and callBack is invoked at once.
        if (expectRespinOffset > 0)
        {
            // Half the move time per row of offset, e.g. offset 2 with moveTime 0.4 gives 0.4 s
            // and offset 1 gives 0.2 s.
            time = ((float)expectRespinOffset / 2.0f) * moveTime;
            for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
            {
                // idx is shifted before the tween so later lookups by idx (ShowChoice and the
                // others) find tiles by their pulled-back rows.
                Items[i].idx -= expectRespinOffset;
                if (callBack != null && i == GameDefines.MaxCellsPerLine - 1)
                    (Items[i] as SlotTile_FireRoll).TweenMoveToWithOffset(i, Ease.Linear, time, -expectRespinOffset - 1, callBack);
                else
                    (Items[i] as SlotTile_FireRoll).TweenMoveToWithOffset(i, Ease.Linear, time, -expectRespinOffset - 1);
            }
        }
        else if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Finds the tile by its logical row idx, not its array slot; if no tile has that idx, nothing
    /// happens.
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if(Items[i].idx == index)
            {
                (Items[i] as SlotTile_FireRoll).ShowChoice(time, loopLimit);
                return;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_FireRoll).StopShowChoice();
                return;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_FireRoll).ShowExpectWinEffect();
                return;
            }
        }
    }

    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_FireRoll).StopExpectWinEffect();
                return;
            }
        }
    }

    public override void Reset()
    {
        IsExpectRespin = false;
        expectRespinOffset = 0;
        IsRespin = false;
    }

    /// <summary>
    /// Scans this wheel's row of ResultMatrix at positions 0, 1, 2 and uses the first respin item
    /// found: position 0 gives offset 2, 1 gives 1, 2 gives 0. If none is found, the offset keeps
    /// its previous value, which is 0 after Reset, though IsExpectRespin is still set.
    /// </summary>
    public void SetExpectRespin()
    {
        IsExpectRespin = true;
        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 0]))
            expectRespinOffset = 2;
        else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 1]))
            expectRespinOffset = 1;
        else if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 2]))
            expectRespinOffset = 0;
    }
}
