/// <summary>
/// Inspector-editable list of Unity object references with no behaviour of its own.
/// </summary>
public class ObjectArray : UnityEngine.MonoBehaviour {
    public System.Collections.Generic.List<UnityEngine.Object> objects = new System.Collections.Generic.List<UnityEngine.Object>();
}
