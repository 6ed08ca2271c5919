// Stand-in for the Unity engine (not the real engine): the object model — Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Object
	{
		static int nextId;
		internal bool destroyed;
		internal int id = ++nextId;
		string _name = "";
		public string name
		{
			get { return this is Component c && c.go != null ? c.go.name : _name; }
			set { if (this is Component c && c.go != null) c.go.name = value; else _name = value ?? ""; }
		}
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object u ? ReferenceEquals(this, u) : o == null && destroyed;
		public override int GetHashCode() => id;

		internal static bool Alive(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, null, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, position, rotation, null);

		public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
		public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
		public static void DestroyObject(Object obj) => Engine.Destroy(obj, 0);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject g = obj as GameObject ?? (obj as Component)?.go;
			// The object is marked; a scene load keeps every root that holds a marked object (a marked child taken out to the root survives on its own).
			if (g != null) g.dontDestroy = true;
		}

		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		// Like Unity: objects in the loaded scenes whose GameObject is active (and, for behaviours, any state).
		public static Object[] FindObjectsOfType(Type t)
		{
			var r = new List<Object>();
			if (t == typeof(GameObject) || t.IsAssignableFrom(typeof(GameObject)) && t != typeof(Object))
			{ foreach (var g in Engine.Live()) if (g.activeInHierarchy) r.Add(g); return r.ToArray(); }
			foreach (var g in Engine.Live())
				if (g.activeInHierarchy) foreach (var c in g.comps) if (!c.destroyed && t.IsInstanceOfType(c)) r.Add(c);
			if (t == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(t)) foreach (var s in ScriptableObject.all) if (Alive(s) && t.IsInstanceOfType(s)) r.Add(s);
			// Like Unity, the array is of the asked type, so "as T[]" works on it.
			if (!typeof(Object).IsAssignableFrom(t)) return r.ToArray();
			Object[] typed = (Object[])Array.CreateInstance(t, r.Count);
			r.CopyTo(typed);
			return typed;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeSelfField = true, dontDestroy, isTemplate;
		internal Transform tr;
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true) { foreach (var t in components) AddComponent(t); }
		internal GameObject(string name, bool register)
		{
			this.name = name;
			tr = new Transform(); tr.go = this; comps.Add(tr);
			if (register) Engine.Register(this);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !destroyed && !isTemplate && activeSelfField && (tr.parent == null || tr.parent.go.activeInHierarchy);
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy; activeSelfField = value;
			Engine.ActivationChanged(this, was);
		}
		public void SetActiveRecursively(bool value) { foreach (Transform t in tr) t.gameObject.SetActiveRecursively(value); SetActive(value); }

		public Component AddComponent(Type t) => Engine.AddComponent(this, t);
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className) { var t = Engine.FindType(className); return t == null ? null : AddComponent(t); }

		public Component GetComponent(Type t) { foreach (var c in comps) if (!c.destroyed && t.IsInstanceOfType(c)) return c; return null; }
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string type) { foreach (var c in comps) if (!c.destroyed && Engine.IsNamed(c.GetType(), type)) return c; return null; }
		public Component[] GetComponents(Type t) => comps.Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => comps.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		public void GetComponents<T>(List<T> res) { res.Clear(); res.AddRange(GetComponents<T>()); }
		public Component GetComponentInChildren(Type t) => GetComponentsInChildren(t, false).FirstOrDefault();
		public Component GetComponentInChildren(Type t, bool includeInactive) => GetComponentsInChildren(t, includeInactive).FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component[] GetComponentsInChildren(Type t) => GetComponentsInChildren(t, false);
		public Component[] GetComponentsInChildren(Type t, bool includeInactive)
		{
			var r = new List<Component>(); Collect(this, t, includeInactive, r); return r.ToArray();
		}
		static void Collect(GameObject g, Type t, bool inactive, List<Component> r)
		{
			if (!inactive && !g.activeInHierarchy && !g.isTemplate) return;
			if (!inactive && g.isTemplate && !g.activeSelfField) return;
			foreach (var c in g.comps) if (!c.destroyed && t.IsInstanceOfType(c)) r.Add(c);
			foreach (var ch in g.tr.children.ToArray()) Collect(ch.go, t, inactive, r);
		}
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> res) { res.Clear(); res.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> res) => GetComponentsInChildren(false, res);
		public Component GetComponentInParent(Type t) { for (var x = tr; x != null; x = x.parent) if (x.go.activeInHierarchy || x.go.isTemplate) { var c = x.go.GetComponent(t); if (c != null) return c; } return null; }
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public Component[] GetComponentsInParent(Type t, bool includeInactive = false)
		{
			var r = new List<Component>(); for (var x = tr; x != null; x = x.parent) if (includeInactive || x.go.activeInHierarchy || x.go.isTemplate) r.AddRange(x.go.GetComponents(t)); return r.ToArray();
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();

		public void SendMessage(string m) => Messages.Send(this, m, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string m, object v) => Messages.Send(this, m, v, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string m, SendMessageOptions o) => Messages.Send(this, m, null, false, o);
		public void SendMessage(string m, object v, SendMessageOptions o) => Messages.Send(this, m, v, true, o);
		public void SendMessageUpwards(string m) => Messages.Upwards(this, m, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string m, object v) => Messages.Upwards(this, m, v, true, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string m, SendMessageOptions o) => Messages.Upwards(this, m, null, false, o);
		public void SendMessageUpwards(string m, object v, SendMessageOptions o) => Messages.Upwards(this, m, v, true, o);
		public void BroadcastMessage(string m) => Messages.Broadcast(this, m, null, false, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string m, object v) => Messages.Broadcast(this, m, v, true, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string m, SendMessageOptions o) => Messages.Broadcast(this, m, null, false, o);
		public void BroadcastMessage(string m, object v, SendMessageOptions o) => Messages.Broadcast(this, m, v, true, o);

		// Legacy shortcuts (Unity 4).
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Camera camera => GetComponent<Camera>();
		public Animation animation => GetComponent<Animation>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Light light => GetComponent<Light>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
		public GUIText guiText => GetComponent<GUIText>();
		public GUITexture guiTexture => GetComponent<GUITexture>();

		public static GameObject Find(string name) => Engine.FindActive(name);
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		/// <summary>
		/// An undefined tag just gives an empty array here, so FindWithTag gives null, whereas
		/// Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.tr;
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool inactive) => go.GetComponentInChildren<T>(inactive);
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool inactive) => go.GetComponentsInChildren<T>(inactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public void SendMessage(string m) => go.SendMessage(m);
		public void SendMessage(string m, object v) => go.SendMessage(m, v);
		public void SendMessage(string m, SendMessageOptions o) => go.SendMessage(m, o);
		public void SendMessage(string m, object v, SendMessageOptions o) => go.SendMessage(m, v, o);
		public void SendMessageUpwards(string m, SendMessageOptions o) => go.SendMessageUpwards(m, o);
		public void SendMessageUpwards(string m, object v, SendMessageOptions o) => go.SendMessageUpwards(m, v, o);
		public void BroadcastMessage(string m) => go.BroadcastMessage(m);
		public void BroadcastMessage(string m, object v) => go.BroadcastMessage(m, v);
		public void BroadcastMessage(string m, SendMessageOptions o) => go.BroadcastMessage(m, o);
		public void BroadcastMessage(string m, object v, SendMessageOptions o) => go.BroadcastMessage(m, v, o);
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Camera camera => go.camera;
		public Animation animation => go.animation;
		public AudioSource audio => go.audio;
		public Light light => go.light;
		public Rigidbody rigidbody => go.rigidbody;
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true, awoken, started, enabledCalled;
		public bool enabled
		{
			get { return enabledField; }
			set { if (enabledField == value) return; enabledField = value; Engine.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy && !destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1);
		public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
		public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.FindMethod(GetType(), methodName, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Coroutines.Start(this, e, methodName);
		}
		public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
		public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
		public void StopAllCoroutines() => Coroutines.StopAll(this);
	}

	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> all = new List<ScriptableObject>();
		public ScriptableObject() { all.Add(this); }
		public static ScriptableObject CreateInstance(Type t)
		{
			var s = (ScriptableObject)Activator.CreateInstance(t, true);
			Messages.Call(s, "Awake"); Messages.Call(s, "OnEnable"); return s;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
	/// <summary>
	/// Only the one- and two-type constructors exist, so m_Type2 is never set, while Unity also
	/// takes a third required type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public Type m_Type0, m_Type1, m_Type2; public RequireComponent(Type t) { m_Type0 = t; } public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; } }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
}
