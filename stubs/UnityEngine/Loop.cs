// Stand-in for the Unity engine (not the real engine): the player loop — object registry, lifecycle messages by reflection,
// Invoke, Destroy, level loading, Time, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		// The clocks add up in double, as the engine's own do, so long waits don't drift.
		internal static double t, unscaled, real, levelStart;
		internal static float dt = 1f / 30f, udt = 1f / 30f, fixedDt = 0.02f;
		internal static int frames;
		internal static bool inFixed;
		public static float deltaTime => inFixed ? fixedDt : dt;
		public static float unscaledDeltaTime => udt;
		public static float time => (float)t;
		/// <summary>
		/// This clock moves only by the frame times passed to Engine.Step, so it stands still
		/// between steps, unlike Unity, where realtimeSinceStartup reads the real wall clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)real;
		public static float timeSinceLevelLoad => (float)(t - levelStart);
		public static int frameCount => frames;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get { return fixedDt; } set { fixedDt = value; } }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner; internal string method; internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait; internal float until; internal int frame; internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done; internal float prog;
		public bool isDone => done;
		public float progress => done ? 1f : prog;
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		internal AsyncOperation Done() { done = true; prog = 1; return this; }
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> all = new List<Coroutine>();
		public static Coroutine Start(MonoBehaviour mb, IEnumerator e, string method)
		{
			var co = new Coroutine { owner = mb, method = method ?? NameOf(e), root = e };
			if (e == null) { co.done = true; return co; }
			if (mb.go == null || !mb.go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!"); co.done = true; return co; }
			co.stack.Push(e); all.Add(co); Advance(co); return co;
		}
		static string NameOf(IEnumerator e)
		{
			var n = e?.GetType().Name ?? ""; int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; break; }
				var top = co.stack.Peek(); bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
				if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) co.done = true; continue; }
				object y = top.Current;
				if (y is IEnumerator sub && !(y is CustomYieldInstruction)) { co.stack.Push(sub); continue; }
				co.wait = y; co.frame = Time.frameCount;
				if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
				break;
			}
			if (co.done) all.Remove(co);
		}
		static bool Ready(Coroutine co, int phase) // phase 0 = after Update, 1 = fixed, 2 = end of frame
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return phase == 2;
			if (w is WaitForFixedUpdate) return phase == 1 && Time.frameCount > co.frame;
			if (phase != 0 || co.frame >= Time.frameCount) return false;
			switch (w)
			{
				case WaitForSeconds _: return Time.time >= co.until;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				case WWW www: return www.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				default: return true;
			}
		}
		public static void Run(int phase)
		{
			foreach (var co in all.ToArray())
				if (!co.done && Ready(co, phase)) Advance(co);
			all.RemoveAll(c => c.done || !Object.Alive(c.owner));
		}
		public static void Stop(MonoBehaviour mb, string method) { foreach (var c in all) if (c.owner == mb && c.method == method) c.done = true; }
		public static void Stop(MonoBehaviour mb, IEnumerator e) { foreach (var c in all) if (c.owner == mb && (c.root == e || c.stack.Contains(e))) c.done = true; }
		public static void Stop(MonoBehaviour mb, Coroutine co) { if (co != null && co.owner == mb) co.done = true; }
		public static void StopAll(MonoBehaviour mb) { foreach (var c in all) if (c.owner == mb) c.done = true; }
		public static void Clear() => all.Clear();
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type t, string name)
		{
			if (cache.TryGetValue((t, name), out var r)) return r;
			var l = new List<MethodInfo>();
			for (var x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (var m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters && !l.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())) l.Add(m);
			return cache[(t, name)] = l.ToArray();
		}
		public static MethodInfo FindMethod(Type t, string name, bool withArg)
		{
			var ms = Methods(t, name);
			return ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
		}
		public static bool Has(Type t, string name) => Methods(t, name).Length > 0;
		// Calls a message method (public or private, 0 or 1 parameter); exceptions are logged as Unity does.
		public static bool Call(object target, string name, object arg = null, bool hasArg = false) => Call(target, name, arg, hasArg, out _);
		public static bool Call(object target, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			var ms = Methods(target.GetType(), name); if (ms.Length == 0) return false;
			MethodInfo m = null;
			if (hasArg) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			m ??= ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms[0];
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { hasArg && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg)) ? arg : Default(ps[0]) };
			try { result = m.Invoke(target, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
			catch (Exception ex) { Debug.LogException(ex); }
			return true;
		}
		static object Default(ParameterInfo p) => p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
		public static void Send(GameObject g, string m, object v, bool hasArg, SendMessageOptions o)
		{
			bool any = false;
			if (g != null && g.activeInHierarchy) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) any |= Call(c, m, v, hasArg);
			if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
		}
		public static void Upwards(GameObject g, string m, object v, bool hasArg, SendMessageOptions o)
		{
			bool any = false;
			for (var t = g.tr; t != null; t = t.parentField) if (t.go.activeInHierarchy) foreach (var c in t.go.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) any |= Call(c, m, v, hasArg);
			if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver!");
		}
		public static void Broadcast(GameObject g, string m, object v, bool hasArg, SendMessageOptions o)
		{
			bool any = BroadcastRec(g, m, v, hasArg);
			if (!any && o == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + m + " has no receiver!");
		}
		static bool BroadcastRec(GameObject g, string m, object v, bool hasArg)
		{
			if (!g.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) any |= Call(c, m, v, hasArg);
			foreach (var ch in g.tr.children.ToArray()) any |= BroadcastRec(ch.go, m, v, hasArg);
			return any;
		}
	}

	internal static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<(Object o, float at)> toDestroy = new List<(Object, float)>();
		class Inv { public MonoBehaviour mb; public string m; public float at, rate; }
		static readonly List<Inv> invokes = new List<Inv>();
		internal static int suspend;
		internal static bool inFrame;
		static readonly List<(string name, bool additive, AsyncOperation op)> loads = new List<(string, bool, AsyncOperation)>();

		public static void Reset()
		{
			foreach (var g in objects.ToArray()) g.destroyed = true;
			objects.Clear(); behaviours.Clear(); toDestroy.Clear(); invokes.Clear(); loads.Clear(); Coroutines.Clear();
			Time.t = Time.unscaled = Time.real = Time.levelStart = 0; Time.frames = 0; Time.timeScale = 1;
			Application.ResetState(); firstLoad = true;
		}
		public static void Register(GameObject g) { objects.Add(g); }
		public static IEnumerable<GameObject> Live() { foreach (var g in objects.ToArray()) if (!g.destroyed && !g.isTemplate) yield return g; }
		static bool Kept(Transform t) => t.go.dontDestroy || t.children.Any(Kept);
		public static IEnumerable<GameObject> Roots() => Live().Where(g => g.tr.parentField == null);

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		public static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (types.TryGetValue(name, out var t)) return t;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] ts; try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
				foreach (var x in ts) if (x.FullName == name || IsNamed(x, name)) { if (t == null || t.Namespace != null && x.Namespace == null) t = x; }
			}
			return types[name] = t;
		}
		public static bool IsNamed(Type t, string name) => t.Name == name || t.FullName == name;

		public static Component AddComponent(GameObject g, Type t)
		{
			if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract) { Debug.LogError("AddComponent: cannot add " + t); return null; }
			if (t == typeof(Transform)) return g.tr;
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 }) if (rt != null && g.GetComponent(rt) == null && !rt.IsAbstract) AddComponent(g, rt);
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = g; g.comps.Add(c);
			if (c is Behaviour b) { behaviours.Add(b); if (suspend == 0 && g.activeInHierarchy) Wake(b); }
			return c;
		}
		// Adds a component built elsewhere (clones, views) without RequireComponent or Awake.
		public static void Attach(GameObject g, Component c)
		{
			c.go = g; g.comps.Add(c);
			Cloner.FillSerializedDefaults(c);
			if (c is Behaviour b) behaviours.Add(b);
		}
		static void Wake(Behaviour b)
		{
			if (b.destroyed || !b.go.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Messages.Call(b, "Awake"); }
			if (b.enabledField && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy) { b.enabledCalled = true; Messages.Call(b, "OnEnable"); }
		}
		static void Sleep(Behaviour b)
		{
			if (b.enabledCalled) { b.enabledCalled = false; Messages.Call(b, "OnDisable"); }
			if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
		}
		static IEnumerable<GameObject> Tree(GameObject g) { yield return g; foreach (var c in g.tr.children.ToArray()) foreach (var x in Tree(c.go)) yield return x; }
		// Awake + OnEnable for every behaviour under g that is now active (used after building a scene or a clone).
		public static void Activate(GameObject g)
		{
			foreach (var x in Tree(g).ToList()) if (x.activeInHierarchy) foreach (var c in x.comps.ToArray()) if (c is Behaviour b) Wake(b);
		}
		public static void ActivationChanged(GameObject g, bool was)
		{
			if (suspend > 0 || g.isTemplate) return;
			bool now = g.activeInHierarchy;
			if (!was && now) Activate(g);
			else if (was && !now) foreach (var x in Tree(g).ToList()) foreach (var c in x.comps.ToArray()) if (c is Behaviour b) Sleep(b);
		}
		public static void EnabledChanged(Behaviour b)
		{
			if (suspend > 0 || b.go == null || !b.go.activeInHierarchy) return;
			if (b.enabledField) Wake(b); else if (b.enabledCalled) { b.enabledCalled = false; Messages.Call(b, "OnDisable"); }
		}

		public static void Destroy(Object o, float t)
		{
			if (!Object.Alive(o)) return;
			toDestroy.Add((o, Time.time + Math.Max(0, t)));
			// With no delay, and outside a stepped frame and a level load, the object is destroyed
			// at once here. Unity always waits until after the current Update loop before it
			// destroys anything.
			if (!inFrame && !Application.loading && t <= 0) DestroyNow(o);
		}
		public static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			if (o is GameObject g)
			{
				foreach (var x in Tree(g).ToList()) foreach (var c in x.comps.ToArray()) if (c is Behaviour b) Sleep(b);
				foreach (var x in Tree(g).ToList())
				{
					foreach (var c in x.comps.ToArray()) if (c is Behaviour b && b.awoken && !c.destroyed) Messages.Call(b, "OnDestroy");
					foreach (var c in x.comps) Unhook(c);
					x.destroyed = true; objects.Remove(x);
				}
				g.tr.parentField?.children.Remove(g.tr); g.tr.parentField = null;
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is Behaviour b) { Sleep(b); if (b.awoken) Messages.Call(b, "OnDestroy"); }
				Unhook(c); c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}
		static void Unhook(Component c)
		{
			c.destroyed = true;
			if (c is Behaviour b) behaviours.Remove(b);
			if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); invokes.RemoveAll(i => i.mb == mb); }
		}

		public static void AddInvoke(MonoBehaviour mb, string m, float time, float rate)
		{
			if (!Messages.Has(mb.GetType(), m)) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + m + " couldn't be called."); return; }
			invokes.Add(new Inv { mb = mb, m = m, at = Time.time + Math.Max(0, time), rate = rate });
		}
		public static void CancelInvoke(MonoBehaviour mb, string m) => invokes.RemoveAll(i => i.mb == mb && (m == null || i.m == m));
		public static bool IsInvoking(MonoBehaviour mb, string m) => invokes.Any(i => i.mb == mb && (m == null || i.m == m));
		static void RunInvokes()
		{
			foreach (var i in invokes.Where(x => Time.time >= x.at).ToList())
			{
				if (!invokes.Contains(i)) continue;
				if (!Object.Alive(i.mb)) { invokes.Remove(i); continue; }
				if (i.rate >= 0) i.at += Math.Max(i.rate, 1e-4f); else invokes.Remove(i);
				if (i.mb.go != null && i.mb.go.activeInHierarchy) Messages.Call(i.mb, i.m);
			}
		}

		public static void RequestLoad(string name, bool additive, AsyncOperation op)
		{
			loads.Add((name, additive, op));
			if (!inFrame && op == null) ProcessLoads();
		}
		static void ProcessLoads()
		{
			foreach (var l in loads.ToList())
			{
				if (l.op != null && !l.op.allowSceneActivation) { l.op.prog = 0.9f; continue; }
				if (l.op != null && l.op.prog < 0.5f) { l.op.prog = 0.5f; continue; } // async loads finish a frame later
				loads.Remove(l);
				DoLoad(l.name, l.additive);
				l.op?.Done();
			}
		}
		internal static bool firstLoad; // the boot scene gets no OnLevelWasLoaded, as in Unity
		static void DoLoad(string name, bool additive)
		{
			int index = Application.SceneIndex(name);
			if (!Views.SceneExists(name)) { Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings."); return; }
			Application.loading = true;
			if (!additive)
			{
				foreach (var g in Roots().ToList()) if (!Kept(g.tr)) DestroyNow(g);
				Application.levelIndex = index; Application.levelName = name; Time.levelStart = Time.t;
			}
			Views.LoadScene(name);
			Application.loading = false;
			bool wasFirst = firstLoad; firstLoad = false;
			if (!additive && !wasFirst)
				foreach (var b in behaviours.ToArray()) if (Object.Alive(b) && b.go.activeInHierarchy && b is MonoBehaviour) Messages.Call(b, "OnLevelWasLoaded", index, true);
		}

		public static void Step(float frameTime)
		{
			inFrame = true;
			try
			{
				Time.frames++; Time.udt = frameTime; Time.dt = frameTime * Time.timeScale;
				Time.t += Time.dt; Time.unscaled += frameTime; Time.real += frameTime;
				Input.NextFrame();
				fixedAcc += Time.dt;
				for (int n = 0; fixedAcc >= Time.fixedDt && n < 10; n++)
				{
					fixedAcc -= Time.fixedDt; Time.inFixed = true;
					try { foreach (var b in behaviours.ToArray()) if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Messages.Call(b, "FixedUpdate"); Coroutines.Run(1); }
					finally { Time.inFixed = false; }
				}
				if (fixedAcc > Time.fixedDt) fixedAcc = 0;
				for (int pass = 0; pass < 5; pass++)
				{
					var pending = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
					if (pending.Count == 0) break;
					foreach (var b in pending)
						if (!b.started && b.isActiveAndEnabled)
						{
							b.started = true;
							if (b is MonoBehaviour && Messages.Call(b, "Start", null, false, out object r) && r is IEnumerator e && b is MonoBehaviour mb) Coroutines.Start(mb, e, "Start");
						}
				}
				foreach (var b in behaviours.ToArray()) if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Messages.Call(b, "Update");
				RunInvokes();
				Coroutines.Run(0);
				foreach (var b in behaviours.ToArray()) if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Messages.Call(b, "LateUpdate");
				AudioSource.Tick();
				GUI.BeginPass();
				// OnGUI runs once per frame here. Unity calls it at least twice a frame, for a
				// layout event and a repaint event, and once more for each input event.
				foreach (var b in behaviours.ToArray()) if (b.started && b is MonoBehaviour && b.isActiveAndEnabled) Messages.Call(b, "OnGUI");
				Coroutines.Run(2);
				foreach (var d in toDestroy.Where(x => x.at <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.o); }
				toDestroy.RemoveAll(x => !Object.Alive(x.o));
				ProcessLoads();
			}
			finally { inFrame = false; }
		}
		static float fixedAcc;

		public static GameObject FindActive(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains('/'))
			{
				string p = name.TrimStart('/'); int i = p.IndexOf('/');
				string first = i < 0 ? p : p.Substring(0, i), rest = i < 0 ? "" : p.Substring(i + 1);
				foreach (var g in Roots()) if (g.name == first && g.activeInHierarchy)
					{ var t = rest == "" ? g.tr : g.tr.Find(rest); if (t != null && t.go.activeInHierarchy) return t.go; }
				if (name.StartsWith("/")) return null;
				foreach (var g in Live()) if (g.name == first && g.activeInHierarchy)
					{ var t = g.tr.Find(rest); if (t != null && t.go.activeInHierarchy) return t.go; }
				return null;
			}
			foreach (var g in Live()) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static IEnumerable<Behaviour> Behaviours() => behaviours.ToArray().Where(b => Object.Alive(b) && !b.go.isTemplate);
	}
}
