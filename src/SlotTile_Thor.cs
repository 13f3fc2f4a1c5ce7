/*
 * Drives one reel tile of a slot machine: it places the tile in a column, animates it with
 * DOTween, and flashes its images with coroutines. ShowChoice runs two looping flashes on the
 * tile: its symbol image pulses toward gray and its highlight image fades out. StopShowChoice
 * cancels both and restores the colours. A separate looping fade-in shows the expected-win
 * highlight until StopExpectWinEffect is called. Slot positions come from _halfHeight: each index
 * is one half-height lower than the one before, and the wheel class drives them.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SlotTile_Thor : SlotTileBase
{
    private Coroutine _FlashGrayConroutine;
    /// <summary>
    /// Target colour of the symbol's gray pulse, reached at the peak of GrayFlashCurve.
    /// </summary>
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// The expected-win flash starts from this fully transparent white and fades up to opaque
    /// white.
    /// </summary>
    private Color OriHighlightColor = new Color(1, 1, 1, 0.0f);
    /// <summary>
    /// Captured in Awake from HighLight's editor colour, so that every win flash starts from it and
    /// fades only its alpha.
    /// </summary>
    private Color OriWinHighlightColor;
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    public AnimationCurve GrayFlashCurve;

    protected override void Awake()
    {
        base.Awake();

        // Must run before any ShowChoice, because WinHighlightFlashTile reads this value to build
        // both ends of its fade.
        OriWinHighlightColor = HighLight.color;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Converts the tile's four local corners, from plus or minus _halfWidth and _halfHeight,
        // into world space each frame.
        Vector3 leftTopPos = transform.TransformPoint(
            new Vector3(-_halfWidth, _halfHeight, 0)
        );
        Vector3 rightTopPos = transform.TransformPoint(
            new Vector3(_halfWidth, _halfHeight, 0)
        );
        Vector3 leftBottomPos = transform.TransformPoint(
            new Vector3(-_halfWidth, -_halfHeight, 0)
        );
        Vector3 rightBottomPos = transform.TransformPoint(
            new Vector3(_halfWidth, -_halfHeight, 0)
        );

        // Outlines the tile's bounds in red in the Scene view; Debug.DrawLine does not draw in the
        // Game view.
        Debug.DrawLine(leftTopPos, rightTopPos, Color.red);
        Debug.DrawLine(rightTopPos, rightBottomPos, Color.red);
        Debug.DrawLine(leftBottomPos, rightBottomPos, Color.red);
        Debug.DrawLine(leftTopPos, leftBottomPos, Color.red);
    }

    public float GetShapeHeight()
    {
        // Reads the sprite's own bounds in sprite units, not the Image's rect, so it ignores how
        // the UI scales the tile.
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowChoice(float t, int loopLimit)
    {
        // A tile that shows the current blank symbol never flashes.
        if (_type == Globals.Instance.GetCurBlankItemId())
        {
            return;
        }

        HighLight.gameObject.SetActive(true);
        // An older flash is stopped before a new one starts, so two coroutines never write the
        // same image colour at once.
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

        // Stopping can leave the symbol mid-pulse and gray, so it is reset to full white.
        ShapeImage.color = Color.white;

        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    public void ShowExpectWinEffect()
    {
        // Calling this while the effect already runs does nothing; it does not restart the fade.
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
        Color startColor = Color.white;
        Color endColor = _FlashGrayColor;
        // Returns the enumerator of LoopFlashImage directly, so StartCoroutine runs that loop
        // itself.
        return LoopFlashImage(ShapeImage, startColor, endColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color startColor = OriWinHighlightColor;
        Color endColor =
            new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0.0f);

        // Passes true so that HighLight hides itself once loopLimit loops have finished.
        return LoopFlashImage(HighLight, startColor, endColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color startColor = OriHighlightColor;
        Color endColor =
            new Color(startColor.r, startColor.g, startColor.b, 1.0f);

        // A loopLimit of 0 makes this loop run until StopExpectWinEffect stops it, with a
        // one-second cycle.
        return LoopFlashImage(ExpectWinHighlight, startColor, endColor, 0, 1, GrayFlashCurve);
    }

    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime,
        AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0.0f;
        // bInverse swaps the ends, so the colour goes from targetColor back to oriColor.
        Color srcColor = (bInverse ? targetColor : oriColor);
        Color dstColor = (bInverse ? oriColor : targetColor);

        int loopCount = 0;

        while (true)
        {
            // Time adds up across frames. Each cycle maps elapsed / oneLoopTime through the curve;
            // for example, 0.3 s into a 0.6 s cycle the curve is read at 0.5.
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime)
            {
                float evalFactor = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, evalFactor);
            }
            else
            {
                // At the end of a cycle the colour snaps back to the start colour and the timer
                // restarts; overshoot time is dropped.
                curFlashPassTime = 0.0f;
                image.color = srcColor;
                loopCount++;
            }

            // Only a positive loopLimit ends the loop; zero or a negative value loops until the
            // coroutine is stopped.
            if (loopLimit > 0)
            {
                if (loopCount >= loopLimit)
                {
                    if (bDisableWhenEnd)
                    {
                        image.gameObject.SetActive(false);
                    }
                    break;
                }
            }

            yield return null;
        }
        yield return null;
    }

    public override void MoveTo(int index)
    {
        // Slot y equals -(index - 1) * _halfHeight: index 0 gives +_halfHeight, 1 gives 0, and 2
        // gives -_halfHeight.
        float offset_y = index * _halfHeight - _halfHeight;
        tf.localPosition = Vector3.down * offset_y;
    }

    public override void MoveToTop()
    {
        // Parks the tile one full height above the centre, higher than slot 0, so it can tween
        // down into view.
        transform.localPosition = Vector3.up * _height;
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        float offset_y = seq * _halfHeight - _halfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * offset_y, easeType, fTime, isLastTileMove);
    }

    public void TweenMoveToWithOffset(int seq, Ease easeType, float fTime,
        float offsetTileFactor, TweenCallback callBack = null)
    {
        // With offsetTileFactor -1 this is the same as MoveTo(seq). With -3 it ends two
        // half-heights higher; for example, seq 1 ends at y = +2 * _halfHeight.
        float offset_y = seq * _halfHeight + offsetTileFactor * _halfHeight;
        TweenMoveWithCallback(tf, tf.localPosition, Vector3.down * offset_y, easeType, fTime, callBack);
    }

    void TweenMoveWithCallback(
        Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType,
        float fTime, TweenCallback callBack = null
    )
    {
        // The tile is placed at pos1 before the tween; callers pass the current position, so
        // nothing jumps.
        tr.localPosition = pos1;
        if (callBack == null)
        {
            tr.DOLocalMove(pos2, fTime)
                .SetEase(easeType);
        }
        else
        {
            // OnComplete is attached only when a callback is given, and it fires once after this
            // tile's tween ends.
            tr.DOLocalMove(pos2, fTime)
                .SetEase(easeType)
                .OnComplete(callBack);
        }
    }

    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        // Waits dTime seconds of scaled game time and then calls callback once.
        yield return new WaitForSeconds(dTime);
        callback();
        yield break;
    }
}
