/*
 * Marks a spawn position in the editor, and while drawing also enforces layout on the object
 * itself. The zone is clamped to 0–5, the z position is pulled into that zone's depth band, and
 * the object is renamed to match its zone. Gizmo color shows the zone, and gizmo shape shows
 * whether it is a popup point.
 */
using UnityEngine;

public class AnimalSpawnPoint : MonoBehaviour {

	  [HideInInspector]public bool used=false;
      public int zone=1;
     public bool popupPoint;

  void  Start (){

  }// Start()
	

void  OnDrawGizmos (){
	
	if (zone < 0) zone = 0;
	if (zone >5 ) zone = 5;
	
	// Each zone owns a 10-unit band starting 3 units in, so zone 2 allows z from 23 to 33.
	float zMin = (zone*10)+3;
	
	float zAdj = this.transform.position.z;
	if (zAdj <  zMin) zAdj = zMin;
	if (zAdj >  zMin+10) zAdj = zMin+10;
	
	Vector3 posAdj = this.transform.position;
	posAdj.z = zAdj;
	transform.position = posAdj;
	
	
	if (zone == 0) 
	{
		Gizmos.color = Color.yellow;
		if (!name.Contains("Zone0")) name="AnimalSpawnPointZone0";
		
	}
	else if (zone == 1) 
	{
		Gizmos.color = Color.green;
		if (!name.Contains("Zone1")) name="AnimalSpawnPointZone1";
	}
	
	else if (zone == 2) 
	{
		Gizmos.color = Color.cyan;
		if (!name.Contains("Zone2")) name="AnimalSpawnPointZone2";
	}
	
	else if (zone == 3) 
	{
		Gizmos.color = Color.blue;
		if (!name.Contains("Zone3")) name="AnimalSpawnPointZone3";
	}
	
	else if (zone == 4) 
	{
		Gizmos.color = Color.magenta;
		
		if (!name.Contains("Zone4")) name="AnimalSpawnPointZone4";
	}
	else if (zone == 5) 
	{
		Gizmos.color = Color.white;
		if (!name.Contains("Zone5")) name="AnimalSpawnPointZone5";
	}
	
	
	
        // Popup points draw blue up and forward lines of 3 units; other points draw a 15-unit
        // translucent yellow forward line.
        if(popupPoint){
          Gizmos.DrawCube(transform.position, new Vector3(0.1f,0.05f,0.1f));
          Gizmos.color = Color.blue;
          Gizmos.DrawLine(transform.position, transform.position + transform.up * 3);
          Gizmos.DrawLine(transform.position, transform.position + transform.forward * 3);

        }else{
        	Gizmos.DrawCube(transform.position, new Vector3(0.3f,0.3f,0.3f));	
        	Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
        	Gizmos.DrawLine(transform.position, transform.position + transform.forward *15);
        }
}// OnDrawGizmos()




}// AnimalSpawnPoint
