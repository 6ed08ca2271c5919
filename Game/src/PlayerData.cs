/*
 * Holds the player's hunt state in one MonoBehaviour that each new instance exposes through m:
 * level and experience stored through Client keys, equipment slots, and the two live weapon
 * objects. SpawnAllBundles resets two counters and calls SpawnWeapons. SpawnWeapons either asks
 * DATA for weapon bundles, naming a callback, or in the mini game loads the prefab from Resources
 * and calls Weapon1BundleLoaded itself. Each callback binds the object through WeaponLoaded,
 * counts it, and once the count reaches the number requested it tells DATA and HuntController.
 * Update derives ready from the same counters every frame.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PlayerData : MonoBehaviour {

    /// <summary>
    /// When true, the mini-game path requests the weapon through DATA's bundle loader instead of
    /// Resources.Load.
    /// </summary>
    public static bool usingDATA=false;

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static PlayerData m=null;

    public float health;

    public int level{
        get{
            // Read from Client on every access with 1 as the fallback, and the setter writes
            // straight through, so nothing is cached here.
            int val=Client.GetInt("playerLevel", 1);
            return val;
        }
        set{
            Client.SetInt("playerLevel", value);
        }
    }

    public int exp{
        get{
            // Same pattern as level, with 0 as the fallback under the key "playerEXP".
            return Client.GetInt("playerEXP", 0);
        }
        set{
            Client.SetInt("playerEXP", value);
        }
    }

    public int apBoostHitsLeft;

    public List<LootItem> possibleLoot=new List<LootItem>();

    public List<AnimalKillData> animalsKilled=new List<AnimalKillData>();
    
    public List<EquipSlot> boosts=new List<EquipSlot>();
    public List<EquipSlot> equipment=new List<EquipSlot>();

    public int cashFromEnemies;
    public int expToAward;

    public string gunPrefabName=string.Empty;

    public EquipSlot weapon1; // current weapon
    public EquipSlot weapon2; // other weapon

    public EquipSlot hat;
    public EquipSlot upperBody;
    public EquipSlot lowerBody;

    public string clothingConfig;

    public Weapon currentWeapon{
        get; 
        private set;
    }
    public Weapon otherWeapon{
        get; 
        private set;
    }

    private Region _currentRegion;
    public Region currentRegion{
        get {
            return _currentRegion;
        }
        set {
            _currentRegion = value;
			// Reads guid from the new value to persist the choice, so the value must not be null.
			Client.SetString("currentRegion", _currentRegion.guid);
        }
    }

    private Mission _currentMission;
    public Mission currentMission{
        get {
            if (_currentMission.IsNullOrEmpty()){
            }
            return _currentMission;
        }
        set {
            // Null or empty missions are rejected with an error log and the previous mission is
            // kept; accepted ones store their guid under "currentMission".
            if (!value.IsNullOrEmpty()) {
                _currentMission = value;
                Client.SetString("currentMission", _currentMission.guid);
            } else {
                Debug.LogError("Cannot set currentMission to null");
            }
        }
    }

    /// <summary>
    /// Counters behind ready and CheckAllWeaponBundlesLoaded; SpawnAllBundles zeroes both before a
    /// new round of loads.
    /// </summary>
    private int bundlesWanted=0;
    private int bundlesLoaded=0;
    public bool ready{
        get; 
        protected set;
    }

    void Awake(){
        m=this;
    }

    IEnumerator Start(){
        // Waits one frame, then replaces all five slots with empty ones, overwriting anything
        // assigned before that frame.
        yield return null;
        weapon1 = new EquipSlot();
        weapon2 = new EquipSlot();
        hat = new EquipSlot();
        upperBody = new EquipSlot();
        lowerBody = new EquipSlot();
    }

    public void CreateClothingConfig(){
    }

    void Update(){
        // With 2 wanted, 1 loaded gives false and 2 gives true; with none wanted, ready stays
        // false even though loaded >= wanted.
        if(bundlesLoaded >= bundlesWanted && bundlesWanted>0){
            if(!ready){
            }
            ready=true;
        }else{
            ready=false;
        }
    }

    /// <summary>
    /// Determines whether this item is equipped.
    /// </summary>
    public bool IsItemEquipped(StoreItem item){
        string slotName="";
        // Discards the slot name from the overload below.
        return IsItemEquipped(item,out slotName);
    }
    public bool IsItemEquipped(StoreItem item, out string slotName){
        // Linear scan that returns the key of the first slot whose item matches by ==; on a miss
        // slotName is empty.
        foreach(EquipSlot e in equipment){


            if(!e.item.IsNullOrEmpty() && item==e.item){
                slotName=e.key;
                return true;
            }
        }
        slotName=string.Empty;
        return false;
    }

    /// <summary>
    /// Determines if a gun of this type is equipped
    /// </summary>
    public bool IsWeaponTypeEquipped(WeaponType weapType){
        // Ammo counts as equipped whatever the equipment list holds.
        if(weapType==WeaponType.Ammo){
            return true;
        }
        foreach(EquipSlot e in equipment){
            if(!e.item.IsNullOrEmpty() && e.item is Weapon && (e.item as Weapon).weaponType==weapType){
                return true;
            }
        }
        return false;
    }

    public Weapon GetRecommendedWeapon(WeaponType weapType, bool includeAlreadyBought, AnimalData mustBeAbleToKill){
        return null;
    }

    public void SwapWeapons(){
        Debug.LogError("playerData SwapWeapons() ENTER");
        // Both weapons and both projectile weapons must exist, or nothing changes.
        if(currentWeapon==null || currentWeapon.projWeapon==null || otherWeapon==null || otherWeapon.projWeapon==null){
            Debug.LogError("currentWeapon==null !!!!!!");
            return;
        }
        // Execution stops at the null check above when either weapon or its projectile weapon
        // is missing.
        currentWeapon.projWeapon.activeWeapon=false;
        // The outgoing weapon is disabled before the references swap through a temporary, and the
        // incoming one is enabled, set up and put into swapUp afterwards.
        currentWeapon.gameObject.SetActive(false);
        Weapon otherWeap = currentWeapon;
        currentWeapon=otherWeapon;
        otherWeapon=otherWeap;
        Debug.Log("weapons swapped from "+otherWeapon.name+" to "+currentWeapon.name+"\n"+Time.timeSinceLevelLoad);
        // Runs after the swap, so the GUI is formatted while currentWeapon already holds the new
        // weapon.
        HuntController.m.FormatGUI();
        currentWeapon.gameObject.SetActive(true);
        currentWeapon.projWeapon.activeWeapon=true;
        currentWeapon.projWeapon.doMySetup();
        currentWeapon.projWeapon.changeState(projectileWeapon.weaponStates.swapUp);
        Debug.LogError("playerData SwapWeapons() EXIT OK");
    }

    /// <summary>
    /// Adds the EXP. Via game code. Returns true if user LEVELED UP!!
    /// </summary>
    public bool AddEXP(int xp){
        bool leveledUp=false;
        return leveledUp;
    }

    public void Heal(float amount){
    }

    public void SpawnAllBundles(){
        ready=false;
        // Zeroing both counters stops counts from an earlier round from making ready or the
        // all-loaded check pass early.
        bundlesWanted=bundlesLoaded=0;
        SpawnWeapons();
    }
    public string getGunPrefabName(int index){
        // The index is zero-based and names are one-based: index 0 gives "shotgun1-lod0" in duck
        // shoot and "rifle_1" otherwise.
        int localindex=index+1;
        string guprefname="";
        if(MiniGameManager.m.duckShoot){
            guprefname="shotgun"+localindex+"-lod0";
        }else{
            guprefname="rifle_"+localindex;
        }
        return guprefname;
    }

    public void SpawnWeapons(bool reLoad=false){
        // Spawn primary and secondary weapons
        currentWeapon=null;
        otherWeapon=null;

        if(HuntController.m.miniGame){
            if(HuntController.m==null){
                Debug.LogError("ARRGGGGKKKKK!!! HuntController.m==null !!!!!!!  PANIC !!!, continuing anyway");
            }
            // A reload replaces an existing weapon and, on the Resources path, never reaches
            // Weapon1BundleLoaded, so it neither requests nor counts a bundle.
            if(!reLoad){
                bundlesWanted++;
            }
            string prefName="";
                prefName="Weapons/"+MiniGameManager.m.currentWeaponData["Prefab"];
            if(usingDATA){
                // The callback is passed as a method-name string, so it has to stay in step with
                // Weapon1BundleLoaded's name.
                DATA.m.GetBundleObject(prefName, gameObject, "Weapon1BundleLoaded", 1);
            }else{
                GameObject gunprefTMP=(GameObject)Resources.Load(prefName);
                if(gunprefTMP!=null){
                    GameObject gunTMP=(GameObject)Instantiate(gunprefTMP);
                    
                    if(reLoad){
                        // Destroy the current weapon
                        if(HuntController.m.currentWeapon!=null){
                            Destroy(HuntController.m.currentWeapon.gameObject);
							HuntController.m.currentWeapon=null;
                        }
                        
                        GameObject weap=gunTMP;
                        WeaponLoaded(weap, weapon1);
                        
                        HuntController.m.currentWeapon=weap.GetComponent<projectileWeapon>();
                        HuntController.m.setupWeapon();
                    }else{
                        // A first load goes through the same callback as the bundle path, so it is
                        // counted as loaded.
                        Weapon1BundleLoaded(gunTMP);
                    }
                }else{
                    // On failure the bundle stays requested but uncounted, so ready stays false
                    // and AllBundlesLoaded is not called.
                    Debug.LogError("============== FAILED TO LOAD OBJECT = "+prefName);
                }
            }
            
        }else{
            // One request per non-empty slot; if both are empty nothing is requested and no
            // callback follows.
            if(!weapon1.item.IsNullOrEmpty()){
                bundlesWanted++;
                DATA.m.GetBundleObject(weapon1.item.bundleName, gameObject, "Weapon1BundleLoaded", 1);
            }

            if(!weapon2.item.IsNullOrEmpty()){
                bundlesWanted++;
                DATA.m.GetBundleObject(weapon2.item.bundleName, gameObject, "Weapon2BundleLoaded", 1);
            }
        }
    }

    public void Weapon1BundleLoaded(GameObject weap){
        // The weapon is bound before counting, so by the time the all-loaded check fires the slot
        // already holds its object.
        WeaponLoaded(weap, weapon1);
        bundlesLoaded++;
        if(HuntController.m.miniGame){
            HuntController.m.currentWeapon=weap.GetComponent<projectileWeapon>();
        }
        
        CheckAllWeaponBundlesLoaded();
    }

    public void Weapon2BundleLoaded(GameObject weap){
        // Shows the count the increment below will produce.
        Debug.LogWarning("Weapon2BundleLoaded LOADED = "+weap.name+"    bundlesLoaded="+(bundlesLoaded+1));
        WeaponLoaded(weap, weapon2);
        bundlesLoaded++;
        if(HuntController.m.miniGame){
            HuntController.m.otherWeapon=weap.GetComponent<projectileWeapon>();
        }
        CheckAllWeaponBundlesLoaded();
    }

    // Marks all bundles loaded and notifies the controller once every requested weapon
    // bundle has arrived.
    private void CheckAllWeaponBundlesLoaded(){
        // With 2 wanted, the first callback gives 1 < 2 and waits and the second fires; a callback
        // past that fires again.
        if(bundlesLoaded>=bundlesWanted){
            DATA.m.allBundlesLoaded=true;
            HuntController.m.AllBundlesLoaded();
        }
    }

    private void WeaponLoaded(GameObject weap, EquipSlot eqSlot){
        // In the mini game the slots are left alone and only the animation setup below runs.
        if(HuntController.m.miniGame){
            
        }else{
            Debug.LogError(" WeaponLoaded() AKKKK!!");
            
            // Outside the mini game the slot item must be a Weapon; the object and its
            // projectileWeapon are linked both ways, weapon1 becomes currentWeapon, any other slot
            // otherWeapon.
            eqSlot.item.gameObject=weap;
            (eqSlot.item as Weapon).projWeapon=weap.GetComponent<projectileWeapon>();
            (eqSlot.item as Weapon).projWeapon.weaponData=eqSlot.item as Weapon;
            if(eqSlot==weapon1){
                currentWeapon=(eqSlot.item as Weapon);
            }else{
                otherWeapon=(eqSlot.item as Weapon);
            }
        }
        
        // Disables the animation culling so it will work off-camera. Each weapon has its own Animation component child.
        Animation[] anims=weap.GetComponentsInChildren<Animation>();
        foreach(Animation a in anims){
            a.cullingType=AnimationCullingType.AlwaysAnimate;
        }

        // Skinned meshes keep updating off-screen for the same reason as the animations above.
        SkinnedMeshRenderer[] renderers=weap.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach(SkinnedMeshRenderer r in renderers){
            r.updateWhenOffscreen=true;
        }
        weap.animation.Stop();

        // HuntController's weapon tag wins; otherwise a name containing "ifle" gives rifle, else
        // shotgun1. On reload that weapon was just cleared, so the name decides, e.g.
        // "rifle_2(Clone)" plays "aim_rifle".
        string animNameTag="shotgun1";
        if(HuntController.m.currentWeapon!=null){
            animNameTag=HuntController.m.currentWeapon.animNameType; 
        }else if(weap.name.Contains("ifle")){
            animNameTag="rifle";
            
        }
        // An empty animNameType falls back on the object's name instead.
        if(string.IsNullOrEmpty(animNameTag)){
            if(weap.name.Contains("shotgun")){
                animNameTag="shotgun1";
            }else{
                animNameTag="rifle";
            }
        }

        if(!string.IsNullOrEmpty(animNameTag)){
			weap.animation.Play("aim_"+animNameTag);
        }
    }

    public Weapon GetWeaponToCompare(Weapon weap, EquipSlot eqSlot){
        Debug.LogError("playerData GetWeaponToCompare() return null");
        return null;
    }
}
