// Stand-in for DOTween (DG.Tweening): the DO* shortcuts the game calls, on Transform, RectTransform
// and UI graphics (Image, Text, TextMeshProUGUI through Graphic.color). Each makes a tween of one
// value of its target; the punches shake the value about its start and end back on it.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

		static Vector3 Snap(Vector3 v)
		{
			return new Vector3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
		}

		/// <summary>Kills the tweens made on this target and returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return TweenManager.Kill(target, complete);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(target, () => target.position, v => target.position = v, Vector3.LerpUnclamped, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
				(a, b, t) => snapping ? Snap(Vector3.LerpUnclamped(a, b, t)) : Vector3.LerpUnclamped(a, b, t), endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return new TweenerCore<float>(target, () => target.localPosition.y,
				y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), Lerp, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, Vector3.LerpUnclamped, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		/// <summary>Turns the world rotation to the Euler angles by the shortest way.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return new TweenerCore<Quaternion>(target, () => target.rotation, q => target.rotation = q, Nlerp, Quaternion.Euler(endValue), duration);
		}

		static Quaternion Nlerp(Quaternion a, Quaternion b, float t)
		{
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			var q = new Quaternion(Lerp(a.x, sign * b.x, t), Lerp(a.y, sign * b.y, t), Lerp(a.z, sign * b.z, t), Lerp(a.w, sign * b.w, t));
			float length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return length < 1e-6f ? b : new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}

		/// <summary>Shakes the local scale by punch and back: vibrato swings, the backward ones scaled by elasticity (0..1).</summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
				(start, end, t) => start + Punch(punch, vibrato, elasticity, t), Vector3.zero, duration);
		}

		/// <summary>Shakes the local position by punch and back, as DOPunchScale does the scale.</summary>
		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
				(start, end, t) => start + Punch(punch, vibrato, elasticity, t), Vector3.zero, duration);
		}

		/// <summary>The punch's offset at t: a sine of vibrato half swings, fading to nothing at the end.</summary>
		static Vector3 Punch(Vector3 punch, int vibrato, float elasticity, float t)
		{
			if (t <= 0f || t >= 1f) return Vector3.zero;
			float swing = Mathf.Sin(t * Mathf.PI * Mathf.Max(1, vibrato));
			if (swing < 0f) swing *= Mathf.Clamp01(elasticity);
			return punch * (swing * (1f - t));
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			return new TweenerCore<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, Vector2.LerpUnclamped, endValue, duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return new TweenerCore<Color>(target, () => target.color, c => target.color = c, (a, b, t) => a + (b - a) * t, endValue, duration);
		}

		/// <summary>Tweens the alpha of the graphic's colour.</summary>
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return new TweenerCore<float>(target, () => target.color.a, a =>
			{
				var c = target.color;
				c.a = a;
				target.color = c;
			}, Lerp, endValue, duration);
		}
	}
}
