using UnityEngine;

/// <summary>
/// The spin mini-game's scene manager: its own top bar with the soft and hard currency labels.
/// </summary>
public class SpinGameManager : MonoBehaviour
{
	public static SpinGameManager Ref;
	public UILabel topBarSC;
	public UILabel topBarHC;

	void Awake() { Ref = this; }

	void Start()
	{
		if (MainControlScript.Instance == null) return;
		if (topBarSC) topBarSC.text = MainControlScript.Instance.PlayerSoftCurrency.ToString();
		if (topBarHC) topBarHC.text = MainControlScript.Instance.PlayerHardCurrency.ToString();
	}

	void OnDestroy() { if (Ref == this) Ref = null; }
}
