/*
 * Rolls one reel column of freespin tiles by rotating its Items array: the bottom tile jumps to
 * the top and gets a new symbol, and every tile tweens one step down. RollCells takes the final
 * steps from the shared result matrix and eases the last step elastically, while StartRollCell
 * only spins with alternating blank and random symbols. Tile idx values are renumbered on every
 * rotation, and the ShowChoice and expected-win methods look tiles up by that idx.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SlotWheel_TripleRedHotSevensFreespin : SlotWheelBase
{
    /// <summary>
    /// Row of Globals.Instance.ResultMatrix read for this reel.
    /// </summary>
    public int Index;

    #region ---Public Func---

    public override void Init()
    {

    }

    /// <summary>
    /// A count of 1 is the final step, which uses fLastMoveTime with an elastic ease instead of the
    /// linear repeat time.
    /// </summary>
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> tmpList = new List<SlotTileBase>();
        int id = 0;
        bool bSlow = false;
        if (count == 1)
        {
            bSlow = true;
        }

        // Runs once, for the bottom tile only, moving it to the top and giving it idx 0.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i)
        {
            tmpList.Add(Items[i]);
            Items[i].idx = id++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();	//子节点中将该物体移动到第一个
            // Once count is within ResultCellNumPerLine, the top tile reads column count-1 of this
            // reel's result row; count 3 reads ResultMatrix[Index, 2].
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, (count - 1)]);
            }
            else if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
            else
            {
                Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }


        // The remaining tiles follow in their old order, so with four cells [A,B,C,D] becomes
        // [D,A,B,C] with idx 0 to 3.
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i)
        {
            tmpList.Add(Items[i]);
            Items[i].idx = id++;
        }

        Items = tmpList.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (bSlow)
            {
                // Only the last tile's tween is flagged as the reel's final move.
                Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, (i == GameDefines.MaxCellsPerLine - 1));
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }

        }

    }



    public void StartRollCell()
    {
        List<SlotTileBase> tmpList = new List<SlotTileBase>();
        int id = 0;
        // Same rotation as RollCells, but it never reads results and always moves linearly over
        // GameDefines.RepeatTime.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; ++i)
        {
            tmpList.Add(Items[i]);
            Items[i].idx = id++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();	//子节点中将该物体移动到第一个

            if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
            else
            {
                Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }


        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; ++i)
        {
            tmpList.Add(Items[i]);
            Items[i].idx = id++;
        }

        Items = tmpList.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }

    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            // index is the idx given at the last rotation; if no tile matches, nothing happens.
            // The cast assumes every tile is this freespin tile type.
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).ShowChoice(time, loopLimit);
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
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).StopShowChoice();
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
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).ShowExpectWinEffect();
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
                (Items[i] as SlotTile_TripleRedHotSevensFreespin).StopExpectWinEffect();
                break;
            }
        }
    }

    #endregion
}
