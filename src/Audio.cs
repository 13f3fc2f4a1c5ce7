using UnityEngine;

/// <summary>
/// One sound effect of AudioManager, on its AudioPrefab next to an AudioSource. It plays a clip once
/// or in a loop; when the clip has ended or is stopped it leaves AudioManager's alive sounds and
/// goes back to the pool.
/// </summary>
public class Audio : MonoBehaviour
{
	public string ClipName;

	private AudioSource _source;

	void Awake()
	{
		_source = GetComponent<AudioSource>();
	}

	public void PlaySoundOnce(AudioClip clip)
	{
		Play(clip, false);
	}

	public void PlaySoundLoop(AudioClip clip)
	{
		Play(clip, true);
	}

	private void Play(AudioClip clip, bool loop)
	{
		_source.clip = clip;
		_source.loop = loop;
		_source.volume = 1f;
		_source.Play();
	}

	public void SetVolume(float volume)
	{
		_source.volume = volume;
	}

	public void StopSound()
	{
		_source.Stop();
		_source.clip = null;
		AudioManager.Instance.RemoveFromAliveAudio(this);
		GameObjectPoolManager.Destroy(gameObject);
	}

	void Update()
	{
		// A copy spawned for a loop that was already on never plays; it only goes back.
		if (_source.clip == null)
		{
			GameObjectPoolManager.Destroy(gameObject);
		}
		else if (!_source.isPlaying)
		{
			StopSound();
		}
	}
}
