// Stand-in for the game engine: GameObject (components, activation, lookup, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool self = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type tt = components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
			transform = (Transform)Attach((Component)Activator.CreateInstance(tt, true));
			EngineHost.objects.Add(this);
			foreach (Type t in components) if (t != tt) AddComponent(t);
		}

		internal Component Attach(Component c) { c.go = this; comps.Add(c); return c; }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type q in r.types) if (GetComponent(q) == null) AddComponent(q);
			Component c = Attach((Component)Activator.CreateInstance(componentType, true));
			EngineHost.Refresh(new[] { c });
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return comps.FirstOrDefault(type.IsInstanceOfType); }
		public Component GetComponent(string type) { return comps.FirstOrDefault(c => c.GetType().Name == type); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return Tree(true).SelectMany(g => g.comps).OfType<T>().ToArray(); }

		// This object and its descendants in hierarchy order; with activeOnly, inactive children are skipped with theirs.
		internal IEnumerable<GameObject> Tree(bool activeOnly)
		{
			yield return this;
			foreach (Transform c in transform.children.ToArray())
				if (!activeOnly || c.gameObject.self)
					foreach (GameObject g in c.gameObject.Tree(activeOnly)) yield return g;
		}

		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			EngineHost.Refresh(this);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (GameObject g in Tree(false)) g.self = state;
			EngineHost.Refresh(this);
		}

		public static GameObject Find(string name) { return EngineHost.Find(name, false); }
		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			// Adds a plain Collider, where Unity gives a cube a BoxCollider.
			g.AddComponent<Collider>();
			return g;
		}

		internal bool Deliver(string methodName, object value)
		{
			bool any = false;
			foreach (Component c in comps.ToArray()) any |= c is MonoBehaviour && EngineHost.Send(c, methodName, value);
			return any;
		}
		static void Check(bool any, string methodName, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Check(Deliver(methodName, value), methodName, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (GameObject g in Tree(true).ToList()) any |= g.Deliver(methodName, parameter);
			Check(any, methodName, options);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
	}
}
