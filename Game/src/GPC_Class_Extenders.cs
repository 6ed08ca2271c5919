using UnityEngine;

// The older name of OBMELIA_Class_Extenders; called only in its static form.
public static class GPC_Class_Extenders
{
	public static void SetActive(Component c, bool state) { OBMELIA_Class_Extenders.SetActive(c, state); }
	public static void SetActive(GameObject go, bool state) { OBMELIA_Class_Extenders.SetActive(go, state); }
	public static bool Bool(string s) { return OBMELIA_Class_Extenders.Bool(s); }
}
