using UnityEngine;

/// <summary>
/// A node of a hunt map (mission location and the map editor's selection).
/// </summary>
public class MapNode : MonoBehaviour
{
}
