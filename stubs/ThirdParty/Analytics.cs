// Stand-ins for the Flurry analytics and Fyber ad plug-ins (not the real plug-ins): Flurry writes a log line;
// Fyber never fills (no video is ever loaded).
using UnityEngine;

public class FlurryManager
{
	public void StartFlurrySession() { Debug.Log("[Flurry] session started (stand-in, nothing is sent)"); }
}

public class FyberManager
{
	public static FyberManager Instance { get; } = new FyberManager();
	public void PreloadVideos() { Debug.Log("[Fyber] preload videos: no fill"); }
}
