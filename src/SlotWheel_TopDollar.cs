/*
 * Animates one reel column of tiles. Each roll step moves the tile at one end of Items to the
 * other end, gives it a new symbol from a circular queue, and tweens every tile one slot along.
 * InfiniteCircleQueue feeds free spinning, and ResultCircleQueue supplies the landing symbols once
 * count falls within the column height. RollCellWithOffset steps the reel up or down through the
 * result queue, one coroutine step at a time. Because Items is reordered on every step, the effect
 * helpers find tiles by idx rather than by array position.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotWheel_TopDollar : SlotWheelBase
{
	private float _repeatMoveTime = 0.1f;

	private float _lastMoveTime = 0.01f;

	public int Index;

	public bool IsExpectRespin;

	/// <summary>
	/// Set by SetExpectRespin and read by RollBackToResult; Reset puts it back to 0.
	/// </summary>
	private int expectRespinOffset;

	public bool IsRespin;

	private List<int> _exceptIDs = new List<int>();

	public CircleQueue InfiniteCircleQueue = new CircleQueue();

	public CircleQueue ResultCircleQueue = new CircleQueue();

	[HideInInspector]
	public bool NeedEndEvent = true;

	public override void Init()
	{
		_exceptIDs.Add(5);
		// The result queue exposes exactly one column's worth of symbols.
		ResultCircleQueue.ShowItemsNum = GameDefines.MaxCellsPerLine;
	}

	public void SetDefault()
	{
		// The integer Random.Range excludes its upper bound, so the head is always a valid queue
		// position.
		int head = Random.Range(0, InfiniteCircleQueue.Length);
		InfiniteCircleQueue.ShowHead = head;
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

	public override void RollCells(int count, float fRepeatMoveTime, float fLastMoveTime)
	{
		SetMoveSpeedData(fRepeatMoveTime, fLastMoveTime);
		List<SlotTileBase> list = new List<SlotTileBase>();
		int nextIdx = 0;
		bool isLast = false;
		if (count == 1)
		{
			isLast = true;
		}
		// This loop runs once, for the bottom tile only, which is moved to the top slot with idx
		// 0.
		for (int cell = GameDefines.MaxCellsPerLine - 1; cell < GameDefines.MaxCellsPerLine; cell++)
		{
			list.Add(Items[cell]);
			Items[cell].idx = nextIdx++;
			Items[cell].MoveToTop();
			Items[cell].transform.SetAsFirstSibling();
			// Once the countdown is within the column height, symbols come from the result queue.
			// For example, count 3 gives the item two places past the show head, and count 1 gives
			// the head item itself.
			if (count > 0 && count <= GameDefines.MaxCellsPerLine)
			{
				Items[cell].SetTileType(ResultCircleQueue.GetItemFromShowHead(count - 1));
				continue;
			}
			InfiniteCircleQueue.MoveForward();
			Items[cell].SetTileType(InfiniteCircleQueue.GetShowHeadItem());
		}
		for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
		{
			list.Add(Items[i]);
			// The remaining tiles keep their order and each shift down one idx.
			Items[i].idx = nextIdx++;
		}
		Items = list.ToArray();
		for (int j = 0; j < GameDefines.MaxCellsPerLine; j++)
		{
			if (isLast)
			{
				// Only the final step eases elastically, and only the bottom tile carries the end
				// flag.
				Items[j].TweenMoveTo(j, Ease.OutElastic, _lastMoveTime, j == GameDefines.MaxCellsPerLine - 1);
			}
			else
			{
				Items[j].TweenMoveTo(j, Ease.Linear, _repeatMoveTime, false);
			}
		}
	}

	/// <summary>
	/// Same recycling as the free-spin path of RollCells, but always linear at
	/// GameDefines.RepeatTime with no end flag.
	/// </summary>
	public void StartRollCell()
	{
		List<SlotTileBase> list = new List<SlotTileBase>();
		int nextIdx = 0;
		for (int cell = GameDefines.MaxCellsPerLine - 1; cell < GameDefines.MaxCellsPerLine; cell++)
		{
			list.Add(Items[cell]);
			Items[cell].idx = nextIdx++;
			Items[cell].MoveToTop();
			Items[cell].transform.SetAsFirstSibling();
			InfiniteCircleQueue.MoveForward();
			Items[cell].SetTileType(InfiniteCircleQueue.GetShowHeadItem());
		}
		for (int i = 0; i < GameDefines.MaxCellsPerLine - 1; i++)
		{
			list.Add(Items[i]);
			Items[i].idx = nextIdx++;
		}
		Items = list.ToArray();
		for (int j = 0; j < GameDefines.MaxCellsPerLine; j++)
		{
			Items[j].TweenMoveTo(j, Ease.Linear, GameDefines.RepeatTime, false);
		}
	}

	public void RollCellUpDown(bool upOrDown, float moveTime, TweenCallback callBack = null)
	{
		for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
		{
			// The callback goes to the last tile only, so it fires once for the whole column.
			if (callBack != null && i == GameDefines.MaxCellsPerLine - 1)
			{
				(Items[i] as SlotTile_TopDollar).TweenMoveToWithOffset(i, Ease.Linear, moveTime, upOrDown ? (-3) : (-1), callBack);
			}
			else
			{
				(Items[i] as SlotTile_TopDollar).TweenMoveToWithOffset(i, Ease.Linear, moveTime, upOrDown ? (-3) : (-1), null);
			}
		}
	}

	private void RollCellsEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
	{
		SetMoveSpeedData(repeatMoveTime, lastMoveTime);
		List<SlotTileBase> list = new List<SlotTileBase>();
		if (upOrDown)
		{
			// Moving up recycles the top tile to the bottom slot and fills it from the queue tail.
			// It is placed there instantly rather than tweened.
			ResultCircleQueue.MoveBackward();
			SlotTileBase firstTile = Items[0];
			firstTile.idx = GameDefines.MaxCellsPerLine - 1;
			firstTile.SetTileType(ResultCircleQueue.GetShowTailItem());
			firstTile.MoveTo(firstTile.idx);
			for (int i = 1; i < GameDefines.MaxCellsPerLine; i++)
			{
				list.Add(Items[i]);
				Items[i].idx = i - 1;
			}
			list.Add(firstTile);
			Items = list.ToArray();
		}
		else
		{
			int nextIdx = 0;
			int cellCount = GameDefines.MaxCellsPerLine;
			SlotTileBase lastTile = Items[cellCount - 1];
			lastTile.idx = nextIdx++;
			lastTile.MoveToTop();
			lastTile.transform.SetAsFirstSibling();
			// Moving down recycles the bottom tile to the top and fills it from the advanced queue
			// head.
			ResultCircleQueue.MoveForward();
			lastTile.SetTileType(ResultCircleQueue.GetShowHeadItem());
			list.Add(lastTile);
			for (int j = 0; j < cellCount - 1; j++)
			{
				list.Add(Items[j]);
				Items[j].idx = nextIdx++;
			}
			Items = list.ToArray();
		}
		bool isEnd = false;
		for (int k = 0; k < GameDefines.MaxCellsPerLine; k++)
		{
			// count reaches 1 only on the coroutine's final step, so the end event fires at most
			// once per roll.
			if (NeedEndEvent && count == 1 && k == GameDefines.MaxCellsPerLine - 1)
			{
				isEnd = true;
			}
			Items[k].TweenMoveTo(k, Ease.Linear, repeatMoveTime, isEnd);
		}
	}

	private IEnumerator RollWheelEx(bool upOrDown, int count, float repeatMoveTime, float lastMoveTime)
	{
		while (count > 0)
		{
			RollCellsEx(upOrDown, count, repeatMoveTime, lastMoveTime);
			// Each step waits one tween duration, so the steps chain without overlapping.
			yield return new WaitForSeconds(repeatMoveTime);
			count--;
		}
	}

	public float RollCellWithOffset(int offset, float repeatMoveTime, float lastMoveTime)
	{
		int steps = Mathf.Abs(offset);
		// For example, offset -3 with repeatMoveTime 0.1 rolls up 3 steps and returns 0.3 seconds.
		float result = (float)steps * repeatMoveTime;
		StartCoroutine(RollWheelEx(offset < 0, steps, repeatMoveTime, lastMoveTime));
		return result;
	}

	public void RollBackToResult(float moveTime, TweenCallback callBack = null)
	{
		float time = moveTime;
		// With an offset of 0 nothing moves and the callback is not invoked.
		if (expectRespinOffset > 0)
		{
			// The duration scales with the distance; for example, offset 2 with moveTime 0.4 gives
			// 0.4, and offset 1 gives 0.2.
			time = (float)expectRespinOffset / 2f * moveTime;
			for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
			{
				Items[i].idx -= expectRespinOffset;
				if (callBack != null && i == GameDefines.MaxCellsPerLine - 1)
				{
					(Items[i] as SlotTile_TopDollar).TweenMoveToWithOffset(i, Ease.Linear, time, -expectRespinOffset - 1, callBack);
				}
				else
				{
					(Items[i] as SlotTile_TopDollar).TweenMoveToWithOffset(i, Ease.Linear, time, -expectRespinOffset - 1, null);
				}
			}
		}
	}

	public void ShowChoice(int index, float time, int loopLimit)
	{
		for (int i = 0; i < GameDefines.MaxCellsPerLine; i++)
		{
			// Only the first tile whose idx matches is affected. If no idx matches, nothing
			// happens.
			if (Items[i].idx == index)
			{
				(Items[i] as SlotTile_TopDollar).ShowChoice(time, loopLimit);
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
				(Items[i] as SlotTile_TopDollar).StopShowChoice();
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
				(Items[i] as SlotTile_TopDollar).ShowExpectWinEffect();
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
				(Items[i] as SlotTile_TopDollar).StopExpectWinEffect();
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
		IsExpectRespin = true;
		// The first respin item found in this wheel's column of ResultMatrix sets the offset: row
		// 0 gives 2, row 1 gives 1, row 2 gives 0. If none is found, the previous value is kept.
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
