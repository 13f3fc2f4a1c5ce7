/*
 * Drives one reel tile: it places and tweens the tile along the reel column in half-height steps.
 * It also runs the flashing effects that mark the tile as part of a choice or an expected win.
 * Each effect runs in its own coroutine whose handle is kept, so a restart or Stop call can end
 * the old one first. The win highlight fades out and hides itself, while the expect-win glow loops
 * until StopExpectWinEffect is called.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SlotTile_TopDollar : SlotTileBase
{
    /// <summary>
    /// Dark gray that the shape dips toward during a choice flash.
    /// </summary>
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Fully transparent white; the expect-win glow fades from here to opaque.
    /// </summary>
    private Color OriHighlightColor = new Color(1, 1, 1, 0);
    private Coroutine _FlashGrayConroutine;
    private Color OriWinHighlightColor;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;
    public Image HighLight;
    public Image ExpectWinHighlight;
    public AnimationCurve GrayFlashCurve;

    protected override void Awake()
    {
        base.Awake();
        // Read after base.Awake and before any flash, so it holds the highlight's scene color that
        // each win flash fades from.
        OriWinHighlightColor = HighLight.color;
    }

    void Start()
    {

    }

    /// <summary>
    /// Draws the tile's outline in the Scene view each frame, from corners at plus and minus half
    /// width and height transformed to world space.
    /// </summary>
    void Update()
    {
        Vector3 vertex1 = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0f));
        Vector3 vertex2 = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0f));
        Vector3 vertex3 = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0f));
        Vector3 vertex4 = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0f));

        Debug.DrawLine(vertex1, vertex2, Color.red);
        Debug.DrawLine(vertex2, vertex4, Color.red);
        Debug.DrawLine(vertex3, vertex4, Color.red);
        Debug.DrawLine(vertex1, vertex3, Color.red);
    }

    public float GetShapeHeight()
    {
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

    /// <summary>
    /// Skips tiles whose type is the current blank item. Any running flash is stopped before a new
    /// one starts, so repeated calls never stack two coroutines on one image.
    /// </summary>
    public void ShowChoice(float t, int loopLimit)
    {
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }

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
        // Puts the shape back to white, since a stopped gray flash can leave it mid-fade.
        ShapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }

    }

    public void ShowExpectWinEffect()
    {
        // A null handle means no glow is running, so a second call while the glow is active does
        // nothing.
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

    IEnumerator GrayFlashTile(float time, int loopLimit)
    {
        Color targetColor = Color.white;
        Color curColor = _FlashGrayColor;
        return LoopFlashImage(ShapeImage, targetColor, curColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color oriColor = OriWinHighlightColor;
        Color curColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);
        // Fades from the scene color to the same color at zero alpha, and hides HighLight after
        // the last loop.
        return LoopFlashImage(HighLight, oriColor, curColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color oriColor = OriHighlightColor;
        Color curColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1);
        // A loop limit of 0 keeps this running until StopExpectWinEffect. Each one-second cycle
        // follows GrayFlashCurve from transparent to opaque.
        return LoopFlashImage(ExpectWinHighlight, oriColor, curColor, 0, 1, GrayFlashCurve);
    }

    /// <summary>
    /// Same loop as the bonus window's flash: lerp over oneLoopTime, snap back to the start color,
    /// count a loop. With oneLoopTime 0.5 and loopLimit 2 it ends after about 1s, and a limit of 0
    /// or below loops until stopped.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        var curFlashPassTime = 0f;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;
        while (true)
        {
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime)
            {
                var factor = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, factor);
            }
            else
            {
                curFlashPassTime = 0;
                image.color = srcColor;
                loopCount++;
            }

            if (loopLimit > 0 && loopCount >= loopLimit)
            {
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

    public override void MoveTo(int index)
    {
        // A tile at index sits (index-1) half-heights below the origin: with _halfHeight 50, index
        // 3 gives xPos 100 and localPosition (0,-100,0).
        float xPos = index * _halfHeight - _halfHeight;
        tf.localPosition = Vector3.down * xPos;
    }

    public override void MoveToTop()
    {
        // Places the tile one full height above the origin.
        transform.localPosition = Vector3.up * _height;
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        float xPos = seq * _halfHeight - _halfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * xPos, easeType, fTime, isLastTileMove);
    }

    public void TweenMoveToWithOffset(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null)
    {
        // offsetTileFactor shifts the target by a fraction of a half-height. With seq 2, offset
        // 0.5 and _halfHeight 50 the result is 125, so the tile moves to y -125.
        float xPos = seq * _halfHeight + offsetTileFactor * _halfHeight;
        TweenMoveWithCallback(tf, tf.localPosition, Vector3.down * xPos, easeType, fTime, callBack);
    }

    private void TweenMoveWithCallback(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null)
    {
        // Snaps to pos1 first so the tween always starts from a known point.
        tr.localPosition = pos1;
        if (callBack == null)
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        }
        else
        {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(callBack);
        }
    }
    /// <summary>
    /// Waits dTime seconds of scaled time, then runs callback.
    /// </summary>
    private IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new UnityEngine.WaitForSeconds(dTime);
        callback();
    }
}
