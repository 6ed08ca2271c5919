/*
 * Picks the dirt-path model and rotation for a path decoration from which of its four grid
 * neighbours, three units away, also hold a path. Each update looks up this object's Decoration in
 * LayoutScript and probes the four neighbour positions into a 4-bit mask. It maps the mask to one
 * of six child models plus a count of quarter turns, and writes that rotation to both the
 * transform and the Decoration. Placing a node (JustCreated) or removing one (LayoutDestroyObject)
 * re-runs the update on every other path node so neighbours refresh their shapes; those per-node
 * updates pass false, so they don't cascade into further sweeps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class PathNode : MonoBehaviour
{
	private bool debugPathing = false;

	/// <summary>
	/// Only the +x probe in UpdateModel reads this constant; the other three probes use the literal
	/// 3f.
	/// </summary>
	public const int pathNodeSize = 3;	 // we want 3 path tiles per path model
	public ClickControllerScript ccs;

	/// <summary>
	/// Shapes this piece once without touching neighbours, then blocks clicking by clearing
	/// ClickControllerScript.check and turning off the collider.
	/// </summary>
	void Start()
	{
		UpdateModel(false);
		ccs = GetComponent<ClickControllerScript>();
		ccs.check = false;

		// disable collider so player can't click path decorations
		collider.enabled = false;
	}

	/// <summary>
	/// Called when this path is removed; stopping coroutines cancels any pending CheckCR so it
	/// cannot reshape this piece afterwards, then every other path node is re-evaluated so
	/// neighbours can recompute their shapes.
	/// </summary>
	public void LayoutDestroyObject ()
	{
		// stop all coroutines so the destroyed path won't get recreated right away
		StopAllCoroutines();

		if (debugPathing) UnityEngine.Debug.Log("LayoutDestroyObject");

		// if this will be deleted, don't do a couroutine for path validation
		Decoration d = LayoutScript.Ref.getDecoration(this.gameObject);
		// Without a registered Decoration there is nothing to recompute against, so neighbours are
		// left as they are.
		if (d == null)
		{
			return;
		}

		CheckAllOtherNodes();
	}

	/// <summary>
	/// Bit mask over the four neighbours: 1 for +x, 2 for -x, 4 for +y, 8 for -y. For example a
	/// path at +x and another at +y give 1|4 = 5, which selects the corner model (index 3) with rot
	/// 1, a 90 degree turn about Y.
	/// </summary>
	void UpdateModel(bool updateOthers)		// We don't wish to update others if we're currently checking all nodes
	{
		Decoration decoration = LayoutScript.Ref.getDecoration(this.gameObject);

		List<Decoration> output = new List<Decoration>();
		int connections = 0;
		// Objects not registered as decorations keep their current model and rotation; the error
		// is logged only when debugPathing is on.
		if (decoration == null)
		{
			if (debugPathing) UnityEngine.Debug.LogError("dec does not exist for object " + gameObject.GetInstanceID(), this);
			return;
		}

		// NOTE: this is a geometry based system that can be somewhat confusing with the size of the path pieces
		// this may make connections with two pathnode away if it finds a spot at pos+3f
		if(    LayoutScript.Ref.getDecorationsAtPos(decoration.pos.x + pathNodeSize, decoration.pos.y, MainControlScript.Instance.decorations, output)
			&& ContainsPath(output))
				connections |= 1;	// first 'bit', value = 1

		// ContainsPath may have shrunk output to the single path it found, so it is cleared before
		// each probe.
		output.Clear();
		if(    LayoutScript.Ref.getDecorationsAtPos(decoration.pos.x - 3f, decoration.pos.y, MainControlScript.Instance.decorations, output)
			&& ContainsPath(output))
				connections |= 2;	// second 'bit', value = 2

		output.Clear();
		if(    LayoutScript.Ref.getDecorationsAtPos(decoration.pos.x, decoration.pos.y + 3f, MainControlScript.Instance.decorations, output) 
			&& ContainsPath(output))
				connections |= 4;	// third 'bit', value = 4

		output.Clear();
		if(    LayoutScript.Ref.getDecorationsAtPos(decoration.pos.x, decoration.pos.y - 3f, MainControlScript.Instance.decorations, output) 
			&& ContainsPath(output))
				connections |= 8;	// fourth 'bit', value = 8

		// Order matters: the switch below picks a model by its index in this array, and each child
		// is matched against these names exactly.
		string[] names = new string[] { "dirtPath Spot", "dirtPath End", "dirtPath Straight", "dirtPath Corner", "dirtPath 3way", "dirtPath 4way" };
		int index = 0;
		int rot = 0;

		// Four bits give 16 masks and each one has a case; rot counts quarter turns about Y, and
		// default shares the four-way case.
		switch (connections)
		{
			case 0:
				if (debugPathing) UnityEngine.Debug.Log("no connecting paths", this);
				index = 0;
				rot = 0;
				break;

			case 1:
				if (debugPathing) UnityEngine.Debug.Log("path to the right", this);
				index = 1;
				rot = 1;
				break;

			case 2:
				if (debugPathing) UnityEngine.Debug.Log("path to the left", this);
				index = 1;
				rot = 3;
				break;

			case 4:
				if (debugPathing) UnityEngine.Debug.Log("path above", this);
				index = 1;
				rot = 0;
				break;

			case 8:
				if (debugPathing) UnityEngine.Debug.Log("path below", this);
				index = 1;
				rot = 2;
				break;

			case 3:
				if (debugPathing) UnityEngine.Debug.Log("paths right and left", this);
				index = 2;
				rot = 1;
				break;

			case 12:
				if (debugPathing) UnityEngine.Debug.Log("paths above and below", this);
				index = 2;
				rot = 0;
				break;

			case 6:
				if (debugPathing) UnityEngine.Debug.Log("paths above and left", this);
				index = 3;
				rot = 0;
				break;

			case 5:
				if (debugPathing) UnityEngine.Debug.Log("paths above and right", this);
				index = 3;
				rot = 1;
				break;

			case 9:
				if (debugPathing) UnityEngine.Debug.Log("paths below and right", this);
				index = 3;
				rot = 2;
				break;

			case 10:
				if (debugPathing) UnityEngine.Debug.Log("paths below and left", this);
				index = 3;
				rot = 3;
				break;

			case 7:
				if (debugPathing) UnityEngine.Debug.Log("paths above, left and right", this);
				index = 4;
				rot = 0;
				break;

			case 13:
				if (debugPathing) UnityEngine.Debug.Log("paths above, below and right", this);
				index = 4;
				rot = 1;
				break;

			case 11:
				if (debugPathing) UnityEngine.Debug.Log("paths below, left and right", this);
				index = 4;
				rot = 2;
				break;

			case 14:
				if (debugPathing) UnityEngine.Debug.Log("paths above, below and left", this);
				index = 4;
				rot = 3;
				break;

			default:
			case 15:
				if (debugPathing) UnityEngine.Debug.Log("paths every which way", this);
				index = 5;
				rot = 0;
				break;
		}

		transform.localRotation = Quaternion.Euler(0f, 90*rot, 0f);
		// Rotation is stored on the Decoration as well so it matches the model shown.
		decoration.rot = rot;

		// Children whose names contain Grid Placement Guide keep their active state; every other
		// child is shown only if its name equals the chosen model name, so at most one model stays
		// visible.
		foreach(Transform c in transform)
		{
			if(c.name.Contains("Grid Placement Guide"))
				continue;

			c.SetActive(c.name == names[index]);
		}

		if (updateOthers) CheckAllOtherNodes();
	}
	
	/// <summary>
	/// Returns true if any decoration in the list is of Path type; on success the list is reduced
	/// to that first path decoration, a side effect callers must expect.
	/// </summary>
	bool ContainsPath (List<Decoration> decs)
	{
		foreach(var dec in decs)
		{
			if (dec.toolData.type != DecorationInfo.DecorationType.Path)
				continue;

			decs.Clear();
			decs.Add(dec);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Passes false so a sweep over many nodes does not start another sweep per node.
	/// </summary>
	public void Check ()
	{
		UpdateModel(false);
	}
	
	/// <summary>
	/// Re-shapes every path decoration that has a scene object; the LINQ query is evaluated lazily
	/// as the foreach walks it.
	/// </summary>
	public static void CheckAllNodes ()
	{
		var pathNodes = 
			from entry in MainControlScript.Instance.decorations
			where entry.toolData.type == DecorationInfo.DecorationType.Path
				&& entry.sceneObject != null
			select entry.sceneObject.GetComponent<PathNode>();

		foreach (PathNode pn in pathNodes)
		{
			pn.Check();
		}
	}

	/// <summary>
	/// Same sweep as CheckAllNodes but skipping this object's own node, used after this node is
	/// placed or while it is being removed.
	/// </summary>
	public void CheckAllOtherNodes()
	{
		var pathNodes = 
			from entry in MainControlScript.Instance.decorations
			where entry.toolData.type == DecorationInfo.DecorationType.Path
				&& entry.sceneObject != null && entry.sceneObject != this.gameObject
			select entry.sceneObject.GetComponent<PathNode>();
		
		foreach (PathNode pn in pathNodes)
		{
			pn.Check();
		}
	}
	
	/// <summary>
	/// Yields once, one frame in Unity, and then reshapes this node without touching neighbours.
	/// </summary>
	public IEnumerator CheckCR ()
	{
		yield return 0;
		UpdateModel(false);
	}
	
	/// <summary>
	/// Reshapes itself first and then every other path node, so existing neighbours add a
	/// connection toward the new piece.
	/// </summary>
	public void JustCreated ()
	{
		UpdateModel(true);
	}
}
