/*
 * A single reel tile for the quick-hit slot. It flashes when chosen as a win, pulses an expect-win
 * glow and toggles a quick-hit effect. Each flash runs as a coroutine kept in its own field:
 * starting one stops the earlier run of the same effect, and stopping clears the field. All three
 * flashes share LoopFlashImage, which moves an Image's colour along GrayFlashCurve once per loop.
 * The wheel positions tiles through MoveToTop and TweenMoveTo, one tile height apart in local
 * space.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class SlotTile_QuickHit : SlotTileBase
{

    Coroutine _FlashGrayConroutine;
    Coroutine _WinHighlightCoroutine;
    Coroutine _ExpectWinHighlightCoroutine;
    /// <summary>
    /// Dark grey the shape colour is blended toward during a choice flash.
    /// </summary>
    Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Fully transparent white; the expect-win glow fades from this to opaque white.
    /// </summary>
    Color OriHighlightColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    public ImageAnimator QuickHitEffect;
    public AnimationCurve GrayFlashCurve;
    private Color OriWinHighlightColor;

    protected override void Awake()
    {
        base.Awake();
        // Captured once so every win flash starts from the editor-set colour, even if an earlier
        // flash was stopped mid-fade.
        OriWinHighlightColor = HighLight.color;
    }

    /// <summary>
    /// Draws the tile outline as debug lines every frame; nothing here changes the tile.
    /// </summary>
    void Update()
    {
        //for draw border
        Vector3 fromPoint1 = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 toPoint1 = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 fromPoint2 = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 toPoint2 = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

        Debug.DrawLine(fromPoint1, toPoint1, Color.red);
        Debug.DrawLine(toPoint1, toPoint2, Color.red);
        Debug.DrawLine(fromPoint2, toPoint2, Color.red);
        Debug.DrawLine(fromPoint1, fromPoint2, Color.red);
    }

    /// <summary>
    /// Get cell height in world unit
    /// </summary>
    /// <returns></returns>
    public float GetShapeHeight()
    {
        // Height is read from the sprite bounds' y size.
        return ShapeImage.sprite.bounds.size.y;
    }

    /// <summary>
    /// Get cell width in world unit
    /// </summary>
    /// <returns></returns>
    public float GetShapeWidth()
    {
        // The size comes from the sprite asset, so it ignores any scale on the tile's transform.
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowQuickHitEffect(bool bShow)
    {
        QuickHitEffect.gameObject.SetActive(bShow);
    }

    /// <summary>
    /// Show Choice flash same as slot machine bonus
    /// </summary>
    /// <param name="t"></param>
    /// <param name="loopLimit"></param>
    public void ShowChoice(float t, int loopLimit)
    {
        // Tiles showing the current blank item are never flashed.
        if (_type == Globals.Instance.GetCurBlankItemId())
            return;
        HighLight.gameObject.SetActive(true);
        // Stopping the earlier run first keeps two coroutines from writing the same image colour.
        if (_WinHighlightCoroutine != null)
        {
            StopCoroutine(_WinHighlightCoroutine);
        }
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));
        if (_FlashGrayConroutine != null)
        {
            StopCoroutine(_FlashGrayConroutine);

        }
        // Both flashes use the same period and loop count, so they end together; only the
        // highlight hides itself at the end.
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
        // Restores full colour in case the gray flash was stopped partway.
        ShapeImage.color = Color.white;
        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    public void ShowExpectWinEffect()
    {
        // Calling again while the glow runs does nothing, so the glow is not restarted.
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
        Color oriColor = Color.white;
        Color targetColor = _FlashGrayColor;
        return LoopFlashImage(ShapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color oriColor = OriWinHighlightColor;
        Color targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0f);
        return LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1f);
        // A loop limit of 0 makes the glow repeat until StopExpectWinEffect stops it; each fade-in
        // lasts one second, then snaps back to transparent.
        return LoopFlashImage(ExpectWinHighlight, oriColor, targetColor, 0, 1f, GrayFlashCurve);
    }

    /// <summary>
    /// Loop Flash Image from ori color to target color
    /// </summary>
    /// <param name="image"></param>
    /// <param name="oriColor"></param>
    /// <param name="targetColor"></param>
    /// <param name="loopLimit"></param>
    /// <param name="oneLoopTime"></param>
    /// <param name="animCurve"></param>
    /// <param name="bDisableWhenEnd"></param>
    /// <returns></returns>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit,
        float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        // Each frame adds the frame time. Within a loop, the colour follows the curve from source
        // to destination. When the loop time is reached, the image snaps back to the source and
        // the count grows. With oneLoopTime 0.5 and loopLimit 2, the routine ends after about 1
        // second, left at the source colour. bInverse swaps which end is the source.
        float curFlashPassTime = 0f;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;

        while (true)
        {
          
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime)
            {
                float curveEvaluateValu = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, curveEvaluateValu);
            }
            else
            {
                curFlashPassTime = 0f;
                image.color = srcColor;
                ++loopCount;
            }

            // A loopLimit of 0 or less never ends here, so such a flash runs until its coroutine
            // is stopped.
            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                if (bDisableWhenEnd)
                {
                    image.gameObject.SetActive(false);
                }

                break;
            }

            //WaitForEndOfFrame wait a frame is not correct so use yield return null instead
            yield return null;
        }
        yield return null;
    }

   
    IEnumerator DelayAction(float dTime, Action callback)
    {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight)
    {
        // true picks the left edge: a tile at x 3 with half width 1 gives x 2.
        float offset = leftOrRight ? -_halfWidth : _halfWidth;
        return new Vector3(transform.position.x + offset, transform.position.y, transform.position.z);
    }
    #region Override Methods From SlotTileBase

    public override void MoveToTop()
    {
        // With tile height 2 the tile lands at y 3, exactly one slot above the seq 0 position used
        // by TweenMoveTo.
        transform.localPosition = Vector3.up * (_height + _halfHeight);
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        // Slot seq is centred at y = halfHeight - seq * height: with height 2, seq 0 goes to y 1
        // and seq 2 to y -3.
        float offset = seq * _height - _halfHeight;
        TweenMove(transform, transform.localPosition, Vector3.down * offset, easeType, fTime, isLastTileMove);
    }

    #endregion
}
