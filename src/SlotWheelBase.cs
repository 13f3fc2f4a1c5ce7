/*
 * Builds a reel of TileNum tile instances under this object at Awake, and drives its spin as a
 * coroutine that calls the overridable RollCells once per step. Each tile's last-move callback is
 * forwarded as OnWheelMoveEnd. Tiles can be read or retyped by their idx.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlotWheelBase : MonoBehaviour
{
    public int TileNum = 3;                     // Num of tiles.
    public SlotTileBase SlotTilePrfb;           // SlotTile prefab.

	[HideInInspector]
    public SlotTileBase [] Items;              // Slot tile array.

    public delegate void OnWheelMoveTimesLeftMethod(int count);

    public OnWheelMoveTimesLeftMethod OnWheelMoveTimesLeft;

    public delegate void RespinHitBall();
    public RespinHitBall OnRespinHitBall;

    public delegate void WheelMoveEndMethod(SlotWheelBase wheel);
    public WheelMoveEndMethod OnWheelMoveEnd;

    public int TargetTypeID = 0;

    private void Awake()
    {
        Init();
    }

    public virtual void Init()
    {
        // Each tile becomes a child with unit local scale and reports its final move to
        // OnLastTileMoveEnd; tile positions are not set here.
        Items = new SlotTileBase[TileNum];
        for (int i = 0; i < TileNum; i++)
        {
			SlotTileBase tile = Instantiate (SlotTilePrfb, Vector3.zero, Quaternion.identity);
			tile.transform.SetParent (transform);
			tile.transform.localScale = Vector3.one; 
            tile.OnTileMoveEnd = OnLastTileMoveEnd;
            Items[i] = tile;
        }
    }

    public virtual void RollCells(int count , float fRepeatMoveTime, float fLastMoveTime)
    {

    }

    /// <summary>
    /// Counts down from count: each step reports the remaining count, rolls once, then waits
    /// fRepeatTime. For example, count 3 reports 3, 2 and 1. A count of zero or less does nothing.
    /// </summary>
    public IEnumerator RollWheel(int count , float fRepeatTime, float fLastMoveTime )
    {
        while (count > 0)
        {
            if (OnWheelMoveTimesLeft != null)
            {
                OnWheelMoveTimesLeft(count);
            }

            RollCells(count , fRepeatTime,fLastMoveTime);

			yield return new WaitForSeconds(fRepeatTime);
            --count;
        }
    }

	/// <summary>
	/// Returns an estimated spin duration: rollTimes - 1 steps of RepeatTime plus 0.01 each, plus
	/// the final move time. For example, 5 rolls give 4 × (RepeatTime + 0.01) + TheLastMoveTime.
	/// </summary>
	public float StartRollWheel(int targetType, string targetNumberStr, int rollTimes)
    {
        TargetTypeID = targetType;

		StartCoroutine(RollWheel(rollTimes , 0.2f,GameDefines.TheLastMoveTime));

		float fTime = (rollTimes-1) * (GameDefines.RepeatTime + 0.01f) +  GameDefines.TheLastMoveTime;
		return fTime;
    }

    /// <summary>
    /// Linear search by idx; returns the first match, or null if no tile has that idx.
    /// </summary>
    public SlotTileBase GetTileByIndex(int index)
    {
        foreach (SlotTileBase tile in Items)
        {
            if (tile.idx == index)
            {
                return tile;
            }
        }

        return null;
    }

    /// <summary>
    /// Retypes every tile with that idx, not only the first one found.
    /// </summary>
    public void SetTileByIndex(int index, int tileType)
    {
        foreach (SlotTileBase tile in Items)
        {
            if (tile.idx == index)
            {
                tile.SetTileType(tileType);
            }
        }
    }
		

    public virtual void OnLastTileMoveEnd(SlotTileBase tile)
    {
        if( OnWheelMoveEnd != null)
        {
            OnWheelMoveEnd(this);
        }
    }

    public virtual void Reset()
    {
    }
}
