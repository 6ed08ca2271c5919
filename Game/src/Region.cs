/*
 * Describes a hunting region whose level requirement, star price, map scene and guest-hunt lock
 * are read by property name on each access, while its unlock flag is stored through Client per
 * guid. Load fills the icon, picks a RegionTypes value from a fixed guid table, and builds one
 * CampScene for each item in the group named after the guid.
 */
using System.Collections.Generic;
using UnityEngine;

public class Region : UniqueToolItem {
    public string icon {
        get;
        private set;
    }

    public Dictionary<string, Mission> missions = new Dictionary<string, Mission>();
    public RegionTypes regionType {
        get;
        private set;
    }

    public int levelReq{
        get{
            return _v.GetPropInt("Level Requirement");
        }
    }

    public int starPrice{
        get{
            return _v.GetPropInt("Star Price");
        }
    }

    public string mapScene{
        get{
            return _v.GetProp("Map Scene");
        }
    }

    public List<CampScene> campScenes = new List<CampScene>();


    public Dictionary<string, AnimalData> animals = new Dictionary<string, AnimalData>();

    public bool lockAllButGuestHunts{ 
        get{
            return _v.GetPropBool( "Lock All But Guest Hunts" );                
        } 
    }


    public bool isUnlocked {
        // Keyed by guid, so each region's flag is separate; an unset flag reads as false.
        get { return Client.GetBool("isUnlocked_" + guid, false); }
        set { Client.SetBool("isUnlocked_" + guid, value); }
    }    

    public void Load(ViewableItem viewableItem)
    {
        base.Load(viewableItem);
        icon = viewableItem.GetProp("Icon");

        // A price of zero or below unlocks the region on every load; a positive price leaves the
        // stored flag as it is.
        if (starPrice <= 0)
        {
            isUnlocked = true;
        }


        // Any guid outside the table logs an error and leaves regionType at its default.
        switch (this.guid)
        {
            case "76910f65-8155-47a7-8a47-d02c7dade7fd":
                regionType = RegionTypes.Region3;
                break;
            case "9567a2e1-a4cd-4ae4-92b5-f957b34bc4fc":
                regionType = RegionTypes.Region1;
                break;
            case "29cb7219-9a44-49c8-8dd1-6ede137b8fed":
                regionType = RegionTypes.Region2;
                break;
            default:
                Debug.LogError("Unknown RegionType for " + this.name);
                break;
        }

        // For guid g the group is "Group_CampScene_g"; each item is loaded with this region as its
        // owner and appended without clearing campScenes first.
        List<ViewableItem> campGroup = GenericEditor.GetGroup("Group_CampScene_" + guid);

        for (int i = 0; i < campGroup.Count; i++)
        {
            CampScene campScene = new CampScene();
            campScene.Load(campGroup[i], this);
            campScenes.Add(campScene);
        }
    }
    
    public void LinkWithMissions(){
        
    }
}
