/*
 * A single reel for the quick-hit slot that spins by rotating its tile array one step per call.
 * The last tile is sent to the top with a new type, the array is rebuilt so that tile comes first,
 * and every tile tweens to the slot for its new position. Each tile's idx records that position.
 * The per-tile effect methods find tiles by idx rather than by array slot and cast them to
 * SlotTile_QuickHit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
using System.Linq;

public class SlotWheel_QuickHit : SlotWheelBase
{
    public int Index;
    public override void Init()
    {
    }

    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> tiles = new List<SlotTileBase>();
        int tileIdx = 0;
        bool lastMove = false;
        if (count == 1)
        {
            lastMove = true;
        }
        // This loop runs once, for the last tile only; with four tiles A,B,C,D the array becomes
        // D,A,B,C with idx 0 to 3.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = tileIdx++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            // When successive calls pass decreasing counts ending at 1, the tile entering at count
            // c is shifted c - 1 more times, so ResultMatrix[Index, k] ends on the tile with idx
            // k.
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - 1]);
            }
            else
            {
                // Random.Range with int bounds excludes the upper bound, so the type is already
                // below MaxCellTypeNum and the modulo leaves it unchanged.
                Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = tileIdx++;
        }
        Items = tiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (lastMove)
            {
                // Only the final step uses an elastic ease and marks the tile at the last index as
                // the last move.
                Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, i == GameDefines.MaxCellsPerLine - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }
        }
    }

    /// <summary>
    /// One rotation step with random types and the linear repeat timing; the result matrix is not
    /// consulted.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> tiles = new List<SlotTileBase>();
        int tileIdx = 0;
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = tileIdx++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            tiles.Add(Items[i]);
            Items[i].idx = tileIdx++;
        }
        Items = tiles.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    public void ShowChoice(int index, float time, int loopLimit = 1)
    {
        // Matches idx, the position set by the latest roll, not the array slot; if no tile has
        // that idx nothing happens.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).StopShowChoice();
                break;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).ShowExpectWinEffect();
                break;
            }
        }
    }

    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).StopExpectWinEffect();
                break;
            }
        }
    }

    public void ShowQuickHitEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_QuickHit).ShowQuickHitEffect(bShow);
                break;
            }
        }
    }
}
