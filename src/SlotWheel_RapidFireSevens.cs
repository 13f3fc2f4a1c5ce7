/*
 * Spins one reel column of tiles. Each roll step wraps the bottom tile to the top, gives it a new
 * symbol and tweens every tile one slot down. It also renumbers idx so that idx matches each
 * tile's position in Items. RollCells writes this reel's result cells in its last steps and
 * alternating random and blank symbols before them. StartRollCell uses only random or blank
 * symbols. The per-index effect methods find a tile by idx and forward the call to
 * SlotTile_RapidFireSevens.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SlotWheel_RapidFireSevens : SlotWheelBase 
{
    /// <summary>
    /// Type ids kept out of random fill in normal play; Init fills this list. _freespinExceptIDs
    /// serves the same role while isInFreespin is set and is filled only through
    /// AddFreespinExceptID.
    /// </summary>
    private List<int> _exceptIDs = new List<int>();
    private List<int> _freespinExceptIDs = new List<int>();

    /// <summary>
    /// First index used with Globals.Instance.ResultMatrix when this reel reads its result cells.
    /// </summary>
    public int Index = 0;

    public bool isInFreespin = false;

    public override void Init()
	{
        _exceptIDs.Add(8);
        _exceptIDs.Add(9);
    }

    public void AddFreespinExceptID(int exceptID)
    {
        _freespinExceptIDs.Add(exceptID);
    }

	public override void RollCells(int count,float fRepeatMoveTime,float fLastMoveTime)
	{
		List<SlotTileBase> list = new List<SlotTileBase>();
        int i = 0;
        bool bIsLast = false;
        // A count of 1 marks the final step, which settles with an elastic ease and flags the last
        // tile's tween.
        if(count == 1)
        {
            bIsLast = true;
        }
		// Runs once, for the bottom tile only, which moves to the top and becomes the first
		// sibling.
		for (int j = GameDefines.MaxCellsPerLine - 1;j < GameDefines.MaxCellsPerLine;++j) {
			list.Add (Items [j]);
            Items[j].idx = i++;
            Items [j].MoveToTop ();
			Items [j].transform.SetAsFirstSibling();
            // Within the last ResultCellNumPerLine steps, the tile takes its result cell. With 3
            // cells per line, counts 3, 2 and 1 give cells 2, 1 and 0, and because each tile
            // enters at the top, cell 0 ends uppermost.
            if(count <= GameDefines.ResultCellNumPerLine)
            {
                Items[j].SetTileType(Globals.Instance.ResultMatrix[Index, count - 1]);
            }
            else
            {
                // Earlier steps alternate. If the current top tile is blank, the new one gets a
                // random id from GetRandomTypeId using the active except list; otherwise it
                // becomes blank.
                if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                {
                    if (isInFreespin)
                    {
                        Items[j].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _freespinExceptIDs));
                    }
                    else
                    {
                        Items[j].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs));
                    }
                    
                }
                else
                {
                    Items[j].SetTileType(Globals.Instance.GetCurBlankItemId());
                }
            }
		}

		// The other tiles shift down one place, and renumbering makes Items[k].idx equal k.
		for (int j = 0;j < GameDefines.MaxCellsPerLine - 1;++j) {
			list.Add (Items [j]);
            Items[j].idx = i++;
        }
		Items = list.ToArray ();
		for (int j = 0; j < GameDefines.MaxCellsPerLine;++j) {
            if (bIsLast)
            {
                Items[j].TweenMoveTo(j, Ease.OutElastic, fLastMoveTime, j == GameDefines.MaxCellsPerLine - 1);
            }
            else
            {
                Items[j].TweenMoveTo(j, Ease.Linear, fRepeatMoveTime);
            }
        }
	}

    public void StartRollCell()
    {
                // The same wrap-and-shift step as RollCells, but it never reads the result matrix
                // and always tweens linearly over GameDefines.RepeatTime.
                List<SlotTileBase> list = new List<SlotTileBase>();
        int i = 0;

        for (int j = GameDefines.MaxCellsPerLine - 1; j < GameDefines.MaxCellsPerLine; ++j)
        {
            list.Add(Items[j]);
            Items[j].idx = i++;
            Items[j].MoveToTop();
            Items[j].transform.SetAsFirstSibling();
            if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                if (isInFreespin)
                {
                    Items[j].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _freespinExceptIDs));
                }
                else
                {
                    Items[j].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs));
                }
                    
                    
            }
            else
            {
                Items[j].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int j = 0; j < GameDefines.MaxCellsPerLine - 1; ++j)
        {
            list.Add(Items[j]);
            Items[j].idx = i++;
        }
        Items = list.ToArray();
        for (int j = 0; j < GameDefines.MaxCellsPerLine; ++j)
        {
            Items[j].TweenMoveTo(j, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    public void ShowChoice(int index, float time, int loopLimit)
    {
        // Finds the tile whose idx matches and stops at the first match; with no match, nothing
        // happens. The tile must be a SlotTile_RapidFireSevens, since the as-cast yields null
        // otherwise.
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            { 
                (Items[i] as SlotTile_RapidFireSevens).ShowChoice(time, loopLimit);
              
                break;
            }
        }
    }

    public void StopShowChoice(int index)
    {
       
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_RapidFireSevens).StopShowChoice();

                break;
            }
        }
    }

    public void ShowExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_RapidFireSevens).ShowExpectWinEffect();
                break;
            }
        }
    }

    public void StopExpectWinEffect(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_RapidFireSevens).StopExpectWinEffect();
                break;
            }
        }
    }
}
