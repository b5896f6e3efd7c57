// Stand-in for the game engine: EngineHost, the host's part (scene life, the frame loop, typed commands, the text screen).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static TextWriter Log = Console.Error;
		public static float FrameStep = 1f / 30f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Invoker> timers = new List<Invoker>();
		internal static List<KeyValuePair<float, Object>> pending = new List<KeyValuePair<float, Object>>();
		static List<string> gui = new List<string>(), shown = new List<string>();
		static bool building, focused;
		static GameObject hover;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, MemberInfo[]> shows = new Dictionary<Type, MemberInfo[]>();

		public static void BeginScene() { building = true; }
		public static void EndScene()
		{
			building = false;
			Refresh(objects.SelectMany(g => g.comps));
		}

		// Brings components in line with their object's activation: Awake once when first active, then OnEnable/OnDisable.
		internal static void Refresh(GameObject g) { Refresh(g.Tree(false).SelectMany(x => x.comps)); }
		/// <summary>
		/// Every Awake in a batch runs before any OnEnable in it, while Unity calls each script's
		/// OnEnable straight after its own Awake.
		/// </summary>
		internal static void Refresh(IEnumerable<Component> components)
		{
			if (building) return;
			var l = components.ToList();
			foreach (Component c in l)
				if (!c.awoken && !c.dead && c.gameObject.activeInHierarchy)
				{
					c.awoken = true;
					Send(c, "Awake", null);
				}
			foreach (Behaviour b in l.OfType<Behaviour>())
			{
				bool want = !b.dead && b.awoken && b.en && b.gameObject.activeInHierarchy;
				if (want == b.on) continue;
				b.on = want;
				Send(b, want ? "OnEnable" : "OnDisable", null);
			}
		}

		internal static void Kill(Object o)
		{
			if (o == null) return;
			var g = o as GameObject;
			var c = o as Component;
			if (g != null)
			{
				List<GameObject> all = g.Tree(false).ToList();
				foreach (Component k in all.SelectMany(x => x.comps).ToList()) End(k);
				g.transform.Link(null);
				foreach (GameObject x in all)
				{
					x.dead = true;
					x.comps.ForEach(k => k.dead = true);
				}
				objects.RemoveAll(x => x.dead);
			}
			else if (c != null)
			{
				End(c);
				c.go.comps.Remove(c);
			}
			o.dead = true;
		}
		static void End(Component c)
		{
			var b = c as Behaviour;
			if (b != null && b.on)
			{
				b.on = false;
				Send(b, "OnDisable", null);
			}
			if (c.awoken) Send(c, "OnDestroy", null);
		}

		// A message by name to a script: a method of any access with 0 or 1 parameter, looked up once per type; a typed (string) argument is converted to a number or bool parameter.
		internal static bool Send(Component c, string name, object arg)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m != null) Call(c, m, arg);
			return m != null;
		}
		static MethodInfo Method(Type t, string name)
		{
			MethodInfo m;
			if (methods.TryGetValue((t, name), out m)) return m;
			for (Type x = t; m == null && x.Assembly != typeof(Object).Assembly; x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(i => i.Name == name && i.GetParameters().Length <= 1);
			return methods[(t, name)] = m;
		}
		static object Call(Component c, MethodInfo m, object arg)
		{
			Type p = m.GetParameters().Select(x => x.ParameterType).FirstOrDefault();
			try
			{
				return m.Invoke(c, p == null ? null : new[] { arg is string && p.IsPrimitive ? To((string)arg, p) : arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) });
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
				return null;
			}
		}

		static List<MonoBehaviour> Live() { return objects.SelectMany(g => g.comps).OfType<MonoBehaviour>().Where(b => b.on).ToList(); }
		static void Each(string message)
		{
			foreach (MonoBehaviour b in Live()) if (b.on && b.started) Send(b, message, null);
		}

		// The first frame loads the built scene (Awake, OnEnable), after what the inspector (`set`) gave it.
		public static void Frame()
		{
			if (building) EndScene();
			if (!focused)
			{
				focused = true;
				foreach (MonoBehaviour b in Live()) Send(b, "OnApplicationFocus", true);
			}
			foreach (MonoBehaviour b in Live())
			{
				if (!b.on || b.started) continue;
				b.started = true;
				MethodInfo m = Method(b.GetType(), "Start");
				var r = m == null ? null : Call(b, m, null) as IEnumerator;
				if (r != null) b.StartCoroutine(r);
			}
			Mouse();
			// No FixedUpdate is ever sent, unlike Unity's physics step.
			Each("Update");
			foreach (Coroutine c in routines.ToList())
			{
				if (c.done) continue;
				if (c.owner.dead || !c.owner.gameObject.activeInHierarchy) c.done = true;
				else if (c.Ready()) c.Step();
			}
			routines.RemoveAll(c => c.done);
			timers.RemoveAll(t => t.owner.dead);
			foreach (Invoker t in timers.ToList())
				while (timers.Contains(t) && t.due <= Time.time)
				{
					if (t.rate < 0f) timers.Remove(t);
					else t.due += t.rate;
					Send(t.owner, t.method, null);
					if (t.rate == 0f) break;
				}
			Each("LateUpdate");
			gui.Clear();
			// OnGUI runs once a frame here; Unity calls it once per GUI event, at least for layout
			// and repaint.
			Each("OnGUI");
			shown = gui.ToList();
			foreach (Camera cam in objects.SelectMany(g => g.comps).OfType<Camera>().Where(k => k.on).ToList())
				foreach (MonoBehaviour b in cam.gameObject.comps.OfType<MonoBehaviour>().Where(b => b.on).ToList()) Send(b, "OnPostRender", null);
			var due = pending.Where(p => p.Key <= Time.time).ToList();
			pending.RemoveAll(p => p.Key <= Time.time);
			foreach (var p in due) Kill(p.Value);
			// Game time moves by the fixed FrameStep each frame, whatever the wall clock does,
			// unlike Unity's Time.time, which follows real time.
			Time.time += FrameStep;
			Input.EndFrame();
		}
		// OnMouseOver to the object whose collider is nearest under the pointer, OnMouseExit when the pointer leaves it.
		static void Mouse()
		{
			Camera cam = Camera.main;
			GameObject hit = null;
			float best = float.MaxValue;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				foreach (Collider c in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Collider>().Where(c => c.enabled).ToList())
				{
					// The hit test uses each collider's axis-aligned bounds, where Unity's physics
					// raycast uses the collider's own shape.
					float d = Distance(ray, c.bounds);
					if (d < best)
					{
						best = d;
						hit = c.gameObject;
					}
				}
			}
			if (hover != null && hover != hit) hover.Deliver("OnMouseExit", null);
			hover = hit;
			// Unity would send OnMouseEnter when the pointer first reaches an object; this host
			// never sends it.
			if (hit != null) hit.Deliver("OnMouseOver", null);
		}
		static float Distance(Ray r, Bounds b)
		{
			float near = 0f, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float t1 = (b.min[i] - r.origin[i]) / r.direction[i], t2 = (b.max[i] - r.origin[i]) / r.direction[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			return near <= far ? near : float.MaxValue;
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++) Frame();
		}

		public static void AddGuiText(string text) { gui.Add(text); }

		internal static GameObject Find(string name, bool inactive)
		{
			bool rootOnly = name.StartsWith("/");
			if (rootOnly) name = name.Substring(1);
			int i = name.IndexOf('/');
			string first = i < 0 ? name : name.Substring(0, i);
			foreach (GameObject g in objects)
			{
				if (g.name != first || rootOnly && g.transform.parent != null) continue;
				Transform t = i < 0 ? g.transform : g.transform.Find(name.Substring(i + 1));
				if (t != null && (inactive || t.gameObject.activeInHierarchy)) return t.gameObject;
			}
			return null;
		}

		public static string Command(string line)
		{
			string[] a = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
			string r = "";
			int n = 1;
			bool inspector = building && a.Length > 0 && a[0] == "set"; // before the scene loads, as the inspector's values
			if (building && !inspector) EndScene();
			try
			{
				switch (a.Length == 0 ? "" : a[0])
				{
					case "quit":
						foreach (MonoBehaviour b in Live()) Send(b, "OnApplicationQuit", null);
						return null;
					case "frames": n = int.Parse(a[1]); break;
					case "key": Input.keys.Add(a[1].ToLowerInvariant()); break;
					case "scroll": Input.scroll = F(a[1]); break;
					case "screen": r = ScreenText(); break;
					case "mouse":
						if (a[1] == "move") Input.Move(F(a[2]), F(a[3]));
						else
						{
							int btn = int.Parse(a[1]);
							bool down = a[2] == "down";
							Input.Move(F(a[3]), F(a[4]));
							Input.held[btn] = down;
							(down ? Input.down : Input.up)[btn] = true;
						}
						break;
					case "click":
					case "drag":
					case "send":
					case "set":
						string name = a[0] == "click" ? string.Join(" ", a.Skip(1)) : a[1];
						GameObject g = Find(name, false) ?? (a[0] == "send" || a[0] == "set" ? Find(name, true) : null); // only what is shown can be clicked or dragged
						if (g == null) r = "no object " + name;
						else if (a[0] == "send") g.SendMessage(a[2], a.Length > 3 ? string.Join(" ", a.Skip(3)) : null);
						else if (a[0] == "set") r = Set(g, a[2], a[3], string.Join(" ", a.Skip(4)));
						else if (a[0] == "drag") Drag(g, a[2]);
						else if (g.GetComponent<UI.Button>() != null) Handle(g.GetComponent<UI.Button>().onClick.Invoke);
						else if (g.GetComponent<UI.Toggle>() is UI.Toggle t) Handle(() => t.onValueChanged.Invoke(t.isOn = !t.isOn));
						else g.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
						break;
					case "": break;
					default: r = "unknown command: " + line.Trim(); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
			{
				return "bad command: " + line.Trim();
			}
			Frames(inspector ? 0 : n);
			return r;
		}
		// A control's handler that throws is logged and the host goes on, as the engine's event system does.
		static void Handle(Action handler)
		{
			try { handler(); }
			catch (Exception e) { Debug.LogError(e); }
		}
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static object To(string s, Type t) { return Convert.ChangeType(s, t, CultureInfo.InvariantCulture); }

		// The inspector: a public field of a component (by its class name) on the object.
		static string Set(GameObject g, string component, string field, string value)
		{
			Component c = g.comps.FirstOrDefault(x => x.GetType().Name == component);
			FieldInfo f = c == null ? null : c.GetType().GetField(field);
			if (f == null) return "no field " + component + "." + field + " on " + g.name;
			f.SetValue(c, To(value, f.FieldType));
			return "";
		}

		// A mouse drag on a slider: pointer down (uGUI's EventTrigger, NGUI's OnPress), the value, a frame, pointer up.
		static void Drag(GameObject g, string value)
		{
			float v = F(value);
			Press(g, true);
			UI.Slider s = g.GetComponent<UI.Slider>();
			if (s != null) Handle(() => s.onValueChanged.Invoke(s.value = v));
			else Set(g, "UISlider", "sliderValue", value);
			Frame();
			Press(g, false);
		}
		static void Press(GameObject g, bool down)
		{
			EventSystems.EventTrigger t = g.GetComponent<EventSystems.EventTrigger>();
			if (t != null) Handle(() => t.Execute(down ? EventSystems.EventTriggerType.PointerDown : EventSystems.EventTriggerType.PointerUp));
			g.SendMessage("OnPress", down, SendMessageOptions.DontRequireReceiver);
		}

		public static string ScreenText()
		{
			var sb = new StringBuilder();
			foreach (GameObject g in objects.Where(x => x.transform.parent == null && x.activeSelf).ToList()) Lines(g, 0, sb);
			foreach (string s in shown) sb.AppendLine("GUI: " + s);
			return sb.ToString().TrimEnd();
		}
		// Writes the object's line and its children's; objects below the root without text or alpha in or under them are left out.
		static bool Lines(GameObject g, int depth, StringBuilder sb)
		{
			var sub = new StringBuilder();
			foreach (Transform c in g.transform.children.ToList()) if (c.gameObject.activeSelf) Lines(c.gameObject, depth + 1, sub);
			string texts = string.Concat(g.comps.Select(Shown));
			if (depth > 0 && texts.Length == 0 && sub.Length == 0) return false;
			sb.Append(' ', depth * 2).Append(g.name).Append(' ').Append(g.transform.position).Append(texts).AppendLine().Append(sub);
			return true;
		}
		static string Shown(Component c)
		{
			MemberInfo[] ms;
			Type t = c.GetType();
			if (!shows.TryGetValue(t, out ms)) shows[t] = ms = new[] { Member(t, "text", typeof(string)), Member(t, "color", null), Member(t, "alpha", typeof(float)) };
			if (ms[0] == null) return ms[2] == null ? "" : " alpha " + Value(ms[2], c);
			string s = " \"" + Value(ms[0], c) + "\"";
			return ms[1] == null ? s : s + " " + Value(ms[1], c);
		}
		static MemberInfo Member(Type t, string name, Type type)
		{
			PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (p != null && (type == null || p.PropertyType == type)) return p;
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
			return f != null && (type == null || f.FieldType == type) ? f : null;
		}
		static object Value(MemberInfo m, object o) { return m is PropertyInfo ? ((PropertyInfo)m).GetValue(o) : ((FieldInfo)m).GetValue(o); }

		public static void Run(TextReader input, TextWriter output)
		{
			var q = new BlockingCollection<string>();
			new Thread(() =>
			{
				string l;
				while ((l = input.ReadLine()) != null) q.Add(l);
				q.CompleteAdding();
			}) { IsBackground = true }.Start();
			var clock = Stopwatch.StartNew();
			string line, r;
			while (true)
			{
				// The first frame waits for the first line other than `set`, so the `set` lines given first are in place before the scene loads, as the inspector's values.
				if (q.TryTake(out line, Time.time == 0f ? Timeout.Infinite : Math.Max(0, (int)(FrameStep * 1000 - clock.ElapsedMilliseconds))))
				{
					if ((r = Command(line)) == null) return;
					if (r.Length > 0) output.WriteLine(r);
					output.Flush();
				}
				else if (q.IsCompleted)
				{
					Command("quit");
					return;
				}
				else Frame();
				clock.Restart();
			}
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.Where(x => x.transform.parent == null).ToList()) Kill(g);
			objects.Clear();
			routines.Clear();
			timers.Clear();
			pending.Clear();
			gui.Clear();
			shown.Clear();
			building = focused = false;
			hover = null;
			Time.time = 0f;
			Input.EndFrame();
			Input.held = new bool[3];
			Input.mousePosition = Vector3.zero;
		}
	}
}
