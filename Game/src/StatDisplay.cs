/*
 * Shows a label and value pair on two tk2d text meshes, found as children named Label and Value
 * when not assigned. The label and Value setters wrap text to a line width when one is set above
 * zero. Each text change is followed by Commit so the mesh shows it.
 */
using UnityEngine;

public class StatDisplay : MonoBehaviour {
	public tk2dTextMesh txtLabel = null;
	public tk2dTextMesh txtValue = null;
	
	public int charsPerLine_label = -1;
	public int charsPerLine_value = -1;
	
	public string label {
		get {
			return txtLabel.text;
		}
		set {
			if(charsPerLine_label>0)
			{
				value = DATA.WrapString(value, charsPerLine_label);
			}
			txtLabel.text = value;
			txtLabel.Commit();
		}
	}
	
	public string Value {
		get
		{
			return txtValue.text;
		}
		set
		{
			if(charsPerLine_value>0)
			{
				value = DATA.WrapString(value, charsPerLine_value);
			}
			txtValue.text = value;
			txtValue.Commit();
		}
	}
	
	// Use this for initialization
	void Awake () {
		if (txtLabel == null) {
			txtLabel = transform.FindChild("Label").GetComponent<tk2dTextMesh>();
		}
		if (txtValue == null) {
			txtValue = transform.FindChild("Value").GetComponent<tk2dTextMesh>();
		}
	}
	

	// we can set the stat with an int, it is passed on as a string
	public bool ApplyStat(string label, int num, bool important) {
		// Empty labels and zero or negative numbers return false and leave the text as it was; num
		// 5 shows "5".
		if (string.IsNullOrEmpty(label) || num <= 0) {
			return false;
		}
		return this.ApplyStat(label, num.ToString(), important);
	}
	
	public bool ApplyStat(string label, string str, bool important) {
		if (string.IsNullOrEmpty(label) 
			|| string.IsNullOrEmpty(str)) {
			return false;
		}
		
		// Unlike the property setters, this writes the text with no line wrapping.
		txtLabel.text = label;
		txtLabel.Commit();
		txtValue.text = str.ToString();
		txtValue.Commit();
		
		return true;
	}
	
	public void SetValueColor(Color c) {
		txtValue.color = c;
		txtValue.Commit();
	}
	
	public void Clear() {
		txtLabel.text = string.Empty;
		txtLabel.Commit();
		txtValue.text = string.Empty;
		txtValue.Commit();
	}
	
	public void SetTextScale(Vector3 scale) {
		txtLabel.scale = scale;
		txtLabel.Commit();
		txtValue.scale = scale;
		txtValue.Commit();
	}
}
