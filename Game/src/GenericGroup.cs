/*
 * Unity asset that holds a SerializableSortedTable in its Items field.
 */
using UnityEngine;

public class GenericGroup : ScriptableObject
{
	public SerializableSortedTable Items;
}
