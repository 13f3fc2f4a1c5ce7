/*
 * Spins one reel column by rotating its tile array. On each step the last tile jumps to the top
 * and gets a new type. Items is then reordered so that this tile comes first, and every tile
 * tweens down into its slot. Near the end of a spin the types are read from the result matrix row
 * for this reel's Index. Before that they alternate between blank and random symbols. After each
 * step idx is renumbered from 0, so the highlight methods find the tile shown at a given row.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class SlotWheel_FrozenLand : SlotWheelBase
{
    public int Index;

    private float _repeatMoveTime = 0.1f;
    private float _lastMoveTime = 0.01f;
    private List<int> _exceptIDs = new List<int>();

    public override void Init()
    {

    }
    
    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime)
    {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }

    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> list = new List<SlotTileBase>();

        int idCounter = 0;
        bool isLast = false;

        // A count of 1 is treated as the final step, which uses the slower eased stop.
        if (count == 1)
        {
            isLast = true;
        }

        // This loop runs only once, for the last tile. Example with 4 tiles: [A,B,C,D] becomes
        // [D,A,B,C], with idx 0 to 3.
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            list.Add(Items[i]);

            Items[i].idx = idCounter++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            if (count <= GameDefines.ResultCellNumPerLine)
            {
                // Example: count 3 reads ResultMatrix[Index, 2], so results fill from the bottom
                // rows up as count falls.
                Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - 1]);
            }
            else
            {
                // Items[0] is still the old top tile at this point, so a blank above a symbol and
                // a symbol above a blank keep them alternating.
                if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                {
                    Items[i].SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % GameDefines.MaxCellTypeNum);
                }
                else
                {
                    Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                }
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            list.Add(Items[i]);
            Items[i].idx = idCounter++;
        }

        Items = list.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (isLast)
            {
                // Only the final step flags the last tile's move.
                Items[i].TweenMoveTo(i, Ease.OutCubic, fLastMoveTime, i == GameDefines.MaxCellsPerLine - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }
        }
    }

    /// <summary>
    /// Does the same rotation as RollCells but always sets filler types, never result values, and
    /// moves at GameDefines.RepeatTime.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTileBase> list = new List<SlotTileBase>();

        int idCounter = 0;

        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            list.Add(Items[i]);

            Items[i].idx = idCounter++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
            }
            else
            {
                Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            list.Add(Items[i]);
            Items[i].idx = idCounter++;
        }

        Items = list.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

	/*
	 * exposed functions to check highlights
	 */
	public void ShowChoice(int index, float time, int loopLimit = 1) {
		// Matches by idx, the row after the last rotation, not by array slot. If no tile has that
		// idx, nothing happens.
		for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
			if (Items[i].idx == index) {
				(Items[i] as SlotTile_FrozenLand).ShowChoice(time, loopLimit);
				return;
			}
		}
	}

	public void StopShowChoice(int index) {
		for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
			if (Items[i].idx == index) {
				(Items[i] as SlotTile_FrozenLand).StopShowChoice();
				return;
			}
		}
	}

	/*
	 * highlights the expect win effect
	 */
	public void ShowExpectWinEffect(int index) {
		for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
			if (Items[i].idx == index) {
				(Items[i] as SlotTile_FrozenLand).ShowExpectWinEffect();
				return;
			}
		}
	}

	public void StopExpectWinEffect(int index) {
		for (int i = 0; i < GameDefines.MaxCellsPerLine; i++) {
			if (Items[i].idx == index) {
				(Items[i] as SlotTile_FrozenLand).StopExpectWinEffect();
				return;
			}
		}
	}

	/*
	 * reseting tiles
	 */
	public override void Reset() {
		// Clears the choice flash and both wild overlays on every tile in the column.
		foreach (var it in Items) {
			var tile = ((SlotTile_FrozenLand)it);
			tile.StopShowChoice();
			tile.ShowWildEffect(false);
            tile.ShowTwoXWildEffect(false);
		}
	}
}
