/*
 * Draws a red 0.3-unit cube and a one-unit red line along local up to mark this point in the
 * editor.
 */
using UnityEngine;

public class AnimalExitPoint : MonoBehaviour {

  void  Start (){

  }// Start()


void  OnDrawGizmos (){
 		Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position, new Vector3(0.3f,0.3f,0.3f));	
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.up);
}// OnDrawGizmos()


}// AnimalExitPoint
