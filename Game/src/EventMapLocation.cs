/*
 * Map marker for an event: it switches between active and inactive child roots and places the
 * event's building prefab at a spawn point. It also spawns the event character through that
 * building when the character's ID is not in the purchased string. Awake has to run first, since
 * it finds the roots, the spawn point and the button. StartEvent stores the EventData that
 * OpenEventMenu needs to open the start menu, and EndEvent removes the spawned objects and clears
 * that reference.
 */
using UnityEngine;

public class EventMapLocation : MonoBehaviour
{
	public int priority;

	internal Transform activeRoot;
	internal Transform inactiveRoot;
	internal Transform buildingSpawn;
	
	//Refs
	internal ObmeliaBtn myBtn;
	
	//System
	internal EventData eventData;
	internal ViewableItem characterData;
	
	internal GameObject building;
	internal ddBuilding buildingDD;
	internal ddCharacter characterDD;

	void Awake()
	{	
		activeRoot = transform.FindChild("EventActiveRoot");
		inactiveRoot = transform.FindChild("EventInactiveRoot");
		buildingSpawn = transform.FindRecursive("BuildingSpawn");
		
		myBtn = GetComponentInChildren<ObmeliaBtn>();
		// The callback receives the clicked button, which OpenEventMenu compares against myBtn.
		myBtn.OnClickCallback += OpenEventMenu;

		if((bool)myBtn.renderer)
			Destroy(myBtn.renderer);

		// The marker shows its inactive look until StartEvent is called.
		activeRoot.SetActive(false);
		inactiveRoot.SetActive(true);
	}

	public void StartEvent(EventData eventData)
	{
		//Grab Ref
		this.eventData = eventData;
		characterData = GenericEditor.GetItem(eventData.data["Character"]);

		activeRoot.SetActive(true);
		inactiveRoot.SetActive(false);

		//Get Building
		building  = Res.Load(eventData.data["Prefab"], "Event Buildings/");
		
		if((bool)building)
		{
			// Parenting the building with a zero local position and identity rotation puts it
			// exactly on the spawn point.
			building.transform.parent = buildingSpawn;
			building.transform.localPosition = Vector3.zero;
			building.transform.localRotation = Quaternion.identity;

			buildingDD = building.GetComponent<ddBuilding>();
			
			// The character is spawned only if characterData exists, its ID is absent from the
			// purchased string and the building has a ddBuilding component.
			if((bool)characterData)
				if(!Client.GetString("Event_CharactersPurchased").Contains(characterData.ID)) //Make sure character hasn't been purchased
					if((bool)buildingDD)
						if((bool)characterData)
						{
							characterDD = buildingDD.SpawnCharacter(characterData);
							characterDD.SetupTask();
						}
		}
	}

	void OnSpawned(GameObject spawnedObj, string prefabName)
	{
	
	}

	public void EndEvent()
	{
		if((bool)building)
			Destroy(building);

		// Mirrors StartEvent: a character whose ID has since appeared in the purchased string is
		// left in place.
		if((bool)characterDD)
			if(!Client.GetString("Event_CharactersPurchased").Contains(characterData.ID)) //Make sure character hasn't been purchased
				characterDD.Destroy();

		// With eventData cleared, the implicit bool check in OpenEventMenu fails, so clicks are
		// ignored.
		eventData = null;

		activeRoot.SetActive(false);
		inactiveRoot.SetActive(true);
	}

	void OpenEventMenu(ObmeliaBtn btn)
	{
		//Prevent Clicking on Root Object Being Clicked
		if(btn != myBtn)
			return;

		//Only allow when there's an event data and normal state
		if(eventData && MainControlScript.parkSceneController.parkState == ParkSceneScript.ParkSceneStates.Normal)
		{
			EventStartMenu.Ref.OpenMenu(eventData, "Event_Building");
		}
	}
}
