using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Line : MonoBehaviour
{
	public int idx;
    public bool NeedToOffsetHalf;
    public SlotTile[] items;

    public int TotalCount;

	#region methods
	/// <summary>
	/// Rotates the column one slot. With 4 cells, old items 1 to 3 get idx 0 to 2, old item 0 gets
	/// idx 3, jumps to position 4 and tweens back.
	/// </summary>
	public void RollCells(int count, bool isLinear)
    {
        List<SlotTile> listTemp = new List<SlotTile>();			// temp array

        int l = 0;
        // One past the last slot, so the recycled tile enters from outside the column.
        int idxMove = GameDefines.MaxCellsPerLine;

        // add the nodes into temp row content array, and move 1 index(*480) downward.
        for (int i = 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            // save nodes
            listTemp.Add(items[i]);

            // move 1 index downward.
            items[i].idx = l++;
        }
        // the loop is for assigning the scale, at the same time, move idx+cell_num.
        for (int i = 0; i < 1; i++)
        {
            // save nodes
            listTemp.Add(items[i]);

            items[i].idx = l++;
            // move idx+cell_num.
            items[i].MoveTo(idxMove++, NeedToOffsetHalf);

            // within the shown cells, set the tile type from the result matrix, otherwise a random one.
            if (count <= GameDefines.MaxShowCellsPerLine)
            {
                // count 1 to MaxShowCellsPerLine takes ResultMatrix row count - 1; count 0 would
                // index -1.
                items[i].SetTileType(Globals.Instance.ResultMatrix[idx, count - 1]);
            }
            else
            {
                items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        // set the array back to content
        items = listTemp.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            // Linear ease with GameDefines.RepeatTime, otherwise Ease.OutElastic with 1.
            items[i].TweenMoveTo(i, isLinear?Ease.Linear:Ease.OutElastic, isLinear? GameDefines.RepeatTime: 1, NeedToOffsetHalf ? 1 : 0);
        }
    }
    /// <summary>
    /// Same rotation as RollCells but never offset, always a random type and always linear.
    /// </summary>
    public void StartRollCell()
    {
        List<SlotTile> listTemp = new List<SlotTile>();			// temp array

        int l = 0;
        int idxMove = GameDefines.MaxCellsPerLine;

        // add the nodes into temp row content array, and move 1 index(*480) downward.
        for (int i = 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            // save nodes
            listTemp.Add(items[i]);

            // move 1 index downward.
            items[i].idx = l++;
        }
        // the loop is for assigning the scale, at the same time, move idx+cell_num.
        for (int i = 0; i < 1; i++)
        {
            // save nodes
            listTemp.Add(items[i]);

            items[i].idx = l++;
            // move idx+cell_num.
            items[i].MoveTo(idxMove++, false);

            items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }

        // set the array back to content
        items = listTemp.ToArray();
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime, 0);
        }
    }
	#endregion
}
