using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using System.Collections;
using GameUtilRepository.Components;

/// <summary>
/// Road editor state machine. One instance is published through Ref. Update runs only while
/// editing, since Awake and ExitEditPaths disable the component and StartEditPaths enables it.
/// </summary>
public class PathNodesManager : MonoBehaviour {
    public enum State {
        initialPlacement,
        idle,
        continuousPlacement,
        deleteMode
    }
    /// <summary>
    /// Each recursion level of PlacePathAtNearestCoord steps one grid cell (3 units) outward, so a
    /// depth of 6 reaches about 18 units from the start point before giving up.
    /// </summary>
    const int maxSearchDepth = 6;// keep a search cap for spiral style search for nearest placement
    [System.NonSerialized] bool debug;

    public static PathNodesManager Ref;
    public Transform directionalArrowsRoot;// parent to the below arrow buttons
    public Transform uiEditMode;// ui node for edit mode
    public State state;

    public Decoration initialNode;// to be inserted
    public Decoration lastNode;// for deriving new nodes and directional arrows
    public Decoration nextToLastNode;// determining if backtracking
    public Decoration dummyDec;// for checking collision

    // Appearence / Logistics references:
    DecorationInfo pathDecInfo;
    Transform[] directionalArrows;
    /// <summary>
    /// Stays Vector3.zero until a drag lands on a valid cell, and initialPlacement treats zero as
    /// "no known fallback".
    /// </summary>
    Vector3 lastDragNodeValidCoord;// for if there is a problem with dragged nodes
    Vector3 lastDragNodePos;// for comparing node movement
    Vector3 lastArrowPressNewNodeOffset;// the offset applied to the candidate node and camera after an arrow button has been pressed
    Vector3 camPosOnStartContinuousPlacement;
    Vector3 mousePosOnArrowDown;
    ObmeliaBtn btnConfirm;
    ObmeliaBtn btnCancel;
    ObmeliaBtn btnDelete;
    bool arrowBtnDown;
    bool exiting;
    /// <summary>
    /// Update_deleteMode ignores input for 0.3 s after this, so the click that entered the mode
    /// doesn't delete a tile.
    /// </summary>
    float lastChangeStateTime;// to prevent accidental button clicks just after state change

    // record of placed paths:
    public List<Decoration> tempNodes = new List<Decoration>();// store the paths from initial placement till continuous placement
    public List<Decoration> nodesDeleted = new List<Decoration>();// store nodes that are triggered for deletion

    // other:
    private Dictionary<Vector3, bool> invalidCoords = new Dictionary<Vector3, bool>();// so that the search doesnt have to re-search parts
    Vector2 totalDrag;

    void Awake() {
        // Without the main controller nothing here can work, so the editor disables itself and
        // never registers Ref.
        if (MainControlScript.Instance == null) {
            gameObject.SetActive(false);
            return;
        }

        Ref = this;
        // Starts disabled, so Update doesn't run before StartEditPaths.
        enabled = false;

        // hide all:
        directionalArrowsRoot.SetActive(false);
        uiEditMode.SetActive(false);

        // catch references
        directionalArrows = new Transform[4];
        // The arrows must be named "Arrow0".."Arrow3". OnPressArrowBtn parses the digit back out
        // of the name, and RefreshDirectionalArrows indexes them in the order forward, right,
        // back, left.
        for (int i = 0; i < directionalArrows.Length; i++) {
            Transform arrow = directionalArrowsRoot.FindRecursive("Arrow" + i);
            directionalArrows[i] = arrow;
            UIEventListener arrowEventListner = UIEventListener.Get(arrow.gameObject);
            arrowEventListner.onPress = OnPressArrowBtn;
            arrowEventListner.onDrag = OnDragArrowBtn;
        }

        btnCancel = uiEditMode.FindRecursive("Cancel Button").GetComponent<ObmeliaBtn>();
        btnConfirm = uiEditMode.FindRecursive("Confirm Button").GetComponent<ObmeliaBtn>();
        btnDelete = uiEditMode.FindRecursive("Delete Button").GetComponent<ObmeliaBtn>();
    }

    public void StartEditPaths() {
        enabled = true;

        exiting = false;

        initialNode = null;// the first path as reference
        lastNode = null;// last path as reference for next addition
        tempNodes = new List<Decoration>();

        uiEditMode.SetActive(true);

        MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;

        if (this.pathDecInfo == null) this.pathDecInfo = DecorationInfo.Get(LayoutScript.toolData, "path");

        // catch references
        if (dummyDec == null || dummyDec.sceneObject == null) {
            // create dummy decoration
            dummyDec = new Decoration();
            dummyDec.sceneObject = new GameObject("_Path Editor Dummy Decoration");
            dummyDec.sceneObject.transform.parent = LayoutScript.Ref.ParentOfAllPlaceableObjects.transform;
            dummyDec.sceneObject.transform.localPosition = Vector3.zero;
            dummyDec.toolId = "path";
            dummyDec.toolData = DecorationInfo.Get(LayoutScript.toolData, "path");
            dummyDec.rot = 0;
            dummyDec.sceneObject.transform.DestroyChildren();// destroy child objects like Highlight, GridGuide...
            PathNode dummyScript = dummyDec.sceneObject.GetComponent<PathNode>();
            Destroy(dummyScript);// destroy script component, so that the overseer doesnt randomly reposition it
        }

        // temp remove all path decorations from obstructing overlap checks
        foreach (Decoration currentDec in MainControlScript.Instance.decorations) {
            // Existing paths are unmarked as obstructions, so new tiles may overlap them. Overlaps
            // are resolved later by DeactivateOverlappingNodes and ConfirmPathsPlacement. The flag
            // is set true during setCollisions and false again afterwards.
            if (currentDec.toolData.type == DecorationInfo.DecorationType.Path) {
                currentDec.toolData.obstruction = true;
                LayoutScript.Ref.setCollisions(currentDec, false);
                currentDec.toolData.obstruction = false;
            }
        }

        SetState(State.initialPlacement);
    }

    public void ExitEditPaths() {
        if (debug) Debug.Log(string.Format("{0}\t[PathNodesManager.ExitEditPaths]".FormatOBMELIA(Time.realtimeSinceStartup)));
        // hide all:
        exiting = true;
        enabled = false;

        foreach (Transform arrow in directionalArrows) {
            arrow.SetActive(false);
        }

        // On exiting during initialPlacement, such as after leaving delete mode, a still pending
        // initial node is thrown away, so it doesn't persist as a stray tile.
        switch (state) {
            case State.initialPlacement:
                if (MainControlScript.Instance.decorations.Contains(initialNode)) DestroyPathNode(initialNode, false);
                break;
        }
        DeactivateOverlappingNodes();

        // Connections are rebuilt before collisions are restored, so each tile's visuals match its
        // final neighbours.
        PathNode.CheckAllNodes();// first check the connections

        // conform aesthetics and textures
        // reset the obstructions status on all grid guide placements
        List<Decoration> allPaths = LayoutScript.Ref.GetDecorationsOfType(DecorationInfo.DecorationType.Path, false);
        foreach (Decoration currentDec in allPaths) {
            if (currentDec.sceneObject) {
                // Collider is off and obstruction is back on for every path, so normal edit mode
                // treats roads as blocking while they don't intercept grid-guide clicks.
                currentDec.sceneObject.collider.enabled = false;// disable collider so it cannot affect grid guides placement checking
                currentDec.toolData.obstruction = true;
                LayoutScript.Ref.setCollisions(currentDec, true);
                if (currentDec.gridGuide) {
                    Destroy(currentDec.gridGuide);
                }
            }
        }


        uiEditMode.SetActive(false);
        directionalArrowsRoot.SetActive(false);
        MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
        MainControlScript.parkSceneController.SetState(ParkSceneScript.ParkSceneStates.Edit);
    }

    // The back button (Escape) reaches the editor only while it is enabled, i.e. while editing.
    void OnEnable() {
        GameInputClass.OnGetEscapeKeyUp += OnEscapeKeyUp;
    }

    void OnDisable() {
        GameInputClass.OnGetEscapeKeyUp -= OnEscapeKeyUp;
    }

    public void OnEscapeKeyUp() {
        // will behave the same as "Cancel" button
        CancelButton();
        // CancelButton exits in most states but not in deleteMode, which it leaves for placement
        // with a new first tile; a second Cancel discards that tile and exits, as two Cancels do.
        if (!exiting) CancelButton();
    }

    public void SetState(State newState) {
        if (debug) Debug.Log(string.Format("{0}\t[PathNodesManager.SetState] change state from {1} to {2}".FormatOBMELIA(Time.realtimeSinceStartup, state, newState)));

        // Destroyed tiles compare equal to null as Unity objects, so they are purged before the
        // loops below touch sceneObject.
        tempNodes.RemoveAll((Decoration entry) => {// cleanup null entries
            return entry == null;
        });

        // things to do when leaving previous state:
        switch (state) {
            // The initial node's ClickControllerScript drag check would keep moving it after
            // initialPlacement ends.
            case State.initialPlacement:
                // turn off the check because otherwise it conflicts with the next state
                foreach (Decoration node in tempNodes) {
                    if (node.sceneObject) {
                        node.sceneObject.GetComponent<ClickControllerScript>().check = false;
                    }
                }
                break;
            case State.continuousPlacement:
                break;
            case State.deleteMode:
                // Re-shows the delete button, which deleteMode hid on entry.
                btnDelete.SetActive(true);
                break;
        }

        // switch state:
        state = newState;

        // things to do when entering new state
        switch (state) {
            case State.initialPlacement:
                // hide stuff
                directionalArrowsRoot.SetActive(false);

                MainControlScript.Instance.camState = MainControlScript.CamState.Normal;

                // first path node placed at nearest grid at look position
                Vector3 movedCameraPos = GetGridCoord(MainControlScript.Instance.GetCameraLookPos());
                // Created with onlyIfValidCoord false, so a node always exists and the search
                // below can move it.
                initialNode = CreateNewPathNode(movedCameraPos, false);// create forcefully non valid on purpose
                if (!PlacePathAtNearestCoord(initialNode, movedCameraPos, 0)) {// search for a valid position for first node
                    // if the nearest search couldnt return anything, then map is just full
                    if (lastDragNodeValidCoord != Vector3.zero) {// fall back to last known valid position if nothing was available
                        PlacePathAtCoord(initialNode, lastDragNodeValidCoord);
                    } else {
                        LayoutScript.Ref.destroyObject(initialNode.sceneObject);
                        ExitEditPaths();
                        // give notice message
                        ObmeliaBtn.InvokeOBMELIA(this, 0.05f, () => {
                            MainControlScript.parkSceneController.NoticeMenu.SetMessage("Nowhere to place road", 4.0f);
                        });
                        return;
                    }

                }
                MainControlScript.Instance.camLookHere(initialNode.sceneObject.transform.position, true, true);
                DeactivateOverlappingNodes();
                btnDelete.SetActive(true);
                break;

            case State.idle:
                directionalArrowsRoot.SetActive(true);
                RefreshDirectionalArrows();
                btnDelete.SetActive(false);

                MainControlScript.Instance.camState = MainControlScript.CamState.Normal;

                break;

            case State.continuousPlacement:
                directionalArrowsRoot.SetActive(true);
                MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
                camPosOnStartContinuousPlacement = MainControlScript.Instance.CameraToDrag.transform.position;// log this position
                
                // wait until the player has stopped clicking and dragging
                StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(WaitForNoMouseClick()), ()=> {
                    // go back to idle
                    SetState(State.idle);
                }));
                break;

            case State.deleteMode:
                directionalArrowsRoot.SetActive(false);
                MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
                btnDelete.SetActive(false);
                DeactivateOverlappingNodes();
                break;
        }
        lastChangeStateTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Snaps to the 3-unit grid and flattens y. For example, (4.4, 2, -1.6) becomes (3, 0, 0),
    /// assuming RoundToNearestInterval rounds to the nearest multiple.
    /// </summary>
    public static Vector3 GetGridCoord(Vector3 pos) {
        pos.x = GameUtil.RoundToNearestInterval(pos.x, 3);
        pos.y = 0;
        pos.z = GameUtil.RoundToNearestInterval(pos.z, 3);
        return pos;
    }

    /// <summary>
    /// When onlyIfValidCoord is false, the node is created even on a blocked cell and left at its
    /// creation position.
    /// </summary>
    private Decoration CreateNewPathNode(Vector3 coord, bool onlyIfValidCoord = true) {
        coord = GetGridCoord(coord);// process input as grid position
        if (onlyIfValidCoord && !CanPlacePathAtCoord(coord)) return null;

        // create node
        pathDecInfo.obstruction = false;
        PathNode pathScript = LayoutScript.Ref.CreateDecoration("path", coord).GetComponent<PathNode>();
        Decoration currentDec = LayoutScript.Ref.getDecoration(pathScript.gameObject);
        currentDec.toolData.obstruction = false;
        LayoutScript.Ref.AddGridGuidPlacement(currentDec);
        pathDecInfo.obstruction = true;
        // node touch up detection component
        UIEventListener nodeEventListner = UIEventListener.Get(pathScript.gameObject);
        nodeEventListner.onPress = OnPressNode;

        // Added before placement is attempted, so a failure below leaves this entry in tempNodes.
        // The destroyed object is what SetState later purges as null.
        tempNodes.Add(currentDec);// record
        bool placed = PlacePathAtCoord(currentDec, coord);

        if (!placed && onlyIfValidCoord) {
            if (debug) Debug.LogWarning(Time.realtimeSinceStartup + "\t[PathNodesManager.CreateNewPathNode] cannot create a path node at {0}".FormatOBMELIA(coord));
            LayoutScript.Ref.destroyObject(pathScript.gameObject);
            return null;
        }

        DeactivateOverlappingNodes();
        // RefreshLastNode reads the tail of tempNodes, so it must follow the Add above.
        RefreshLastNode();

        if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.CreateNewPathNode] created new path node at {0}".FormatOBMELIA(coord));

        return currentDec;
    }

    private bool PlacePathAtCoord(Decoration node, Vector3 coord) {
        if (!CanPlacePathAtCoord(coord)) return false;

        // pos stores local x and z as x and y, so it is only valid after the world position has
        // been set.
        node.sceneObject.transform.position = coord;
        node.pos.x = node.sceneObject.transform.localPosition.x;
        node.pos.y = node.sceneObject.transform.localPosition.z;

        PathNode.CheckAllNodes();// update all nodes (probably only need an update to neighbouring ones)
        if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.PlacePathAtCoord] placed path node at {0}, {1}".FormatOBMELIA(node.sceneObject.transform.position, node.sceneObject.transform.position != coord ? "SOMETHING WENT WRONG the node was supposed to go to " + coord : "all ok"));
        return true;
    }

    /// <summary>
    /// Tries coord, then its 8 neighbours, then recurses into each neighbour. It returns true as
    /// soon as the node is placed somewhere and false when the depth cap is passed without a free
    /// cell.
    /// </summary>
    private bool PlacePathAtNearestCoord(Decoration node, Vector3 coord, int searchDepth) { // a spiral algorythm which searches nearest empty placement
        if (searchDepth == 0) invalidCoords.Clear();// reset record of what is obstructed from last search
        searchDepth++;
        // searchDepth was incremented above, so a top-level call with 0 runs at depth 1 from here
        // on.
        if (invalidCoords.ContainsKey(coord) || !PlacePathAtCoord(node, coord)) {
            if (!invalidCoords.ContainsKey(coord)) invalidCoords.Add(coord, false);// record posion as not placeable
            Vector3 anchor = GetGridCoord(coord);// grid coord of new center
            Vector3[] possibleMoves = new[] {
                    anchor + Vector3.back * 3f, 
                    anchor + Vector3.left * 3f, 
                    anchor + (Vector3.back + Vector3.left) * 3f, 
                    anchor + (Vector3.back + Vector3.right) * 3f, 
                    anchor + Vector3.right * 3f, 
                    anchor + Vector3.forward * 3f, 
                    anchor + (Vector3.forward + Vector3.left) * 3f, 
                    anchor + (Vector3.forward + Vector3.right) * 3f
            };
            foreach (Vector3 move in possibleMoves) {
                if (!invalidCoords.ContainsKey(move)) {
                    if (PlacePathAtCoord(node, move)) return true;
                    invalidCoords.Add(move, false);
                }
            }
            // Recursion stops once searchDepth passes 6. This check comes after the neighbour
            // checks, so the last ring is still tested.
            if (searchDepth > maxSearchDepth) return false;
            foreach (Vector3 move in possibleMoves) {
                if (PlacePathAtNearestCoord(node, move, searchDepth)) return true;
            }
            return false;
        }
        return true;
    }

    private void DeactivateOverlappingNodes(Decoration notToBeIncluded = null) {
        // Deferred LINQ: allNodesInMap is re-evaluated in the loop, while justActive is a snapshot
        // that shrinks as duplicates are hidden.
        IEnumerable<Decoration> allNodesInMap = from entry in MainControlScript.Instance.decorations 
                                                where entry.toolData.type == DecorationInfo.DecorationType.Path && (notToBeIncluded != null ? entry != notToBeIncluded : true)
                                                select entry;
        List<Decoration> justActive = allNodesInMap.ToList();
        foreach (Decoration currentNode in allNodesInMap) {
            // The first of two tiles at one pos is hidden and removed from justActive, so its twin
            // then finds no duplicate and stays visible. Exactly one tile per cell remains shown.
            bool activate = justActive.Exists((Decoration newNode) => {// see if this path dec already has a dublicate at same location
                return newNode != currentNode && newNode.pos == currentNode.pos;
            }) == false;
            currentNode.sceneObject.SetActive(activate);// path node is active unless it overlaps with the freshly created one
            if (!activate) justActive.Remove(currentNode);// only one overlap allowed
        }
    }

    private bool CanPlacePathAtCoord(Vector3 coord) {
        coord = GetGridCoord(coord);// process input as grid position
        // export the obstruction boundaries:
        if (coord.x <= LayoutScript.Ref.transform.position.x + LayoutScript.Ref.riverXForPaths) return false;

        dummyDec.sceneObject.transform.position = coord;
        dummyDec.pos.x = dummyDec.sceneObject.transform.localPosition.x;
        dummyDec.pos.y = dummyDec.sceneObject.transform.localPosition.z;
        Rect decRect = LayoutScript.Ref.getDecorationRect(dummyDec);
        dummyDec.toolData.obstruction = true;
        // The collision test runs on the dummy at coord, so no real node is moved while probing.
        bool check = LayoutScript.Ref.setCollisions(dummyDec, true, true);

        return check;
    }

    private void RefreshLastNode() {
        // Requires a non-empty tempNodes. Callers only reach this after an Add, or after removing
        // the last of two or more nodes.
        lastNode = tempNodes[tempNodes.Count - 1];
        nextToLastNode = null;
        if (tempNodes.Count - 2 >= 0) {
            nextToLastNode = tempNodes[tempNodes.Count - 2];
            if (nextToLastNode.sceneObject) {
                // Only the last node keeps an active collider, so OnPressNode can start a drag
                // only from the road's end.
                nextToLastNode.sceneObject.collider.enabled = false;
                LayoutScript.TintGridGuide(nextToLastNode.sceneObject, Color.white);
            }
        }
        lastNode.sceneObject.collider.enabled = true;
        RefreshDirectionalArrows();

        // also check if out of camera bounds
        if (!MainControlScript.RefPtr.checkOnScreen(lastNode.sceneObject.transform.position)) {
            DraggedOffScreen();
        }
    }

    private void RefreshDirectionalArrows() {
        if (lastNode == null || lastNode.sceneObject == null) return;
        Vector3 lastpos = GetGridCoord(lastNode.sceneObject.transform.position);// last node as reference

        Vector3[] possibleMoves = new[] {
                    lastpos + Vector3.forward * 3f, 
                    lastpos + Vector3.right * 3f, 
                    lastpos + Vector3.back * 3f, 
                    lastpos + Vector3.left * 3f
            };
        for (int i = 0; i < possibleMoves.Length; i++) {
            Transform arrow = directionalArrows[i];
            // The name suffix is the only signal OnPressArrowBtn uses to tell a step back from an
            // extension. It is cleared every refresh and re-added only for the arrow pointing at
            // nextToLastNode.
            arrow.name = arrow.name.Replace("DestroyLastNode", string.Empty);// reset hack flag

            UIEventListener arrowEventListner = UIEventListener.Get(arrow.gameObject);
            UITexture arrowImage = arrow.FindChild("Image").GetComponent<UITexture>();

            if (CanPlacePathAtCoord(possibleMoves[i])) {
                arrow.SetActive(true);
                arrowImage.color = Color.green;
            } else {
                arrow.SetActive(false);
            }
            // going backwards? signal with delete message! ... this is done by a terrible hack until UIEventListener is confirmed not be removable, hence it checks a flag on the name in update
            if (nextToLastNode != null && nextToLastNode.sceneObject != null && nextToLastNode.sceneObject.transform.position != lastpos && possibleMoves[i] == nextToLastNode.sceneObject.transform.position) {
                arrowImage.color = Color.red;
                arrow.name += "DestroyLastNode";// terrible hack to flag a destroy last path node functionalyty!
            }
        }
    }

    private void DeletePathsButton() {
        if (debug) if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.DeletePathsButton] state {0}".FormatOBMELIA(state));
        switch (state) {
            case State.initialPlacement:
                // always discard initial node placement
                DestroyPathNode(initialNode);
                break;
            case State.idle:
                // this confirms all paths up to the last one
                ConfirmPathsPlacement();
                break;
            case State.continuousPlacement:
                // this confirms all paths up to the last one
                ConfirmPathsPlacement();
                break;
            case State.deleteMode:
                // Returns early, so the SetState(deleteMode) below doesn't toggle straight back
                // into delete mode.
                SetState(State.initialPlacement);// setting like this goes back to a reset delete mode and valid last node selection
                return;
        }
        SetState(State.deleteMode);// this activates a path destroying mode
    }

    private void ConfirmButton() {
        if (debug) if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.ConfirmButton] state {0}".FormatOBMELIA(state));
        switch (state) {
            case State.initialPlacement:
                ConfirmInitialPlacement();
                break;
            case State.idle:
                ConfirmPathsPlacement();
                ExitEditPaths();
                break;
            case State.continuousPlacement:
                ConfirmPathsPlacement();
                ExitEditPaths();
                break;
            case State.deleteMode:
                // Pending deletions are committed before the placement pass, so removed tiles
                // aren't kept by the overlap scan.
                ConfirmDeletePaths();
                ConfirmPathsPlacement();
                ExitEditPaths();
                break;
        }
    }

    private void CancelButton() {
        if (debug) if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.CancelButton] state {0}".FormatOBMELIA(state));
        switch (state) {
            case State.initialPlacement:
                DestroyPathNode(initialNode);
                ExitEditPaths();
                break;
            case State.idle:
                CancelPathsPlacement();
                break;

            case State.continuousPlacement:
                CancelPathsPlacement();
                break;

            case State.deleteMode:
                // go back to placement
                CancelDeletePaths();
                SetState(State.initialPlacement);
                break;
        }
    }

    private bool ConfirmInitialPlacement() {
        if (initialNode == null) return false;
        // Re-placing at its own position re-validates the cell. If it is now blocked, the state
        // stays in initialPlacement.
        if (!PlacePathAtCoord(initialNode, initialNode.sceneObject.transform.position)) {// place it properly, this accounts for scaling of isometric perspective from the move down the y-axis
            if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.ConfirmInitialPlacement] cannot allow initial placement, there is something at {0}".FormatOBMELIA(initialNode.sceneObject.transform.position));
            return false;
        }
        DeactivateOverlappingNodes();
        SetState(State.idle);
        return true;
    }

    private void ConfirmPathsPlacement() {
        // this should handle overlaps in path for any nodes merged into running ones or in cases of deletion and then reverting
        List<Decoration> allPaths = (from entry in MainControlScript.Instance.decorations 
                                     where entry.toolData.type == DecorationInfo.DecorationType.Path
                                     select entry).ToList();
        // Iterates backwards so RemoveAt(i) doesn't shift entries not yet visited. Every tile at a
        // shared position is counted, so the copies processed first are destroyed and the last one
        // left at that spot is kept.
        for (int i = allPaths.Count - 1; i >= 0; i--) {// we need the index for destroy animation to be properly offset
            Decoration node = allPaths[i];
            if ((from entry in allPaths where entry.sceneObject.transform.position == node.sceneObject.transform.position select entry).Count() > 1) {
                DestroyPathNode(node, false);
                allPaths.RemoveAt(i);
            } else {
                if (node.gridGuide) Destroy(node.gridGuide);
                if (node.sceneObject) node.sceneObject.SetActive(true);// animation might have put this on false
            }
        }

        PathNode.CheckAllNodes();

        // Saves only after duplicates are removed and connections rebuilt.
        MainControlScript.Save();// save to state

        lastNode = null;// last path as reference for next addition
        // Replaces the list instead of clearing it, so the confirmed tiles are no longer treated
        // as temporary by a later cancel.
        tempNodes = new List<Decoration>();
    }

    private void CancelPathsPlacement() {
        // Only tiles created in this session are removed. Tiles existing beforehand are untouched.
        foreach (Decoration node in tempNodes) {
            if (!LayoutScript.Ref.destroyObject(node.sceneObject)) Debug.LogError("Could not destroy path decoration");// destroy objects
        }
        initialNode = null;
        ExitEditPaths();
    }

    private void ConfirmDeletePaths() {
        foreach (Decoration node in nodesDeleted) {
            DestroyPathNode(node, false);
        }
        PathNode.CheckAllNodes();
        nodesDeleted = new List<Decoration>();// start new record
    }

    private void CancelDeletePaths() {
        // first reset obstructions (they will be checked as overlap)
        foreach (Decoration node in nodesDeleted) {
            MainControlScript.Instance.decorations.Add(node);
            // also reactivate node in scene
            node.sceneObject.SetActive(true);
        }
        PathNode.CheckAllNodes();
        nodesDeleted = new List<Decoration>();// start new record
    }

    private void OnPressArrowBtn(GameObject go, bool isPressed) {
        // sanity check
        if (lastNode == null || lastNode.sceneObject == null) {
            Debug.LogError(Time.realtimeSinceStartup + "\t[PathNodesManager.OnPressArrowBtn] {0} {1}, but there is no lastNode!".FormatOBMELIA(go.name, isPressed));
            return;
        }
        if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.OnPressArrowBtn] {0} {1}".FormatOBMELIA(go.name, isPressed));
        // Camera panning is locked while an arrow is held, so the press isn't read as a map drag.
        if (isPressed) {
            MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
            mousePosOnArrowDown = Input.mousePosition;
        } else {
            MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
            totalDrag = Vector2.zero;
        }
        // Acts on release only if the press started on an arrow and wasn't turned into a
        // continuous drag by OnDragArrowBtn.
        if (!isPressed && arrowBtnDown) {// only some actions are to be taken on button up
            Vector3 lastPos = lastNode.sceneObject.transform.position;
            if (go.name.Contains("DestroyLastNode")) {// hack in effect
                // This relies on tempNodes holding two or more nodes, because the flag is set only
                // when nextToLastNode exists.
                DestroyPathNode(lastNode);// destroys path dec and removes it from the map decoration list
                tempNodes.RemoveAt(tempNodes.Count - 1);
                RefreshLastNode();
                DeactivateOverlappingNodes();// needs to reactivate the node becoming the next last node
                PathNode.CheckAllNodes();

                // A step back shifts the camera by the offset to the previous tile, keeping the
                // arrows under the finger.
                lastArrowPressNewNodeOffset = lastNode.sceneObject.transform.position - lastPos;
                lastArrowPressNewNodeOffset.y = 0;
            } else {// create new path node
                // The arrow's digit gives the direction: 0 forward, 1 right, 2 back, 3 left,
                // matching the Awake names.
                int dir = go.name.Replace("Arrow", string.Empty).Int();
                switch (dir) {
                    case 0:
                        lastPos = GetGridCoord(lastPos + Vector3.forward * 3);
                        break;
                    case 1:
                        lastPos = GetGridCoord(lastPos + Vector3.right * 3);
                        break;
                    case 2:
                        lastPos = GetGridCoord(lastPos + Vector3.back * 3);
                        break;
                    case 3:
                        lastPos = GetGridCoord(lastPos + Vector3.left * 3);
                        break;
                    default:
                        Debug.LogError("Unknown arrow button pressed: " + go.name, go);
                        return;
                }
                lastArrowPressNewNodeOffset = lastPos - lastNode.sceneObject.transform.position;
                lastArrowPressNewNodeOffset.y = 0;
                // May return null on a blocked cell. The camera offset below is applied anyway.
                CreateNewPathNode(lastPos);
            }
            MainControlScript.Instance.CameraToDrag.transform.position += lastArrowPressNewNodeOffset;// move camera (which by proxy will move directional arrows too)
        }
        arrowBtnDown = isPressed;
    }

    private void OnDragArrowBtn(GameObject go, Vector2 delta) {
        totalDrag += delta;
        float percOfScreenDrag = 0.3f;
        // Compares the length of the accumulated drag delta against 30% of screen width. On a
        // 1000-pixel-wide screen the limit is 300.
        if (arrowBtnDown && totalDrag.magnitude > Screen.width * percOfScreenDrag) {// player has forgotten to release, so move on to continuousPlacemnet mode
            if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.Update_idle] mouse has moved too far, entering State continuousPlacement");
            arrowBtnDown = false;
            SetState(State.continuousPlacement);
        }
    }

    private void OnPressNode(GameObject go, bool isPressed) {
        if (state != State.idle) return;
        // Only a press on the current road end starts continuous placement.
        if (lastNode == null || lastNode.sceneObject != go) return;
        if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.OnPressNode] {0} {1}".FormatOBMELIA(go.name, isPressed));
        if (isPressed) {
            SetState(State.continuousPlacement);
        }
    }

    private void DestroyPathNode(Decoration dec, bool updateAllNodes = true) {
        if (dec != null) {
            // Marked as an obstruction so the layout cleanup releases the cells it blocks.
            dec.toolData.obstruction = true;
            LayoutScript.Ref.cleanUpSceneObject(dec);
            LayoutScript.Ref.destroyDecoration(dec);
            if (dec.sceneObject) Destroy(dec.sceneObject);
            if (updateAllNodes) PathNode.CheckAllNodes();
        }
    }

    private void DraggedOffScreen() {
        // Input is suspended until every touch is released, so the ongoing drag can't keep placing
        // tiles past the screen edge.
        MainControlScript.Instance.GameInput.Touches = null;// clear touch buffer so the click must start anew
        MainControlScript.Instance.GameInput.enabled = false;
        StartCoroutine(GameUtil.OnWaitForRoutine(StartCoroutine(WaitForNoMouseClick()), () => {
            MainControlScript.Instance.GameInput.enabled = true;
        }));
        SetState(State.idle);
        CenterCameraOnLastNode();
    }

    private void CenterCameraOnLastNode() {
        if (lastNode != null && lastNode.sceneObject) MainControlScript.RefPtr.camLookHere(lastNode.sceneObject.transform.position, true, true);
    }

    private IEnumerator WaitForNoMouseClick() {
        // Yields one frame per loop while any touch or the left mouse button is down.
        while(Input.touchCount > 0 || Input.GetMouseButton(0)){
            yield return 0;
        }
        if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.WaitForNoMouseClick] No more Mouse Click".FormatOBMELIA());
    }

    private ClickControllerScript UpdateDragNode(Decoration node) {
        if (node == null || node.sceneObject == null) return null;
        ClickControllerScript clickScript = node.sceneObject.GetComponent<ClickControllerScript>();
        clickScript.check = true;
        clickScript.dragPlane = MainControlScript.Instance.CameraDragPlane.collider;
        if (clickScript.state == ClickControllerScript.ClickStates.Clicked) {
            // While grabbed, the node is excluded from overlap hiding, so it stays visible over
            // existing tiles.
            DeactivateOverlappingNodes(node);
        }
        if (clickScript.state == ClickControllerScript.ClickStates.Released || clickScript.state == ClickControllerScript.ClickStates.ReleasedOff || clickScript.state == ClickControllerScript.ClickStates.Dragging) {
            Vector3 newPos = GetGridCoord(node.sceneObject.transform.position);
            // During a drag, placement only re-runs after moving more than 3 units (one grid cell)
            // since the last attempt. A release always re-runs it.
            if(clickScript.state == ClickControllerScript.ClickStates.Released || clickScript.state == ClickControllerScript.ClickStates.ReleasedOff || Vector3.Distance(node.sceneObject.transform.position, lastDragNodePos) > 3f){  // upon swift clicks or slow dragging, record new position
                if (PlacePathAtCoord(node, GetGridCoord(newPos))) {
                    if (clickScript.state != ClickControllerScript.ClickStates.Dragging) DeactivateOverlappingNodes();// this clears the dragged node being ignored upon release
                    lastDragNodeValidCoord = GetGridCoord(newPos);
                    // The lift is applied after placement, so the next snap via GetGridCoord
                    // flattens y back to 0.
                    if (clickScript.state == ClickControllerScript.ClickStates.Dragging) node.sceneObject.transform.Translate(Vector3.up * 0.2f);// add height offset during drag
                } else if (clickScript.state == ClickControllerScript.ClickStates.Released || clickScript.state == ClickControllerScript.ClickStates.ReleasedOff) {// revery to last known valid position
                    // A drop on a blocked cell returns the node to the last cell that accepted it.
                    PlacePathAtCoord(node, lastDragNodeValidCoord);
                    DeactivateOverlappingNodes();
                }
                RefreshDirectionalArrows();
                lastDragNodePos = node.sceneObject.transform.position;
            }
        }
        return clickScript;
    }

    private void UpdateDirectionalArrows() {
        if (lastNode == null || lastNode.sceneObject == null) return;
        directionalArrowsRoot.position = lastNode.sceneObject.transform.position;
    }

    private void Update_initialPlacement() {
        if (initialNode == null || initialNode.sceneObject == null) return;
        // manage mouse drag on initial node
        ClickControllerScript clickScript = UpdateDragNode(initialNode);// prepare click reading on intial node dragging

        // maybe check if it is pressed to turn off camera manipulation
        if (clickScript == null || clickScript.state == ClickControllerScript.ClickStates.Idle) {
            MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
        } else {
            MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
        }

        // automatically set to idle when user is done moving the first paths node. this will just manage later clicks until the first on is intentionally dragged again
        if (MainControlScript.Instance.TouchedWorld) {
            Vector3 newCoord = GetGridCoord(MainControlScript.Instance.fingerTouchPos[0]);
            // Grid coords have y = 0, so this compare is against the node's world position.
            if (newCoord != initialNode.sceneObject.transform.position) {// click somewhere in the map moves the node to nearest grid
                if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.Update_initialPlacement] initialNode tries to move from {0} to {1}".FormatOBMELIA(initialNode.sceneObject.transform.position, newCoord));
                if (PlacePathAtCoord(initialNode, newCoord)) DeactivateOverlappingNodes();
            }
        }
    }

    private void Update_idle() {
        
    }

    private void Update_continuousPlacement() {
        if (lastNode == null || lastNode.sceneObject == null) return;
        // check drag position against grid
        RaycastHit dragPos = new RaycastHit();
        if (MainControlScript.Instance.CameraDragPlane.collider.Raycast(MainControlScript.Instance.CameraToDrag.ScreenPointToRay(Input.mousePosition), out dragPos, float.MaxValue)) {
            Vector3 newPathCoord = GetGridCoord(dragPos.point);
            Vector3 currentPathCoord = lastNode.sceneObject.transform.position;
            // Dragging onto the previous tile removes the last one, letting the road be retraced
            // backwards.
            if(nextToLastNode != null && nextToLastNode.sceneObject && newPathCoord == nextToLastNode.sceneObject.transform.position){// going backwards
                if(debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.Update_continuousPlacement] dragged over to nextToLastNode at {0}, deleting lastNode at {1}".FormatOBMELIA(newPathCoord, currentPathCoord));
                DestroyPathNode(lastNode);// destroys path dec and removes it from the map decoration list
                tempNodes.RemoveAt(tempNodes.Count - 1);
                RefreshLastNode();
                DeactivateOverlappingNodes();// needs to reactivate the node becoming the next last node
                return;
            }
            // Exactly 3 means one orthogonal step. Diagonals measure about 4.24, and skipped cells
            // measure 6 or more, so both are ignored.
            if (Vector3.Distance(newPathCoord, currentPathCoord) == 3f && CanPlacePathAtCoord(newPathCoord)) {
                if (debug) Debug.Log(Time.realtimeSinceStartup + "\t[PathNodesManager.Update_continuousPlacement] create new node from drag at {0}".FormatOBMELIA(newPathCoord));
                CreateNewPathNode(newPathCoord);
            }
        }
    }

    private void Update_deleteMode() {
        if (Time.realtimeSinceStartup - lastChangeStateTime < 0.3f) {// catch some noise after State change from confirm button click
            MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
            return;
        }

        // cursor raycast from camera to map
        bool checkDepatch = false;
        // Touch platforms delete only with a single finger, so two-finger gestures don't erase
        // tiles. Mouse platforms use the left button.
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
            case RuntimePlatform.NaCl:
            case RuntimePlatform.WSAPlayerX86:
            case RuntimePlatform.WSAPlayerX64:
            case RuntimePlatform.WSAPlayerARM:
            case RuntimePlatform.BB10Player:
                checkDepatch = Input.touchCount == 1;
                break;

            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.OSXDashboardPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.FlashPlayer:
            case RuntimePlatform.WP8Player:
            case RuntimePlatform.TizenPlayer:
            case RuntimePlatform.SamsungTVPlayer:
                checkDepatch = Input.GetMouseButton(0);
                break;

            default:
                checkDepatch = Input.GetMouseButton(0) || Input.touchCount == 1;
                break;
        }
        if (checkDepatch) {
            MainControlScript.Instance.camState = MainControlScript.CamState.NoControl;
            // cursor raycast from camera to map
            RaycastHit hitpos = new RaycastHit();
            if (!MainControlScript.Instance.CameraDragPlane.collider.Raycast(MainControlScript.Instance.CameraToDrag.ScreenPointToRay(Input.mousePosition), out hitpos, float.MaxValue)) return;
            Vector3 coord = GetGridCoord(hitpos.point);
            List<Decoration> decsAtPos = new List<Decoration>();
            List<Decoration> allPaths = (from entry in MainControlScript.Instance.decorations 
                                         where entry.toolData.type == DecorationInfo.DecorationType.Path
                                         select entry).ToList();
            // Deletion is deferred: tiles leave the decoration list and are hidden, but are only
            // destroyed in ConfirmDeletePaths, so cancelling can restore them.
            if (LayoutScript.Ref.getDecorationsAtPos(coord, allPaths, decsAtPos)) {// finds any paths at the clicked position or null
                foreach (Decoration node in decsAtPos) {
                    LayoutScript.Ref.destroyDecoration(node);// remove dec
                    node.sceneObject.SetActive(false);// make disappear (required as references to the dec are needed for cancel-ability)
                    nodesDeleted.Add(node);// record
                }
                // because this destroy is not done from within the path nodes manager, its CheckAllNodes function must be called here
                PathNode.CheckAllNodes();
            }
        } else {
            MainControlScript.Instance.camState = MainControlScript.CamState.Normal;
        }
    }

    void Update() {
        UpdateDirectionalArrows();
        if(lastNode != null && lastNode.sceneObject){
            // Re-enabled every frame, so the road end stays pressable even if other code turned
            // its collider off.
            lastNode.sceneObject.collider.enabled = true;
            if (!MainControlScript.parkSceneController.UpdateCheckRedHighlight(lastNode, Vector2.zero, false, CanPlacePathAtCoord)) {
                MainControlScript.parkSceneController.UpdateFlashyEditObject(lastNode.sceneObject);// so that the node flashes
            }
        }

        switch (state) {
            case State.initialPlacement:
                Update_initialPlacement();
                break;

            case State.idle:
                Update_idle();
                break;

            case State.continuousPlacement:
                Update_continuousPlacement();
                break;

            case State.deleteMode:
                Update_deleteMode();
                break;
        }
    }
}
