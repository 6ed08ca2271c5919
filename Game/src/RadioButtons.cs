using UnityEngine;

/// <summary>
/// A group of ObmeliaBtn children (e.g. "On" and "Off") of which one is selected; clicking one selects it.
/// </summary>
public class RadioButtons : MonoBehaviour
{
	public ObmeliaBtn selected;

	void Start()
	{
		foreach (ObmeliaBtn btn in GetComponentsInChildren<ObmeliaBtn>(true))
			btn.OnClickCallback += b => selected = b;
	}
}
