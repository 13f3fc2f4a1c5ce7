/*
 * Runs one reel tile that can flash to mark a chosen cell. ShowChoice starts two coroutines on the
 * shared LoopFlashImage routine, one dimming the shape image toward dark gray and one fading the
 * highlight overlay's alpha, both on the same curve and timing. StopShowChoice stops them,
 * restores white and hides the highlight. The tile also toggles two effect animators, reports its
 * sprite size and edge points, and places itself vertically in its wheel through MoveToTop and
 * TweenMoveTo.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotTile_QuickHit2 : SlotTileBase
{
    [HideInInspector]
    public Image HighLight;
    public ImageAnimator QuickHitEffect;
    public AnimationCurve GrayFlashCurve;
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    private Coroutine _FlashGrayConroutine;
    private Coroutine _WinHighlightCoroutine;
    private Color OriWinHighlightColor;
    public ImageAnimator FreespinEffect;


    protected override void Awake()
    {
        base.Awake();
        // Cache the inspector tint so the highlight flash can fade its alpha to zero and come back
        // to this exact color.
        OriWinHighlightColor = HighLight.color;
    }


    void Update()
    {
        // Corners of the tile rectangle from its half extents, converted to world space, so the
        // outline shows in the editor's Scene view each frame.
        Vector3 leftTop = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0f));
        Vector3 rightTop = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 leftBot = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 rightBot = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));
        Debug.DrawLine(leftTop, rightTop, Color.red);
        Debug.DrawLine(rightTop, rightBot, Color.red);
        Debug.DrawLine(leftBot, rightBot, Color.red);
        Debug.DrawLine(leftTop, leftBot, Color.red);
    }

    public float GetShapeHeight() {
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth() {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowQuickHitEffect(bool bShow) {

        QuickHitEffect.gameObject.SetActive(bShow);
    }

    public void ShowFreespinEffect(bool bShow) {
        FreespinEffect.gameObject.SetActive(bShow);
    }

    public void ShowChoice(float t, int loopLimit) {

        // Tiles holding the current blank symbol never flash.
        if (_type == Globals.Instance.GetCurBlankItemId())
            return;

        HighLight.gameObject.SetActive(true);

        // Stop any running flash first, so a repeated call does not leave two coroutines writing
        // the same image color.
        if (_FlashGrayConroutine != null)
            StopCoroutine(_FlashGrayConroutine);
        if (_WinHighlightCoroutine != null)
            StopCoroutine(_WinHighlightCoroutine);
        // Both are started in the same frame with the same time and loop limit, so the highlight
        // fade and the gray dim stay in step.
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));
        _FlashGrayConroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
    }

    public void StopShowChoice() {

        if (_WinHighlightCoroutine != null) {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }

        if (_FlashGrayConroutine != null) {
            StopCoroutine(_FlashGrayConroutine);
            _FlashGrayConroutine = null;
        }

        // A stopped coroutine leaves the shape at whatever mid-lerp color it had, so full white is
        // restored here.
        ShapeImage.color = Color.white;

        if (HighLight)
            HighLight.gameObject.SetActive(false);
    }

    IEnumerator GrayFlashTile(float time, int loopLimit) {
        // 단위 시간당 곡선으로 갔다갔다 Color Lerp 
        Color oriColor = Color.white;
        Color flashColor = _FlashGrayColor;

        // Example: a curve value of 0.5 lerps white toward (0.2, 0.2, 0.2) to give (0.6, 0.6,
        // 0.6).
        return LoopFlashImage(ShapeImage, oriColor, flashColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit) {
        // 단위 시간당 곡선으로 갔다갔다 Color Lerp 
        Color oriColor = OriWinHighlightColor;
        // Same RGB with alpha 0, so the highlight fades out and back in without changing hue.
        Color targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);

        // With a positive loop limit, the highlight hides itself after the last loop.
        return LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
    }

    /// <summary>
    /// Each frame adds deltaTime and evaluates the curve at the elapsed fraction of one loop; with
    /// oneLoopTime 0.5 and 0.25 s elapsed, the curve is read at 0.5. Color.Lerp clamps that value
    /// to 0..1. A loopLimit of zero or less loops until the coroutine is stopped.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false) {
        float curFlashPassTime = 0f;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;
        int loopCount = 0;

        while (true) {
            curFlashPassTime += Time.deltaTime;

            if (curFlashPassTime < oneLoopTime) {
                float t = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, t);
            } else {
                // The leftover time is dropped rather than carried over, and this frame snaps back
                // to the source color.
                curFlashPassTime = 0;
                image.color = srcColor;
                ++loopCount;
            }

            if (loopLimit > 0 && loopCount >= loopLimit) {
                if (bDisableWhenEnd)
                    image.gameObject.SetActive(false);
                break;
            }

            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Waits in scaled game time before invoking the callback.
    /// </summary>
    IEnumerator DelayAction(float dTime, Action callback) {
        yield return new WaitForSeconds(dTime);
        callback();
    }

    public Vector3 GetMiddleWinLinePos(bool leftOrRight) {
        // Passing true gives the left edge. The half width is added straight to the world x, with
        // no rotation or scale applied.
        float posx = leftOrRight ? -_halfWidth : _halfWidth;
        return new Vector3(transform.position.x + posx, transform.position.y, transform.position.z);
    }

    public override void MoveToTop() {
        // UI 리스트에서 위로 올린다
        transform.localPosition = Vector3.up * (_height + _halfHeight);
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false) {
        // 보여지는 시퀀스는 0번 부터..
        // MaskArea 기준으로 y축만 이동한다
        float amount = seq * _height - _halfHeight;

        // The target also has x and z of zero. Sequence 1 goes to y -50, and sequence 2 to -150.
        TweenMove(transform, transform.localPosition, Vector3.down * amount, easeType, fTime, isLastTileMove);
    }
}
