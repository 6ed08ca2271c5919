using UnityEngine;

/// <summary>
/// A loaded texture handed to a TextureBundleReceiver.
/// </summary>
public class TextureBundle : MonoBehaviour
{
	public Texture texture;
}
