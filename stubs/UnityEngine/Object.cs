// Stand-in for the game engine: Object (life and death, Instantiate as the serializer's deep copy, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
#pragma warning disable 660, 661 // identity stays by reference; only == and != know about destroyed objects
	public class Object
	{
		internal bool dead;
		string nm = "";
		public HideFlags hideFlags;

		public virtual string name { get { return nm; } set { nm = value; } }

		public static implicit operator bool(Object exists) { return exists != null; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = (object)x == null || x.dead, yn = (object)y == null || y.dead;
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Copy(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Copy(original, true, position, rotation); }

		public static void Destroy(Object obj, float t = 0f) { EngineHost.pending.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); }
		/// <summary>
		/// Ignores allowDestroyingAssets; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { EngineHost.Kill(obj); }
		/// <summary>
		/// Empty body: nothing is marked, unlike Unity, which keeps the target through scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		static Object Copy(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			Component oc = original as Component;
			GameObject g = oc != null ? oc.gameObject : original as GameObject;
			Object r;
			if (g == null)
			{
				Type t = original.GetType();
				ConstructorInfo k = t.GetConstructor(new[] { t });
				// A plain Object is copied by a constructor taking its own type, or else by a
				// shallow MemberwiseClone, not by Unity's serialized copy.
				r = k != null ? (Object)k.Invoke(new object[] { original }) : (Object)original.MemberwiseClone();
				r.name = original.name + "(Clone)";
				return r;
			}
			var map = new Dictionary<Object, Object>();
			GameObject n = Clone(g, null, map);
			foreach (var kv in map)
			{
				if (!(kv.Key is Component)) continue;
				CopyFields(kv.Key, kv.Value, map);
				Behaviour b = kv.Key as Behaviour;
				if (b != null) ((Behaviour)kv.Value).en = b.en;
			}
			n.transform.localPosition = place ? position : g.transform.position;
			n.transform.localRotation = place ? rotation : g.transform.rotation;
			n.name = g.name + "(Clone)";
			EngineHost.Refresh(n);
			return oc != null ? map[oc] : n;
		}

		static GameObject Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var n = new GameObject(g.name, g.transform.GetType()) { tag = g.tag, layer = g.layer, hideFlags = g.hideFlags };
			n.self = g.self;
			map[g] = n;
			map[g.transform] = n.transform;
			foreach (Component c in g.comps.Skip(1)) map[c] = n.Attach((Component)Activator.CreateInstance(c.GetType(), true));
			n.transform.Link(parent);
			foreach (Transform c in g.transform.children) Clone(c.gameObject, n.transform, map);
			return n;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			// Copies public fields and auto-property backing fields only; Unity's copy also takes
			// private fields marked SerializeField and skips backing fields without it.
			for (Type t = from.GetType(); t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.Name[0] == '<') && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serialized(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v is ValueType) return v;
			Object o = v as Object;
			Object m;
			if ((object)o != null) return map.TryGetValue(o, out m) ? m : o;
			Type t = v.GetType();
			Array a = v as Array;
			if (a != null)
			{
				a = (Array)a.Clone();
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map));
				return l;
			}
			object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, map);
			return n;
		}
	}
}
