/*
 * Runs a tap-to-collect swarm as a micro event prefab. Setup, called by MicroEventData, chooses
 * how many creatures to spawn and sets the state to spawning. The next Update spawns them after
 * random delays and moves to collecting. Each tap on a creature burrows it, removes it and pays a
 * small reward; the last one pays the ultimate reward, which ends the event as a win. If time runs
 * out first, TimesUp burrows whatever is left. The counts are written to the event's savedData
 * after each change, so an interrupted swarm can resume with only the uncollected creatures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class zombieEventManager : MicroEventBase
{
    /// <summary>
    /// idle does nothing, spawning spawns on the next frame, collecting waits for taps, and ending
    /// waits for the count to reach zero.
    /// </summary>
    public enum EventStatus { idle, spawning, collecting, ending};
    
    public int collectedZombies;
    public ddAnimData unburrowAnim;
    public ddAnimData burrowAnim;
    public AudioClip eventBeginSound;
    public Transform spawnTransform;
    private GameObject creaturePrefab;
    public GameObject npcPrefabContainer;
    public zombieEventManager.EventStatus eStatus;

    public static zombieEventManager m;
    private ViewableItem creatureData;
    private ddCharacterModel model;

    private MicroEventData evData;

    public string characterToLoad = "Character Prefabs/Zombie";

    /// <summary>
    /// Creatures still to collect; zombieBurrow lowers it for both taps and time-outs.
    /// </summary>
    public int remainingZombies = 5;

    /// <summary>
    /// Filled before any spawn; SpawnCreature reads them in order through spawnID, whatever order
    /// the delayed calls fire in.
    /// </summary>
    Vector3[] spawnPoints;
    int spawnID = 0;

    public float removeShadowDelay = 0.85f;

    public List<GameObject> zombies = new List<GameObject>();

    void Awake() { m = this; }
    void Start()
    {
    }

    /// <summary>
    /// Writes into the owning MicroEventData's store; the values reach client storage when that
    /// object runs SaveData.
    /// </summary>
    public void SaveAllMicroEventData()
    {
        eventData.savedData["remainingZombies"] = this.remainingZombies.ToString();
        eventData.savedData["collectedZombies"] = this.collectedZombies.ToString();
        eventData.savedData["MicroEventStatus"] = ((int)eStatus).ToString();
    }                                         


    public override void Setup(MicroEventData eventData, System.Action<GameObject, string> GiveSmallRewardCallback, System.Action GiveUltimateRewardCallback)
    {
        this.evData = eventData;

        if(evData == null){
            Debug.LogError("Swarm Event data is NULL !!");
            return;
        }

        // Wires the reward callbacks in the base class before any spawning.
        base.Setup(eventData, GiveSmallRewardCallback, GiveUltimateRewardCallback);
        this.zombies = new List<GameObject>();

        creatureData = GenericEditor.GetItem(eventData.data["Character"]);

        Debug.Log("prefab Params =" + eventData.prefabParameters);

        int savedNumCreatures = eventData.prefabParameters["SpawnCount"].Int();
        int savedRemainingZombies = eventData.savedData["remainingZombies"].Int();

        // Resumes only with a saved count strictly between 0 and SpawnCount, e.g. SpawnCount 10
        // with 3 saved spawns 3, while 0, 10 or a missing value starts a full swarm of 10.
        if(savedRemainingZombies > 0 && savedRemainingZombies < savedNumCreatures){
            Debug.Log("continue in-progress micro swarm event, with however many swarmers remain uncollected="+savedRemainingZombies);
            StartMicroZombieEvent(savedRemainingZombies,"","" );
        }else{
            Debug.Log("start new micro swarm event, with full number of swarmers = "+savedNumCreatures);
            StartMicroZombieEvent(savedNumCreatures, "", "");
        }
    }

    public void StartMicroZombieEvent(int numCreatures, string spawnAnimName, string dissapearAnimName)
    {
        Debug.LogWarning("StartMicroZombieEvent() num to spawn=" + numCreatures);
        if(this.eventBeginSound != null)
            Sound.Play(eventBeginSound);

        // collectedZombies restarts at 0 even when resuming, so the count sent with small rewards
        // covers only this session.
        remainingZombies = numCreatures;
        collectedZombies = 0;
        SaveAllMicroEventData();

        if (creatureData == null){
            Debug.LogError("cant start micro swarm...  ViewableItem 'creatureData' is null");
            return;
        }

        // Without a container prefab the state is left as it was, so nothing spawns.
        if(this.npcPrefabContainer != null){
            eStatus = EventStatus.spawning;
        }else{
            Debug.LogError("cant start micro swarm...  npcPrefabContainer prefab is null");
        }
    }

    public override void TimesUp()
    {
        Debug.LogWarning("END Micro Zombie Event  TimesUp() ");
        // Only a swarm in collecting can time out; in any other state the call returns before the
        // base TimesUp runs.
        if(eStatus != EventStatus.collecting){
            Debug.LogError("Error, trying to end a micro swarm event, that is not currently in progress!");
            return;
        }

        if(this.eventBeginSound != null)
            Sound.Play(eventBeginSound);


        // Burrow the rest of the zombies so they look like they're gone. Who knows when
        // the client will actually delete them so it the zombies remain they break the 'Micro Event Ongoing'
        // constraints.
        foreach (GameObject zom in zombies)
        {
            zombieBurrow(zom);
        }

        // Replacing the list makes later taps on the burrowed creatures fail the membership check
        // in collectZombie.
        this.zombies = new List<GameObject>();
        eStatus = EventStatus.ending;
        // Forced to 0 so that the ending state settles to idle on the next Update.
        remainingZombies = 0;
        SaveAllMicroEventData();

        base.TimesUp();
    }

    void zombieUnBurrow(GameObject zom, ParkWalkerScript walker)
    {
        // The creature is held static for the length of the unburrow animation, then unBurrowEnd
        // sets it wandering.
        float unBurrowDuration = unburrowAnim.GetDuration();

        walker.StartCoroutine(walker.PlayAnimCR(unburrowAnim));
        walker.state = ParkWalkerScript.WalkerState.Static;
        walker.StartCoroutine(this.unBurrowEnd(walker, unBurrowDuration));
    }

    IEnumerator unBurrowEnd(ParkWalkerScript walker, float t){
        yield return new WaitForSeconds(t);
        walker.SetState(ParkWalkerScript.WalkerState.Wander);
    }

    IEnumerator removeshadow(GameObject zombie, float t){
        yield return new WaitForSeconds(t);
        removeShadowNow(zombie);
    }

    void removeShadowNow(GameObject zom){
        //set the shadow invisible
        var shadow = GameUtil.FindChild(zom.transform, "Blob_Shadow");
        if (shadow != null)
        {
            Destroy(shadow.gameObject);
        }
    }
    
    /// <summary>
    /// Drops the shadow at once and destroys the object 4 seconds later, which leaves time for the
    /// burrow animation; the remaining count drops by one here.
    /// </summary>
    void zombieBurrow(GameObject zom)
    {
        Debug.LogWarning("REMOVING swarmer, zombieBurrow() '" + zom.name + "  remaining=" + (remainingZombies - 1));

        removeShadowNow(zom);
        Destroy(zom, 4);
        remainingZombies--;

        ParkWalkerScript walker = zom.GetComponentInChildren<ParkWalkerScript>();
        if(walker == null){
            Debug.LogError("walker is NULL!!!");
        }
        walker.StartCoroutine(walker.PlayAnimCR(burrowAnim));
        walker.state = ParkWalkerScript.WalkerState.Static;
    }

    void spawnZombies()
    {
        Debug.LogWarning("SPAWN MICRO SWARM !!! num="+remainingZombies);

        // Positions come from the fixed safe area; checkSpawnPos later moves each creature that
        // has a walker onto the nav graph.
        this.spawnPoints = new Vector3[remainingZombies];

        for(int i = 0; i < remainingZombies; i++){
            Vector3 pos = getASpawnPos(true);
            spawnPoints[i] = pos;
        }
        this.spawnID = 0;
        for (int i = 0; i < remainingZombies; i++)
        {

            // Each call spawns one creature after 0.2 to 5 seconds, so the swarm trickles in.
            Invoke("SpawnCreature", Random.Range(0.2f, 5.0f));
        }
    }

    /// <summary>
    /// Picks a random point in a square of half-width RADIUS around the center, with y left at 0. A
    /// non-safe request centers on an object named A Star with half-width 35 when one exists;
    /// otherwise it uses the fixed center with half-width 15.
    /// </summary>
    Vector3 getASpawnPos(bool safePos)
    {
        Vector3 MAP_CENTER = new Vector3(506, 0, 530);
        
        float RADIUS = 15;

        if(!safePos){
            GameObject aStarScan = GameObject.Find("A Star");

            if (aStarScan != null)  // only if this park has a nav mesh.
            { 
                MAP_CENTER = aStarScan.transform.position;
                RADIUS = 35;
            }
        }
        
        Vector3 candidatePos = new Vector3(504, 0, 504);
        candidatePos.x = MAP_CENTER.x + Random.Range(-RADIUS, RADIUS);
        candidatePos.z = MAP_CENTER.z + Random.Range(-RADIUS, RADIUS);
        Debug.Log("getASpawnPos() = " + candidatePos);
        return candidatePos;
    }

    // Make sure that the zombie is on a node in the navmesh (so they don't get stuck forever)
    void checkSpawnPos(GameObject zom, ParkWalkerScript walker)
    {
        Debug.Log("checkSpawnPos()");

        int MAX_NAVMESH_TRIES = 20;

        // When a scene object with this name has a walker, that walker's path script does the node
        // lookups instead of the creature's own.
        GameObject drac = GameObject.Find("(NPC) Drac");  // HACK ALERT !!!!!!   SHOULD NOT HAVE TO CHECK FOR SPECIFIC DRAC BY NAME !!!!!!!!!
        if(drac != null)
        {
            ParkWalkerScript DRACwalker = drac.GetComponentInChildren<ParkWalkerScript>();
            if (DRACwalker != null)
            {
                walker = DRACwalker;
                Debug.LogWarning("DRAC A-STAR FOUND !!!!");
            }            
        }


        Vector3 originalPos = zom.transform.position;

        Vector3 newNav = new Vector3(0, 0, 0);

        float difX = 1000;
        float difZ = 1000;
        int i = 0;
        // Tries up to 20 random candidates, snaps each one to the closest nav node, and stops at
        // the first whose horizontal distance from its candidate is 8 or less, e.g. a node 5 units
        // away is accepted.
        while((difX > 8 || difZ > 8) && i < MAX_NAVMESH_TRIES){
            Vector3 originalCandidatePos = this.getASpawnPos(false);
            newNav = walker.AstarScript.GetClosestNodePos(originalCandidatePos);
            
            // A zero vector from the lookup counts as failure, and the creature keeps its original
            // spawn position.
            if(newNav.sqrMagnitude == 0){
                Debug.LogWarning("checkSpawnPos something went wrong...");
                return;
            }

            Vector3 diff = originalCandidatePos - newNav;
            diff.y = 0;

            // Both values take the same horizontal distance, so the loop condition is really a
            // single distance check.
            difX = diff.magnitude;
            difZ = diff.magnitude;
            i++;
        }

        // Falls back to a point in the safe area once the tries run out, and snaps it to a node
        // only when the lookup returns a non-zero position.
        if(i < MAX_NAVMESH_TRIES){
            Debug.Log("checkSpawnPos() FOUND pos= " + newNav +"original pos="+originalPos);
            zom.transform.position = newNav;
        }else{
            Debug.LogError("checkSpawnPos() failed, tries=" + i + " re-try with a safer node Pos");

            // Try a safe position based on if it is walkable
            Vector3 safeCandidatePos = this.getASpawnPos(true);
            zom.transform.position = safeCandidatePos;

            newNav = walker.AstarScript.GetClosestNodePos(safeCandidatePos);
            if (newNav.sqrMagnitude > 0){
                zom.transform.position = newNav;
                Debug.LogError("checkSpawnPos() failed,safe spot=" + newNav);
            }
        }        
    }

    void SpawnCreature()
    {
        GameObject newCreatureObj = (GameObject) Object.Instantiate(npcPrefabContainer);
        if (newCreatureObj != null)
        {
            newCreatureObj.transform.position = this.spawnPoints[this.spawnID];
            // SendMessage calls a Setup method, with the creature's definition, on each component
            // of the new object that has one.
            newCreatureObj.SendMessage("Setup", creatureData);
            zombies.Add(newCreatureObj);
            newCreatureObj.transform.RotateAround(Vector3.up, Random.Range(0f, 360f));

            ParkWalkerScript walker = newCreatureObj.GetComponent<ParkWalkerScript>();
            if (walker != null)
            {
                walker.SetupModel(creatureData);
                walker.SetState(ParkWalkerScript.WalkerState.Static);
                checkSpawnPos(newCreatureObj, walker);
            }
            zombieUnBurrow(newCreatureObj, walker);

            this.spawnID++;
        }
    }

    void UpdateZombies()
    {

    }

    public void collectZombie(GameObject tappedOn)
    {
        // First ensure the tapped on thing was a zombie swarmer
        bool isInList = false;
        foreach(GameObject zom in zombies){
            if(zom == tappedOn)
            {
                isInList = true;
            }
        }
        if(isInList == false)
        {
            Debug.LogWarning("clicked Swarmer is not in list  UH OH!!");
            return;
        }

        zombieBurrow(tappedOn);
        zombies.Remove(tappedOn);

        collectedZombies++;

        if(this.GiveSmallRewardCallback != null)
        {
            // Passes the running collected count, e.g. 3 on the third tap, to MicroEventData as
            // the metric parameter.
            this.GiveSmallRewardCallback(tappedOn, this.collectedZombies.ToString());
            Debug.LogWarning("Micro Swarm collected a swarmer, small reward Given!");
        }

        // The last collection wins: the ultimate reward ends the event through MicroEventData as a
        // winner, so TimesUp is not called.
        if (remainingZombies <= 0)
        {
            Debug.LogWarning("Micro Swarm Event ended, all collected !! WINNER !!!");
            eStatus = EventStatus.ending;
            remainingZombies = 0;
            SaveAllMicroEventData();

            if (this.eventBeginSound != null)
                Sound.Play(eventBeginSound);
            if (this.GiveUltimateRewardCallback != null)
                this.GiveUltimateRewardCallback();

            // End the event in 7 seconds, to make sure any swarmers get removed w/o constraint error.
            Destroy(this.gameObject, 7);
        }
        else
        {
            SaveAllMicroEventData();
        }
    }

    void Update()
    {
        GameObject toCollect = null; ;
        // Detect any clicks: a tap released on a creature collects it.
        if (Input.GetMouseButtonUp(0) && MainControlScript.Instance)
        {
            Ray ray = MainControlScript.Instance.CameraToDrag.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Tests the release ray against each creature's collider; if several are hit, the last
            // one in the list is collected.
            foreach (GameObject zom in zombies)
                if (zom && zom.collider && zom.collider.Raycast(ray, out hit, Mathf.Infinity)) toCollect = zom;
        }

        if(toCollect != null)
        {
            collectZombie(toCollect);
        }


        switch(eStatus)
        {
            case EventStatus.idle:
                break;
            // Spawning lasts one frame: the delayed spawns are scheduled and the state moves on at
            // once.
            case EventStatus.spawning:
                spawnZombies();
                eStatus = EventStatus.collecting;
                break;
            case EventStatus.collecting:
                // This case is handled by the clicking collectZombie() function
                if (remainingZombies == 0)
                {
                    Debug.Log("Zombie Swarm WINNER !!!!");
                    eStatus = EventStatus.idle;
                }
                else
                {
                    UpdateZombies();
                }
                break;
            // After a win or a time-out the count is 0, so ending settles to idle on the next
            // frame.
            case EventStatus.ending:
                if (remainingZombies == 0)
                {
                    Debug.Log("Zombie Swarm gone !!!!");
                    eStatus = EventStatus.idle;
                }
                break;
        }

    }



}
