/*
 * Keeps one reel column's tiles in Items, ordered by row, and rotates that array as the reel
 * scrolls. Each step moves one tile to the other end, gives it a new type, renumbers idx and
 * tweens every tile to its slot. RollCells and StartRollCell scroll downward; at the result window
 * they fill from ResultMatrix or RespinResultMatrix, and elsewhere they alternate blanks with
 * random symbols. RollCellWithOffset runs RollCellsEx once per step in either direction, drawing
 * types from SlidingResultMatrix. SetExpectRespin picks expectRespinOffset, which shifts the
 * result window in RollCells; RollBackToResult moves the tiles back by that offset, and Reset
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SlotWheel_FiveXSliding : SlotWheelBase
{
    public int Index;

    public bool IsExpectRespin;

    /// <summary>
    /// Number of extra rows by which the result window is pushed during expect-respin rolls; set by
    /// SetExpectRespin and back to 0 after Reset.
    /// </summary>
    private int expectRespinOffset = 0;

    public bool IsRespin;

    private float _repeatMoveTime = 0.1f;

    private float _lastMoveTime = 0.01f;

    /// <summary>
    /// Symbol IDs left out of random fills on wheels 0 and 2.
    /// </summary>
    private List<int> _exceptIDs = new List<int>();

    public override void Init()
    {
        _exceptIDs.Add(5);
    }

    public void SetMoveSpeedData(float fRepeatMoveTime, float fLastMoveTime)
    {
        _repeatMoveTime = fRepeatMoveTime;
        _lastMoveTime = fLastMoveTime;
    }

    /// <summary>
    /// One downward step: the bottom tile moves to the top with a new type, then every tile tweens
    /// one slot down. A count of 1 marks the final step and uses an elastic ease with
    /// _lastMoveTime; other counts move linearly with _repeatMoveTime.
    /// </summary>
    public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
    {
        SetMoveSpeedData(fRepeatMoveTime, fLastMoveTime);

        List<SlotTileBase> l = new List<SlotTileBase>();
        int idx = 0;

        bool bSetRespin = false;
        if(count == 1)
        {
            bSetRespin = true;
        }

        // This loop runs exactly once, for the last tile only.
        for (int i = (GameDefines.MaxCellsPerLine - 1); i < GameDefines.MaxCellsPerLine; ++i)
        {
            l.Add(Items[i]);
            Items[i].idx = idx++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            int upTileIndex = 1;

            if (IsExpectRespin)
            {
                // 当presult已生成时（相当于正常走滚动逻辑时），ExpectRespin会直接走合图表来进行设置
                if (count > (expectRespinOffset + upTileIndex) && count <= (GameDefines.ResultCellNumPerLine + expectRespinOffset + upTileIndex))
                {
                    Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - expectRespinOffset - upTileIndex - 1]);
                }
                else
                {
                    // Items still holds the pre-rotation order here, so Items[0] is the tile
                    // currently on top, and the filler alternates blank and symbol against it.
                    // Random.Range on ints excludes the upper bound, so wheels other than 0 and 2
                    // draw from 0 to MaxCellTypeNum - 2.
                    if(Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                    {
                        if (Index == 0 || Index == 2)
                        {
                            Items[i].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs));
                        }
                        else
                        {
                            Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                        }
                    }
                    else
                    {
                        Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                    }
                    
                }
            }
            else// 默认情况
            {
                // Without expect-respin, count 2 reads column 0 and count ResultCellNumPerLine + 1
                // reads the last column.
                if (count > upTileIndex && count <= (GameDefines.ResultCellNumPerLine + upTileIndex))
                {
                    if (IsRespin)
                    {
                        Items[i].SetTileType(Globals.Instance.RespinResultMatrix[Index, count - 1 - upTileIndex]);
                    }
                    else
                    {
                        Items[i].SetTileType(Globals.Instance.ResultMatrix[Index, count - 1 - upTileIndex]);
                    }
                }
                else
                {
                    if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
                    {
                        if (Index == 0 || Index == 2)
                        {
                            Items[i].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum - 1, _exceptIDs));
                        }
                        else
                        {
                            Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum - 1));
                        }
                    }
                    else
                    {
                        Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
                    }
                }
            }
        }

        // The remaining tiles keep their order after the moved one, so idx ends up equal to the
        // new array position.
        for (int i = 0; i < (GameDefines.MaxCellsPerLine - 1); ++i)
        {
            l.Add(Items[i]);
            Items[i].idx = idx++;
        }
        
        Items = l.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            if(bSetRespin)
            {
                Items[i].TweenMoveTo(i, Ease.OutElastic, _lastMoveTime, (i == (GameDefines.MaxCellsPerLine - 1)));
            }
            else
            {
                Items[i].TweenMoveTo(i, Ease.Linear, _repeatMoveTime);
            }
        }
    }

    public void StartRollCell()
    {
        List<SlotTileBase> l = new List<SlotTileBase>();
        int idx = 0;

        // Same rotation as RollCells without the result window: filler types only, moved linearly
        // over GameDefines.RepeatTime.
        for (int i = (GameDefines.MaxCellsPerLine - 1); i < GameDefines.MaxCellsPerLine; ++i)
        {
            l.Add(Items[i]);
            Items[i].idx = idx++;
            Items[i].MoveToTop();
            Items[i].transform.SetAsFirstSibling();

            if (Items[0].GetTileType() == Globals.Instance.GetCurBlankItemId())
            {
                if (Index == 0 || Index == 2)
                {
                    Items[i].SetTileType(Globals.Instance.GetRandomTypeId(GameDefines.MaxCellTypeNum-1, _exceptIDs));
                }
                else
                {
                    Items[i].SetTileType(Random.Range(0, GameDefines.MaxCellTypeNum-1));
                }
            }
            else
            {
                Items[i].SetTileType(Globals.Instance.GetCurBlankItemId());
            }
        }

        for (int i = 0; i < (GameDefines.MaxCellsPerLine - 1); ++i)
        {
            l.Add(Items[i]);
            Items[i].idx = idx++;
        }

        Items = l.ToArray();

        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, GameDefines.RepeatTime);
        }
    }

    /// <summary>
    /// 标识向上或向下移动，指定移动/设置结果集
    /// </summary>
    public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null)
    {
        // An offset of -3 shifts every tile two slots up, while -1 leaves each at its plain slot;
        // only the last tile carries the callback, so it fires once. Items order and idx are left
        // unchanged.
        for(int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            // 列轮子向下移动时不需要此设置因为该逻辑已经移动到了其他地方
            if((callBack != null) && (i == (GameDefines.MaxCellsPerLine - 1)))
            {
                (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, moveTime, (upOrDown ? -3 : -1), callBack);
            }
            else
            {
                (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, moveTime, (upOrDown ? -3 : -1));
            }
        }
    }

    //#####################################################
    // 正常的渐进滚动，每次轮子顶部新增一个新轮子（带合图标志或空格）解决了之前使用Respin来回弹出的问题
    //#####################################################
    void RollCellsEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        // lastMoveTime is only stored; every tween in this method uses repeatMoveTime.
        SetMoveSpeedData(repeatMoveTime, lastMoveTime);

        List<SlotTileBase> l = new List<SlotTileBase>();
        int idx = 0;
        // 向上移动
        if (upOrDown)
        {
            // 取第一个轮子，并将其直接下移到最后一个
            SlotTileBase baseItem = Items[0];
            // Moving up, the top tile jumps straight to the bottom slot without a tween and is
            // appended to the end of Items.
            baseItem.idx = GameDefines.MaxCellsPerLine - 1;
            baseItem.MoveTo(baseItem.idx);

            for (int i = 1; i < GameDefines.MaxCellsPerLine; ++i)
            {
                l.Add(Items[i]);
                Items[i].idx = idx++;

                // Only the tile at array position ResultCellNumPerLine + 1 takes a new type. With
                // count 3 and ResultCellNumPerLine R it reads column R - 3, and the later steps
                // read R - 2, then R - 1.
                if (i == (GameDefines.ResultCellNumPerLine + 1))
                {
                    Items[i].SetTileType(Globals.Instance.SlidingResultMatrix[Index, GameDefines.ResultCellNumPerLine - count]);
                }
            }

            l.Add(baseItem);
            Items = l.ToArray();
        }
        // 向下移动
        else
        {
            // 下移后，第一个是新加轮子（顶部轮子）
            for (int i = (GameDefines.MaxCellsPerLine - 1); i < GameDefines.MaxCellsPerLine; ++i)
            {
                l.Add(Items[i]);
                Items[i].idx = idx++;
                Items[i].MoveToTop();
                Items[i].transform.SetAsFirstSibling();
            }

            // Moving down, the new top tile reads column count - 1, so three steps read columns 2,
            // 1 and 0.
            Items[0].SetTileType(Globals.Instance.SlidingResultMatrix[Index, count - 1]);

            for (int i = 0; i < (GameDefines.MaxCellsPerLine - 1); ++i)
            {
                l.Add(Items[i]);
                Items[i].idx = idx++;
            }

            Items = l.ToArray();
        }

        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
        {
            Items[i].TweenMoveTo(i, Ease.Linear, repeatMoveTime);
        }
    }

    /// <summary>
    /// Runs one step, waits repeatMoveTime for its tween, then decrements count; a count of 0 or
    /// less does nothing.
    /// </summary>
    IEnumerator RollWheelEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
    {
        while (true)
        {
            if (count <= 0)
                break;

            RollCellsEx(upOrDown, count, repeatMoveTime, lastMoveTime);
            yield return new WaitForSeconds(repeatMoveTime);
            --count;
        }
    }

    public float RollCellWithOffset(int offset, float repeatMoveTime, float lastMoveTime)
    {
        // A positive offset scrolls up and a negative one down; zero starts a coroutine that ends
        // at once. The method returns immediately, and the returned time, |offset| *
        // repeatMoveTime, lets callers wait for the scroll.
        int times = Mathf.Abs(offset);
        float passTime = times * repeatMoveTime;
        StartCoroutine(RollWheelEx(offset > 0 ? true : false, times, repeatMoveTime, lastMoveTime));

        return passTime;
    }

    /// <summary>
    /// 最终合图的滚动（每次结果都回归到正确的结果位置上）
    /// </summary>
    public void RollBackToResult(float moveTime, TweenCallback callBack = null)
    {
        float offsetTime = moveTime;

        // respin时，正常结果集可能移动下一格的特征是正确的
        // 故可以反向移动（官方希望顶部现在的停止位置依旧保留）
        if(expectRespinOffset > 0)
        {
            // Duration scales with distance: an offset of 2 takes moveTime, and an offset of 1
            // takes half of it.
            offsetTime = (expectRespinOffset / 2f) * moveTime;
            // 根据idx设置和移动
            for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i)
            {
                // idx is lowered so that ShowChoice and the other idx lookups match rows after the
                // shift, and tiles above the window go negative. The tween factor -offset-1 moves
                // each tile offset slots above its plain slot, e.g. with offset 2, array position
                // 2 lands where position 0 would be.
                Items[i].idx -= expectRespinOffset;

                if ((callBack != null) && (i == (GameDefines.MaxCellsPerLine - 1)))
                {
                    (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, offsetTime, (-expectRespinOffset - 1), callBack);
                }
                else
                {
                    (Items[i] as SlotTile_FiveXSliding).TweenMoveToWithOffset(i, Ease.Linear, offsetTime, (-expectRespinOffset - 1));
                }
            }
        }
        else if (callBack != null)
        {
            // No shift is needed, so the callback runs synchronously.
            callBack();
        }
    }

    public void ShowChoice(int index, float time, int loopLimit) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            // Matching on idx rather than array position keeps lookups tied to logical rows
            // through rotations and RollBackToResult.
            if (Items[i].idx == index) {
                (Items[i] as SlotTile_FiveXSliding).ShowChoice(time, loopLimit);
                break;
            }
        }
    }

    public void StopShowChoice(int index) {
        for (int i = 0; i < GameDefines.MaxCellsPerLine; ++i) {
            if (Items[i].idx == index) {
                (Items[i] as SlotTile_FiveXSliding).StopShowChoice();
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
                (Items[i] as SlotTile_FiveXSliding).ShowExpectWinEffect();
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
                (Items[i] as SlotTile_FiveXSliding).StopExpectWinEffect();
                break;
            }
        }
    }

    public override void Reset()
    {
        IsExpectRespin = false;
        expectRespinOffset = 0;
        IsRespin = false;
    }

    public void SetExpectRespin()
    {
        // Respin情况下，判断绝对位置
        IsExpectRespin = true;
        // The first of result columns 0, 1 and 2 that holds a respin item sets the offset to 2, 1
        // or 0 respectively; if none does, the previous offset is kept.
        if (Globals.Instance.IsRespinItem(Globals.Instance.ResultMatrix[Index, 0]))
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
