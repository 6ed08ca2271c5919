// Stand-in for the studio's servers (not the real servers): a small HTTP server on this machine.
// GET /time answers the current time as text (what InternetChecker.pingURL asks); any other GET
// serves the file of that path under the served folder; a POST stores its body under that path.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace LocalServices
{
	public static class LocalServer
	{
		public const int DefaultPort = 8765;
		static HttpListener listener;

		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Server");
		/// <summary>The time that GET /time answers; the host may run it ahead of the wall clock.</summary>
		public static Func<DateTime> Clock = () => DateTime.Now;
		public static bool Running { get { return listener != null; } }

		public static void Start(int port = DefaultPort)
		{
			if (listener != null) return;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try { listener.Start(); }
			catch (HttpListenerException) { Console.WriteLine("[LocalServer] port " + port + " is taken: another local server answers there"); listener = null; return; }
			HttpListener own = listener;
			new Thread(() => Serve(own)) { IsBackground = true }.Start();
		}

		public static void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		static void Serve(HttpListener own)
		{
			while (own.IsListening)
			{
				HttpListenerContext context;
				try { context = own.GetContext(); } catch (Exception) { return; }
				try { Answer(context); } catch (Exception e) { Console.WriteLine("[LocalServer] " + e.Message); }
			}
		}

		static void Answer(HttpListenerContext context)
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
			string file = Path.GetFullPath(Path.Combine(Folder, path));
			byte[] body = new byte[0];
			context.Response.StatusCode = 200;
			if (path == "time")
				body = System.Text.Encoding.UTF8.GetBytes(Clock().ToString("yyyy-MM-dd HH:mm:ss"));
			else if (!file.StartsWith(Path.GetFullPath(Folder)))
				context.Response.StatusCode = 403;
			else if (context.Request.HttpMethod == "POST")
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				using (FileStream stream = File.Create(file)) context.Request.InputStream.CopyTo(stream);
			}
			else if (File.Exists(file))
				body = File.ReadAllBytes(file);
			else
				context.Response.StatusCode = 404;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}
}
