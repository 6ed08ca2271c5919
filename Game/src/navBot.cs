/*
 * Draws editor gizmos for a NavMesh agent: a blue cube and a cyan up line at its position, and a
 * black line to its destination, which is marked with a green box.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic; using System.Text.RegularExpressions; using System.Linq;
public class navBot : MonoBehaviour {
	
	NavMeshAgent navAgent;

	void Start () {
		navAgent = GetComponent<NavMeshAgent>();

	}
	

	void OnDrawGizmos () {
    	Gizmos.color = Color.blue;
    	Gizmos.DrawCube(transform.position, new Vector3(0.2F, 0.2F, 0.2F));
    	Gizmos.color = Color.cyan;
    	Gizmos.DrawLine(transform.position, transform.position + Vector3.up);
    	Gizmos.color = Color.black;
		// navAgent is assigned in Start, so these destination gizmos rely on Start having run.
		Gizmos.DrawLine(transform.position, navAgent.destination);
		Gizmos.color = Color.green;
    	Gizmos.DrawCube(navAgent.destination, new Vector3(0.1F,0.35F,0.1F));

	}
}
