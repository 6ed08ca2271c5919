/*
 * A component holding a list of Unity objects and two lists of audio file names.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetResources : MonoBehaviour
{
	public List<Object> Assets;
	public List<string> AudioFilesOnTap;
	public List<string> AudioFilesOnAction;
}
