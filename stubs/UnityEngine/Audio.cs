// Stand-in for Unity's audio: sources keep their clip, volume, pitch and playing state and play
// nothing; the listener keeps the master volume.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float spatialBlend;
		float vol = 1f, endTime;
		bool playing;

		public float volume
		{
			get { return vol; }
			set { vol = Mathf.Clamp01(value); }
		}

		/// <summary>A clip that is not looped ends after its length at the current pitch.</summary>
		public bool isPlaying
		{
			get { return playing && (loop || Time.unscaledTime < endTime); }
		}

		public void Play()
		{
			playing = true;
			endTime = clip == null ? 0f : Time.unscaledTime + (pitch == 0f ? float.PositiveInfinity : clip.length / Mathf.Abs(pitch));
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
