using UnityEngine;

/// <summary>
/// Plays the sound effects and the music, and keeps the player's sound on/off choice.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public enum SoundType
	{
		NONE,
		none = NONE,
		UI_Select,
		UI_Button_Back,
		CoinPickup,
		Crash,
		DistantExplosion,
		ShieldPickup,
		ShieldPickupOff,
	}

	/// <summary>
	/// The clip played for one sound type.
	/// </summary>
	[System.Serializable]
	public class SoundEffect
	{
		public SoundType type;
		public AudioClip clip;
	}

	const string soundEnabledKey = "SoundEnabled";

	/// <summary>
	/// Effects playing at once; the oldest is cut off when all are busy.
	/// </summary>
	const int voices = 8;

	public static AudioManager instance;

	public SoundEffect[] soundEffects = new SoundEffect[0];

	public AudioClip music;
	public AudioClip outro;

	AudioSource musicSource;
	AudioSource[] effectSources;
	int nextSource;
	bool outroStarted;

	void Awake()
	{
		instance = this;

		musicSource = gameObject.AddComponent<AudioSource>();

		effectSources = new AudioSource[voices];
		for (int i = 0; i < effectSources.Length; ++i)
		{
			GameObject voice = new GameObject("Voice" + i);
			voice.transform.parent = transform;
			effectSources[i] = voice.AddComponent<AudioSource>();
		}

		AudioListener.volume = IsSoundEnabled() ? 1f : 0f;
	}

	/// <summary>
	/// Plays the clip of this type. A positional sound plays in 3D; a given transform places it.
	/// </summary>
	public void PlaySoundEffect(SoundType type, bool positional = false, bool loop = false, Transform at = null)
	{
		SoundEffect effect = null;
		foreach (SoundEffect e in soundEffects)
		{
			if (e.type == type && type != SoundType.NONE)
			{
				effect = e;
				break;
			}
		}
		if (effect == null || effect.clip == null)
		{
			return;
		}

		AudioSource source = effectSources[nextSource];
		nextSource = (nextSource + 1) % effectSources.Length;

		source.Stop();
		source.transform.position = (at != null) ? at.position : transform.position;
		source.spatialBlend = positional ? 1f : 0f;
		source.clip = effect.clip;
		source.loop = loop;
		source.Play();
	}

	public void StartMusic()
	{
		outroStarted = false;
		PlayMusic(music, true);
	}

	/// <summary>
	/// The run is over (crash or cliff): the music gives way to the outro, once.
	/// </summary>
	public void PlayOutro()
	{
		if (outroStarted)
		{
			return;
		}
		outroStarted = true;
		PlayMusic(outro, false);
	}

	void PlayMusic(AudioClip clip, bool loop)
	{
		musicSource.Stop();
		if (clip == null)
		{
			return;
		}
		musicSource.clip = clip;
		musicSource.loop = loop;
		musicSource.Play();
	}

	public bool IsSoundEnabled()
	{
		return PlayerPrefs.GetInt(soundEnabledKey, 1) != 0;
	}

	public void EnableSound(bool enable)
	{
		PlayerPrefs.SetInt(soundEnabledKey, enable ? 1 : 0);
		AudioListener.volume = enable ? 1f : 0f;
	}
}
