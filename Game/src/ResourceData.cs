/// <summary>
/// Cache entry pairing a loaded object with its user count, which starts at one.
/// </summary>
public struct ResourceData {
    public System.Int32 linkers;

    public UnityEngine.Object m_Object;

    public ResourceData(UnityEngine.Object obj)
    {
        linkers = 1;
        m_Object = obj;
    }
}
