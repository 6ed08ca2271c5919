using System;
using System.Collections.Generic;
using UnityEngine;

public class ScrollAreaManager : MonoBehaviour
{
	/*
	 * This scroller should be dragged into a GUI camera scene, it's a simple in game method of
	 * displaying uniformly spaced objects and detecting player scrolling.
	 * 
	 * instantiate a cut down camera and set it to the rect the feature will be displayed in
	 * instantiate an item of the type you want to be displayed
	 * add a touch collider in the scene or touch area that the feature will respond to scrolling touches
	 * add a scroll collider to determine the viewport to be displayed in pixels
	 * drag these things into the inspector, instructions are set up below
	 *
	 * the features should be children of this manager in prefab form so the scroll manager can
	 * place them as it sees fit
	 * 
	 * With this setup, scrolling the item prefabs allows you to select them as desired. 
	 */

   public BoxCollider touchArea; //place a non renderable styled box collider in your scene under an object meant to touch the item feature, such as a GUI element box collider with GUI enable set to false. this will tell the update function the area the item features should be able to be selected and scrolled
   public BoxCollider scrollArea; //place a cleanly styled box collider in your scene with the exact size and transform of the SCROLLING AREA for the scroll manager, the scroll manager will shrink a cloned camera set via inspector on cam awake using this collider's height and position to the dimensions of the scrolling area in regards to pixels(ie if the size of the collider is 50 pixels by 50 pixels then the new camera wiill be 50, 50), objects will be instantiated here.
   public Transform ItemScrollParent; //the Transform of the scroll manager at runtime, don't add anything in the prefab stage to this transform
   public bool DebugSetupInfo; //debug to see console feedback as to the boudaries of the scrolling/launching ranges
   public List<GameObject> TemplateObjects; // a list of item features to be spawned from the update function, ensure this is set before running the level or setting up the scroll manager
   public GameObject OffsetObejct; //this object should live in the scene BEFORE the ScrollManager in master order or the BoxCollider setup of the scroll manager will error, set a gameobject in the scene in the exact position you want the templateobjects' origins to be from
   public LayerMask inputLayerMask; // use the drop down to set the layers this item should live on, so the scroll manager can ignore anything else of the gui tree
   public Camera InputCam; //drag and drop the camera that the user sees and the scroll manager will reside on Ray casting
   public Camera ScrollCam; //the scroll manager will ajust this camera's pixel dimensions exactly as the scroll area, so itmes spawned in the scrolling region will not be visible until they have been scrolled into viewable area
   [HideInInspector]
   public bool isScrolling;
   public float ScrollSpeedScalor = 1f;
   public bool doIdleScroll;
   Vector3 idleScrollAmount = new Vector3();
   float idleTimer;

   #region initialized
   bool scrollVerticle = true;
   Vector3 LastPos;
   Vector2 ItemOffset;
   Vector2 ItemOffsetInPixels;
   float ScrollBoxHeightInPixels;
   float ScrollBoxWidthInPixels;
   Vector2 min = new Vector2();
   Vector2 max = new Vector2();
   bool PopulateLeft;
   bool PopulateUp;
   bool scrollHorizontal;
   #endregion
   Vector3 OriginalItemScrollParentPos;
   
   void Awake()
   {
	  //create a new cam rect to exactly cover the scroll area in pixels(ie if the x width of the box collider is 30, the camera's new rect x value will be 30 pixels) scissor the camera to take up only what is rendered in this area.
	  Rect newCamRect = ScrollCam.rect;
	  // Viewport rects are normalized, so the pixel corners of the scroll collider are divided by
	  // the screen size; a 200 pixel tall box on a 1000 pixel screen gives a height of 0.2.
	  newCamRect.y = ScrollCam.WorldToScreenPoint(scrollArea.bounds.min).y / Screen.height;
	  newCamRect.height = (ScrollCam.WorldToScreenPoint(scrollArea.bounds.max) - ScrollCam.WorldToScreenPoint(scrollArea.bounds.min)).y / Screen.height;
	  newCamRect.x = ScrollCam.WorldToScreenPoint(scrollArea.bounds.min).x / Screen.width;
	  newCamRect.width = (ScrollCam.WorldToScreenPoint(scrollArea.bounds.max) - ScrollCam.WorldToScreenPoint(scrollArea.bounds.min)).x / Screen.width;
	  if (DebugSetupInfo) Debug.Log("the new cam normilized viewport rect is " + newCamRect);
	   
	  //store info on the bounds of the new scroll area in pixels for future reference
	  ScrollBoxHeightInPixels = (ScrollCam.WorldToScreenPoint(scrollArea.bounds.max) - ScrollCam.WorldToScreenPoint(scrollArea.bounds.min)).y;
	  ScrollBoxWidthInPixels = (ScrollCam.WorldToScreenPoint(scrollArea.bounds.max) - ScrollCam.WorldToScreenPoint(scrollArea.bounds.min)).x;
	  // The sign of the screen-space difference depends on camera orientation, and later divisions
	  // and modulo need positive sizes.
	  ScrollBoxHeightInPixels = Mathf.Abs(ScrollBoxHeightInPixels);
	  ScrollBoxWidthInPixels = Mathf.Abs(ScrollBoxWidthInPixels);
	   
	  //cache the orig scroll manager position for comparison with min/max and to place in the scroll area bounds
	  OriginalItemScrollParentPos = ItemScrollParent.transform.localPosition;
	   
	  //create a "goal" to compare the template objects to for scrolling purposes, this object will tell the application how much to scroll based on how far apart the item features are to each other
	  //by giving each item a transform with the same origin objective direction spacing of 30 means 30 pixels away on the x axis, 20 on the y axis means 20 pixels up on the y axis and so on.
	  ItemOffset.y = TemplateObjects[0].transform.position.y - OffsetObejct.transform.position.y;
	  ItemOffset.x = TemplateObjects[0].transform.position.x - OffsetObejct.transform.position.x;
	  //set the original idle scroll amount based on the item step amount
	  idleScrollAmount = ItemOffset * 0.5f;
	   
	  //some debugging
	  if (DebugSetupInfo) Debug.Log(" item offsets are " + ItemOffset);
	  if (ItemOffset.x == 0f && ItemOffset.y == 0f) Debug.Log("Item offset is zero! Is the offset object the same pos as the templates?");
	  ItemOffsetInPixels.y = (ScrollCam.WorldToScreenPoint(TemplateObjects[0].transform.position) - ScrollCam.WorldToScreenPoint(OffsetObejct.transform.position)).y;
	  ItemOffsetInPixels.x = (ScrollCam.WorldToScreenPoint(TemplateObjects[0].transform.position) - ScrollCam.WorldToScreenPoint(OffsetObejct.transform.position)).x;
	  ItemOffsetInPixels.x = Mathf.Abs(ItemOffsetInPixels.x);
	  ItemOffsetInPixels.y = Mathf.Abs(ItemOffsetInPixels.y);
	  // The offset object is destroyed here, so Awake must not run twice on the same setup.
	  Destroy(OffsetObejct); //we don't need it anymore
	  if (DebugSetupInfo) Debug.Log("the scroll area rect in pixels Height: " + ScrollBoxHeightInPixels + " Width: " + ScrollBoxWidthInPixels + " the itemoffset in pixels is " + ItemOffsetInPixels);
	  //apply the new scissored matrix to the camera
	  SetScissorRect(ScrollCam, newCamRect);
	  // An axis scrolls only when the item step has a component on it; a zero step on both axes
	  // leaves the list unable to scroll.
	  if (ItemOffset.x != 0f)
	  {
		 scrollHorizontal = true; //checks if scroll manager can cover the x axis
		 if (ItemOffset.x > 0f)
		 {
				PopulateLeft = false; //establishes a direction pref for populating the origin buttons / unlocking objects
		 }
		 else
		 {
				PopulateLeft = true; 
		 }
	  }
	  if (ItemOffset.y != 0f)
	  {
		 scrollVerticle = true;
		 if (ItemOffset.y > 0f)
		 {
				PopulateUp = true; //and for the y axis
		 }
		 else
		 {
				PopulateUp = false;
		 }
	  }
	  // Templates are kept inactive and are only cloned by SpawnScrollItem, so they never show up
	  // in the list themselves.
	  for (int i = 0; i < TemplateObjects.Count; i++)
	  {
		 //place the templates in the scroll manager for organization sake, disable them so they're not visible prior to scrolling
		 TemplateObjects[i].transform.parent = transform;
		 TemplateObjects[i].SetActive(false);
	  }
   }
   
   //gui support, devide the items skey're checking by the amount that the scroll manager can cover to appropriately scale the handle
   public float GetScrollBarScalor()
   {
	  if (ItemOffset.y != 0f)
	  {
		 float positionalDeficit = min.y - max.y;
		 if (positionalDeficit == 0f) return 0f;
		 return (min.y - ItemScrollParent.localPosition.y) / positionalDeficit;
	  }
	  else if (ItemOffset.x != 0f)
	  {
		 float positionalDeficit = min.x - max.x;
		 if (positionalDeficit == 0f) return 0f;
		 return (min.x - ItemScrollParent.localPosition.x) / positionalDeficit;
	  }
	  Debug.LogError("GetScrollBarScalor shouldn't hit this");
	  return 0f;
   }
   //convenience function
   public void CleanUpItemScrollParent()
   {
	  if (DebugSetupInfo) Debug.Log("cleaning up item scroll parent");
	  // Destroy is deferred to the end of the frame, so the children are still counted until then
	  // while the position is reset at once.
	  foreach (Transform child in ItemScrollParent.transform) Destroy(child.gameObject);
	  ItemScrollParent.transform.localPosition = OriginalItemScrollParentPos;
   }
   
   //isolate an area of a camera and have it only see and render what exists within it. given a camera, scale and translates it to block out whats outside of the rect r(but rembers not to trash the origonal matrix if it gets called more than once)
   public static void SetScissorRect(Camera cam, Rect r)
   {
	  //protect the borders of the item from overdrawing the scroll region
	  if (r.x < 0)
	  {
		 r.width += r.x;
		 r.x = 0;
	  }
	  if (r.y < 0)
	  {
		 r.height += r.y;
		 r.y = 0;
	  }
	  r.width = Mathf.Min(1 - r.x, r.width);
	  r.height = Mathf.Min(1 - r.y, r.height);
	  //set the camera to be subtle affect on how its ought to draw
	  cam.rect = new Rect(0, 0, 1, 1);
	  cam.ResetProjectionMatrix();
	  Matrix4x4 originalProjection = cam.projectionMatrix;
	  cam.rect = r;
	  //get the matrix translation to apply to the subtle camera effect
	  Matrix4x4 translationMatrix = Matrix4x4.TRS(new Vector3(r.x, r.y, 0), Quaternion.identity, new Vector3(r.width, r.height, 1));
	  // This scales the full-screen projection by 1/width and 1/height; with width 0.5 the view is
	  // stretched by 2 so only the rect's slice fills the smaller viewport.
	  Matrix4x4 inverseTranslationMatrix = Matrix4x4.TRS(new Vector3(1.0f / r.width - 1, 1.0f / r.height - 1, 0), Quaternion.identity, new Vector3(1.0f / r.width, 1.0f / r.height, 1));
	  //apply matrix to camera
	  Matrix4x4 shiftMatrix = Matrix4x4.TRS(new Vector3(-r.x* 2 / r.width, -r.y* 2 / r.height, 0), Quaternion.identity, Vector3.one);
	  cam.projectionMatrix = shiftMatrix * inverseTranslationMatrix * originalProjection;
   }
   
   //called once the object is initialized to place the true max and min scrollng areas based on current size
   public void SetUpNewMaxScrollAmount(int NumberOfItems)
   {
	  //the offset of the template items will need to be relative to the size of their size versus the number of pixels the camera can cover and then be adjusted by dividing the amount of space in pixels that the scroll manager has in extra pixel covereage of the items in production (ipf = 30, sbhip= 80, ... since 30 is 50% of 80, we multiply by 0.5) this adjusts the true bounderies of scroll to make a smooth scroll every touch
	  if (ItemOffset.y != 0f)
	  {
		 // The scroll limit is the item count minus the number of items the box can show, times
		 // one item step, plus the leftover partial item; a zero result means no scrolling.
		 float newMaxBounds = ((float)NumberOfItems - ScrollBoxHeightInPixels / ItemOffsetInPixels.y) * ItemOffset.y + (ScrollBoxHeightInPixels % ItemOffset.y) / ScrollBoxHeightInPixels * ItemOffset.y;
		 if (!PopulateUp)
		 {
				max.y = OriginalItemScrollParentPos.y; //it populates from the bottom of the viewable region up, the max it goes is from the origin, which is the true origin of the manager
				// The clamp keeps min at or below max, so a list shorter than the box cannot
				// scroll past its origin.
				min.y = Mathf.Clamp(newMaxBounds, newMaxBounds, max.y); //and the min it can go is the amount necisary to populate the scroll manager for full scroll capacity
			 }
		 else
		 {
				min.y = OriginalItemScrollParentPos.y;
				max.y = Mathf.Clamp(newMaxBounds, min.y, newMaxBounds);
		 }
	  }
	  else
	  {
		 max.y = min.y = OriginalItemScrollParentPos.y;
	  }
	  if (ItemOffset.x != 0f)
	  {
		 float newMaxBounds = ((float)NumberOfItems - ScrollBoxWidthInPixels / ItemOffsetInPixels.x) * ItemOffset.x + (ScrollBoxWidthInPixels % ItemOffset.x) / ScrollBoxWidthInPixels * ItemOffset.x; //how far the scroll manager can go in total in the out of view area
		 if (!PopulateLeft)
		 {
				min.x = OriginalItemScrollParentPos.x; //grab and set the max and min as the boundaries of the current data size divided by the amounnt the scroll manager can handle. persistent scroll behaviour even on the bouderies
				max.x = Mathf.Clamp(newMaxBounds, min.x, newMaxBounds);
		 }
		 else
		 {
				max.x = OriginalItemScrollParentPos.x;
				min.x = Mathf.Clamp(newMaxBounds, newMaxBounds, max.x);
		 }
	  }
	  else
	  {
		 max.x = min.x = OriginalItemScrollParentPos.x;
	  }
	  if (DebugSetupInfo) Debug.Log("new max is " + max + " new min is " + min);
   }
   
   //nuts and bolts, once all the vars are cohered they can replace the ones set on awake
   public void SetMin(Vector2 newMin)
   {
	  min = newMin;
   }
   public void SetMax(Vector2 newMax)
   {
	  max = newMax;
   }
   
   /// <summary>
   /// Only the first touch scrolls, and it moves the list by the world distance between the last
   /// ray hit and the current one on the touch collider.
   /// </summary>
   void Update()
   {
	  isScrolling = false;
	  if (Input.touches.Length > 0)
	  {
		 //just the main mode of the test
		 Vector3 currentPosition;
		 if (Input.touches[0].phase == TouchPhase.Began)
		 {
			// A new touch only records its start point, so the first move measures from here
			// instead of from an older touch.
			LastPos = currentPosition = Input.touches[0].position;
		 }
		 else if (Input.touches[0].phase == TouchPhase.Moved)
		 {
			currentPosition = Input.touches[0].position;
			RaycastHit latestHit;
			RaycastHit newHit;
			//raycast aginst the active camera to see what its touching, if its the scroll bounds, scroll
			if (Physics.Raycast(InputCam.ViewportPointToRay(new Vector3(LastPos.x / Screen.width, LastPos.y / Screen.height, 0)), out latestHit, 10, inputLayerMask) &&
				Physics.Raycast(InputCam.ViewportPointToRay(new Vector3(currentPosition.x / Screen.width, currentPosition.y / Screen.height, 0)), out newHit, 10, inputLayerMask))
			{
			   //scroll the ScrollManager
			   if (newHit.collider == touchArea)
			   {
				  isScrolling = true;
				  Vector3 scroll = (latestHit.point - newHit.point);
				  ScrollObj(scroll);
			   }
			   
			}
			LastPos = currentPosition;
		 }
	  }
	  //imagine if the users dint touch the scroll area, dont you want the scrolling icons to still celcbrate their possible awesomeness?
	  if (isScrolling)
	  {
		 if (doIdleScroll == true)
		 {
				// Touch scrolling holds off the idle sway for 3 seconds after the last movement.
				idleTimer = 3.0f;
		 }
	  }
	  else if (doIdleScroll == true)
	  {
		 if (idleTimer > 0.0f)
		 {
				idleTimer -= Time.deltaTime;
		 }
		 if (idleTimer <= 0)
		 {
				ScrollObj(idleScrollAmount * Time.deltaTime); //rock the scroll
				if (min.y != max.y)
				{
				   // Clamping in ScrollObj puts the position exactly on a limit, so the equality
				   // test reliably turns the sway around and pauses it for half a second.
				   if (ItemScrollParent.transform.localPosition.y == min.y || ItemScrollParent.transform.localPosition.y == max.y)
				   {
					  idleScrollAmount.y *= -1.0f; //revert the idle change boudaries on the max and min positions of the scrollmanager
					  idleTimer = 0.50f;
				   }
				}
				if (min.x != max.x)
				{
				   if (ItemScrollParent.transform.localPosition.x == min.x || ItemScrollParent.transform.localPosition.x == max.x)
				   {
					  idleScrollAmount.x *= -1.0f; //revert the idle change boudaries on the max and min positions of the scrollmanager
					  idleTimer = 0.50f;
				   }
				}
		 }
	  }
   }

   //clone a template, the index is the position in which this spawned item appears in the list
   public GameObject SpawnScrollItem(int index, int TemplateType = 0)
   {
	  // An index past the end of the template list returns null; a negative index is not checked.
	  if (TemplateType >= TemplateObjects.Count)
	  {
		 Debug.Log("ScrollAreaManager.SpawnScrollItem the template item does not exsist returning null: Template to acess " + TemplateType + " template list count " + TemplateObjects.Count);
		 return null;
	  }
	  //clone the template and make it visible, position it by its spwan number and parent it to scroll manager
	  GameObject newFeature = Instantiate(TemplateObjects[TemplateType], TemplateObjects[TemplateType].transform.position, Quaternion.identity) as GameObject;
	  newFeature.SetActive(true);
	  newFeature.transform.parent = ItemScrollParent.transform;
	  // Each clone moves back one item step per index from the template's place, so item 0 sits
	  // where the template is.
	  newFeature.transform.position = new Vector3(newFeature.transform.position.x - (ItemOffset.x * index), newFeature.transform.position.y - (ItemOffset.y * index), newFeature.transform.position.z);
	  return newFeature;
   }

   //nuts and bolts, scroll the gameobject by the amount on the x or y depending on the state and clamp it to the boundaries set by the manager for that axis
   void ScrollObj(Vector3 scroll)
   {
	  // Scrolling is flipped on axes that grow to the left or up, so a drag always moves the list
	  // with the finger before it is clamped to min and max.
	  if (scroll != Vector3.zero)
	  {
		 scroll.z = 0f;
		 if (!scrollHorizontal) scroll.x = 0f;
		 if (!scrollVerticle) scroll.y = 0f;
		 scroll *= ScrollSpeedScalor;
		 if (PopulateLeft) scroll.x = -scroll.x;
		 if (PopulateUp) scroll.y = -scroll.y;
		 ItemScrollParent.Translate(scroll);
		 Vector3 newPos = ItemScrollParent.localPosition;
		 if (scrollHorizontal) newPos.x = Mathf.Clamp(newPos.x, min.x, max.x);
		 if (scrollVerticle) newPos.y = Mathf.Clamp(newPos.y, min.y, max.y);
		 if (newPos != ItemScrollParent.localPosition)
		 {
				ItemScrollParent.localPosition = newPos;
		 }
	  }
   }
}
