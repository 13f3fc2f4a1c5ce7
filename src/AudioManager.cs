using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
#if !WEBGL
public class AudioManager : MonoBehaviour {
	private static AudioManager instance;
	private string m_CurMusicName = "";

	public static AudioManager Instance
	{
		get { return instance; }
	}

	public AudioSource m_AudioMgr;
	private AudioClip m_PlayClip;
	public GameObject AudioPrefab;

	public bool EnableSoundFX
	{
		set
		{
			m_bEnableSoundFX = value;
    		if (!m_bEnableSoundFX)
    		{
				StopBG();
				ClearAllSoundEffect();
			}
    		else
    		{
    			if (SceneManager.GetActiveScene().name.Equals("Lobby"))
					m_AudioMgr.Play();
			}
		}
		get
		{
			return m_bEnableSoundFX;
		}
	}

	private bool m_bEnableSoundFX = true;
	
	void Awake ()
	{
		if (instance != null && instance != this) 
		{
			Destroy (gameObject);
		} 
		else
		{
			instance = this; 
		}
		DontDestroyOnLoad(gameObject);
	}

	public void PlayBG(string fileName)
	{
		if (m_bEnableSoundFX && !fileName.Equals(m_CurMusicName))
		{
			m_PlayClip = Resources.Load ("Audio/Source/BGMusic/" + fileName) as AudioClip;
			m_AudioMgr.clip = m_PlayClip;
			m_AudioMgr.Play ();
			m_CurMusicName = fileName;
		}
		Debug.Log ("AudioManager::Play()");
	}

    public void PlayBG(AudioClip m_PlayClip)
    {
        if (m_bEnableSoundFX)
        {
            m_AudioMgr.clip = m_PlayClip;
            m_AudioMgr.Play();
        }
    }

	public bool IsBGPlaying()
	{
		if (m_AudioMgr != null && m_AudioMgr.isPlaying == true)
			return true;
		return false;
	}

	public void StopBG()
	{
		m_AudioMgr.Stop ();
		m_CurMusicName = "";
		Debug.Log ("Stop bm_PlayClipkground music");
	}

	// Play a sound clip - without adding it to an existing object. This is a fire-and-forget sound, typically used for sound effects.
	public AudioSource Play (AudioClip clip, Transform emitter, float volume, float pitch, bool loop) 
	{
		// create a target for the sound, and put it in position
		GameObject go = new GameObject("Audio:" + clip.name);
		go.transform.position = emitter.position;
		go.transform.parent = emitter;
		
		// create and setup the audio source component on that target
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		
		if (!loop)
		{
			// destroy the target after the sound clip's length.
			Destroy (go, clip.length);
		}
		return source;
	}

	public AudioSource Play (AudioClip clip, Vector3 point, bool loop) 
	{
		return Play( clip, point, 1.0f, 1.0f, loop);
	}

	public AudioSource Play (AudioClip clip, Vector3 point, float volume, bool loop) 
	{
		return Play( clip, point, volume, 1.0f, loop);
	}
	
	// Play a sound clip at a point in space - without setting it up in advance.
	public AudioSource Play (AudioClip clip, Vector3 point, float volume, float pitch, bool loop) 
	{
		// create a target for the sound, and put it in position
		GameObject go = new GameObject("Audio:" + clip.name);
		go.transform.position = point;

		
		// create and setup the audio source component on that target
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.loop = loop;
		
		if (!loop)
		{
			// destroy the target after the sound clip's length.
			Destroy (go, clip.length);
		}
		return source;
	}

	[HideInInspector]
	public Dictionary<string, Audio> AliveAudio = new Dictionary<string, Audio>();
	
	public void PlaySoundEffect(AudioClip clip, bool loop = false)
	{
		if (clip == null)
			return;
		if (m_bEnableSoundFX && AudioPrefab != null)
		{
			//Spawn audio object for playing
            GameObject go =  GameObjectPoolManager.Spawn(AudioPrefab, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(this.transform);
			Audio audio = go.GetComponent<Audio>();
			audio.ClipName = clip.name;

			if (!loop)
			{
				audio.PlaySoundOnce(clip);
				if (!AliveAudio.ContainsKey(clip.name))
				{
					AliveAudio.Add(clip.name, audio);
				}
			}
			else
			{
				if (!AliveAudio.ContainsKey(clip.name))
				{
					audio.PlaySoundLoop(clip);
					AliveAudio.Add(clip.name, audio);
				}
			}
		}
	}

	public void StopSoundEffect(AudioClip clip)
	{
		if (AliveAudio.ContainsKey(clip.name))
		{
			AliveAudio[clip.name].StopSound();
			AliveAudio.Remove(clip.name);
		}
	}

	public void SetSoundVolume(AudioClip clip, float volume)
	{
		if (AliveAudio.ContainsKey(clip.name))
		{
			AliveAudio[clip.name].SetVolume(volume);
		}
	}

	public bool IsPlaying(AudioClip clip)
	{
		if (AliveAudio.ContainsKey(clip.name))
			return true;
		else
			return false;
	}

	public void RemoveFromAliveAudio(Audio audio)
	{
		if (AliveAudio.ContainsKey(audio.ClipName))
		{
			AliveAudio.Remove(audio.ClipName);
		}
	}
	public void ClearAllSoundEffect()
	{
		List<Audio> audioList = new List<Audio>();
		foreach (var item in AliveAudio)
		{
			audioList.Add(item.Value);
		}

		foreach (var audio in audioList)
		{
			audio.StopSound();
		}
		AliveAudio.Clear();
	}
}
#endif
