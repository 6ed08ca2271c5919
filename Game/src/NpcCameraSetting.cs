/*
 * Serializable camera framing for an NPC: position, look-at point and transition duration.
 */
using System;
using UnityEngine;

[Serializable]
public class NpcCameraSetting
{
	public string name;

	public string id;

	public float transitionTime = 1.5f;

	public Vector3 position = new Vector3(-0.2f, 1.05f, 1.1f);

	public Vector3 lookAtPoint = new Vector3(-0.45f, 1.1f, 0f);
}
