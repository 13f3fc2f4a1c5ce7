/*
 * Shows one symbol cell on a respin reel: a sprite picked by type index, placed vertically in
 * half-sprite steps either at once or by a DOTween move. It also runs colour-flash coroutines for
 * the win and expected-win highlights. The owning wheel keeps the tile order and calls MoveTo,
 * MoveToTop and TweenMoveTo with slot indices. The Width and Height setters recompute the spacing
 * used to place win lines along the tile's edges. Awake must run before SetTileType or any
 * positioning, because it caches the Shape image and its height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class SlotTile_Respin : MonoBehaviour 
{
	public delegate void TileMoveEnd();

	private float _height = 1.0f;
	private float _width = 1.0f;
	private float _halfHeight = 0.0f;
	private float _halfWidth = 0.0f;
	/// <summary>
	/// Gap between neighbouring win-line slots, recomputed by InitWinLinePos whenever Width or
	/// Height is set.
	/// </summary>
	private float lineSeperator;

	/// <summary>
	/// The win-line slot the next line uses, from 0 to MaxWinLinePerTile - 1.
	/// MoveToNextAvailableIndex cycles it and Reset sets it back to 0.
	/// </summary>
	private int _winLineIndex = 0;
	
	public SlotWheel_Respin lineScript;
	public bool isMove;
	public SlotMachine slotMachine;
	public int LineIdx;

	/// <summary>
	/// Position of this tile in the wheel's current order, rewritten by SlotWheel_Respin on every
	/// roll. The wheel looks tiles up by this value, not by array position.
	/// </summary>
	public int idx;

	public float Width
	{
		get { return _width; }
		
		// Setting either dimension refreshes its half size and the win-line spacing, so the
		// spacing uses whatever height was set last.
		set
        {
            _width = value;
            _halfWidth = _width / 2.0f;
            InitWinLinePos();
        }
	}
	
	public float Height
	{
		get { return _height; }
		
		set
        {
            _height = value;
            _halfHeight = _height / 2.0f;
            InitWinLinePos();
        }
	}
	 
	public int WinLineIndex
	{
		get { return _winLineIndex; }
		
		set { _winLineIndex = value; }
	}

    /// <summary>
    /// Height of the Shape image's RectTransform. Every vertical position of the tile is a multiple
    /// of half of it.
    /// </summary>
    private float _SpriteHeight;
    private float _SpriteHalfHeight;

    private Coroutine _FlashGrayConroutine;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;
    public TileMoveEnd OnTileMoveEnd;

    /// <summary>
    /// Dark tint that the shape image fades towards during a win flash.
    /// </summary>
    Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// White with zero alpha; the expected-win overlay fades from this to opaque white.
    /// </summary>
    Color OriHighlightColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    private int _type = -1;
    private Transform tf = null;

    public Sprite []sprites;
    private Image shapeImage = null;
    
    public ImageAnimator []ItemEffects = null;
    public Image HighLight = null;
    public Image ExpectWinHighlight = null;
    public AnimationCurve GrayFlashCurve = null;

    /// <summary>
    /// Captured in Awake from the HighLight image, so the win flash fades from its authored colour.
    /// </summary>
    Color OriWinHighlightColor;

    void Awake()
    {
        tf = transform;
        // Requires a child named Shape that carries an Image. Find returns null when no such child
        // exists, and the GetComponent call then throws.
        shapeImage = tf.Find("Shape").GetComponent<Image>();

        _SpriteHeight = shapeImage.GetComponent<RectTransform>().sizeDelta.y;
        _SpriteHalfHeight = _SpriteHeight / 2.0f;

        OriWinHighlightColor = HighLight.color;
    }

	// Update is called once per frame
	void Update () 
	{
	}

    public void SetTileType(int type)
    {
        this._type = type;

        // The type indexes the sprites array directly, so it must lie between 0 and sprites.Length
        // - 1.
        shapeImage.sprite = sprites[type];

        var width = shapeImage.sprite.rect.width;
    }

    public float GetShapeHeight()
    {
        return shapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return shapeImage.sprite.bounds.size.x;
    }

    public int GetTileType()
    {
        return _type;
    }

    public void ShowChoice(float t, int loopLimit)
    {
        // Blank cells never flash.
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }
     
        HighLight.gameObject.SetActive(true);

        // Any running flash is stopped first, so a repeat call restarts both effects instead of
        // running two coroutines on the same image.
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
        // Restores full colour, because the gray flash may have been stopped in the middle of a
        // fade.
        shapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    public void ShowExpectWinEffect()
    {
        // Starts at most once; calls made while the effect runs do nothing.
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

    #region Flash Tile

    /// <summary>
    /// Not an iterator itself: it returns the enumerator of LoopFlashImage, which runs only once it
    /// is started as a coroutine.
    /// </summary>
    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color oriColor = Color.white;
        Color targetColor = _FlashGrayColor;

        return LoopFlashImage(shapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color oriColor = OriWinHighlightColor;
        // Fades from the authored colour to the same colour with zero alpha, and hides the
        // highlight after loopLimit loops.
        Color targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0.0f);

        return LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1.0f);

        // A loopLimit of 0 never ends by itself; the effect runs until StopExpectWinEffect stops
        // it.
        return LoopFlashImage(ExpectWinHighlight, oriColor, targetColor, 0, 1.0f, GrayFlashCurve);
    }

    /// <summary>
    /// Each frame adds Time.deltaTime and sets the colour from the curve at the elapsed fraction of
    /// oneLoopTime. When a loop's time is used up, the colour snaps back to the source and the loop
    /// count rises. For example, oneLoopTime 0.5 with loopLimit 3 ends after about 1.5 seconds.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0.0f;

        // bInverse swaps the direction, fading from targetColor back to oriColor.
        var srcColor = bInverse ? targetColor : oriColor;
        var dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                float passPercent = animCurve.Evaluate(curFlashPassTime / oneLoopTime);

                image.color = Color.Lerp(srcColor, dstColor, passPercent);
            }
            else
            {
                curFlashPassTime = 0.0f;
                image.color = srcColor;
                loopCount++;
            }

            // Checked after the frame's colour update, so the last frame shows srcColor before the
            // image is hidden or left as it is.
            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                if (bDisableWhenEnd == true)
                {
                    image.gameObject.SetActive(false);
                }

                break;
            }

            yield return null;
        }

        yield return null;
    }

    #endregion


    #region Tween
    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        // Slots lie half a sprite apart going down. With a sprite height of 100, seq 2 with the
        // half offset gives 2*50 + 50 = 150, so y = -150.
        float fIndexPosY = (seq * _SpriteHalfHeight) + (bIsHalfOffset ? _SpriteHalfHeight : 0);
        transform.localPosition = Vector3.down * fIndexPosY;
    }

    public void MoveToTop(float offsetTileFactor)
    {
        float fIndexPosY = _SpriteHalfHeight + (offsetTileFactor * _SpriteHalfHeight);
        // Places the tile above the origin. With a sprite height of 100, a factor of 0.5 gives 50
        // + 25 = 75, so y = 75.
        transform.localPosition = (-Vector3.down) * fIndexPosY;
    }

    public void TweenMoveTo(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null)
    {
        // The factor shifts the target by half-sprite steps. The wheel passes -1, so for a height
        // of 100 seq 0 ends at y = 50 and seq 3 at y = -100.
        float fIndexPosY = seq * _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        TweenMove(transform, transform.localPosition, Vector3.down * fIndexPosY, easeType, fTime, callBack);
    }

    void OnTweenMoveEnd()
    {
        Debug.Log("Stop");
        slotMachine.OnLineStopped(LineIdx);
    }

    void TweenMove(Transform tr ,Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null)
    {
        // Snaps to the start first; callers pass the current local position, so the tile does not
        // jump.
        tr.localPosition = pos1;

        if (callBack == null)
        {
            tr.DOLocalMove(pos2, fTime, false).SetEase(easeType);
        }
        else
        {
            tr.DOLocalMove(pos2, fTime, false).SetEase(easeType).OnComplete(callBack);
        }
    }

    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }
    #endregion Tween



    void InitWinLinePos()
    {
        // Spreads MaxWinLinePerTile lines of WinLineWidth evenly over the height. For example,
        // height 100, line width 10 and 4 lines give (100 - 40) / 3 = 20 between lines.
        lineSeperator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight)
    {
        // true picks the left edge and false the right edge.
        float xLocalOffset = leftOrRight ? -_halfWidth : _halfWidth;
        float xPosWorld = transform.position.x + xLocalOffset;

        // Slot centres run down from the top edge. With height 100, line width 10 and a gap of 20,
        // index 1 sits at 50 - 15 - 20 = 15 above the centre. The offset is added to world z, and
        // world y is kept.
        float yLocalOffset = _halfHeight - GameDefines.WinLineWidth * (WinLineIndex + 0.5f) - (WinLineIndex) * lineSeperator;
        float yPosWorld = transform.position.z + yLocalOffset;
        Vector3 pos0 = new Vector3(xPosWorld, transform.position.y, yPosWorld);

        return pos0;
    }

    Vector3 GetWinLinePosAt(int index, bool leftOrRight)
    {
        float xLocalOffset = leftOrRight ? -_width / 2 : _width / 2;
        float xPosWorld = transform.position.x + xLocalOffset;

        float yLocalOffset = _height / 2 - GameDefines.WinLineWidth * (index + 0.5f) - (index) * lineSeperator;
        float yPosWorld = transform.position.y + yLocalOffset;
        Vector3 pos0 = new Vector3(xPosWorld, yPosWorld, transform.position.z);

        return pos0;
    }

    public void MoveToNextAvailableIndex()
    {
        // Wraps around: with 4 slots, index 3 goes back to 0, so a fifth line reuses the first
        // slot.
        WinLineIndex = (WinLineIndex + 1) % (GameDefines.MaxWinLinePerTile);
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        float xLocalOffset = leftOrRight ? -_halfWidth : _halfWidth;
        float xPosWorld = transform.position.x + xLocalOffset;

        // Sits at the tile's centre height, on the edge chosen by leftOrRight.
        return new Vector3(xPosWorld, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset()
    {
        // Only the win-line slot goes back to 0; the sprite, position and running effects stay as
        // they are.
        WinLineIndex = 0;
    }
}
