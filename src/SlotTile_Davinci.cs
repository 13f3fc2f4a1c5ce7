/*
 * Controls one slot tile, which shows a sprite chosen by an integer type. It places itself at
 * vertical slot positions measured in sprite heights, using the Shape child's RectTransform, and
 * falls from StartPos to TargetPos with a DOTween move. When a tween completes, OnTweenMoveEnd
 * copies TargetPos into idx, plays the bounce animation and a sound, then calls OnTileMoveEnd,
 * which the owning wheel assigns. Flash effects run as coroutines through LoopFlashImage, each
 * kept in its own field so a restart or stop can cancel the running one. Width and Height feed the
 * half sizes used for anchor, frame and win-line positions, and Awake must run before any
 * positioning or type call.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlotTile_Davinci : MonoBehaviour
{
    /// <summary>
    /// Raised from OnTweenMoveEnd once a tween finishes, after idx has been updated.
    /// </summary>
    public delegate void TileMoveEnd();

    /// <summary>
    /// Nine anchor points of the tile rectangle in row order; GetAnchorPos turns each into a local
    /// offset of plus or minus half width or height.
    /// </summary>
    public enum TileAnchorType
    {
        TopLeft = 0,
        TopMiddle = 1,
        TopRight = 2,

        Left = 3,
        Middle = 4,
        Right = 5,

        BottomLeft = 6,
        BottomMiddle = 7,
        BottomRight = 8
    }

    /// <summary>
    /// Slot the tile starts a drop from; InitPosToStart places it StartPos sprite heights below the
    /// origin, so negative values sit above the column.
    /// </summary>
    public int StartPos { get => _StartPos; set => _StartPos = value; }
    /// <summary>
    /// Slot the tile should land in; it becomes idx when the tween ends.
    /// </summary>
    public int TargetPos { get => _TargetPos; set => _TargetPos = value; }
    /// <summary>
    /// Setting Width or Height also refreshes the cached half size and the win-line gap, so set
    /// both before asking for anchor or win-line positions.
    /// </summary>
    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            _halfWidth = _width / 2;
            InitWinLinePos();
        }
    }
    public float Height
    {
        get { return _height; }
        set
        {
            _height = value;
            _halfHeight = _height / 2;
            InitWinLinePos();
        }
    }

    public SlotMachine slotMachine;

    private int _StartPos;
    private int _TargetPos;

    /// <summary>
    /// Frame size used by anchors and win lines, kept apart from _SpriteHeight, the UI sprite
    /// height that sets one slot step of movement.
    /// </summary>
    private float _height = 1f;
    private float _width = 1f;
    private float _halfHeight = 0.5f;
    private float _halfWidth = 0.5f;
    /// <summary>
    /// Gap between stacked win lines inside the tile height, set by InitWinLinePos.
    /// </summary>
    private float lineSeperator;

    public int LineIdx = 0;
    /// <summary>
    /// Current slot inside the wheel; the wheel looks tiles up by this value, not by array
    /// position.
    /// </summary>
    public int idx = 0;

    /// <summary>
    /// Lane for the next win line, cycled by MoveToNextAvailableIndex and set back to 0 by Reset.
    /// </summary>
    private int _winLineIndex = 0;
    public int WinLineIndex
    {
        get { return _winLineIndex; }
        set { _winLineIndex = value; }
    }
    private float _SpriteHeight;
    private float _SpriteHalfHeight;

    /// <summary>
    /// Kept so a new start or a stop can cancel the earlier coroutine, so two loops never fight
    /// over the same image colour.
    /// </summary>
    private Coroutine _FlashGrayConroutine = null;
    private Coroutine _WinHighlightCoroutine = null;
    private Coroutine _ExpectWinHighlightCoroutine = null;

    public TileMoveEnd OnTileMoveEnd;

    public Animation TileAnimation;

    public float SpriteWidth
    {
        // Pixel size of the first sprite, not of the one shown, so sprites needs at least one
        // entry.
        get { return sprites[0].rect.width; }
    }

    public float SpriteHeight
    {
        get { return sprites[0].rect.height; }
    }

    private int _type = 0;
    private Transform tf;

    public Sprite[] sprites;
    private Image shapeImage;
    public ImageAnimator[] ItemEffects;
    public Image HighLight;			//角落高亮
    public Image ExpectWinHighlight;
    public AnimationCurve GrayFlashCurve;

    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    private Color OriWinHighlightColor;
    /// <summary>
    /// Transparent white, the start of the expect-win flash, which fades up to full alpha.
    /// </summary>
    private Color OriHighlightColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);	//高亮的初始color

    /// <summary>
    /// Caches the Shape image and its height, which is one slot step for every move method, and the
    /// highlight's designed colour so the win flash can fade from it.
    /// </summary>
    void Awake()
    {
        tf = transform;
        shapeImage = tf.Find("Shape").GetComponent<Image>();
        _SpriteHeight = shapeImage.GetComponent<RectTransform>().sizeDelta.y;
        _SpriteHalfHeight = _SpriteHeight / 2;
        OriWinHighlightColor = HighLight.color;
    }
    public SlotWheel_Davinci lineScript;
    /// <summary>
    /// Draws the Width by Height frame in the scene view each frame with the same corner math as
    /// GetAnchorPos, to check it against the sprite.
    /// </summary>
    void Update()
    {
        Vector3 leftTop = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 rightTop = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 leftBottom = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 rightBottom = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

        Debug.DrawLine(leftTop, rightTop, Color.red);
        Debug.DrawLine(rightTop, rightBottom, Color.red);
        Debug.DrawLine(leftBottom, rightBottom, Color.red);
        Debug.DrawLine(leftTop, leftBottom, Color.red);
    }

    /// <summary>
    /// type indexes sprites directly and is also the ItemEffects index and the value compared with
    /// the blank item id.
    /// </summary>
    public void SetTileType(int type)
    {
        _type = type;
        shapeImage.sprite = sprites[type];
        //item shape 的宽度
        float ww = shapeImage.sprite.rect.width;
    }

    /// <summary>
    /// World-unit size of the current sprite from its bounds, unlike SpriteHeight, which reads the
    /// first sprite's pixel rect.
    /// </summary>
    public float GetShapeHeight()
    {
        return shapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return shapeImage.sprite.bounds.size.x;
    }


    public bool isMove = false;

    public void SetToPos(int posIdx)
    {
        tf.localPosition = Vector3.down * _StartPos * _SpriteHeight;
        idx = posIdx;
    }

    public int GetTileType()
    {
        return _type;
    }

    /// <summary>
    /// Example: StartPos -4 with a sprite 100 high gives local y 400, above the wheel origin, ready
    /// to fall.
    /// </summary>
    public void InitPosToStart()
    {
        tf.localPosition = Vector3.down * _StartPos * _SpriteHeight;

    }

    public void ShowShapeImage()
    {
        shapeImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the shape and plays the effect whose index equals the tile type; types with no effect
    /// simply vanish.
    /// </summary>
    public void ShowCancelEffect(float time)
    {
        shapeImage.gameObject.SetActive(false);
        if (_type < ItemEffects.Length)
        {
            ItemEffects[_type].gameObject.SetActive(true);
            ItemEffects[_type].SetFrameTime(time);
            ItemEffects[_type].Play(0);
        }
    }

    public void StopShowCancelEffect()
    {

    }

    /// <summary>
    /// Blank tiles are skipped; otherwise the corner highlight flash and the grey pulse on the
    /// shape start together with period t, each stopping any running copy first.
    /// </summary>
    public void ShowChoice(float t, int loopLimit)
    {
        if (_type == Globals.Instance.GetCurBlankItemId())
            return;

        HighLight.gameObject.SetActive(true);

        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        if (_FlashGrayConroutine != null)
        {
            StopCoroutine(_FlashGrayConroutine);
        }
        _FlashGrayConroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    /// <summary>
    /// Restores the shape to white because the grey coroutine may be stopped mid-fade.
    /// </summary>
    public void StopShowChoice()
    {
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }

        if (_FlashGrayConroutine != null)
        {
            StopCoroutine(_FlashGrayConroutine);
            _FlashGrayConroutine = null;
        }
        shapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts only when no expect-win flash is running, so repeated calls don't stack.
    /// </summary>
    public void ShowExpectWinEffect()
    {
        if (_ExpectWinHighlightCoroutine == null)
        {
            ExpectWinHighlight.gameObject.SetActive(true);
            _ExpectWinHighlightCoroutine = StartCoroutine(ExpectWinHighlightFlashTile());
        }
    }

    public void StopExpectWinEffect()
    {
        if (_ExpectWinHighlightCoroutine != null)
        {
            StopCoroutine(_ExpectWinHighlightCoroutine);
            _ExpectWinHighlightCoroutine = null;
        }

        if (ExpectWinHighlight)
        {
            ExpectWinHighlight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// loopLimit = -1 : Infinity
    /// loopLimit = n : n >= 0
    /// </summary>
    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        // Pulses white to grey along GrayFlashCurve; with loopLimit 0 or below it never ends on
        // its own and needs StopShowChoice.
        Color srcColor = Color.white;
        Color dstColor = _FlashGrayColor;
        return LoopFlashImage(shapeImage, srcColor, dstColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        // Fades the highlight to the same colour at zero alpha, and hides it once a positive loop
        // limit is reached.
        Color srcColor = OriWinHighlightColor;
        Color dstColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0f);
        return LoopFlashImage(HighLight, srcColor, dstColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color srcColor = OriHighlightColor;
        Color dstColor = new Color(srcColor.r, srcColor.g, srcColor.b, 1f);
        // loopLimit 0 makes this flash run until StopExpectWinEffect cancels it.
        float time = 1f;
        int loopLimit = 0;
        AnimationCurve animCurve = GrayFlashCurve;
        return LoopFlashImage(ExpectWinHighlight, srcColor, dstColor, loopLimit, time, animCurve);
    }

    /// <summary>
    /// Sets the image colour each frame by lerping srcColor to dstColor at the curve value for the
    /// elapsed fraction of oneLoopTime; at the end of a period it snaps back to srcColor and counts
    /// one loop. Limits above 0 end after that many periods, 0 or -1 loop forever, and bInverse
    /// swaps the two colours.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0f;

        AnimationCurve curve = animCurve;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;

        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            // Example: oneLoopTime 1 with 0.25 s elapsed evaluates the curve at 0.25 and lerps by
            // that value.
            if (curFlashPassTime < oneLoopTime)
            {
                image.color = Color.Lerp(srcColor, dstColor, curve.Evaluate(curFlashPassTime / oneLoopTime));
            }
            else
            {
                curFlashPassTime = 0f;
                image.color = srcColor;
                ++loopCount;
            }

            // Checked after the snap, so a finished limited flash leaves the image at its start
            // colour.
            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                if (bDisableWhenEnd)
                    image.gameObject.SetActive(false);
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// seq 基于Center的位置
    /// bIsHalfOffset true 使用Tile 的半个大小作为偏移
    /// </summary>
    /// <param name="seq"></param>
    /// <param name="bIsHalfOffset"></param>
    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        // Here seq counts half sprite heights, plus an optional extra half; with a sprite 100
        // high, seq 3 with the half offset gives 200 down.
        float Height = seq * _SpriteHalfHeight + (bIsHalfOffset == true ? _SpriteHalfHeight : 0f);

        tf.localPosition = Vector3.down * Height;

    }

    public void MoveToTop(float offsetTileFactor)
    {
        float Height = _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        // -Vector3.down points up, so the tile sits one half height plus offsetTileFactor half
        // heights above the origin.
        tf.localPosition = -Vector3.down * Height;
    }

    public void TweenMoveTo(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null)
    {
        // Unlike MoveTo, seq counts whole sprite heights and offsetTileFactor adds half heights;
        // seq 2 with factor 1 and a sprite 100 high targets 250 down.
        float Height = seq * _SpriteHeight + offsetTileFactor * _SpriteHalfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * Height, easeType, fTime, callBack);
    }

    /// <summary>
    /// Runs before any callback added in TweenMove, so idx already equals TargetPos when the wheel
    /// or the caller is notified.
    /// </summary>
    void OnTweenMoveEnd()
    {
        idx = TargetPos;
        PlayUpDownAnim();
        AudioManager.Instance.PlaySoundEffect(colliderClip, false);
        if (OnTileMoveEnd != null)
        {
            OnTileMoveEnd();
        }
    }

    private void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null)
    {
        tr.localPosition = pos1;

        // Delegate combination keeps the tile's own end handling first and the caller's callback
        // second.
        var callback = new TweenCallback(OnTweenMoveEnd);
        if (callBack != null)
            callback += callBack;

        tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(callback);
    }

    IEnumerator DelayAction(float dTime, Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    #region Line position configs
    private void InitWinLinePos()
    {
        // Spreads the lines evenly over the height: height 1, line width 0.1 and 5 lines give a
        // gap of (1 - 0.5) / 4 = 0.125.
        lineSeperator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        var offsetX = leftOrRight ? -_halfWidth : _halfWidth;
        var posX = transform.position.x + offsetX;
        // Lane centre is half a line width below the top edge plus one line width and one gap per
        // lane; with the numbers above, lane 1 is 0.275 below the top, applied on world z.
        var posZ = transform.position.z + _halfHeight - GameDefines.WinLineWidth * (WinLineIndex + 0.5f) - WinLineIndex * lineSeperator;
        return new Vector3(posX, transform.position.y, posZ);
    }

    /// <summary>
    /// Same lane formula for an explicit index, with the vertical offset applied on world y.
    /// </summary>
    private Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        var offsetX = leftOrRight ? -_width / 2 : _width / 2;
        var posX = transform.position.x + offsetX;
        var posZ = transform.position.y + _height / 2 - GameDefines.WinLineWidth * (index + 0.5f) - index * lineSeperator;
        return new Vector3(posX, posZ, transform.position.z);
    }

    public void MoveToNextAvailableIndex()
    {
        var max = GameDefines.MaxWinLinePerTile;
        // Wraps to lane 0 after the last lane, so extra lines reuse lanes.
        WinLineIndex = (WinLineIndex + 1) % max;
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        var offsetX = leftOrRight ? -_halfWidth : _halfWidth;
        return new Vector3(transform.position.x + offsetX, transform.position.y, transform.position.z);
    }
    #endregion

    /// <summary>
    /// Builds a local offset from the anchor plus offsetX and offsetY, then goes through
    /// TransformPoint so the tile's rotation and scale apply; Middle adds nothing.
    /// </summary>
    public Vector3 GetAnchorPos(TileAnchorType type = TileAnchorType.Middle, float offsetX = 0f, float offsetY = 0f)
    {
        float x = 0f, y = 0f;
        switch (type)
        {
            case TileAnchorType.TopLeft:
                x -= _halfWidth;
                y += _halfHeight;
                break;

            case TileAnchorType.TopMiddle:
                y += _halfHeight;
                break;

            case TileAnchorType.TopRight:
                x += _halfWidth;
                y += _halfHeight;
                break;

            case TileAnchorType.Left:
                x -= _halfWidth;
                break;

            case TileAnchorType.Right:
                x += _halfWidth;
                break;

            case TileAnchorType.BottomLeft:
                x -= _halfWidth;
                y -= _halfHeight;
                break;

            case TileAnchorType.BottomMiddle:
                y -= _halfHeight;
                break;

            case TileAnchorType.BottomRight:
                x += _halfWidth;
                y -= _halfHeight;
                break;
        }

        x += offsetX;
        y += offsetY;

        return transform.TransformPoint(new Vector3(x, y, 0f));
    }

    /// <summary>
    /// Returns four edges as point pairs; top and bottom are lengthened by half the line width at
    /// each end so thick lines close the corners, while the sides run corner to corner.
    /// </summary>
    public List<Vector3> GetFrameVectors(float lineWidth)
    {
        var vectors = new List<Vector3>();

        var offsetX = lineWidth / 2;

        vectors.Add(GetAnchorPos(TileAnchorType.TopLeft, -offsetX));
        vectors.Add(GetAnchorPos(TileAnchorType.TopRight, offsetX));

        vectors.Add(GetAnchorPos(TileAnchorType.TopRight));
        vectors.Add(GetAnchorPos(TileAnchorType.BottomRight));

        vectors.Add(GetAnchorPos(TileAnchorType.BottomRight, offsetX));
        vectors.Add(GetAnchorPos(TileAnchorType.BottomLeft, -offsetX));

        vectors.Add(GetAnchorPos(TileAnchorType.BottomLeft));
        vectors.Add(GetAnchorPos(TileAnchorType.TopLeft));

        return vectors;
    }

    public void Reset()
    {
        WinLineIndex = 0;
    }

    public void PlayUpDownAnim()
    {
        TileAnimation.Play();
    }

    public void StopUpDownAnim()
    {
        TileAnimation.Stop();
    }

    /// <summary>
    /// MoveDistance is counted in slots and is negative when the target lies above the start.
    /// </summary>
    public bool NeedToMove()
    {
        return !(StartPos == TargetPos);
    }

    public int MoveDistance()
    {
        return TargetPos - StartPos;
    }

    public AudioClip colliderClip;
}
