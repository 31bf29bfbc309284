// Stand-in for Unity's animation and particles: animators keep the triggers set and the state last
// played, particle systems keep their playing state and velocity curves; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly HashSet<string> triggers = new HashSet<string>();
		readonly Dictionary<int, string> states = new Dictionary<int, string>();

		public void SetTrigger(string name)
		{
			triggers.Add(name);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			states[layer < 0 ? 0 : layer] = stateName;
		}
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constantMax;
		}

		public struct VelocityOverLifetimeModule
		{
			readonly ParticleSystem system;

			internal VelocityOverLifetimeModule(ParticleSystem system)
			{
				this.system = system;
			}

			public MinMaxCurve x { get { return system.velocity[0]; } set { system.velocity[0] = value; } }
			public MinMaxCurve y { get { return system.velocity[1]; } set { system.velocity[1] = value; } }
			public MinMaxCurve z { get { return system.velocity[2]; } set { system.velocity[2] = value; } }
		}

		MinMaxCurve[] velocity = new MinMaxCurve[3];

		public bool isPlaying { get; private set; }

		public VelocityOverLifetimeModule velocityOverLifetime
		{
			get { return new VelocityOverLifetimeModule(this); }
		}

		public void Play()
		{
			SetPlaying(true);
		}

		public void Stop()
		{
			SetPlaying(false);
		}

		/// <summary>Play and Stop reach the child systems too.</summary>
		void SetPlaying(bool playing)
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				p.isPlaying = playing;
		}
	}
}
