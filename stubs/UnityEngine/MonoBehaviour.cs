// Stand-in for the game engine: MonoBehaviour, the base of scripts (coroutines, Invoke timers, print).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, routine = routine };
			EngineHost.routines.Add(c);
			c.Step();
			return c;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.timers.Add(new Invoker { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
		}
		public void CancelInvoke(string methodName) { EngineHost.timers.RemoveAll(t => ReferenceEquals(t.owner, this) && t.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	// One pending Invoke or InvokeRepeating (rate < 0: once).
	class Invoker
	{
		public MonoBehaviour owner;
		public string method;
		public float due, rate;
	}
}
