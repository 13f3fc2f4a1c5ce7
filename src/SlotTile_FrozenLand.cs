/*
 * Drives one slot-reel tile: it positions and tweens the tile within its reel column and plays its
 * visual effects. Three effects share a single frame loop, LoopFlashImage, which blends an Image
 * between two colors along GrayFlashCurve. The choice effect runs two such loops at once, one on
 * the shape and one on the win highlight. The expect-win effect runs a loop with no limit, and it
 * ends only when StopExpectWinEffect is called. Each running effect keeps its coroutine handle in
 * a field, so a later call can stop it before restarting it or clearing it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class SlotTile_FrozenLand : SlotTileBase {
	/*
	 * tracking variables
	 */
	private Coroutine _FlashGrayConroutine;

	private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);
	private Color OriHighlightColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	private Color OriWinHighlightColor;

	private Coroutine _WinHighlightCoroutine;
	private Coroutine _ExpectWinHighlightCoroutine;

	/*
	 * public variables
	 */
	public Image HighLight;
	public Image ExpectWinHighlight;
	public AnimationCurve GrayFlashCurve;

	public ImageAnimator WildEffect;
	public ImageAnimator TwoXWildEffect;

	protected override void Awake() {
		base.Awake();
		// Caches the highlight's inspector color before any flash changes it;
		// WinHighlightFlashTile fades from this color to transparent.
		OriWinHighlightColor = HighLight.color;
	}

	void Start () {
	}
	
	void Update () {

        // Draws the tile's outline as red lines in the Scene view every frame, using the half
        // sizes kept by the base class.
        Vector3 topRight = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0f));
        Vector3 topLeft = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0f));
        Vector3 bottomRight = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0f));
        Vector3 bottomLeft = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0f));

        Debug.DrawLine(topRight, topLeft, Color.red);
        Debug.DrawLine(topLeft, bottomLeft, Color.red);
        Debug.DrawLine(bottomRight, bottomLeft, Color.red);
        Debug.DrawLine(topRight, bottomRight, Color.red);

    }

    public float GetShapeHeight() {
        return ShapeImage.sprite.bounds.size.y;
    }

    public float GetShapeWidth() {
        return ShapeImage.sprite.bounds.size.x;
    }


	/*
	 * grayflash effect on normal tiles
	 */
	public void ShowChoice(float t, int loopLimit) {
		//continue if not blank
		if (_type == Globals.Instance.GetCurBlankItemId()) {
			// Blank tiles get no highlight and no gray flash.
			return;
		}

		HighLight.gameObject.SetActive(true);
		// Stopping the old coroutine first keeps two loops from writing the same Image color on
		// alternate frames.
		if (_WinHighlightCoroutine != null) {
			StopCoroutine(_WinHighlightCoroutine);
		}
		_WinHighlightCoroutine = StartCoroutine(WinHighlightFlashTile(t, loopLimit));

		if (_FlashGrayConroutine != null) {
			StopCoroutine(_FlashGrayConroutine);
		}
		_FlashGrayConroutine = StartCoroutine(GrayFlashTile(t, loopLimit));
	}

	/*
	 * reset shapeimage and highlight image color
	 */
	public void StopShowChoice() {
		if (_WinHighlightCoroutine != null) {
			StopCoroutine(_WinHighlightCoroutine);
			_WinHighlightCoroutine = null;

		}

		if (_FlashGrayConroutine != null) {
			StopCoroutine(_FlashGrayConroutine);
			_FlashGrayConroutine = null;
		}
		// A stopped gray flash can leave the shape mid-blend, so the color is reset to white here.
		ShapeImage.color = Color.white;

		if (HighLight) {
			HighLight.gameObject.SetActive(false);
		}
	}

	/*
	 * flashing highlight for expect win effect
	 */
	public void ShowExpectWinEffect() {
		// Calls made while the effect is running do nothing, since its loop never finishes by
		// itself and the handle stays set until StopExpectWinEffect.
		if (_ExpectWinHighlightCoroutine == null) {

			ExpectWinHighlight.gameObject.SetActive(true);
			_ExpectWinHighlightCoroutine = StartCoroutine(ExpectWinHighlightFlashTile());
		}
	}

	/*
	 * stop flashing highlight
	 */
	public void StopExpectWinEffect() {
		if (_ExpectWinHighlightCoroutine != null) {
			StopCoroutine(_ExpectWinHighlightCoroutine);
			_ExpectWinHighlightCoroutine = null;
		}
		if (ExpectWinHighlight) {
			ExpectWinHighlight.gameObject.SetActive(false);
		}
	}


	/*
	 * tile coroutines
	 */
	IEnumerator GrayFlashTile(float time, int loopLimit) {
		//start and end color
		var w = Color.white;
		var g = _FlashGrayColor;
		return LoopFlashImage(ShapeImage, w, g, loopLimit, time, GrayFlashCurve);
	}

	IEnumerator WinHighlightFlashTile(float time, int loopLimit) {
		//start and end color
		var w = OriWinHighlightColor;
		var g = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0.0f);
		return LoopFlashImage(HighLight, w, g, loopLimit, time, GrayFlashCurve, true);
	}

	IEnumerator ExpectWinHighlightFlashTile() {
		//start and end color
		var w = OriHighlightColor;
		// Flashes from fully transparent white to opaque white over one-second loops, with no loop
		// limit.
		var g = new Color(w.r, w.g, w.b, 1.0f);
		return LoopFlashImage(ExpectWinHighlight, w, g, 0, 1.0f, GrayFlashCurve);
	}

	IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false) {
		float curFlashPassTime = 0.0f;
		Color srcColor = bInverse ? targetColor : oriColor;
		Color dstColor = bInverse ? oriColor : targetColor;

		int loopCount = 0;

		// Each frame adds deltaTime and lerps by the curve at the elapsed fraction; once a full
		// loop has passed, the color snaps back to the source and the count goes up. Example:
		// oneLoopTime 0.5 and loopLimit 2 end after about one second.
		while (true) {
			curFlashPassTime += Time.deltaTime;
			if (curFlashPassTime < oneLoopTime) {
				image.color = Color.Lerp(srcColor, dstColor, animCurve.Evaluate(curFlashPassTime / oneLoopTime));
			}
			else {
				curFlashPassTime = 0.0f;
				image.color = srcColor;
				loopCount++;
			}

			// A loopLimit of zero or less never ends the loop, so only StopCoroutine halts it.
			if (loopLimit > 0 && loopCount >= loopLimit) {
				if (bDisableWhenEnd) {
					image.gameObject.SetActive(false);
				}
				break;
			}

			yield return null;
		}

		yield return null;
	}

    public override void MoveTo(int index) {
        // Same half-tile slots as TweenMoveTo and the arena's layout: index 1 sits at the origin.
        var offsetY = index * _halfHeight - _halfHeight;
        tf.localPosition = Vector3.down * offsetY;
    }

    public override void MoveToTop() {
        transform.localPosition = Vector3.up * _height;
    }

    public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false) {
        // Example: seq 3 gives 2 half heights, so the tile ends one full tile height below the
        // origin.
        float offset_y = seq * _halfHeight - _halfHeight;
        TweenMove(tf, tf.localPosition, Vector3.down * offset_y, easeType, fTime, isLastTileMove);
    }

    public void TweenMoveToWithOffset(int seq, Ease easeType, float fTime, float offsetTileFactor, TweenCallback callBack = null) {
        // The offset factor is added in half-tile units; seq 2 with factor 1 moves the tile down 3
        // half heights. A factor of -1 gives the same spot as TweenMoveTo.
        float offset_y = seq * _halfHeight + offsetTileFactor * _halfHeight;
        TweenMoveWithCallback(tf, tf.localPosition, Vector3.down * offset_y, easeType, fTime, callBack);
    }

    private void TweenMoveWithCallback(Transform tr, Vector3 pos1, Vector3 pos2, Ease easeType, float fTime, TweenCallback callBack = null) {
        // Snaps to the start position before the tween begins, so the move always starts from
        // pos1.
        tr.localPosition = pos1;
        if(callBack == null) {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType);
        } else {
            tr.DOLocalMove(pos2, fTime).SetEase(easeType).OnComplete(callBack);
        }
    }

    IEnumerator DelayAction(float dTime, Action callback) {
        yield return new WaitForSeconds(dTime);
        callback.Invoke();
    }

    public void ShowWildEffect(bool bShow)
    {
        WildEffect.gameObject.SetActive(bShow);
    }

    public void ShowTwoXWildEffect(bool bShow)
    {
        TwoXWildEffect.gameObject.SetActive(bShow);
    }
}
