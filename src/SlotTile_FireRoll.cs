/*
 * Tile on top of SlotTileBase, using its ShapeImage, tf, sizes and TweenMove. Picked tiles flash
 * gray with a fading highlight for a set number of loops. An expect-win highlight pulses until it
 * is stopped. Positions come from multiples of half the tile height. Every flash runs through
 * LoopFlashImage coroutines, and each effect keeps its handle so restarting replaces the running
 * coroutine instead of stacking another.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class SlotTile_FireRoll : SlotTileBase
{
    public Image HighLight;
    public Image ExpectWinHighlight;

    public AnimationCurve GrayFlashCurve;

    Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
    Coroutine _FlashGrayConroutine = null;
    Color OriHighlightColor = new Color(1, 1, 1, 0);
    Color OriWinHighlightColor;
    Coroutine _WinHighlightCoroutine = null;

    Coroutine _ExpectWinHighlightCoroutine = null;

    protected override void Awake()
    {
        base.Awake();

        // Takes HighLight's color as set in the scene as the fully visible color for the win
        // flash.
        OriWinHighlightColor = HighLight.color;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Draws the tile's outline in red each frame from its half sizes, as a debug aid.
        Vector3 leftTop = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0f));
        Vector3 rightTop = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0f));
        Vector3 leftDown = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0f));
        Vector3 rightDown = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0f));

        Debug.DrawLine(leftTop, rightTop, Color.red);
        Debug.DrawLine(rightTop, rightDown,Color.red);
        Debug.DrawLine(leftDown, rightDown, Color.red);
        Debug.DrawLine(leftTop, leftDown, Color.red);
    }

    public float GetShapeHeight()
    {
        // The sprite bounds' y is returned as the height.
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth()
    {
        return ShapeImage.sprite.bounds.size.x;
    }

    /// <summary>
    /// Blank tiles are skipped. t is the seconds per flash and loopLimit the number of flashes;
    /// both effects restart from the beginning when called again.
    /// </summary>
    public void ShowChoice(float t,int loopLimit)
    {
        if (_type == Globals.Instance.GetCurBlankItemId())
            return;

        HighLight.gameObject.SetActive(true);

        if (_WinHighlightCoroutine != null)
            StopCoroutine(_WinHighlightCoroutine);
        _WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

        if (_FlashGrayConroutine != null)
            StopCoroutine(_FlashGrayConroutine);
        _FlashGrayConroutine = StartCoroutine(GrayFlashTile(t,loopLimit));
      
    }

    public void StopShowChoice()
    {
        if(_WinHighlightCoroutine!=null)
        {
            StopCoroutine(_WinHighlightCoroutine);
            _WinHighlightCoroutine = null;
        }

        if (_FlashGrayConroutine != null)
        {
            StopCoroutine(_FlashGrayConroutine);
            _FlashGrayConroutine = null;
        }

        // The gray flash may stop in the middle of a blend, so the image is set back to white.
        ShapeImage.color = Color.white;

        if (HighLight)
        {
            HighLight.gameObject.SetActive(false);
        }
    }

    public void ShowExpectWinEffect()
    {
        // Starts only when no pulse is running, so repeated calls keep a single endless pulse.
        if(_ExpectWinHighlightCoroutine==null)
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

    IEnumerator GrayFlashTile(float time,int loopLimit)
    {
        Color oriColor = Color.white;
        Color targetColor = _FlashGrayColor;
        // Blends the shape from white to dark gray each loop and leaves it visible at the end.
        return LoopFlashImage(ShapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);    
    }

    IEnumerator WinHighlightFlashTile(float time, int loopLimit)
    {
        Color oriColor = OriWinHighlightColor;
        Color targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0);
        // Fades from the stored color to transparent each loop and hides the highlight after the
        // last loop.
        return LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve,true);
    }
    IEnumerator ExpectWinHighlightFlashTile()
    {
        Color oriColor = OriHighlightColor;
        Color targetColor = new Color(oriColor.r, oriColor.g,oriColor.b, 1);
        // loopLimit 0 never ends by itself, so this pulses from transparent to opaque every 1 s
        // until StopExpectWinEffect.
        return LoopFlashImage(ExpectWinHighlight, oriColor, targetColor, 0, 1, GrayFlashCurve);
    }

    /// <summary>
    /// Each frame adds deltaTime and lerps src to dst by the curve value at the loop fraction.
    /// Color.Lerp clamps that value to 0–1. When a loop's time is used up, the image snaps back to
    /// src and the loop is counted. With oneLoopTime 0.5 and loopLimit 3 it ends after about 1.5 s;
    /// bInverse swaps the two colors.
    /// </summary>
    IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false,bool bInverse=false)
    {
        float curFlashPassTime = 0;
        Color srcColor= bInverse? targetColor:oriColor;
        Color dstColor = bInverse ? oriColor: targetColor;
        int loopCount = 0;

        while (true)
        {
            curFlashPassTime += Time.deltaTime;
            if (curFlashPassTime < oneLoopTime)
            {
                float Percent = animCurve.Evaluate(curFlashPassTime / oneLoopTime);
                image.color = Color.Lerp(srcColor, dstColor, Percent);
            }
            else
            {
                curFlashPassTime = 0f;
                image.color = srcColor;
                loopCount++;
            }
            if (loopLimit > 0 && loopCount>=loopLimit)
            {
                if(bDisableWhenEnd)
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
        // Tiles sit half a height apart. With halfHeight 50, index 1 gives y = 0 and index 3 gives
        // y = -100.
        float tempHigh = index * _halfHeight - _halfHeight;
        tf.localPosition = Vector3.down * tempHigh;
    }

    public override void MoveToTop()
    {
        // One full tile height above the reel origin.
        transform.localPosition = Vector3.up * _height;
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
    {
        // Same target as MoveTo, reached with the base class's tween.
        float tempHigh = seq * _halfHeight- _halfHeight;

        TweenMove(tf, tf.localPosition, Vector3.down * tempHigh, easeType, fTime, isLastTileMove);
    }

    public void TweenMoveToWithOffset(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null)
    {
        // Adds offsetTileFactor half-heights and has no -halfHeight term. For example, seq 2,
        // factor 0.5 and halfHeight 50 give y = -125.
        float tempHigh = seq * _halfHeight + offsetTileFactor * _halfHeight;

        TweenMoveWithCallback(tf, tf.localPosition, Vector3.down * tempHigh, easeType, fTime, callBack);
    }

    void TweenMoveWithCallback(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null)
    {
        // Snaps to the start point first; a callback is attached only when one is given.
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

    IEnumerator DelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);

        callback();
    }
}
