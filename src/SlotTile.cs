/*
 * Drives a single symbol cell on a reel: it shows a sprite picked by type index, places itself
 * vertically in steps of half the sprite height, either at once or through a DOTween move, and
 * runs coroutine color flashes for win and expected-win highlights. Awake must run before anything
 * else, because it finds the "Shape" child image and caches the half height that every move uses.
 * The Width and Height setters cache half sizes and recompute the win-line spacing read by the
 * win-line position getters. When the last tile of a reel finishes its tween, it reports LineIdx
 * to slotMachine.OnLineStopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotTile : MonoBehaviour
{
    public delegate void TileMoveEnd();
    // Thor's stack symbols; their ids climb by one from the top of a stack (Thor.CheckNudeOfWheel).
    public enum TileType_Thor
    {
        TT_NULL,
        TT_THOR,
        TT_TRUMPET
    }
    public SlotMachine slotMachine;
    /// <summary>
    /// Reel index passed to slotMachine.OnLineStopped when this tile's final tween completes.
    /// </summary>
    public int LineIdx;
    /// <summary>
    /// Row slot given by SlotWheel on each roll step; the wheel finds tiles by this value, not by
    /// array position.
    /// </summary>
    public int idx;

    private float _height = 1;
    private float _width = 1;

    private float _halfHeight;
    private float _halfWidth;
    /// <summary>
    /// Gap between win-line bands, set by InitWinLinePos whenever Width or Height changes.
    /// </summary>
    private float lineSeperator;

    /// <summary>
    /// Which of the GameDefines.MaxWinLinePerTile bands the next win line uses; it wraps in
    /// MoveToNextAvailableIndex.
    /// </summary>
    private int _winLineIndex;

    private float _SpriteHeight;
    /// <summary>
    /// Half the sprite height: the unit for every vertical move below.
    /// </summary>
    private float _SpriteHalfHeight;

    public float Width
    {
        get { return _width; }
        set
        {
            _width = value;
            _halfWidth = _width / (float)2;
            InitWinLinePos();
        }
    }

    public float Height
    {
        get { return _height; }
        set
        {
            _height = value;
            _halfHeight = _height / (float)2;
            InitWinLinePos();
        }
    }

    /// <summary>
    /// Reads the Image's RectTransform rect in UI units, while GetShapeWidth reads the sprite's own
    /// bounds.
    /// </summary>
    public float ShapeWidth
    {
        get { return shapeImage.GetComponent<RectTransform>().rect.width; }
    }

    public float ShapeHeight
    {
        get { return shapeImage.GetComponent<RectTransform>().rect.height; }
    }

    public int WinLineIndex
    {
        get { return _winLineIndex; }
        set { _winLineIndex = value; }
    }

    private Coroutine _FlashGrayConroutine;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// White at zero alpha, so the expected-win glow fades up from invisible to opaque.
    /// </summary>
    private Color OriHighlightColor = new Color(1, 1, 1, 0);
    /// <summary>
    /// Captured in Awake so the win flash starts from the color the HighLight image had when the
    /// tile woke.
    /// </summary>
    private Color OriWinHighlightColor;

    public TileMoveEnd OnTileMoveEnd;

    private int _type;
    private Transform tf;

    public Sprite[] sprites;
    public Image shapeImage;
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;

    public AnimationCurve GrayFlashCurve;
    public SlotWheel lineScript;

    public bool isMove;
    /// <summary>
    /// tf.Find returns null when there is no child named "Shape", and the GetComponent call would
    /// then throw; HighLight must already be assigned, since its color is read here.
    /// </summary>
    void Awake()
    {
        tf = transform;

        shapeImage = tf.Find("Shape").GetComponent<Image>();

        _SpriteHeight = shapeImage.GetComponent<RectTransform>().sizeDelta.y;
        _SpriteHalfHeight = _SpriteHeight * 0.5f;

        OriWinHighlightColor = HighLight.color;
    }
    /// <summary>
    /// Draws the tile's Width by Height outline in world space as red debug lines every frame.
    /// </summary>
    private void Update()
    {
        Vector3 topLeft = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 topRight = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 botLeft = transform.TransformPoint(new Vector3(-_halfWidth , -_halfHeight, 0));
        Vector3 botRight = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

        Debug.DrawLine(topLeft, topRight, Color.red);
        Debug.DrawLine(topRight, botRight, Color.red);
        Debug.DrawLine(botLeft, botRight, Color.red);
        Debug.DrawLine(topLeft, botLeft, Color.red);
    }
    /// <summary>
    /// The type is used directly as an index into sprites, so a value outside the array throws.
    /// </summary>
    public void SetTileType(int type)
    {
        _type = type;
        shapeImage.sprite = sprites[type];

        float spriteSizeX = shapeImage.sprite.rect.width;
    }

    public float GetShapeHeight() {
        return shapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth() {
        return shapeImage.sprite.bounds.size.x;
    }

    public int GetTileType()
    {
        return _type;
    }

    /// <summary>
    /// Blank tiles are never highlighted. Each running coroutine is stopped before a new one
    /// starts, so repeated calls never leave two loops writing the same color.
    /// </summary>
    public void ShowChoice(float t, int loopLimit)
    {
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }
        HighLight.gameObject.SetActive(true);

        if (_WinHighlightCoroutine != null) StopCoroutine(_WinHighlightCoroutine);
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        if (_FlashGrayConroutine != null) StopCoroutine(_FlashGrayConroutine);
        _FlashGrayConroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    /// <summary>
    /// Resets the shape to white, because the gray flash may have stopped partway through a fade.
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
        if (HighLight) HighLight.gameObject.SetActive(false);
    }

    /// <summary>
    /// The null check keeps repeated calls from restarting the glow; with loopLimit 0 it runs until
    /// StopExpectWinEffect.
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

        if (ExpectWinHighlight) ExpectWinHighlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns LoopFlashImage's enumerator instead of yielding, so the StartCoroutine in ShowChoice
    /// drives that loop directly.
    /// </summary>
    private IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color oriColor = Color.white;
        Color targetColor = _FlashGrayColor;

        var ret = LoopFlashImage(shapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);
        return ret;
    }

    private IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color oriColor = OriWinHighlightColor;
        // Same color at alpha 0, so the highlight fades out on each loop; with bDisableWhenEnd
        // set, HighLight is hidden after loopLimit loops.
        Color targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        var ret = LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
        return ret;
    }

    private IEnumerator ExpectWinHighlightFlashTile()
    {
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1);

        var ret = LoopFlashImage(ExpectWinHighlight, oriColor, targetColor, 0, 1f, GrayFlashCurve);
        return ret;
    }

    /// <summary>
    /// Lerps from srcColor to dstColor along animCurve, then snaps back to srcColor and counts one
    /// loop. With oneLoopTime 0.5 and frames of 0.2s: at 0.2 and 0.4 it evaluates the curve at 0.4
    /// and 0.8, and at 0.6 it resets to 0 and counts 1, dropping the extra 0.1s. A loopLimit of 0
    /// or less loops until the coroutine is stopped; bInverse swaps the direction.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false,
       bool bInverse = false)
    {
        float curFlashPassTime = 0f;
        var srcColor = bInverse ? targetColor : oriColor;
        var dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                var t = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, t);
            }
            else
            {
                curFlashPassTime = 0f;
                image.color = srcColor;
                loopCount++;
            }

            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                // 關閉遊戲Obj
                if (bDisableWhenEnd)
                {
                    image.gameObject.SetActive(false);
                }
                break;
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// With a half height of 50, seq 2 gives an offset of 100, or 150 with bIsHalfOffset, so the
    /// tile sits at local y -100 or -150.
    /// </summary>
    public void MoveTo(int seq, bool bIsHalfOffset)
    {
        float posOffset = seq * _SpriteHalfHeight + (bIsHalfOffset ? _SpriteHalfHeight : 0);
        tf.localPosition = Vector3.down * posOffset;
    }

    /// <summary>
    /// -Vector3.down points up: with a half height of 50, a factor of 0.5 puts the tile at local y
    /// +75 and a factor of 1 at +100.
    /// </summary>
    public void MoveToTop(float offsetTileFactor)
    {
        float posOffset = _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        tf.localPosition = -Vector3.down * posOffset;
    }

    /// <summary>
    /// With offsetTileFactor -1, as SlotWheel passes, seq i lands at local y -(i-1)·half; with a
    /// half height of 50, seq 0 goes to +50, seq 1 to 0 and seq 2 to -50.
    /// </summary>
    public void TweenMoveTo(int seq, Ease easeType, float fTime, float offsetTileFactor, bool isLastTileMove = false)
    {
        float posOffset = seq * _SpriteHalfHeight + offsetTileFactor * _SpriteHalfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * posOffset, easeType, fTime, isLastTileMove);
    }

    void OnTweenMoveEnd() {
        Debug.Log("Stop");
        slotMachine.OnLineStopped(LineIdx);

    }

    /// <summary>
    /// Snaps to pos1 before tweening. Only the isLastTileMove tween gets the OnComplete handler, so
    /// a reel's stop is reported by one tile.
    /// </summary>
    private void TweenMove(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, bool isLastTileMove)
    {
        tr.localPosition = pos1;

        if (!isLastTileMove)
        {
            tr.DOLocalMove(pos2, fTime, false)
            .SetEase(easeType);
        }
        else
            tr.DOLocalMove(pos2, fTime, false)
            .SetEase(easeType)
            .OnComplete(OnTweenMoveEnd);

    }   

    /// <summary>
    /// WaitForSeconds uses scaled time, so the callback waits longer when Time.timeScale is below
    /// 1.
    /// </summary>
    IEnumerator DelayAction(float dTime, Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    /// <summary>
    /// Spreads the bands evenly over the height. For example, Height 100, WinLineWidth 10 and 3
    /// bands give (100-30)/2 = 35.
    /// </summary>
    private void InitWinLinePos()
    {
        lineSeperator = (_height - GameDefines.WinLineWidth * GameDefines.MaxWinLinePerTile) / (GameDefines.MaxWinLinePerTile - 1);
    }

    /// <summary>
    /// True means the left edge. For the band center it steps down from the top edge along world z.
    /// With height 100, line width 10 and a gap of 35, index 0 gives +45, index 1 gives 0 and index
    /// 2 gives -45.
    /// </summary>
    public Vector3 GetCurAvailableWinLinePos(bool leftOrRight) {
        float widthOffset = leftOrRight ? -_halfWidth : _halfWidth;

        float xPos = transform.position.x + widthOffset;
        float zPos = transform.position.z + _halfHeight - GameDefines.WinLineWidth *  (WinLineIndex + 0.5f) - WinLineIndex * lineSeperator;

        return new Vector3(xPos, transform.position.y, zPos);
    }

    /// <summary>
    /// Same band formula as above, but applied along world y, and it takes the index as an
    /// argument.
    /// </summary>
    private Vector3 GetWinLinePosAt(int index, bool leftOrRight) {
        float widthOffset = leftOrRight ? -_width / 2.0f : _width / 2.0f;

        float xPos = transform.position.x + widthOffset;
        float yPos = transform.position.y + _height / 2.0f - GameDefines.WinLineWidth *  (index + 0.5f) - index * lineSeperator;

        return new Vector3(xPos, yPos, transform.position.z);
    }

    /// <summary>
    /// With 3 bands the index runs 0, 1, 2, 0, …
    /// </summary>
    public void MoveToNextAvailableIndex() {
        WinLineIndex = (WinLineIndex + 1) % GameDefines.MaxWinLinePerTile;
    }

    /// <summary>
    /// Edge midpoint with no band offset.
    /// </summary>
    public Vector3 GetMiddleWinLinePos(bool leftOrRight) {
        float widthOffset = leftOrRight ? -_halfWidth : _halfWidth;

        return new Vector3(transform.position.x + widthOffset, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour method named Reset in the editor when the component is
    /// added or reset.
    /// </summary>
    public void Reset() {
        WinLineIndex = 0;
    }
}
