// Stand-in for the game engine: colliders (a box or sphere around the object, for bounds) and Rigidbody.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		public Bounds bounds
		{
			get
			{
				Vector3 c = LocalCenter, s = LocalSize * 0.5f, min = Vector3.zero, max = Vector3.zero;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -s.x : s.x, (i & 2) == 0 ? -s.y : s.y, (i & 4) == 0 ? -s.z : s.z));
					min = i == 0 ? p : Vector3.Min(min, p);
					max = i == 0 ? p : Vector3.Max(max, p);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		/// <summary>
		/// Bounds enclose a cube of side 2 * radius, so rotation grows them; Unity bounds the
		/// sphere itself.
		/// </summary>
		internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
	}

	public class Rigidbody : Component
	{
		public bool freezeRotation;
	}
}
