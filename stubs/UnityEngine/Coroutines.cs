// Stand-in for the game engine: coroutines and what they can wait on.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		float until;

		// Ready to go on: the time has come, the request is done or the inner coroutine has ended; anything else waits one frame.
		internal bool Ready()
		{
			if (wait is WaitForSeconds) return Time.time >= until;
			var c = wait as CustomYieldInstruction;
			if (c != null) return !c.keepWaiting;
			var r = wait as Coroutine;
			return r == null || r.done;
		}

		// Runs the routine to its next yield that must wait.
		internal void Step()
		{
			do
			{
				try { done = !routine.MoveNext(); }
				catch (Exception e) { done = true; Debug.LogError(e); }
				if (done) return;
				wait = routine.Current;
			} while (wait is CustomYieldInstruction && !((CustomYieldInstruction)wait).keepWaiting); // a file read is done at once
			var w = wait as WaitForSeconds;
			if (w != null) until = Time.time + w.seconds;
			var inner = wait as IEnumerator;
			if (inner != null) wait = owner.StartCoroutine(inner);
		}
	}
}
