/*
 * Holds a destroyIfNotAndroid flag; Awake is empty and does nothing.
 */
using UnityEngine;

public class AndroidOnly : MonoBehaviour {

public bool destroyIfNotAndroid = false;	
  
   void Awake ()
   {
       
   }
   
}
