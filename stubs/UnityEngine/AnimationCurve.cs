// Stand-in for the game engine: AnimationCurve and Keyframe (cubic Hermite between keys, clamped outside).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[System.Serializable]
	public class AnimationCurve
	{
		List<Keyframe> k { get; set; } = new List<Keyframe>(); // copied with its owner, as the engine serializes curves
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys
		{
			get { return k.ToArray(); }
			set { k = new List<Keyframe>(value); k.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public Keyframe this[int index] { get { return k[index]; } }
		public int length { get { return k.Count; } }
		// Index of the first key at or after time (k.Count when none).
		int Find(float time)
		{
			int lo = 0, hi = k.Count;
			if (hi > 0 && k[hi - 1].time < time) return hi;
			while (lo < hi) { int m = (lo + hi) / 2; if (k[m].time < time) lo = m + 1; else hi = m; }
			return lo;
		}
		public int AddKey(Keyframe key)
		{
			int i = Find(key.time);
			if (i < k.Count && k[i].time == key.time) return -1;
			k.Insert(i, key);
			return i;
		}
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i >= 0) SmoothTangents(i, 0f);
			return i;
		}
		// Both tangents become the blend of the slopes to the neighbouring keys (weight 0: their mean).
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= k.Count) return;
			Keyframe c = k[index];
			float m;
			if (k.Count < 2) m = 0f;
			else if (index == 0) m = Slope(k[0], k[1]);
			else if (index == k.Count - 1) m = Slope(k[index - 1], c);
			else m = Slope(k[index - 1], c) * (1f + weight) * 0.5f + Slope(c, k[index + 1]) * (1f - weight) * 0.5f;
			c.inTangent = c.outTangent = m;
			k[index] = c;
		}
		static float Slope(Keyframe a, Keyframe b) { return b.time > a.time ? (b.value - a.value) / (b.time - a.time) : 0f; }
		/// <summary>
		/// There are no wrap modes here: outside the keys the end value is always held, which Unity
		/// does only under its default clamping modes.
		/// </summary>
		public float Evaluate(float time)
		{
			int n = k.Count;
			if (n == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[n - 1].time) return k[n - 1].value;
			int i = Find(time);
			Keyframe a = k[i - 1], b = k[i];
			if (b.time == time) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (3f * s2 - 2f * s3) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
