// Stand-in for the Unity engine (not the real engine): WWW and WWWForm over real HTTP (HttpClient on a background task), AssetBundle, Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
		readonly string boundary = "----UnityStandInBoundary" + Guid.NewGuid().ToString("N");
		bool multipart;
		public void AddField(string name, string value) => AddField(name, value, Encoding.UTF8);
		public void AddField(string name, string value, Encoding e) => fields.Add((name, e.GetBytes(value ?? ""), null, null));
		public void AddBinaryData(string name, byte[] contents, string fileName, string mimeType) { multipart = true; fields.Add((name, contents ?? new byte[0], fileName ?? name + ".dat", mimeType ?? "application/octet-stream")); }
		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" };
		public byte[] data
		{
			get
			{
				if (!multipart) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
				var ms = new MemoryStream();
				void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in fields)
				{
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length); W("\r\n");
				}
				W("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		internal static int pending;
		volatile bool done; byte[] result = new byte[0]; string err; float prog;
		readonly CancellationTokenSource cts = new CancellationTokenSource();
		public string url { get; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public WWW(string url) : this(url, (byte[])null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref pending);
			Task.Run(() => Fetch(url, postData, headers));
		}
		async Task Fetch(string u, byte[] post, Dictionary<string, string> headers)
		{
			try
			{
				if (u.StartsWith("file://") || u.StartsWith("jar:file://"))
				{
					string p = u.Substring(u.IndexOf("file://") + 7).Replace("!/", "/");
					if (File.Exists(p)) result = File.ReadAllBytes(p); else err = "Couldn't open file " + p;
					return;
				}
				var req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, u);
				if (post != null) req.Content = new ByteArrayContent(post);
				if (headers != null) foreach (var h in headers)
					{
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { req.Content ??= new ByteArrayContent(new byte[0]); req.Content.Headers.Remove("Content-Type"); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				if (post != null && (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))))
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using var resp = await http.SendAsync(req, cts.Token);
				result = await resp.Content.ReadAsByteArrayAsync();
				var hd = new Dictionary<string, string> { ["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase };
				foreach (var h in resp.Headers.Concat(resp.Content.Headers)) hd[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				responseHeaders = hd;
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message; if (string.IsNullOrEmpty(err)) err = "Unknown error"; }
			finally { prog = 1; done = true; Interlocked.Decrement(ref pending); EngineHost.NetSignal.Release(); }
		}
		public bool isDone => done;
		public float progress => done ? 1 : prog;
		public string error => done ? err : null;
		public byte[] bytes => done ? result : new byte[0];
		public string text => done ? Encoding.UTF8.GetString(result) : "";
		public Texture2D texture { get { var t = new Texture2D(2, 2); if (done) t.LoadImage(result); return t; } }
		/// <summary>
		/// Every read gives a new, empty AssetBundle named after the url, whereas Unity builds the
		/// bundle from the downloaded bytes.
		/// </summary>
		public AssetBundle assetBundle => done && err == null ? new AssetBundle { name = url } : null;
		public void Dispose() { if (!done) cts.Cancel(); }
		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		/// <summary>
		/// The Encoding argument is ignored, so the text is always escaped as UTF-8, while Unity
		/// escapes the bytes of the given encoding; spaces still come out as "+".
		/// </summary>
		public static string EscapeURL(string s, Encoding e) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
		/// <summary>
		/// The version is marked cached as soon as the request starts, even if the download then
		/// fails; Unity counts a version as cached only once it has been downloaded and stored.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { Caching.cached.Add(url + "#" + version); return new WWW(url); }
	}

	// Asset bundles hold nothing here: the game's assets come from Resources views.
	public class AssetBundle : Object
	{
		/// <summary>
		/// Contains is always false and Load always null, unlike Unity, which finds the assets
		/// stored in the bundle.
		/// </summary>
		public bool Contains(string n) => false;
		public Object Load(string n) => null;
		public Object Load(string n, Type t) => null;
		public void Unload(bool all) { destroyed = true; }
		public static AssetBundleCreateRequest CreateFromMemory(byte[] data) { var r = new AssetBundleCreateRequest { assetBundle = data != null && data.Length > 0 ? new AssetBundle() : null }; r.Done(); return r; }
	}
	public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

	public static class Caching
	{
		internal static readonly HashSet<string> cached = new HashSet<string>();
		public static bool enabled { get; set; } = true;
		public static bool ready => true;
		public static bool IsVersionCached(string url, int version) => cached.Contains(url + "#" + version);
	}
}
