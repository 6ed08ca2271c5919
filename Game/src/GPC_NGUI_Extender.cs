using UnityEngine;

// The older name of OBMELIA_NGUI_Extender; called only in its static form.
public static class GPC_NGUI_Extender
{
	public static Transform CopyNGUI(Component c) { return OBMELIA_NGUI_Extender.CopyNGUI(c); }
	public static bool SetIconKeepSizePreserveRatio(Component c, string path, bool logMissing = false) { return OBMELIA_NGUI_Extender.SetIconKeepSizePreserveRatio(c, path, logMissing); }
}
