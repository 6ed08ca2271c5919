using Xunit;

public class CameraTests
{
	const string Pond = "[menu] LoadMiniGameMenu open", Close = "click LoadMiniGameMenu/MenuRoot/CloseButton";

	// The same tap finds the duck pond only after the camera has moved: a one-finger drag pans, a push past the park's
	// edge stops at its camera limit (dragging back the same way ends elsewhere), a pinch zooms out, a two-finger turn rotates.
	[Fact]
	public void DragPansPinchZoomsTwoFingersRotateAndTheViewStaysInBounds()
	{
		using var game = new GameRun();
		string[] s = game.Play("wait 30", "tap 814 360", "wait 1", "screen",
			"drag 900 100 500 400", "tap 814 360", "wait 1", "screen", Close,
			"drag 100 400 1200 400", "drag 100 400 1200 400", "drag 1200 400 100 400", "drag 1200 400 100 400",
			"tap 814 360", "wait 1", "screen", "tap 276 360", "wait 1", "screen", Close,
			"tap 410 360", "wait 1", "screen", "twofinger 440 360 840 360 600 360 680 360", "tap 410 360", "wait 1", "screen", Close,
			"tap 430 300", "wait 1", "screen", "twofinger 440 360 840 360 540 533 740 187", "tap 430 300", "wait 1", "screen")
			.Split("== scene ParkScene");
		Assert.DoesNotContain(Pond, s[1]);
		Assert.Contains(Pond, s[2]);    // panned
		Assert.DoesNotContain(Pond, s[3]);
		Assert.Contains(Pond, s[4]);    // held at the limit on the way out
		Assert.DoesNotContain(Pond, s[5]);
		Assert.Contains(Pond, s[6]);    // zoomed out
		Assert.DoesNotContain(Pond, s[7]);
		Assert.Contains(Pond, s[8]);    // rotated
	}
}
