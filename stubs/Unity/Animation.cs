// Stand-in for Unity's UnityEngine.AnimationCurve, Keyframe and Animator (not the real engine): the
// members src/ calls, with Unity's cubic Hermite evaluation between keys.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private readonly Keyframe[] _keys;

		/// <summary>The keys are kept in time order.</summary>
		public AnimationCurve(params Keyframe[] keys)
		{
			_keys = (Keyframe[])keys.Clone();
			Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
		}

		public Keyframe[] keys => (Keyframe[])_keys.Clone();

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, tangent, tangent), new Keyframe(timeEnd, valueEnd, tangent, tangent));
		}

		/// <summary>
		/// Holds the first and last values outside the keys (0 with none); between two keys a cubic
		/// Hermite spline over the first key's outTangent and the second key's inTangent, or the
		/// first key's value when either tangent is infinite.
		/// </summary>
		public float Evaluate(float time)
		{
			if (_keys.Length == 0)
			{
				return 0f;
			}
			if (time <= _keys[0].time)
			{
				return _keys[0].value;
			}

			for (int i = 1; i < _keys.Length; i++)
			{
				Keyframe k0 = _keys[i - 1];
				Keyframe k1 = _keys[i];
				if (time > k1.time)
				{
					continue;
				}
				if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				{
					return k0.value;
				}

				float dt = k1.time - k0.time;
				float s = (time - k0.time) / dt;
				float s2 = s * s;
				float s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * dt * k0.outTangent
					+ (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
			}
			return _keys[_keys.Length - 1].value;
		}
	}

	public static class Animator
	{
		/// <summary>The 32-bit FNV-1a hash of the name's UTF-16 code units: the same in every run.</summary>
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name)
			{
				hash = (hash ^ c) * 16777619;
			}
			return unchecked((int)hash);
		}
	}
}
