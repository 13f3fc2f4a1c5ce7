/*
 * Represents one tile of a slot reel as a UI element whose visible sprite is chosen from Sprites
 * by an integer type, and whose size is read from a child named "Shape". Awake caches the
 * transform and the Shape image, then copies the image's rect size into Width and Height. Those
 * setters also keep the half sizes that GetAnchorPos uses to find corners and edge midpoints in
 * world space. Positions are measured in steps of one tile height below the parent's origin:
 * MoveTo places a tile at once, and TweenMoveTo animates it with DOTween. Only a tween flagged as
 * the last move raises OnTileMoveEnd when it completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotTileBase : MonoBehaviour
{
    /// <summary>
    /// Nine points on the tile's rectangle; Middle has no case in GetAnchorPos, so it resolves to
    /// the tile's own pivot plus any offset.
    /// </summary>
    public enum TileAnchorType
    {
        TopLeft,
        TopMiddle,
        TopRight,
        Left,
        Middle,
        Right,
        BottomLeft,
        BottomMiddle,
        BottomRight
    }

    public delegate void TileMoveEnd(SlotTileBase tile);

    /// <summary>
    /// Setting Width also refreshes _halfWidth, which keeps GetAnchorPos in step with the size;
    /// assigning _width directly would leave the half size stale.
    /// </summary>
    public float Width
    {
        get
        {
            return _width;
        }

        set
        {
            _width = value;
            _halfWidth = _width / 2f;
        }
    }

    public float Height
    {
        get
        {
            return _height;
        }

        set
        {
            _height = value;
            _halfHeight = _height / 2f;
        }
    }

    /// <summary>
    /// Finds the Shape child on demand if ShapeImage was not assigned, so this can be read before
    /// Awake has run; if no child named Shape exists, the GetComponent call on the null result
    /// throws.
    /// </summary>
    public float ShapeWidth
    {
        get
        {
            if (ShapeImage == null)
            {
                ShapeImage = tf.Find("Shape").GetComponent<Image>();
            }

            return ShapeImage.GetComponent<RectTransform>().rect.width;
        }
    }

    public float ShapeHeight
    {
        get
        {
            
            if (ShapeImage == null)
            {
                ShapeImage = tf.Find("Shape").GetComponent<Image>();
            }

            return ShapeImage.GetComponent<RectTransform>().rect.height;
        }
    }

    /// <summary>
    /// The default of 1 is replaced in Awake by the Shape rect size; MoveTo, MoveToTop and the
    /// tweens all step by _height.
    /// </summary>
    protected float _height = 1f;
    protected float _width = 1f;

    protected float _halfHeight;
    protected float _halfWidth;

    /// <summary>
    /// Row index of this tile within its wheel; SlotWheelBase finds and retypes tiles by matching
    /// this value.
    /// </summary>
    public int idx;
    protected int _type;
    public Sprite[] Sprites;
    public Image ShapeImage;

	protected Transform tf;

    public TileMoveEnd OnTileMoveEnd;

    protected virtual void Awake()
    {
        tf = transform;

        if (ShapeImage == null)
        {
            ShapeImage = tf.Find("Shape").GetComponent<Image>();
        }

        Width = ShapeWidth;
        Height = ShapeHeight;
    }

	/// <summary>
	/// type must be a valid index into Sprites; it is stored so that GetTileType returns it without
	/// inspecting the sprite.
	/// </summary>
	public void SetTileType(int type)
	{
		_type = type;
		ShapeImage.sprite = Sprites [type];
	}

	public int GetTileType()
	{
		return _type;
	}

    /// <summary>
    /// Builds a local point from the half sizes, adds the offsets, then converts it with
    /// TransformPoint, so the result follows the tile's position, rotation and scale. Example: for
    /// a 100 by 60 tile, TopLeft with offsetX -2 gives the local point (-52, 30, 0).
    /// </summary>
    public Vector3 GetAnchorPos(TileAnchorType type, float offsetX = 0f, float offsetY = 0f)
    {
        float posX = 0;
        float posY = 0;

        switch (type)
        {
            case TileAnchorType.TopLeft:
                posX -= _halfWidth;
                posY += _halfHeight;
                break;
            case TileAnchorType.TopMiddle:
                posY += _halfHeight;
                break;
            case TileAnchorType.TopRight:
                posX += _halfWidth;
                posY += _halfHeight;
                break;
            case TileAnchorType.Left:
                posX -= _halfWidth;
                break;
            case TileAnchorType.Right:
                posX += _halfWidth;
                break;
			case TileAnchorType.BottomLeft:
                posX -= _halfWidth;
                posY -= _halfHeight;
                break;
			case TileAnchorType.BottomMiddle:
                posY -= _halfHeight;
                break;
			case TileAnchorType.BottomRight:
                posX += _halfWidth;
                posY -= _halfHeight;
                break;
        }

        posX += offsetX;
        posY += offsetY;


        return transform.TransformPoint(new Vector3(posX, posY, 0f));
    }

    /// <summary>
    /// Returns eight world points, two per side, for drawing a frame around the tile. Offsets apply
    /// only to the top and bottom edges, so with lineWidth 4 those edges run 2 units past each
    /// corner and cover the joins with the side lines.
    /// </summary>
    public List<Vector3> GetFrameVectors(float lineWidth)
    {
        List<Vector3> result = new List<Vector3>();

        float halfLineWidth = lineWidth / 2;
        result.Add(GetAnchorPos(TileAnchorType.TopLeft, -halfLineWidth));
        result.Add(GetAnchorPos(TileAnchorType.TopRight, halfLineWidth));
        result.Add(GetAnchorPos(TileAnchorType.TopRight, 0));
        result.Add(GetAnchorPos(TileAnchorType.BottomRight));
        result.Add(GetAnchorPos(TileAnchorType.BottomRight, halfLineWidth));
        result.Add(GetAnchorPos(TileAnchorType.BottomLeft, -halfLineWidth));
        result.Add(GetAnchorPos(TileAnchorType.BottomLeft));
        result.Add(GetAnchorPos(TileAnchorType.TopLeft));

        return result;
    }

    public virtual void MoveToTop()
    {
        // Places the tile one tile height above the wheel origin, just above row 0.
        transform.localPosition = Vector3.up * _height;
    }

    public virtual void MoveTo(int index)
    {
        // Row n sits n tile heights below the origin; with _height 60, index 2 gives local y of
        // -120.
        transform.localPosition = Vector3.down * index * _height;
    }

	/// <summary>
	/// Animates from the current local position to row seq; seq 3 with _height 60 ends at local y
	/// -180.
	/// </summary>
	public virtual void TweenMoveTo(int seq, Ease easeType ,float fTime,bool isLastTileMove=false)
    {  
		float posY = seq * _height;

         TweenMove(transform, transform.localPosition, Vector3.down * posY, easeType , fTime ,isLastTileMove);
	}
		
	/// <summary>
	/// Snaps tr to pos1 before tweening. Only the tween with isLastTileMove attaches the completion
	/// callback, so a wheel gets one move-end notice rather than one per tile.
	/// </summary>
	protected void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType ,float fTime , bool isLastTileMove)
    {
        tr.localPosition = pos1;

		if (!isLastTileMove) { 
	            tr.DOLocalMove (pos2, fTime, false).SetEase(easeType);
		} else {
	            tr.DOLocalMove (pos2, fTime, false).SetEase (easeType).OnComplete (OnTweenMoveEnd);
		}
	}

	private void OnTweenMoveEnd()
    {
        if (OnTileMoveEnd != null)
        {
            OnTileMoveEnd(this);
        }
    }

    public virtual void Reset()
    {
    }
}
