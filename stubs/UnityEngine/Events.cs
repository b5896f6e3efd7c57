// Stand-in for the game engine: UnityEvent and its listeners, and the editor's UnityEventTools that stores a persistent one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> calls = new List<Delegate>();
		public void RemoveAllListeners() { calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	// A listener as a scene or prefab file stores it: the target and the method by name; Instantiate remaps the target to the copy.
	[Serializable]
	class PersistentCall
	{
		public Component target;
		public string methodName;
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		internal List<PersistentCall> persistent { get; set; } = new List<PersistentCall>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (PersistentCall p in persistent.ToArray()) EngineHost.Send(p.target, p.methodName, arg0);
			foreach (UnityAction<T0> a in calls.ToArray()) a(arg0);
		}
	}
}

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		public static void AddPersistentListener<T0>(UnityEngine.Events.UnityEvent<T0> unityEvent, UnityEngine.Events.UnityAction<T0> call)
		{
			unityEvent.persistent.Add(new UnityEngine.Events.PersistentCall { target = (UnityEngine.Component)call.Target, methodName = call.Method.Name });
		}
	}
}
