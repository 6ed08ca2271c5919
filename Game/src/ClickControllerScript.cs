/*
 * Prepares a clickable object. The coroutine Start makes sure there is a collider and finds a
 * camera that renders the object's layer. Only then does it mark the object Idle and add it to the
 * shared clickControls list. Awake raises a static flag whenever an instance appears.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class ClickControllerScript : MonoBehaviour
{
	public enum ClickStates {
		Idle, Clicked, Dragging, Released, ReleasedOff, DraggedOver, Held, HeldOff
	}
	public Camera cam;
	public Collider collide;
	public Collider secondaryCollide;
	public List<Collider> tertiaryCollider;
	public Collider dragPlane;
	public ClickStates state;

	public ClickControllerScript draggedOver;

	public float priority=1.0f;
	public bool check=true;
	public bool drag=true;
	[HideInInspector] public Vector3 dragPosition;
	public bool dragCam=false;

	public static bool WaitAFrameForClickControllerScript = false;
	public static List<ClickControllerScript> clickControls = new List<ClickControllerScript>();
	
	void Awake()
	{
		WaitAFrameForClickControllerScript = true;
	}

	IEnumerator Start(){
		if(collide == null){
			collide = GetComponent<Collider>();
			if(collide == null){
				// With no collider anywhere, a trigger BoxCollider is added and its depth raised
				// to at least 0.025 so flat objects can still be hit.
				collide = gameObject.AddComponent<BoxCollider>();
				BoxCollider newCollider = collide as BoxCollider;
				collide.isTrigger = true;
				Vector3 colliderExtents = newCollider.size;
				if(colliderExtents.z < 0.025f){
					colliderExtents.z = 0.025f;
					newCollider.size = colliderExtents;
				}
			}
		}

		if(cam == null){
			Transform par = transform.parent;
			while(par != null){
				Camera c = par.camera;
				if(c != null && (c.cullingMask & (1 << gameObject.layer)) != 0 && c.name != "NO"){
					cam = c;
					break;
				}

				par = par.parent;
			}
		}

		// Cameras named "NO" are skipped. The search polls every 0.1 seconds until a match exists,
		// so registration waits for one.
		while(cam == null){
			Camera[] cams = FindObjectsOfType(typeof(Camera)) as Camera[];
			foreach(Camera c in cams){
				if((c.cullingMask & (1 << gameObject.layer)) != 0 && c.name != "NO"){
					cam = c;
					break;
				}
			}

			if(cam == null){
				yield return new WaitForSeconds(0.1f);
			}
		}

		state = ClickStates.Idle;
		clickControls.Add(this);
	}
}
