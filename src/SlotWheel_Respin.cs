/*
 * Drives one reel of the respin slot. The reel keeps its tiles in an array ordered from top to
 * bottom and scrolls them one half-sprite step per roll call. Each step moves the last tile to the
 * top, gives it a symbol and tweens every tile to its new slot. The final steps place result
 * symbols, and the others alternate blank and random filler. Count 1 marks the last step, whose
 * tween fires OnWheelMoveEndMethod. Reset and SetExpectRespin set per-spin modes that RollCells
 * and RollBackToResult read. Tiles are found by idx, not by array position.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;



public class SlotWheel_Respin : MonoBehaviour
{
    public delegate void WheelMoveEnd();

    #region Variable Define
    public int idx = 0;
    /// <summary>
    /// Tween times for linear scrolling steps and for the final elastic settle, set through
    /// SetMoveSpeedData.
    /// </summary>
    private float _repeatMoveTime = 0.1f;
    private float _lastMoveTime = 0.01f;

    public SlotTile_Respin[] items;

    public int TotalCount;
    public bool IsResultHaveBlank;

    public bool IsCurrentTopOffsetHalf = true;
    public bool IsExpectRespin;
    /// <summary>
    /// Number of extra steps by which result symbols are delayed in expect-respin mode, from 0 to
    /// 2. SetExpectRespin sets it, and RollBackToResult later moves the reel back by the same
    /// number of steps.
    /// </summary>
    private int expectRespinOffset;
    public bool IsRespin;

    public WheelMoveEnd OnWheelMoveEndMethod;

    #endregion

    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime)
    {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }

    /// <summary>
    /// Rolls the cells.
    /// </summary>
    /// <param name="count">Remaining roll steps.</param>
    public void RollCells(int count, bool isLinear)
    {
        var newArray = new List<SlotTile_Respin>();
        int count1 = 0;

        int frontCount = GameDefines.MaxCellsPerLine;
        bool bWheelMoveEnd = false;

        // Only the final step, count 1, attaches the end callback.
        if (count == 1)
        {
            bWheelMoveEnd = true; //Warning : Count 는 Line 계수가 아니라 down 계수.
        }

        // Runs once, for the last tile only, which is the tile that wraps to the top.
        for (int index = frontCount - 1; index < frontCount; index++)
        {
            newArray.Add(items[index]);
            // The wrapped tile becomes idx 0, and the loop below numbers the others from 1.
            items[index].idx = count1++;

            items[index].MoveToTop(0.5f);

            items[index].transform.SetAsFirstSibling();

            if (IsExpectRespin)
            {
                // Result symbols are shifted by the offset. If ResultCellNumPerLine were 3 and the
                // offset 2, counts 5, 4 and 3 would place result rows 2, 1 and 0, and counts 2 and
                // 1 would push filler in above them.
                if (count > expectRespinOffset && count <= GameDefines.ResultCellNumPerLine + expectRespinOffset)
                {
                    items[index].SetTileType(Globals.Instance.ResultMatrix[idx, count - expectRespinOffset - 1]);
                }
                else if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                {
                    items[index].SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % (GameDefines.MaxCellTypeNum));
                }
                else
                {
                    items[index].SetTileType(Globals.Instance.GetCurBlankItemId());
                }
            }
            else if (count <= GameDefines.ResultCellNumPerLine)
            {
                // In normal mode the last ResultCellNumPerLine steps place result rows from the
                // bottom up, and count 1 puts row 0 on top. The rows come from the respin matrix
                // during a respin and from the main result matrix otherwise.
                if (IsRespin)
                {
                    items[index].SetTileType(Globals.Instance.RespinResultMatrix[idx, count - 1]);
                }
                else
                {
                    items[index].SetTileType(Globals.Instance.ResultMatrix[idx, count - 1]);
                }
            }
            else if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                items[index].SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % (GameDefines.MaxCellTypeNum));
            }
            else
            {
                items[index].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        // The remaining tiles keep their order behind the wrapped one, so old positions 0 to n-2
        // become 1 to n-1.
        for (int index = 0; index < GameDefines.MaxCellsPerLine - 1; index++)
        {
            newArray.Add(items[index]);
            items[index].idx = count1++;
        }

        // Replacing the array lets later lookups and the next roll see the new order.
        items = newArray.ToArray();
        for (int index = 0; index < GameDefines.MaxCellsPerLine; index++)
        {
            // Only the bottom tile of the final step carries OnWheelMoveEnd, so the callback fires
            // once, when that tween completes. Linear steps use the repeat time; otherwise the
            // last move time is used with an elastic ease.
            if (bWheelMoveEnd == true && index == GameDefines.MaxCellsPerLine - 1)
            {
                items[index].TweenMoveTo(index, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? _repeatMoveTime : _lastMoveTime, -1f, OnWheelMoveEnd);
            }
            else
            {
                items[index].TweenMoveTo(index, isLinear ? Ease.Linear : Ease.OutElastic, isLinear ? _repeatMoveTime : _lastMoveTime, -1f);
            }
        }
    }

    /// <summary>
    /// Does the same rotation as RollCells for the first step of a spin. The wrapped tile starts
    /// higher, with a factor of 1 instead of 0.5, and always gets filler. Every tile moves linearly
    /// over GameDefines.RepeatTime with no end callback.
    /// </summary>
    public void StartRollCell()
    {
        var newArray = new List<SlotTile_Respin>();
        int count1 = 0;

        int frontCount = GameDefines.MaxCellsPerLine;
        for (int index = frontCount - 1; index < frontCount; index++)
        {
            newArray.Add(items[index]);
            items[index].idx = count1++;

            items[index].MoveToTop(1f);

            items[index].transform.SetAsFirstSibling();

            if (items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                items[index].SetTileType((Random.Range(0, GameDefines.MaxCellTypeNum)) % (GameDefines.MaxCellTypeNum));
            }
            else
            {
                items[index].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int index = 0; index < GameDefines.MaxCellsPerLine - 1; index++)
        {
            newArray.Add(items[index]);
            items[index].idx = count1++;
        }

        items = newArray.ToArray();
        for (int index = 0; index < GameDefines.MaxCellsPerLine; index++)
        {
            items[index].TweenMoveTo(index, Ease.Linear, GameDefines.RepeatTime, -1f);
        }
    }

    /// <summary>
    /// Moves every tile against its slot without reordering. true aims two half steps above the
    /// normal position with factor -3, and false aims at the normal position with factor -1. The
    /// callback rides on the last tile.
    /// </summary>
    public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null)
    {
        for (int index = 0; index < GameDefines.MaxCellsPerLine; index++)
        {
            if (callBack != null && index == GameDefines.MaxCellsPerLine - 1)
            {
                items[index].TweenMoveTo(index, Ease.Linear, moveTime, upOrDown ? -3 : -1, callBack);
            }
            else
            {
                items[index].TweenMoveTo(index, Ease.Linear, moveTime, upOrDown ? -3 : -1);
            }
        }
    }

    /// <summary>
    /// When offset is 0 no tile moves, and the callback runs at once.
    /// </summary>
    public void RollBackToResult(float moveTime, TweenCallback callBack = null)
    {
        float t = moveTime;
        // The duration scales with distance: an offset of 2 takes moveTime, and an offset of 1
        // takes half of it.
        if (expectRespinOffset > 0)
        {
            t = moveTime * (expectRespinOffset / 2.0f);
            for (int index = 0; index < GameDefines.MaxCellsPerLine; index++)
            {
                // Lowering idx by the offset lets GetHitTile and the effect lookups find result
                // cells at the same indices a spin without delay gives them.
                items[index].idx -= expectRespinOffset;

                if (callBack != null && index == GameDefines.MaxCellsPerLine - 1)
                {
                    // The factor -1 - offset moves each tile offset half steps above its normal
                    // slot, which puts the result rows where a normal spin leaves them.
                    items[index].TweenMoveTo(index, Ease.Linear, t, -1 - expectRespinOffset, callBack);
                }
                else
                {
                    items[index].TweenMoveTo(index, Ease.Linear, t, -1 - expectRespinOffset);
                }
            }
        }
        else if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// Searches by idx and returns null when no tile has that idx.
    /// </summary>
    public SlotTile_Respin GetHitTile(int index)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
            {
                return items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Only the first tile whose idx matches is affected; the effect lookups below follow the same
    /// rule.
    /// </summary>
    public void ShowChoice(int index, float time, int loopLimit)
    {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
        {
            if (items[i].idx == index)
            {
                items[i].ShowChoice(time, loopLimit);
                break;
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
                break;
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
                break;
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
                break;
            }
        }
    }

    #region Move To Tile Method
    //Tween end delegate.
    void OnWheelMoveEnd()
    {
        if (OnWheelMoveEndMethod != null)
            OnWheelMoveEndMethod();
    }

    #endregion


    /// <summary>
    /// Clears the per-spin modes. An offset of 0 means RollBackToResult moves nothing and runs its
    /// callback at once.
    /// </summary>
    public void Reset()
    {
        IsExpectRespin = false;
        expectRespinOffset = 0;

        IsRespin = false;
    }

    /// <summary>
    /// Delays the result according to how early a respin symbol sits in this reel's result column:
    /// row 0 gives 2 extra steps, row 1 gives 1 and row 2 gives 0. When rows 0 to 2 hold none, the
    /// offset keeps its previous value while expect-respin mode stays on.
    /// </summary>
    public void SetExpectRespin()
    {
        IsExpectRespin = true;
        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[idx, 0]))
        {
            expectRespinOffset = 2;
            return;
        }

        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[idx, 1]))
        {
            expectRespinOffset = 1;
            return;
        }

        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[idx, 2]))
        {
            expectRespinOffset = 0;
            return;
        }
    }
}
