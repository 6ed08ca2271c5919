using UnityEngine;

// Shared singleton helper.
public static class Common
{
	// Keeps the first instance; a later duplicate destroys its own object.
	public static void SetInstance<T>(T self, ref T instance) where T : MonoBehaviour
	{
		if (instance == null)
			instance = self;
		else if (instance != self)
			Object.Destroy(self.gameObject);
	}
}
