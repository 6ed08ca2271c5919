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
		public int renderQueue { get; set; } = 2000;
		public bool isSupported => true;
		public static int PropertyToID(string n) => n.GetHashCode();
	}
	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }
	}
	public class Texture2D : Texture
	{
		Color[] px;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public int mipmapCount => 1;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int w, int h) { width = w; height = h; px = new Color[Math.Max(1, w * h)]; }
		public Texture2D(int w, int h, TextureFormat f, bool mipmap) : this(w, h) { format = f; }
		public Texture2D(int w, int h, TextureFormat f, bool mipmap, bool linear) : this(w, h) { format = f; }
		int I(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
		public Color GetPixel(int x, int y) => px.Length == width * height ? px[I(x, y)] : Color.clear;
		public void SetPixel(int x, int y, Color c) { if (px.Length == width * height) px[I(x, y)] = c; }
		public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
		public Color[] GetPixels() => (Color[])px.Clone();
		public void SetPixels(Color[] c) { if (c.Length == px.Length) px = (Color[])c.Clone(); }
		public Color32[] GetPixels32() => px.Select(c => (Color32)c).ToArray();
		public void SetPixels32(Color32[] c) { if (c.Length == px.Length) px = c.Select(x => (Color)x).ToArray(); }
		public void Apply() { } public void Apply(bool mip) { } public void Apply(bool mip, bool nolonger) { }
		public bool Resize(int w, int h) { width = w; height = h; px = new Color[Math.Max(1, w * h)]; return true; }
		public bool Resize(int w, int h, TextureFormat f, bool mip) { format = f; return Resize(w, h); }
		public void ReadPixels(Rect r, int x, int y) { } public void ReadPixels(Rect r, int x, int y, bool mip) { }
		// Image files are not decoded: the texture stays a blank placeholder; the bytes are kept for EncodeToPNG.
		byte[] raw;
		public bool LoadImage(byte[] data) { raw = data; return data != null && data.Length > 0; }
		public void LoadRawTextureData(byte[] data) { raw = data; }
		public byte[] EncodeToPNG() => raw ?? new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
		public byte[] EncodeToJPG() => raw ?? new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
		public static Texture2D whiteTexture => new Texture2D(4, 4);
		public static Texture2D blackTexture => new Texture2D(4, 4);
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
		public bool Create() => true; public void Release() { } public bool IsCreated() => true; public void DiscardContents() { }
		public static RenderTexture GetTemporary(int w, int h, int d = 0) => new RenderTexture(w, h, d);
		public static void ReleaseTemporary(RenderTexture t) { }
	}
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Material() : this((Shader)null) { }
		public Material(Shader s) { shader = s ?? Shader.Find("Diffuse"); props["_Color"] = Color.white; }
		public Material(Material m) { shader = m.shader; name = m.name; renderQueue = m.renderQueue; foreach (var kv in m.props) props[kv.Key] = kv.Value; }
		public Material(string contents) : this((Shader)null) { }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		T Get<T>(string k, T d) => props.TryGetValue(k, out var v) && v is T t ? t : d;
		public bool HasProperty(string n) => true;
		public void SetColor(string n, Color c) => props[n] = c;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetFloat(string n, float f) => props[n] = f;
		public float GetFloat(string n) => Get(n, 0f);
		public void SetInt(string n, int i) => props[n] = (float)i;
		public int GetInt(string n) => (int)Get(n, 0f);
		public void SetVector(string n, Vector4 v) => props[n] = v;
		public Vector4 GetVector(string n) => Get(n, Vector4.zero);
		public void SetTexture(string n, Texture t) => props[n] = t;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureOffset(string n, Vector2 o) => props[n + "_ST_o"] = o;
		public Vector2 GetTextureOffset(string n) => Get(n + "_ST_o", Vector2.zero);
		public void SetTextureScale(string n, Vector2 s) => props[n + "_ST_s"] = s;
		public Vector2 GetTextureScale(string n) => Get(n + "_ST_s", Vector2.one);
		public void SetMatrix(string n, Matrix4x4 m) => props[n] = m;
		public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
		public void EnableKeyword(string k) { } public void DisableKeyword(string k) { }
		public void SetPass(int p) { }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
		public int vertexCount => vertices.Length;
		public int subMeshCount { get; set; } = 1;
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
		public void Clear(bool keepLayout) => Clear();
		public void RecalculateBounds() { if (vertices.Length == 0) return; var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b; }
		public void RecalculateNormals() { normals = vertices.Select(_ => Vector3.up).ToArray(); }
		public void Optimize() { }
		public int[] GetTriangles(int sub) => triangles;
		public void SetTriangles(int[] t, int sub) => triangles = t;
		public void MarkDynamic() { }
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ??= new Mesh { name = name }; } set { sharedMesh = value; } }
	}
	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true, useLightProbes;
		public Material[] sharedMaterials = { new Material() };
		public int lightmapIndex = -1, sortingOrder, sortingLayerID;
		public string sortingLayerName = "Default";
		public Vector4 lightmapScaleOffset;
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; } }
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value ?? new Material[0]; } }
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		// World bounds: the mesh's bounds (or a unit box) through the transform.
		public virtual Bounds bounds { get { var m = GetComponent<MeshFilter>()?.sharedMesh; var b = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one); return Collider.Box(transform, b.center, b.size); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh; public Transform[] bones = new Transform[0]; public Transform rootBone;
		public bool updateWhenOffscreen; public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one);
		public void BakeMesh(Mesh m) { }
	}
	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true; internal Vector3[] points = new Vector3[0];
		public int positionCount { get { return points.Length; } set { Array.Resize(ref points, value); } }
		public void SetVertexCount(int n) => positionCount = n;
		public void SetPosition(int i, Vector3 p) { if (i >= 0 && i < points.Length) points[i] = p; }
		public Vector3 GetPosition(int i) => points[i];
		public void SetWidth(float a, float b) { } public void SetColors(Color a, Color b) { }
		public float startWidth { get; set; } = 1; public float endWidth { get; set; } = 1;
		public Color startColor { get; set; } = Color.white; public Color endColor { get; set; } = Color.white;
	}
	public class TrailRenderer : Renderer { public float time = 5, startWidth = 1, endWidth = 1; public bool autodestruct; public void Clear() { } }
	public class ParticleRenderer : Renderer { public float lengthScale, velocityScale, maxParticleSize = .25f; }
	public class ParticleSystemRenderer : Renderer { }
	public class Projector : Behaviour { public Material material; public float nearClipPlane, farClipPlane = 100, fieldOfView = 30, aspectRatio = 1, orthographicSize = 10; public bool orthographic; public int ignoreLayers; }
	public class Light : Behaviour
	{
		public LightType type = LightType.Point; public Color color = Color.white; public float intensity = 1, range = 10, spotAngle = 30, shadowStrength = 1, bounceIntensity = 1;
		public int cullingMask = -1; public LightRenderMode renderMode; public LightShadows shadows; public Texture cookie; public Flare flare;
	}
	public class Flare : Object { }
	public class LensFlare : Behaviour { public float brightness = 1; public Color color = Color.white; public Flare flare; }
	public class Skybox : Behaviour { public Material material; }
	public class TextMesh : Component
	{
		public string text = ""; public Color color = Color.white; public int fontSize; public float characterSize = 1, lineSpacing = 1, offsetZ;
		public TextAnchor anchor; public TextAlignment alignment; public Font font; public FontStyle fontStyle; public bool richText = true;
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int samples => (int)(length * frequency);
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 1;
		public bool isReadyToPlay => true;
		public bool GetData(float[] d, int off) => true;
		public bool SetData(float[] d, int off) => true;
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
		public AudioClip clip; public float volume = 1, pitch = 1, panStereo, spatialBlend, minDistance = 1, maxDistance = 500, dopplerLevel = 1, pan, spread;
		public bool loop, mute, playOnAwake = true, bypassEffects, ignoreListenerVolume, ignoreListenerPause;
		public int priority = 128; public AudioRolloffMode rolloffMode;
		bool isPlayingField, paused; float t;
		public bool isPlaying => isPlayingField && !paused;
		public float time { get { return t; } set { t = value; } }
		public int timeSamples { get { return (int)(t * (clip?.frequency ?? 44100)); } set { t = value / (float)(clip?.frequency ?? 44100); } }
		void Awake() { if (playOnAwake && clip != null) Play(); }
		public void Play() { if (clip == null) return; isPlayingField = true; paused = false; t = 0; if (!playing.Contains(this)) playing.Add(this); }
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float d) => Play();
		public void PlayScheduled(double t) => Play();
		public void Stop() { isPlayingField = false; paused = false; t = 0; playing.Remove(this); }
		public void Pause() { paused = true; }
		public void UnPause() { paused = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float vol) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 p, float vol) { }
		public void GetSpectrumData(float[] s, int ch, FFTWindow w) { }
		public void GetOutputData(float[] s, int ch) { }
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
		public Bounds localBounds { get; set; }
		public void AddEvent(AnimationEvent e) { }
		public void SampleAnimation(GameObject g, float t) { }
	}
	public class AnimationEvent { public float time; public string functionName, stringParameter; public float floatParameter; public int intParameter; public Object objectReferenceParameter; }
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
		public float normalizedSpeed { get { return speed / length; } set { speed = value * length; } }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public void AddMixingTransform(Transform t) { } public void AddMixingTransform(Transform t, bool r) { } public void RemoveMixingTransform(Transform t) { }
	}
	public class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> live = new List<Animation>();
		public AnimationClip clip; public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true, animatePhysics;
		public WrapMode wrapMode; public AnimationCullingType cullingType;
		public Bounds localBounds;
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
		public int GetClipCount() => States.Count;
		public AnimationClip GetClip(string n) => States.FirstOrDefault(s => s.name == n)?.clip;
		public void AddClip(AnimationClip c, string n) { States.RemoveAll(s => s.name == n); States.Add(new AnimationState { owner = this, name = n, clip = c, wrapMode = c.wrapMode }); }
		public void AddClip(AnimationClip c, string n, int first, int last) => AddClip(c, n);
		public void AddClip(AnimationClip c, string n, int first, int last, bool addLoop) => AddClip(c, n);
		public void RemoveClip(string n) => States.RemoveAll(s => s.name == n);
		public void RemoveClip(AnimationClip c) => States.RemoveAll(s => s.clip == c);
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
		public void CrossFade(string n) => Play(n);
		public void CrossFade(string n, float fade) => Play(n);
		public void CrossFade(string n, float fade, PlayMode m) => Play(n, m);
		public AnimationState CrossFadeQueued(string n) { Play(n); return this[n]; }
		public AnimationState CrossFadeQueued(string n, float f) => CrossFadeQueued(n);
		public AnimationState CrossFadeQueued(string n, float f, QueueMode q) => CrossFadeQueued(n);
		public AnimationState CrossFadeQueued(string n, float f, QueueMode q, PlayMode m) => CrossFadeQueued(n);
		public AnimationState PlayQueued(string n) => CrossFadeQueued(n);
		public AnimationState PlayQueued(string n, QueueMode q) => CrossFadeQueued(n);
		public AnimationState PlayQueued(string n, QueueMode q, PlayMode m) => CrossFadeQueued(n);
		public void Blend(string n) { this[n].playing = true; if (!live.Contains(this)) live.Add(this); }
		public void Blend(string n, float w) => Blend(n);
		public void Blend(string n, float w, float f) => Blend(n);
		public void Stop() { foreach (var s in States) { s.playing = false; s.time = 0; } }
		public void Stop(string n) { var s = States.FirstOrDefault(x => x.name == n); if (s != null) { s.playing = false; s.time = 0; } }
		public void Rewind() { foreach (var s in States) s.time = 0; }
		public void Rewind(string n) { var s = States.FirstOrDefault(x => x.name == n); if (s != null) s.time = 0; }
		public void Sample() { }
		public void SyncLayer(int l) { }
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
		public bool IsTag(string t) => false;
		public float normalizedTime => len > 0 ? t / len : 0;
		public float length => len;
		public bool loop => false;
		public int nameHash => state?.GetHashCode() ?? 0;
		public int fullPathHash => nameHash;
		public int shortNameHash => nameHash;
	}
	public class RuntimeAnimatorController : Object { }
	public class Avatar : Object { }
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> pars = new Dictionary<string, object>();
		string state = "Idle"; float stateStart;
		public float speed = 1; public bool applyRootMotion; public RuntimeAnimatorController runtimeAnimatorController; public Avatar avatar;
		public AnimatorCullingMode cullingMode;
		public bool isInitialized => true;
		public int layerCount => 1;
		public void Play(string n) => Play(n, -1, 0);
		public void Play(string n, int layer) => Play(n, layer, 0);
		public void Play(string n, int layer, float t) { state = n; stateStart = Time.time; }
		public void CrossFade(string n, float d) => Play(n);
		public void CrossFade(string n, float d, int layer) => Play(n);
		public void CrossFade(string n, float d, int layer, float t) => Play(n);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state, t = (Time.time - stateStart) * speed, len = 1 };
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => new AnimatorStateInfo();
		public bool IsInTransition(int layer) => false;
		public void SetBool(string n, bool v) => pars[n] = v;
		public bool GetBool(string n) => pars.TryGetValue(n, out var v) && v is bool b && b;
		public void SetFloat(string n, float v) => pars[n] = v;
		public void SetFloat(string n, float v, float damp, float dt) => pars[n] = v;
		public float GetFloat(string n) => pars.TryGetValue(n, out var v) && v is float f ? f : 0;
		public void SetInteger(string n, int v) => pars[n] = v;
		public int GetInteger(string n) => pars.TryGetValue(n, out var v) && v is int i ? i : 0;
		public void SetTrigger(string n) => pars[n] = true;
		public void ResetTrigger(string n) => pars.Remove(n);
		public void SetLayerWeight(int l, float w) { }
		public float GetLayerWeight(int l) => 1;
		public static int StringToHash(string n) => n.GetHashCode();
		public void Rebind() { }
		public void Update(float dt) { }
	}
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely, BasedOnRenderers = 1 }

	public class ParticleSystem : Component
	{
		bool playingField; public bool loop = true, playOnAwake = true, enableEmission = true;
		public float emissionRate = 10, startSize = 1, startSpeed = 5, startLifetime = 5, startDelay, duration = 5, playbackSpeed = 1, gravityModifier, time, startRotation;
		public Color startColor = Color.white; public int maxParticles = 1000; public ParticleSystemSimulationSpace simulationSpace;
		public int particleCount => 0;
		public bool isPlaying => playingField; public bool isStopped => !playingField; public bool isPaused => false;
		public void Play() => Play(true); public void Play(bool children) { playingField = true; if (children) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playingField = true; }
		public void Stop() => Stop(true); public void Stop(bool children) { playingField = false; if (children) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.playingField = false; }
		public void Pause() { playingField = false; } public void Pause(bool c) { playingField = false; }
		public void Clear() { } public void Clear(bool c) { }
		public void Emit(int n) { } public void Simulate(float t) { } public void Simulate(float t, bool c) { }
		public bool IsAlive() => playingField; public bool IsAlive(bool c) => playingField;
	}
	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true, useWorldSpace, rndRotation;
		public float minSize = .1f, maxSize = .1f, minEnergy = 3, maxEnergy = 3, minEmission = 50, maxEmission = 50, emitterVelocityScale = .05f, angularVelocity, rndAngularVelocity;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		public int particleCount => 0;
		public Particle[] particles { get; set; } = new Particle[0];
		public void Emit() { } public void Emit(int n) { } public void Emit(Vector3 p, Vector3 v, float size, float energy, Color c) { }
		public void ClearParticles() { } public void Simulate(float t) { }
	}
	public struct Particle { public Vector3 position, velocity; public float energy, startEnergy, size, rotation, angularVelocity; public Color color; }
	public class ParticleAnimator : Component { public bool autodestruct, doesAnimateColor; public Color[] colorAnimation = new Color[5]; public Vector3 force, rndForce, localRotationAxis, worldRotationAxis; public float sizeGrow, damping = 1; }

	public class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> live = new List<NavMeshAgent>();
		Vector3 dest; bool hasDest, stopped;
		public float speed = 3.5f, angularSpeed = 120, acceleration = 8, stoppingDistance, radius = .5f, height = 2, baseOffset;
		public bool updatePosition = true, updateRotation = true, autoBraking = true, autoRepath = true;
		public int avoidancePriority = 50, walkableMask = -1;
		public Vector3 destination { get { return dest; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 d) { dest = d; hasDest = true; stopped = false; if (!live.Contains(this)) live.Add(this); return true; }
		public bool isStopped { get { return stopped; } set { stopped = value; } }
		public void Stop() => stopped = true; public void Stop(bool b) => stopped = true; public void Resume() => stopped = false;
		public void ResetPath() { hasDest = false; }
		public bool hasPath => hasDest;
		public bool pathPending => false;
		public float remainingDistance => hasDest ? Vector3.Distance(transform.position, dest) : 0;
		public Vector3 velocity { get; set; }
		public Vector3 nextPosition { get { return transform.position; } set { transform.position = value; } }
		public Vector3 steeringTarget => dest;
		public void Warp(Vector3 p) => transform.position = p;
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
