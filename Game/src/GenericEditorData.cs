/*
 * Attaches a ViewableDictionary, as public field Data, to a GameObject.
 */
using UnityEngine;

public class GenericEditorData : MonoBehaviour
{
    public ViewableDictionary Data;
}
