/*
 * Drives the visual effects of one freespin reel tile: a win choice that flashes the highlight
 * image and dims the symbol together, a looping expected-win glow, and placement along the reel.
 * Every flash runs through LoopFlashImage. Each effect keeps its own coroutine handle, so
 * restarting an effect stops its old run first, and the matching Stop method cancels it and
 * restores the image. Awake must run before ShowChoice so the win highlight's starting color is
 * captured.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class SlotTile_TripleRedHotSevensFreespin : SlotTileBase
{
	/// <summary>
	/// Handle of the running symbol-dimming flash; null when none is running.
	/// </summary>
	private Coroutine _FlashGrayConroutine = null;
	private Color OriWinHighlightColor;
	private Coroutine _WinHighlightCoroutine = null;
	private Coroutine _ExpectWinHighlightCoroutine = null;
	private Color _FlashGrayColor = new Color(0.2f, 0.2f, 0.2f);

	public ImageAnimator[] ItemEffects;
	public Image HighLight;
	public Image ExpectWinHighlight;
	/// <summary>
	/// Fully transparent white; the expected-win glow fades from this to opaque.
	/// </summary>
	private Color OriHighlightColor = new Color(1f, 1f, 1f, 0f);
	public AnimationCurve GrayFlashCurve;

	protected override void Awake()
	{
		base.Awake();
		// Captured once, so every win flash fades from the highlight's authored color toward its
		// transparent version, whatever color an earlier flash left behind.
		OriWinHighlightColor = HighLight.color;
	}

	void Start()
	{

	}

	void Update()
	{
		// Outlines the tile's bounds in the scene view each frame, using the base class half
		// extents around the tile's local origin.
		Vector3 v1 = transform.TransformPoint(new Vector3(-_halfWidth, _halfHeight, 0));
		Vector3 v2 = transform.TransformPoint(new Vector3(_halfWidth, _halfHeight, 0));
		Vector3 v3 = transform.TransformPoint(new Vector3(-_halfWidth, -_halfHeight, 0));
		Vector3 v4 = transform.TransformPoint(new Vector3(_halfWidth, -_halfHeight, 0));

		Debug.DrawLine(v1, v2, Color.red);
		Debug.DrawLine(v2, v4, Color.red);
		Debug.DrawLine(v3, v4, Color.red);
		Debug.DrawLine(v1, v3, Color.red);
	}

	public float GetShapeHeight()
	{
		return ShapeImage.sprite.bounds.size.y;
	}

	public float GetShapeWidth()
	{
		return ShapeImage.sprite.bounds.size.x;
	}

	public void ShowChoice(float t, int loopLimit)
	{
		// Blank tiles never show a win choice.
		if (_type == Globals.Instance.GetCurBlankItemId())
		{
			return;
		}

		HighLight.gameObject.SetActive(true);
		if (_WinHighlightCoroutine != null)
		{
			StopCoroutine(_WinHighlightCoroutine);
		}
		// Both flashes are restarted together with the same period and loop count, so the
		// highlight fade and the symbol dimming stay in step.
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

		// Stopping mid-flash can leave the symbol dimmed, so its color is reset to white.
		ShapeImage.color = Color.white;
		if (HighLight)
		{
			HighLight.gameObject.SetActive(false);
		}
	}

	public void ShowExpectWinEffect()
	{
		// Calling again while the glow runs does nothing, so repeated requests do not stack
		// coroutines.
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
		var oriColor = Color.white;
		var targetColor = _FlashGrayColor;
		// No yield here, so the colors are fixed when the coroutine is started, and the returned
		// enumerator is what StartCoroutine runs.
		return LoopFlashImage(ShapeImage, oriColor, targetColor, loopLimit, time, GrayFlashCurve);
	}

	IEnumerator WinHighlightFlashTile(float time, int loopLimit)
	{
		var oriColor = OriWinHighlightColor;
		var targetColor = new Color(OriWinHighlightColor.r, OriWinHighlightColor.g, OriWinHighlightColor.b, 0f);
		return LoopFlashImage(HighLight, oriColor, targetColor, loopLimit, time, GrayFlashCurve, true);
	}

	IEnumerator ExpectWinHighlightFlashTile()
	{
		var oriColor = OriHighlightColor;
		var targetColor = new Color(oriColor.r, oriColor.g, oriColor.b, 1f);
		// A loop limit of 0 makes the glow repeat until StopExpectWinEffect.
		return LoopFlashImage(ExpectWinHighlight, oriColor, targetColor, 0, 1f, GrayFlashCurve);
	}

	/// <summary>
	/// Lerps the image color from source to destination along animCurve once per oneLoopTime
	/// seconds, snapping back to source at the end of each period; bInverse swaps the two colors. A
	/// loopLimit of 0 or less never ends. Example: oneLoopTime 0.5 and loopLimit 2 end after about
	/// a second of frames, leaving the image at source, and also hidden when bDisableWhenEnd is
	/// set.
	/// </summary>
	IEnumerator LoopFlashImage(Image image, Color oriColor, Color targetColor, int loopLimit, float oneLoopTime, AnimationCurve animCurve, bool bDisableWhenEnd = false, bool bInverse = false)
	{
		var curFlashPassTime = 0f;
		var srcColor = bInverse ? targetColor : oriColor;
		var dstColor = bInverse ? oriColor : targetColor;
		var loopCount = 0;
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
				if (bDisableWhenEnd) {
					image.gameObject.SetActive(false);
				}
				break;
			}
			yield return null;
		}
		yield return null;
	}

	public void MoveTo(int seq, bool bIsHalfOffset)
	{
		// Places the tile seq heights below the reel origin, plus half a height when bIsHalfOffset
		// is set; seq 2 with the offset gives 2.5 heights down.
		float fDis = seq * _height + (bIsHalfOffset ? _halfHeight : 0);
		tf.localPosition = Vector3.down * fDis;
	}

	public override void MoveToTop()
	{
		float fDis = _height;
		// Negating down gives up, so the tile sits one height above the origin, ready to scroll
		// in.
		tf.localPosition = -Vector3.down * fDis;
	}

	public override void TweenMoveTo(int seq, Ease easeType, float fTime, bool isLastTileMove = false)
	{
		// The tween target steps by half heights, starting one half height above the origin: seq 0
		// ends at +_halfHeight, and seq 3 ends two half heights below the origin.
		float fDis = seq * _halfHeight - _halfHeight;
		TweenMove(tf, tf.localPosition, Vector3.down * fDis, easeType, fTime, isLastTileMove);
	}

	//延时执行函数
	IEnumerator DelayAction(float dTime, Action callback)
	{
		// Waits dTime seconds of scaled time, then invokes callback once.
		yield return new WaitForSeconds(dTime);
		callback();
	}
}
