/*
 * Drives one reel tile. It places the tile in row slots spaced one _halfHeight apart, tweens it
 * between them, and runs colour-flash coroutines on its images. The highlight and expect-win
 * methods each start or cancel a coroutine built on LoopFlashImage. That coroutine lerps an Image
 * colour along GrayFlashCurve for a set number of loops, or until stopped when the limit is zero.
 * Coroutine handles are kept in fields, so a restart stops the previous run and a stop can reset
 * colours. The wheel calls MoveTo, MoveToTop and the tween methods with logical row indices.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotTile_FiveXSliding : SlotTileBase {
    private Coroutine _FlashGrayConroutine;
    private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    /// <summary>
    /// Captured in Awake from the authored HighLight colour; the win flash fades from it down to
    /// zero alpha.
    /// </summary>
    private Color OriWinHighlightColor;
    /// <summary>
    /// Transparent white; the expect-win flash raises only its alpha, up to 1.
    /// </summary>
    private Color OriHighlightColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    private Coroutine _WinHighlightCoroutine;
    private Coroutine _ExpectWinHighlightCoroutine;

    public ImageAnimator[] ItemEffects;
    public Image HighLight;
    public Image ExpectWinHighlight;
    public AnimationCurve GrayFlashCurve;

    protected override void Awake() {
        base.Awake();

        OriWinHighlightColor = HighLight.color;
    }

    void Start () {
		
	}
	
	/// <summary>
	/// Outlines the tile's bounds in red every frame, using the half extents mapped through the
	/// transform, as a scene-view debug aid.
	/// </summary>
	void Update () {
        Vector3 pos1 = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
        Vector3 pos2 = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
        Vector3 pos3 = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
        Vector3 pos4 = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

        Debug.DrawLine(pos1, pos2, Color.red);
        Debug.DrawLine(pos2, pos4, Color.red);
        Debug.DrawLine(pos3, pos4, Color.red);
        Debug.DrawLine(pos1, pos3, Color.red);
    }

    public float GetShapeHeight() {
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth() {
        return ShapeImage.sprite.bounds.size.x;
    }

    public void ShowChoice(float t, int loopLimit) {
        if (_type == Globals.Instance.GetCurBlankItemId())
            return;

        HighLight.gameObject.SetActive(true);
        // Restarting both coroutines keeps repeated calls from stacking two flashes on one Image;
        // both share t and loopLimit, so they stay in step.
        if (_WinHighlightCoroutine != null)
            StopCoroutine(_WinHighlightCoroutine);
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        if (_FlashGrayConroutine != null)
            StopCoroutine(_FlashGrayConroutine);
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

        // A coroutine stopped mid-loop leaves a lerped colour behind, so the shape is reset to
        // white.
        ShapeImage.color = Color.white;
        if (HighLight) {
            HighLight.gameObject.SetActive(false);
        }   
    }

    public void ShowExpectWinEffect() {
        // Repeat calls while the effect runs do nothing; with a loop limit of 0 it lasts until
        // StopExpectWinEffect.
        if(_ExpectWinHighlightCoroutine == null) {
            ExpectWinHighlight.gameObject.SetActive(true);
            _ExpectWinHighlightCoroutine = StartCoroutine(ExpectWinHighlightFlashTile());
        }
    }

    public void StopExpectWinEffect() { 
        if(_ExpectWinHighlightCoroutine != null) {
            StopCoroutine(_ExpectWinHighlightCoroutine);
            _ExpectWinHighlightCoroutine = null;
        }

        if (ExpectWinHighlight) {
            ExpectWinHighlight.gameObject.SetActive(false);
        }
    }

    IEnumerator GrayFlashTile(float time, int loopLimit) {
        Color srcColor = Color.white;
        Color dstColor = _FlashGrayColor;
        return LoopFlashImage(ShapeImage, srcColor, dstColor, loopLimit, time, GrayFlashCurve);
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit) {
        Color srcColor = OriWinHighlightColor;
        Color dstColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);
        return LoopFlashImage(HighLight, srcColor, dstColor, loopLimit, time, GrayFlashCurve, true);
    }

    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color srcColor = OriHighlightColor;
        Color dstColor = new Color(srcColor.r, srcColor.g, srcColor.b, 1.0f);
        return LoopFlashImage(ExpectWinHighlight, srcColor, dstColor, 0, 1.0f, GrayFlashCurve);
    }

    /// <summary>
    /// Each loop lerps from source to target along animCurve over oneLoopTime, then snaps back to
    /// source and counts the loop; bInverse swaps the two ends. With oneLoopTime 0.5 and loopLimit
    /// 2 it ends after about 1 s on the source colour, and hides the image if bDisableWhenEnd is
    /// set; a loopLimit of 0 or less never ends.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit,
       float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
    {
        float curFlashPassTime = 0.0f;
        Color srcColor = bInverse ? targetColor : oriColor;
        Color dstColor = bInverse ? oriColor : targetColor;

        int loopCount = 0;

        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                // The curve is sampled at the elapsed fraction of the loop, e.g. 0.25 s into a 0.5
                // s loop reads it at 0.5.
                float timeElapse = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, timeElapse);
            }
            else
            {
                curFlashPassTime = 0.0f;
                image.color = srcColor;

                ++loopCount;
            }

            if (loopLimit > 0 && loopCount >= loopLimit)
            {
                if (bDisableWhenEnd)
                {
                    image.gameObject.SetActive(false);
                    break;
                }
                else
                {
                    break;
                }
            }

            yield return null;
        }

        yield return null;
    }

    public override void MoveTo(int index) {
        // Slots are one _halfHeight apart with index 1 at the origin: index 0 sits at +_halfHeight
        // and index 2 at -_halfHeight.
        float h = ((float)index * _halfHeight - _halfHeight);
        tf.localPosition = Vector3.down * h;
    }

    public override void MoveToTop() {
        // Places the tile _height above the origin, from where the wheel's following
        // TweenMoveTo(0) slides it down into slot 0.
        transform.localPosition = Vector3.up * _height;
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false) {
        float h = ((float)seq * _halfHeight - _halfHeight);
        TweenMove(tf, tf.localPosition, Vector3.down * h, easeType, fTime, isLastTileMove);
    }

    public void TweenMoveToWithOffset(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null) {
        // A factor of -1 matches TweenMoveTo; -3 puts each tile two slots higher, e.g. seq 2 ends
        // at +_halfHeight rather than -_halfHeight.
        float h = seq * _halfHeight + offsetTileFactor * _halfHeight;
        TweenMoveWithCallback(tf, tf.localPosition, Vector3.down * h, easeType, fTime, callBack);
    }

    void TweenMoveWithCallback(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null) {
        // Snaps to the start position first; OnComplete is attached only when a callback is given.
        tr.localPosition = pos1;

        if (callBack != null) {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(callBack);
        }
        else {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        }
    }

    IEnumerator DelayAction(float dTime, System.Action callback) {
        yield return new WaitForSeconds(dTime);

        callback();
    }
}
