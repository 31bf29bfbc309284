// Stand-in for Unity's animation and particles: animators keep their parameters and the state last
// played, particle systems keep their playing state and particle count; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			return this.name == name;
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		public void SetTrigger(string name)
		{
			bools[name] = true;
		}

		public void ResetTrigger(string name)
		{
			bools[name] = false;
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool b;
			return bools.TryGetValue(name, out b) && b;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float f;
			return floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			states[layer < 0 ? 0 : layer] = new AnimatorStateInfo { name = stateName, normalizedTime = float.IsInfinity(normalizedTime) ? 0f : normalizedTime };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo s;
			states.TryGetValue(layerIndex, out s);
			return s;
		}
	}

	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				constantMin = constantMax = constant;
			}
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
		public int particleCount { get; private set; }

		public VelocityOverLifetimeModule velocityOverLifetime
		{
			get { return new VelocityOverLifetimeModule(this); }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				p.isPlaying = true;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				p.isPlaying = false;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}
	}
}
