// Stand-in for the game engine: the Android host bridge, recording every call the viewer makes to the host app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<string> HostCalls = new List<string>();
		protected readonly string className;

		internal AndroidJavaObject(string className) { this.className = className; }

		public override string ToString() { return className; }

		void Record(string methodName, object[] args)
		{
			string call = methodName + "(" + string.Join(",", args.Select(a => a is bool ? a.ToString().ToLowerInvariant() : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
			HostCalls.Add(call);
			EngineHost.Log.WriteLine("Android host " + className + ": " + call);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			return typeof(FieldType) == typeof(AndroidJavaObject) ? (FieldType)(object)new AndroidJavaObject(className + "." + fieldName) : default(FieldType);
		}

		/// <summary>
		/// Unlike Unity, which calls into Java, this stub only records the call; any return type
		/// other than AndroidJavaObject gives that type's default.
		/// </summary>
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)new AndroidJavaObject(className + "." + methodName + "()") : default(ReturnType);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
