/*
 * Rolls one column of the sub-wheel one step at a time: the bottom tile is lifted to the top,
 * given a new type, and every tile is then tweened one slot down. RollCells takes its types from
 * the Globals result matrices once count is within ResultCellNumPerLine, and a count of 1 marks
 * the final step, which eases elastically. StartRollCell makes the same shift with random types
 * only. The other helpers find tiles by the idx set during rolling, not by array position, and
 * pass the call on to SlotTile_LightningLink2 tiles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class SlotWheel_LightningLink2 : SlotWheelBase
{
    
    /// <summary>
    /// First index into Globals.ResultMatrix and NumberResultMatrix, so it picks this wheel's
    /// results.
    /// </summary>
    public int Index;
    #region initilize
    override public void Init()
    {
    }
    #endregion
    #region rolling

    override public void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        List<SlotTileBase> ctList = new List<SlotTileBase>();

        int id = 0;                     // index
        bool bLast = false;
        //mark last roll
        if (count == 1)
        {
            bLast = true;
        }
        //top cells
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            ctList.Add(Items[i]);
            Items[i].idx = id++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            //set result type
            if (count <= GameDefines.ResultCellNumPerLine)
            {
                // The result column is count - 1. For example, a count of 3 reads
                // ResultMatrix[Index, 2].
                int iResult = Globals.Instance.ResultMatrix[Index, count - 1];
                Items[i].SetTileType(iResult);
                // 11 is the value SlotTile_LightningLink2.GetBallTypeID returns. Only such tiles
                // get a number string from the matching NumberResultMatrix cell.
                if(iResult == 11)
                {
                    (Items[i] as SlotTile_LightningLink2).RespinTargetNumStr = Globals.Instance.NumberResultMatrix[Index, count - 1];
                    (Items[i] as SlotTile_LightningLink2).ShowNumberText(Globals.Instance.NumberResultMatrix[Index, count - 1]);
                }
            }
            else
            {
                Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
            }
        }

        //exist cells
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            ctList.Add(Items[i]);
            Items[i].idx = id++;
        }

        // The array is replaced so that array order matches the new idx order before the tweens
        // start.
        Items = ctList.ToArray();
        //tween move to pos
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (bLast)
            {
                // Only the final tile gets true as the last argument.
                Items[i].TweenMoveTo(i, Ease.OutElastic, fLastMoveTime, i == GameDefines.MaxCellsPerLine - 1);
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, fRepeatMoveTime);
            }
        }
    }
    public void StartRollCell()
    {
        List<SlotTileBase> ctList = new List<SlotTileBase>();

        int id = 0;                     // index
        //top cells
        for (int i = GameDefines.MaxCellsPerLine - 1; i < GameDefines.MaxCellsPerLine; i++)
        {
            ctList.Add(Items[i]);
            Items[i].idx = id++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();
            Items[i].SetTileType(UnityEngine.Random.Range(0, GameDefines.MaxCellTypeNum) % GameDefines.MaxCellTypeNum);
        }

        //exist cells
        for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
        {
            ctList.Add(Items[i]);
            Items[i].idx = id++;
        }

        Items = ctList.ToArray();
        //tween move to pos
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    #endregion

    /// <summary>
    /// Returns null when no tile has that idx, or when the match is not a SlotTile_LightningLink2.
    /// </summary>
    public SlotTile_LightningLink2 GetHitTile(int index)
    {
         
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                return Items[i] as SlotTile_LightningLink2;
            }
        }
        return null;
    }
    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_LightningLink2).ShowChoice(time, loopLimit);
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
                (Items[i] as SlotTile_LightningLink2).StopShowChoice();
                break;
            }
        }
    }
    public void CheckAndShowLightningEffect(bool bShow)
    {
        // Checks the result rows idx 0 to ResultCellNumPerLine - 1 and uses GetHitTile's result
        // directly.
        for (int i = 0; i < GameDefines.ResultCellNumPerLine; i++)
        {
            SlotTile_LightningLink2 ballCell = GetHitTile(i);
            if (ballCell.GetTileType() == 11)
            {
                ballCell.ShowLightningEffect(bShow);
            }
        }
    }
    public void ShowLightningEffect(int index, bool bShow)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (Items[i].idx == index)
            {
                (Items[i] as SlotTile_LightningLink2).ShowLightningEffect(bShow);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the float from StartRollSubWheel, or 0 when the lookup gives no
    /// SlotTile_LightningLink2.
    /// </summary>
    public float RespinTile(int index, int targetType, string targetNumStr, int rollTimes)
    {
        SlotTile_LightningLink2 tile = GetTileByIndex(index) as SlotTile_LightningLink2;
        if (tile != null)
        {
         
            return tile.StartRollSubWheel(targetType, targetNumStr, rollTimes);
        }
        return 0.0f;
    }
    public void HideAllSubWheel()
    {
        // The foreach casts every item, so a tile of any other type would throw
        // InvalidCastException.
        foreach (SlotTile_LightningLink2 tile in Items)
        {
            tile.HideSubWheel();
        }
    }
    public void SetTileType(int index, int type)
    {
        (GetTileByIndex(index) as SlotTile_LightningLink2).SetTileType(type);
    }
    /// <summary>
    /// Resets each tile and leaves the array order and idx values as they are.
    /// </summary>
    public override void Reset()
    {
        foreach (SlotTile_LightningLink2 tile in Items)
        {
            tile.Reset();
        }
    }
}
