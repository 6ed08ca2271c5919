// Stand-in for the Unity engine (not the real engine): rendering, audio, animation, particles, navigation and lights keep state and draw or play nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, PVRTC_RGB2 = 30, PVRTC_RGBA2, PVRTC_RGB4, PVRTC_RGBA4, ETC_RGB4 = 34 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7 }
	public enum LightType { Spot, Directional, Point, Area }
	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }
	public enum LightShadows { None, Hard, Soft }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend, Additive }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum ParticleSystemSimulationSpace { Local, World }

	public class Shader : Object
	{
		public static Shader Find(string name) => new Shader { name = name };
	}
	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}
	public class Texture2D : Texture
	{
		Color[] px;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int w, int h) { width = w; height = h; px = new Color[Math.Max(1, w * h)]; }
		public Texture2D(int w, int h, TextureFormat f, bool mipmap) : this(w, h) { format = f; }
		int I(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
		public Color GetPixel(int x, int y) => px.Length == width * height ? px[I(x, y)] : Color.clear;
		/// <summary>
		/// Apply does nothing in this stub, unlike Unity, which uploads the changed pixels to the
		/// GPU.
		/// </summary>
		public void Apply() { }
		public bool Resize(int w, int h) { width = w; height = h; px = new Color[Math.Max(1, w * h)]; return true; }
		/// <summary>
		/// ReadPixels leaves the texture unchanged in this stub, unlike Unity, which copies pixels
		/// from the active render target into it.
		/// </summary>
		public void ReadPixels(Rect r, int x, int y) { }
		// Image files are not decoded: the texture stays a blank placeholder; the bytes are kept for EncodeToPNG.
		byte[] raw;
		/// <summary>
		/// LoadImage keeps the texture's width and height in this stub, unlike Unity, which resizes
		/// the texture to the loaded image.
		/// </summary>
		public bool LoadImage(byte[] data) { raw = data; return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() => raw ?? new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
	}
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public bool isCubemap { get; set; }
		public bool useMipMap { get; set; }
		public RenderTextureFormat format { get; set; }
		public RenderTexture(int w, int h, int d) { width = w; height = h; depth = d; }
		public RenderTexture(int w, int h, int d, RenderTextureFormat f) : this(w, h, d) { format = f; }
		public bool Create() => true;
	}
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Material() : this((Shader)null) { }
		public Material(Shader s) { shader = s ?? Shader.Find("Diffuse"); props["_Color"] = Color.white; }
		public Material(Material m) { shader = m.shader; name = m.name; renderQueue = m.renderQueue; foreach (var kv in m.props) props[kv.Key] = kv.Value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		T Get<T>(string k, T d) => props.TryGetValue(k, out var v) && v is T t ? t : d;
		/// <summary>
		/// HasProperty is always true in this stub, unlike Unity, which returns false for
		/// properties the material's shader lacks.
		/// </summary>
		public bool HasProperty(string n) => true;
		public void SetColor(string n, Color c) => props[n] = c;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetTexture(string n, Texture t) => props[n] = t;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureOffset(string n, Vector2 o) => props[n + "_ST_o"] = o;
		public Vector2 GetTextureOffset(string n) => Get(n + "_ST_o", Vector2.zero);
		public void SetTextureScale(string n, Vector2 s) => props[n + "_ST_s"] = s;
		public Vector2 GetTextureScale(string n) => Get(n + "_ST_s", Vector2.one);
		public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
		public int vertexCount => vertices.Length;
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
		public void Clear(bool keepLayout) => Clear();
		public void RecalculateBounds() { if (vertices.Length == 0) return; var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b; }
		/// <summary>
		/// Every normal is set to Vector3.up in this stub, unlike Unity, which computes normals
		/// from the triangles.
		/// </summary>
		public void RecalculateNormals() { normals = vertices.Select(_ => Vector3.up).ToArray(); }
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ??= new Mesh { name = name }; } set { sharedMesh = value; } }
	}
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = { new Material() };
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; } }
		/// <summary>
		/// material returns the shared material itself in this stub, unlike Unity, which gives the
		/// renderer its own copy on first access. Changes made through it here therefore reach
		/// every user of that material.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value ?? new Material[0]; } }
		/// <summary>
		/// isVisible depends only on the enabled and active state in this stub, unlike Unity, where
		/// it is true only while some camera sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		// World bounds: the mesh's bounds (or a unit box) through the transform.
		public virtual Bounds bounds { get { var m = GetComponent<MeshFilter>()?.sharedMesh; var b = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one); return Collider.Box(transform, b.center, b.size); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh; public Transform[] bones = new Transform[0];
		public bool updateWhenOffscreen;
	}
	public class ParticleRenderer : Renderer { }
	public class Projector : Behaviour { public Material material; public float fieldOfView = 30; public bool orthographic; }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point; public Color color = Color.white; public float intensity = 1, range = 10;
		public int cullingMask = -1; public LightRenderMode renderMode; public LightShadows shadows;
	}
	public class Flare : Object { }
	public class TextMesh : Component
	{
		public string text = "";
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 1;
		public static AudioClip Create(string name, int len, int ch, int freq, bool _3d, bool stream) => new AudioClip { name = name, frequency = freq, channels = ch, length = len / (float)Math.Max(1, freq) };
		public static AudioClip Create(string name, int len, int ch, int freq, bool stream) => Create(name, len, ch, freq, false, stream);
	}
	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> playing = new List<AudioSource>();
		public AudioClip clip; public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500, spread;
		public bool loop, playOnAwake = true, ignoreListenerVolume;
		public int priority = 128; public AudioRolloffMode rolloffMode;
		bool isPlayingField, paused; float t;
		public bool isPlaying => isPlayingField && !paused;
		public float time { get { return t; } set { t = value; } }
		void Awake() { if (playOnAwake && clip != null) Play(); }
		public void Play() { if (clip == null) return; isPlayingField = true; paused = false; t = 0; if (!playing.Contains(this)) playing.Add(this); }
		public void Play(ulong delay) => Play();
		public void Stop() { isPlayingField = false; paused = false; t = 0; playing.Remove(this); }
		public void Pause() { paused = true; }
		/// <summary>
		/// PlayOneShot plays nothing and leaves isPlaying untouched in this stub, unlike Unity,
		/// which plays the clip on this source.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		// Called once a frame by the loop: a clip stops when its length has passed (unless it loops).
		internal static void Tick()
		{
			foreach (var a in playing.ToArray())
			{
				if (!Alive(a)) { playing.Remove(a); continue; }
				if (a.paused) continue;
				a.t += Time.deltaTime * Math.Abs(a.pitch);
				float len = a.clip != null ? a.clip.length : 0;
				if (a.t >= len) { if (a.loop && len > 0) a.t %= len; else a.Stop(); }
			}
			Animation.Tick(); NavMeshAgent.Tick();
		}
	}
	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
	}
	public class AnimationEvent { public float time; public string functionName; }
	public class AnimationState
	{
		internal Animation owner; internal bool playing;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public bool enabled { get { return playing; } set { playing = value; } }
		public float weight { get; set; } = 1;
		public float speed { get; set; } = 1;
		public float time { get; set; }
		public float length => clip?.length ?? 1f;
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
	}
	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> live = new List<Animation>();
		public AnimationClip clip; public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true;
		public WrapMode wrapMode; public AnimationCullingType cullingType;
		List<AnimationState> states;
		List<AnimationState> States
		{
			get
			{
				if (states != null) return states;
				states = new List<AnimationState>();
				foreach (var c in clips.Concat(new[] { clip })) if (c != null && !states.Any(s => s.name == c.name)) states.Add(new AnimationState { owner = this, name = c.name, clip = c, wrapMode = c.wrapMode });
				return states;
			}
		}
		// A state that the view did not list is made on demand with a placeholder clip, so Play("x") works without art.
		public AnimationState this[string name]
		{
			get { var s = States.FirstOrDefault(x => x.name == name); if (s == null && name != null) { s = new AnimationState { owner = this, name = name, clip = new AnimationClip { name = name } }; States.Add(s); } return s; }
		}
		public AnimationClip GetClip(string n) => States.FirstOrDefault(s => s.name == n)?.clip;
		public void AddClip(AnimationClip c, string n) { States.RemoveAll(s => s.name == n); States.Add(new AnimationState { owner = this, name = n, clip = c, wrapMode = c.wrapMode }); }
		public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();
		public bool isPlaying => States.Any(s => s.playing);
		public bool IsPlaying(string n) => States.Any(s => s.playing && s.name == n);
		void Awake() { if (playAutomatically && clip != null) Play(); }
		public bool Play() => clip != null ? Play(clip.name) : States.Count > 0 && Play(States[0].name);
		public bool Play(PlayMode m) => Play();
		public bool Play(string n) => Play(n, PlayMode.StopSameLayer);
		public bool Play(string n, PlayMode m)
		{
			var st = this[n]; if (st == null) return false;
			foreach (var s in States) if (s != st && (m == PlayMode.StopAll || s.layer == st.layer)) { s.playing = false; s.time = 0; }
			st.playing = true; if (st.time >= st.length) st.time = 0;
			if (!live.Contains(this)) live.Add(this);
			return true;
		}
		/// <summary>
		/// CrossFade switches to the new state at once, with no fade over time, in this stub,
		/// unlike Unity.
		/// </summary>
		public void CrossFade(string n, float fade) => Play(n);
		public AnimationState CrossFadeQueued(string n) { Play(n); return this[n]; }
		public void Blend(string n) { this[n].playing = true; if (!live.Contains(this)) live.Add(this); }
		public void Stop() { foreach (var s in States) { s.playing = false; s.time = 0; } }
		public void Stop(string n) { var s = States.FirstOrDefault(x => x.name == n); if (s != null) { s.playing = false; s.time = 0; } }
		public void Rewind(string n) { var s = States.FirstOrDefault(x => x.name == n); if (s != null) s.time = 0; }
		public void Sample() { }
		internal static void Tick()
		{
			foreach (var a in live.ToArray())
			{
				if (!Alive(a)) { live.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				foreach (var s in a.States.Where(x => x.playing))
				{
					s.time += Time.deltaTime * s.speed;
					var wm = s.wrapMode == WrapMode.Default ? a.wrapMode : s.wrapMode;
					if (s.time >= s.length && s.length > 0)
					{
						if (wm == WrapMode.Loop || wm == WrapMode.PingPong) s.time %= s.length;
						else if (wm == WrapMode.ClampForever) s.time = s.length;
						else { s.playing = false; s.time = 0; }
					}
				}
			}
		}
	}
	public struct AnimatorStateInfo
	{
		internal string state; internal float t, len;
		public bool IsName(string n) => state == n || n != null && state != null && n.EndsWith("." + state);
		public float length => len;
		public bool loop => false;
		public int nameHash => state?.GetHashCode() ?? 0;
	}
	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> pars = new Dictionary<string, object>();
		string state = "Idle"; float stateStart;
		public float speed = 1;
		public void Play(string n) => Play(n, -1, 0);
		public void Play(string n, int layer) => Play(n, layer, 0);
		public void Play(string n, int layer, float t) { state = n; stateStart = Time.time; }
		/// <summary>
		/// The reported length is always 1 in this stub, unlike Unity, which gives the current
		/// clip's length.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state, t = (Time.time - stateStart) * speed, len = 1 };
		public bool IsInTransition(int layer) => false;
		public void SetBool(string n, bool v) => pars[n] = v;
		public void SetFloat(string n, float v) => pars[n] = v;
		public void SetInteger(string n, int v) => pars[n] = v;
		/// <summary>
		/// Update ignores dt in this stub, unlike Unity, which advances the animator by that time.
		/// </summary>
		public void Update(float dt) { }
	}
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely, BasedOnRenderers = 1 }

	public class ParticleSystem : Component
	{
		bool playingField; public bool loop = true;
		public float duration = 5, time;
		public void Play() => Play(true); public void Play(bool children) { playingField = true; if (children) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playingField = true; }
		public void Stop() => Stop(true); public void Stop(bool children) { playingField = false; if (children) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.playingField = false; }
		public void Pause() { playingField = false; } public void Pause(bool c) { playingField = false; }
		/// <summary>
		/// Clear removes nothing in this stub, unlike Unity, which deletes the system's live
		/// particles.
		/// </summary>
		public void Clear() { } public void Clear(bool c) { }
	}
	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true;
		public Particle[] particles { get; set; } = new Particle[0];
	}
	public struct Particle { public Vector3 position; public float size, rotation; }

	public class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> live = new List<NavMeshAgent>();
		Vector3 dest; bool hasDest, stopped;
		public float speed = 3.5f, acceleration = 8, stoppingDistance, radius = .5f, height = 2;
		public bool updatePosition = true, updateRotation = true;
		public Vector3 destination { get { return dest; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 d) { dest = d; hasDest = true; stopped = false; if (!live.Contains(this)) live.Add(this); return true; }
		public void Stop() => stopped = true; public void Stop(bool b) => stopped = true; public void Resume() => stopped = false;
		public Vector3 velocity { get; set; }
		// Agents walk straight to their destination at their speed.
		internal static void Tick()
		{
			foreach (var a in live.ToArray())
			{
				if (!Alive(a)) { live.Remove(a); continue; }
				if (!a.isActiveAndEnabled || !a.hasDest || a.stopped || !a.updatePosition) continue;
				var p = a.transform.position; var n = Vector3.MoveTowards(p, a.dest, a.speed * Time.deltaTime);
				a.velocity = Time.deltaTime > 0 ? (n - p) / Time.deltaTime : Vector3.zero;
				if (a.updateRotation && (n - p).sqrMagnitude > 1e-8f) a.transform.rotation = Quaternion.LookRotation(n - p);
				a.transform.position = n;
				if (Vector3.Distance(n, a.dest) <= Math.Max(a.stoppingDistance, 1e-3f)) a.velocity = Vector3.zero;
			}
		}
	}
}
