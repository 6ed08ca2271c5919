/*
 * Per-effect settings: flash flag, two rune colors, sound clip, orientation flag.
 */
using UnityEngine;

public class fxInfo : MonoBehaviour {
	public bool vfxFlashCol = false;
	public Color vfxRuneCol = Color.white;
	public Color vfxRuneCol2 = Color.yellow;
	public AudioClip soundFX;
	public bool customOrientation = true;
}
