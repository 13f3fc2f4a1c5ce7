// Stand-in for the Unity engine's rendering and audio objects: nothing is drawn or heard. Sprites,
// textures and clips are plain records; an AudioSource plays for its clip's length on game time;
// Animator, Animation and LineRenderer take their calls and do nothing; Camera and Canvas are
// plain components.
using System;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		/// <summary>Bounds in world units, centred on the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
				var centre = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
				return new Bounds(centre, size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite
			{
				rect = rect,
				pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
			};
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Plays silently: isPlaying holds for the clip's length on game time, or until Stop when looping.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_StartedAt;

		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || Time.time - m_StartedAt < clip.length); }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartedAt = Time.time;
		}

		public void Stop() { m_Playing = false; }
	}

	public class Animator : Behaviour
	{
		public void SetBool(string name, bool value) { }
		public void SetInteger(string name, int value) { }
	}

	public class Animation : Behaviour
	{
		public bool Play() { return true; }

		public void Stop() { }
	}

	public class Camera : Behaviour { }

	public class Canvas : Behaviour { }

	public class LineRenderer : Component
	{
		public bool enabled = true;

		public void SetPosition(int index, Vector3 position) { }
	}
}
