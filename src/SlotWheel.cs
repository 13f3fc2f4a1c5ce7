/*
 * Runs one reel as an array of SlotTile ordered from top to bottom. Each roll step takes the
 * bottom tile, puts it at the front above the reel, gives it a symbol, renumbers every tile's idx
 * by its new position and tweens them all into place. RollCells fills in result symbols from
 * Globals.Instance.ResultMatrix once the step count reaches ResultCellNumPerLine, and the step
 * with count 1 hooks the stop callback; StartRollCell only ever uses filler symbols. The highlight
 * helpers find a tile by idx and forward the call to it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class SlotWheel :   MonoBehaviour
{
    public delegate void WheelMoveEnd();
    public bool IsCurrentTopOffsetHalf = true;
    public int idx;

    /// <summary>
    /// Element 0 is the top tile; the array is rebuilt in a new order on every roll step.
    /// </summary>
    public SlotTile[] items;
    public int TotalCount;

    public bool IsResultHaveBlank;
    public WheelMoveEnd OnWheelMoveEndMethod;

    /// <summary>
    /// With five cells, [A,B,C,D,E] becomes [E,A,B,C,D] with idx 0 to 4. isLinear selects Linear
    /// easing with fRepeatMoveTime, or OutElastic with fLastMoveTime for the settling move.
    /// </summary>
    public void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime, bool isLinear)
    {
        List<SlotTile> _temparrary = new List<SlotTile>();
        int idx = 0;
        int topIdx = GameDefines.MaxCellsPerLine-1;
        bool isStop = false;
        if (count == 1)
        {
            isStop = true;
        }

        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            _temparrary.Add(items[i]);
            items[i].idx = idx++;
            items[i].MoveToTop(0.5f);
            items[i].transform.SetAsFirstSibling();

            if (count <= GameDefines.ResultCellNumPerLine)
            {
                // this.idx is the wheel's reel index, because the local idx hides the field; count
                // 1 reads column 0 of this reel's results.
                items[i].SetTileType(Globals.Instance.ResultMatrix[this.idx, count - 1]);
            }
            else
            {
                // items[0] is the tile that was on top before the reorder: a non-blank top gets a
                // blank placed above it, otherwise a random symbol. Random.Range over ints
                // excludes its upper bound, so the pick is 0 to MaxCellTypeNum-1 and can itself be
                // the blank id.
                if (items[0].GetTileType() != Globals.Instance.GetCurBlankItemId())
                {
                    items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                }
                else
                {
                    items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
                }
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            _temparrary.Add(items[i]);

            items[i].idx = idx++;
        }

        items = _temparrary.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            // Only on the final step, and only the last tile in the new order, carries the
            // completion hook that calls slotMachine.OnLineStopped.
            if (isStop && i == GameDefines.MaxCellsPerLine - 1) {
                items[i].TweenMoveTo(i, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? fRepeatMoveTime : fLastMoveTime, -1f, true);
            } else {
                items[i].TweenMoveTo(i, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? fRepeatMoveTime : fLastMoveTime, -1f);
            }
        }
    }

    /// <summary>
    /// Opening step of a spin: it starts the moved tile higher with MoveToTop(1), always uses
    /// filler symbols, moves linearly over GameDefines.RepeatTime and never hooks the stop
    /// callback.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTile> _temparrary = new List<SlotTile>();
        int idx = 0;
        int topIdx = GameDefines.MaxCellsPerLine - 1;
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            _temparrary.Add(items[i]);
            items[i].idx = idx++;
            items[i].MoveToTop(1f);
            items[i].transform.SetAsFirstSibling();

            if (items[0].GetTileType() != Globals.Instance.GetCurBlankItemId())
            {
                items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
            else
            {
                items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            _temparrary.Add(items[i]);

            items[i].idx = idx++;
        }
        
        items = _temparrary.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime, -1f);
        }
    }

    /// <summary>
    /// Returns the first tile whose idx matches, or null if none does.
    /// </summary>
    public SlotTile GetHitTile(int index){
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
            if (items[i].idx == index) {
                return items[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Does nothing if no tile has the given idx.
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0 ; i < GameDefines.MaxCellsPerLine; i ++) {
            if (items[i].idx == index) {
                items[i].ShowChoice(time, loopLimit);
                return;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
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
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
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
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
            {
                items[i].StopExpectWinEffect();
                return;
            }
        }
    }

    /// <summary>
    /// OnWheelMoveEndMethod must be assigned, or invoking it throws a NullReferenceException.
    /// </summary>
    private void OnWheelMoveEnd() {
        OnWheelMoveEndMethod();
    }

    public void Reset() {

    }
}
