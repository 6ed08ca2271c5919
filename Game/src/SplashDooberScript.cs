/*
 * Shows queued reward popups that arc away from a world object, pause, then fly to the matching
 * top-bar counter and are destroyed. QueueSplashDoobers copies a template for each reward entry,
 * sorts the copies into a shared static linked list by order, and starts the first one still
 * offscreen. Each copy runs its own state machine from Update (offscreen, arcing, afterArcIdle,
 * exiting). SetState's exit actions call TriggerSplashDoober to start the next queued entry.
 * Uncommon and rare rewards turn off game input while arcing and wait for a click; other rewards
 * leave on their own after a fixed wait.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class SplashDooberScript : MonoBehaviour
{
    public enum Movement
    {
        stayAtArcDest,
        goToScreenCenter,
    }

    public enum State
    {
        offscreen,
        arcing,
        afterArcIdle,
        exiting
    }

    /// <summary>
    /// Turns on timestamped logging for queueing, setup, state changes and input changes.
    /// </summary>
    [NonSerialized] public static bool debug = false;
    /// <summary>
    /// Used both as the length of the lerp to screen center and as the delay before the rarity
    /// animation plays, so the two stay in step.
    /// </summary>
    const float moveToCenterTime = 0.3f;
    /// <summary>
    /// Seconds spent in afterArcIdle before an auto-exit, and also the seconds of exiting before
    /// the popup is removed and destroyed.
    /// </summary>
    const float afterArcOnScreenWaitBeforeFlyingOff = 1f;
    public float xScaleMax = 40f;
    public float yScaleMin = 80f;
    public float yScaleMax = 110f;
    float xScale = 1;
    float yScale = 1;
    /// <summary>
    /// Multiplies elapsed time into the arc's phase. With 4, the arc ends once the phase passes PI,
    /// which is after about 0.785 seconds.
    /// </summary>
    float timeScale = 4;
    /// <summary>
    /// NGUI units per screen pixel, computed in Setup from the UIRoot's active height.
    /// </summary>
    float screenPositionModifier = 1f;
    /// <summary>
    /// The first instance that wakes up, kept inactive and copied whenever no template is passed.
    /// </summary>
    static SplashDooberScript defaultTemplate;
    /// <summary>
    /// All live popups, kept sorted by ascending order. Currency rewards come first, then items
    /// without rarity, then items by rarity.
    /// </summary>
    public static LinkedList<SplashDooberScript> queuedDoobers;
    /// <summary>
    /// Node of the popup that TriggerSplashDoober last started. QueueSplashDoobers checks it to
    /// decide whether it has to start one itself.
    /// </summary>
    static LinkedListNode<SplashDooberScript> latestActiveDoober;
    public Transform Icon;
    public UILabel AmountText;
    public UILabel NameText;
    public UILabel RarityText;
    public Camera attachObjCamera;
    public AudioClip sfxCommonItem;
    public AudioClip sfxUncommonItem;
    public AudioClip sfxRareItem;
    internal State state;
    internal Movement moveType;
    internal bool autoExitAfterArc;
    internal Vector3 exitPos;
    internal SerializableSortedStrings data;
    /// <summary>
    /// World object whose position is the arc's start point. It may be null, which leaves the start
    /// point at the world origin.
    /// </summary>
    GameObject attachObj;
    Vector3 lastAttachPoint;
    float currentStateTime;
    bool wasClicked;
    bool disabledInput;
    /// <summary>
    /// Snapshot of game input and UI state taken when input is turned off. EnableGameInput(true)
    /// writes these values back.
    /// </summary>
    bool oldCharClickable;
    bool oldExpansionClickable;
    bool oldBuildingClickable;
    bool oldUiNormalModeActive;
    bool oldTopBarActive;
    bool oldAnchorCenterActive;
    /// <summary>
    /// This popup's own node in queuedDoobers, so it can remove itself when exiting.
    /// </summary>
    LinkedListNode<SplashDooberScript> node;
    /// <summary>
    /// Sort key. It is also put at the front of the GameObject name.
    /// </summary>
    int order;
    /// <summary>
    /// Update does nothing until Setup has finished.
    /// </summary>
    bool setup;

    public static void QueueSplashDoobers(List<SerializableSortedStrings> uiData, GameObject attachObject = null, SplashDooberScript template = null)
    {
        if (queuedDoobers == null)
            queuedDoobers = new LinkedList<SplashDooberScript>();
        if (template == null)
            template = defaultTemplate;
        if (debug)
            Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.QueueSplashDoobers] queue {uiData.Count} new doobers, attachObject = {(attachObject != null ? attachObject.name : "null")}");

        foreach (SerializableSortedStrings entry in uiData)
        {
            var newDoober = template.transform.CopyNGUI().GetComponent<SplashDooberScript>();
            newDoober.node = new LinkedListNode<SplashDooberScript>(newDoober);
            // Entries without rarity get 0 for the three currencies and 1 otherwise. Entries with
            // a rarity get 1 plus the enum value, so rarer items sort later.
            if (string.IsNullOrEmpty(entry["Rarity"]))
            {
                if (entry["metricType"] == "SoftCurrency" || entry["metricType"] == "XP" || entry["metricType"] == "HardCurrency")
                    newDoober.order = 0;
                else
                    newDoober.order = 1;
            }
            else
            {
                // Enum.Parse throws if the rarity string is not a Rarity member name.
                Rarity rarity = (Rarity)Enum.Parse(typeof(Rarity), entry["Rarity"]);
                newDoober.order = 1 + (int)rarity;
            }
            newDoober.Setup(entry, attachObject);
            LinkedListNode<SplashDooberScript> queueNode = null;
            bool insertFirst = false;
            // Finds where the new popup goes: after the last entry with the same order, or just
            // before the first entry with a higher order. Example: with orders [0,1,1,3], a new 1
            // goes after the second 1, and a new 2 goes before the 3.
            foreach (SplashDooberScript node in queuedDoobers)
                if (node.order > newDoober.order)
                {
                    // Previous is null when the higher entry is at the head. The insertFirst flag
                    // then sends it to AddFirst.
                    queueNode = node.node.Previous;
                    insertFirst = true;
                    break;
                }
                else
                    if (node.order == newDoober.order)
                    queueNode = node.node;
            // A null queueNode without insertFirst means every entry has a lower order, or the
            // list is empty, so the popup is appended.
            if (queueNode == null)
            {
                if (insertFirst)
                    queuedDoobers.AddFirst(newDoober.node);
                else
                    queuedDoobers.AddLast(newDoober.node);
            }
            else
                queuedDoobers.AddAfter(queueNode, newDoober.node);
        }
        // Removes nodes whose popup has been destroyed. Unity's overloaded == makes a destroyed
        // component compare equal to null.
        if (queuedDoobers.First != null)
        {
            var next = queuedDoobers.First;
            while (next != null)
            {
                var curr = next;
                next = curr.Next;
                if (curr.Value == null)
                    queuedDoobers.Remove(curr);
            }
        }
        // Starts a popup only if none is running: no popup has been started yet, the last one
        // started is destroyed, or every queued popup is still waiting offscreen.
        if (latestActiveDoober == null || latestActiveDoober.Value == null || queuedDoobers.All((entry) => entry.state == State.offscreen))
            TriggerSplashDoober();
    }

    static void TriggerSplashDoober()
    {
        // The list is sorted, so this picks the waiting popup with the lowest order.
        var queuedDooberScript = queuedDoobers.FirstOrDefault((entry) => entry.state == State.offscreen);
        if (queuedDooberScript != null)
        {
            latestActiveDoober = queuedDooberScript.node;
            queuedDooberScript.SetState(State.arcing);
        }
    }

    void Awake()
    {
        // Only the first instance becomes the template and is hidden. Later instances leave
        // defaultTemplate as it is.
        if (defaultTemplate == null)
        {
            defaultTemplate = this;
            gameObject.SetActive(false);
        }
    }

    public void Setup(SerializableSortedStrings Data, GameObject attachObject)
    {
        // Activates the copy before anything else so its components are live for the lookups that
        // follow.
        gameObject.SetActive(true);

        UIRoot root = GetComponentInParent<UIRoot>();
        // Example: an active height of 720 on a 1440-pixel-high screen gives 0.5 units per pixel.
        screenPositionModifier = (float)root.activeHeight / Screen.height;

        lastAttachPoint = Vector3.zero;

        data = Data;
        attachObj = attachObject;
        if (attachObj != null)
        {
            // Keeps the assigned camera only if its culling mask includes the attach object's
            // layer. Otherwise it tries Camera.main, then any camera that renders that layer. If
            // none is found, the camera stays null and Update never moves the popup.
            if (attachObjCamera == null || (attachObjCamera.cullingMask & (1 << attachObj.layer)) == 0)
            {
                attachObjCamera = null;
                if (Camera.main && (Camera.main.cullingMask & (1 << attachObj.layer)) != 0)
                    attachObjCamera = Camera.main;
                else
                    foreach (Camera cam in FindObjectsOfType(typeof(Camera)) as Camera[])
                        if ((cam.cullingMask & (1 << attachObj.layer)) != 0)
                        {
                            attachObjCamera = cam;
                            break;
                        }
            }
            // Records the start point once. Later frames reproject this fixed point, so the arc
            // follows camera movement but not movement of the object.
            lastAttachPoint = attachObj.transform.position;
        }

        int AmountValue = data["Amount"].Int();

        string Amount = string.Empty;
        string Name = string.Empty;

        // Uncommon and rare popups glide to screen center and wait for a click. Everything else,
        // including an empty rarity, stays at the arc end and exits by itself.
        if (data["Rarity"] == Rarity.rare.ToString() || data["Rarity"] == Rarity.uncommon.ToString())
        {
            moveType = Movement.goToScreenCenter;
            autoExitAfterArc = false;
        }
        else
        {
            moveType = Movement.stayAtArcDest;
            autoExitAfterArc = true;
        }

        RarityText.text = $"{data["Rarity"]}";
        //set icon value to data
        Icon.SetIconKeepSizePreserveRatio(data["Icon Path"] + data["Icon"], true);
        Transform RarityCircle = null;
        //set rarity rings
        Transform rarityIconCircles = gameObject.transform.FindRecursive("Rarity Circles");
        // Shows only the ring child whose name equals the rarity string and hides all the others.
        foreach (Transform icon in rarityIconCircles)
            if (icon.name == data["Rarity"])
            {
                RarityCircle = icon;
                icon.SetActive(true);
            }
            else
                icon.SetActive(false);
        // If no ring matched, the icon is scaled up instead.
        if (RarityCircle != null)
        {
            Color rarityColor = ToolHelper.GetItemRarityColor(data);
            if (rarityColor != Color.white)
            {
                Transform glow = rarityIconCircles.FindRecursive("Circle Highlight Effect");
                glow.SetActive(true);
                glow.SetColorUIRecursive(rarityColor);
            }
        }
        else
            Icon.localScale *= 1.6363f;

        // Zero or negative amounts leave the amount text empty.
        if (AmountValue > 0)
            Amount = $"+ {AmountValue}";
        if (data["Tag"] == "Item")//if item, show displayname and amount
        {
            // A single item shows no amount, but a single unit of currency or XP still shows "+
            // 1".
            if (AmountValue == 1 && data["metricType"] != "HardCurrency" && data["metricType"] != "SoftCurrency" && data["metricType"] != "XP")//if amount is one, hide amount
                Amount = string.Empty;
        }
        AmountText.text = Amount;
        if (data["Tag"] == "Item")
        {
            Name = data["Display Name"] + Name;
        }
        NameText.text = Name;

        // A random horizontal drift and arc height per popup, so several popups don't overlap.
        xScale = UnityEngine.Random.Range(-xScaleMax, xScaleMax);//create the curve
        yScale = UnityEngine.Random.Range(yScaleMin, yScaleMax);

        //set default exit position
        exitPos = new Vector3(0, 500f);
        // Converts the target counter's world position into this popup's local space by placing
        // the popup there and reading localPosition back. SetState(offscreen) then moves it away.
        ParkSceneScript psc = MainControlScript.parkSceneController;
        if (psc)
        {
            //exit towards the matching top bar counter
            Vector3 offset = new Vector3();
            switch (data["Icon"])
            {
                case "icon-keys"://hard currency
                    offset = psc.HardCurrencyText.cachedTransform.position;
                    break;
                case "icon-coins"://soft currency
                    offset = psc.SoftCurrencyText.cachedTransform.position;
                    break;
                case "icon-XP"://xp
                    offset = psc.XPAmount.cachedTransform.position;
                    break;
                case "icon-zombie":
                    offset = psc.ZombieCurrencyText.cachedTransform.position;
                    break;
                default://some event currency
                    // For other icons, looks for an active event whose currency icon matches and
                    // flies to that event's top-bar widget.
                    var currencyData = EventManager.m.events.FirstOrDefault((EventData a) => a.active && a.currencyData.data["Icon"] == data["Icon"]);
                    if (currencyData != null && currencyData.topBarUI)
                        offset = currencyData.topBarUI.position;
                    else//something went wrong just default to menu button
                        offset = psc.MainMenuButton.transform.position;
                    break;
            }
            transform.position = offset;
            exitPos = transform.localPosition;
            exitPos.z = 0;
        }

        setup = true;
        name = $"{order} {data["Display Name"]}";

        if (debug)
            Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.Setup] new doober setup {name} data:\n{data}\n");

        // Waits offscreen until TriggerSplashDoober switches it to arcing.
        SetState(State.offscreen);
    }

    void Update()
    {
        if (!setup)
            return;
        // Without a camera nothing can be projected, so the popup stays in its current state.
        if (attachObjCamera == null)
            return;

        currentStateTime += Time.deltaTime;

        switch (state)
        {
            case State.offscreen:
                UpdateState_offscreen();
                break;
            case State.arcing:
                UpdateState_arcing();
                break;
            case State.afterArcIdle:
                UpdateState_afterArcIdle();
                break;
            case State.exiting:
                UpdateState_exiting();
                break;
            default:
                break;
        }
    }

    void UpdateState_offscreen()
    {
    }

    void UpdateState_arcing()
    {
        Vector3 LocalPosition = transform.localPosition;
        // Projects the start point to pixels, shifts the origin to screen center and scales to
        // NGUI units.
        LocalPosition = attachObjCamera.WorldToScreenPoint(lastAttachPoint);
        LocalPosition.x -= Screen.width / 2f;
        LocalPosition.y -= Screen.height / 2f;

        LocalPosition.x *= screenPositionModifier;
        LocalPosition.y *= screenPositionModifier;

        LocalPosition.z = 0f;

        // X moves linearly with time and Y follows a half sine, so the popup rises and comes back
        // to the start height as the phase runs from 0 to PI.
        LocalPosition.x += currentStateTime * timeScale * xScale;

        LocalPosition.y += Mathf.Sin(currentStateTime * timeScale) * yScale;

        // While a popup window or a menu is open, hides the popup below the screen and resets the
        // timer, so the arc starts over once the view is clear.
        if (Popup.IsOpen || ParkSceneScript.m.MenuRootsToCheck.Any((GameObject menu) => menu.activeInHierarchy))
        {
            LocalPosition = new Vector3(0, -9999f, 0);
            currentStateTime = 0;
        }

        transform.localPosition = LocalPosition;

        if ((currentStateTime * timeScale) > Mathf.PI)
        {
            SetState(State.afterArcIdle);
        }
    }

    void UpdateState_afterArcIdle()
    {
        Vector3 LocalPosition = transform.localPosition;
        // Recomputes the arc's final point each frame, with phase PI, so that point still tracks
        // the start point on screen if the camera moves.
        Vector3 ScreenPoint = attachObjCamera.WorldToScreenPoint(lastAttachPoint);
        ScreenPoint.x -= Screen.width / 2f;
        ScreenPoint.y -= Screen.height / 2f;

        ScreenPoint.x *= screenPositionModifier;
        ScreenPoint.y *= screenPositionModifier;

        ScreenPoint.z = 0f;

        ScreenPoint.x += Mathf.PI * xScale;

        ScreenPoint.y += Mathf.Sin(Mathf.PI) * yScale;

        if (moveType == Movement.stayAtArcDest)
        {
            LocalPosition = ScreenPoint;
        }
        else
        {
            // Moves from the arc end to screen center over moveToCenterTime. Clamp01 holds it at
            // center after that.
            LocalPosition = Vector3.Lerp(ScreenPoint, Vector3.zero, Mathf.Clamp01(currentStateTime / moveToCenterTime));
        }

        transform.localPosition = LocalPosition;

        // Only auto-exit popups leave here. Click-required ones stay until OnGotClicked.
        if (autoExitAfterArc && currentStateTime > afterArcOnScreenWaitBeforeFlyingOff)
            SetState(State.exiting);
    }

    void UpdateState_exiting()
    {
        Vector3 LocalPosition = transform.localPosition;

        // Outside the player's own scene, the popup exits to a fixed lower-right position instead
        // of the top-bar counter.
        if (RG_AsyncMenu.Instance != null && !RG_AsyncMenu.Instance.IsOwnScene)
            exitPos = new Vector3(650f, -350f, exitPos.z);

        // Each frame lerps from the current position with t equal to elapsed time, so it speeds up
        // as it closes in and arrives exactly once t reaches 1.
        LocalPosition = Vector3.Lerp(transform.localPosition, exitPos, currentStateTime);

        transform.localPosition = LocalPosition;

        if (currentStateTime > afterArcOnScreenWaitBeforeFlyingOff)
        {
            if (data != null && MainControlScript.parkSceneController)
            {
                // Refreshes the matching counter only after the popup has arrived there.
                if (data["metricType"] == "XP")
                    MainControlScript.parkSceneController.RefreshXP();
                else if (data["metricType"] == "SoftCurrency")
                    MainControlScript.parkSceneController.RefreshSC();
                else if (data["metricType"] == "HardCurrency")
                    MainControlScript.parkSceneController.RefreshHC();
            }

            // Removes itself before starting the next popup, so the All check sees only what
            // remains.
            queuedDoobers.Remove(node);
            node = null;
            if (queuedDoobers.All((entry) => entry.state == State.offscreen))
                TriggerSplashDoober();
            Destroy(gameObject);
        }
    }

    public void SetState(State newState)
    {
        if (debug)
            Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.SetState] {name} change state from {state} to {newState}");
        // Exit actions for the state being left. A clicked rare popup starts the next one either
        // at the end of its arc or when it leaves idle.
        switch (state)
        {
            case State.offscreen:
                break;
            case State.arcing:
                if (!TryAfterArcFx())
                    PlayItemRewardSound();
                // Auto-exit popups start the next one as soon as their arc ends, so several popups
                // can be on screen at once.
                if (autoExitAfterArc || wasClicked)
                    TriggerSplashDoober();
                break;
            case State.afterArcIdle:
                if (!autoExitAfterArc && wasClicked)
                    TriggerSplashDoober();
                break;
            case State.exiting:
                break;
            default:
                break;
        }

        state = newState;
        // Every state's timer starts from zero. The arc phase and both waits depend on this.
        currentStateTime = 0;

        switch (state)
        {
            case State.offscreen:
                // Parks the popup far off screen while it waits in the queue.
                transform.localPosition = new Vector3(10000f, 10000f);
                break;
            case State.arcing:
                // Game input turns off only for click-required popups. Clicking them turns it back
                // on.
                if (!autoExitAfterArc)
                    EnableGameInput(false);
                break;
            case State.afterArcIdle:
                break;
            case State.exiting:
                break;
            default:
                break;
        }
    }

    bool TryAfterArcFx()
    {
        // Common or unrated rewards skip the effect. A false return makes the caller play the
        // reward sound.
        if (string.IsNullOrEmpty(data["Rarity"]) || data["Rarity"] == Rarity.common.ToString())
            return false;
        if (debug)
            Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.TryAfterArcFx] {name} move to screen center");
        this.InvokeGPC(moveToCenterTime, () => {
            if (debug)
                Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.TryAfterArcFx] {name} play FX");
            animation.Play();
        });
        return true;
    }

    public void PlayItemRewardSound()
    {
        AudioClip sound = null;
        if (data["Rarity"] == Rarity.common.ToString())
            sound = sfxCommonItem;
        else if (data["Rarity"] == Rarity.uncommon.ToString())
            sound = sfxUncommonItem;
        else if (data["Rarity"] == Rarity.rare.ToString())
            sound = sfxRareItem;
        Sound.Play(sound, null);
    }

    /// <summary>
    /// A click in any state other than exiting turns input back on and sends the popup out.
    /// wasClicked is set first so that SetState's exit actions start the next popup.
    /// </summary>
    void OnGotClicked()
    {
        if (debug)
            Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.OnGotClicked] {name} state = {state}, wasClicked = {wasClicked}, disabledInput = {disabledInput}");
        wasClicked = true;
        if (state != State.exiting)
        {
            EnableGameInput(true);
            SetState(State.exiting);
        }
    }

    void EnableGameInput(bool enable)
    {
        if (enable)
        {
            // Restores only when this popup actually took a snapshot earlier.
            if (MainControlScript.Instance && ParkSceneScript.m && disabledInput)
            {
                if (debug)
                    Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.EnableGameInput] {name} enable input, oldCharClickable = {oldCharClickable}, oldExpansionClickable = {oldExpansionClickable}, oldBuildingClickable = {oldBuildingClickable}, oldUiNormalModeActive = {oldUiNormalModeActive}, oldAnchorCenterActive = {oldAnchorCenterActive}, oldTopBarActive = {oldTopBarActive}");

                ddCharacter.clickable = oldCharClickable;
                ExpansionScript.purchaseEnabled = oldExpansionClickable;
                ConcessionScript.clickable = oldBuildingClickable;
                // Leaves the camera state alone while the look-here camera move is running.
                if (!MainControlScript.Instance.lookHereSmooth_coroutineRunning)
                    MainControlScript.Instance.SetCamState(MainControlScript.CamState.Normal);
                ParkSceneScript.m.NormalModeButtons.SetActive(oldUiNormalModeActive);
                ParkSceneScript.m.allMenus_AnchorCenter.SetActive(oldAnchorCenterActive);
                ParkSceneScript.m.topBarPanel.SetActive(oldTopBarActive);
            }
        }
        else
        {
            if (debug)
                Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.EnableGameInput] {name} disabling all input");
            
            // Takes the snapshot only once. If a camera move is running, MainControlScript's saved
            // values are used, because the live flags have already been overridden by that move.
            if (MainControlScript.Instance && ParkSceneScript.m && !disabledInput)
            {
                if (!MainControlScript.Instance.lookHereSmooth_coroutineRunning)
                {
                    oldCharClickable = ddCharacter.clickable;
                    oldExpansionClickable = ExpansionScript.purchaseEnabled;
                    oldBuildingClickable = ConcessionScript.clickable;
                }
                else
                {
                    oldCharClickable = MainControlScript.Instance.oldCharClickable;
                    oldExpansionClickable = MainControlScript.Instance.oldExpansionPurchaseAble;
                    oldBuildingClickable = MainControlScript.Instance.oldBuildingClickable;
                }
                oldUiNormalModeActive = ParkSceneScript.m.NormalModeButtons.activeSelf;
                oldAnchorCenterActive = ParkSceneScript.m.allMenus_AnchorCenter.activeSelf;
                oldTopBarActive = ParkSceneScript.m.topBarPanel.gameObject.activeSelf;

                if (debug)
                    Debug.Log($"{Time.realtimeSinceStartup}\t[SplashDooberScript.EnableGameInput] {name} disabling all input, setting flags to revert later, oldCharClickable = {oldCharClickable}, oldExpansionClickable = {oldExpansionClickable}, oldBuildingClickable = {oldBuildingClickable}, oldUiNormalModeActive = {oldUiNormalModeActive}, oldAnchorCenterActive = {oldAnchorCenterActive}, oldTopBarActive = {oldTopBarActive}");
            }
            // Set even if the park scene is missing, so OnEnable and OnDisable keep treating input
            // as taken.
            disabledInput = true;
            // Locks characters, expansion purchases, buildings, the camera and the main UI panels.
            // Nothing is locked while the camera move is running.
            if (MainControlScript.Instance && ParkSceneScript.m && !MainControlScript.Instance.lookHereSmooth_coroutineRunning)
            {
                ddCharacter.clickable = false;
                ExpansionScript.purchaseEnabled = false;
                ConcessionScript.clickable = false;
                MainControlScript.Instance.SetCamState(MainControlScript.CamState.NoControl);
                ParkSceneScript.m.NormalModeButtons.SetActive(false);
                ParkSceneScript.m.allMenus_AnchorCenter.SetActive(false);
                ParkSceneScript.m.topBarPanel.SetActive(false);
            }
            else
                Debug.LogError($"{Time.realtimeSinceStartup}\tNot disabling game input, camera is moving");
        }
    }

    void OnEnable()
    {
        // If the popup is deactivated and then reactivated, input is locked again using the
        // snapshot taken earlier.
        if (disabledInput)
            EnableGameInput(false);
    }

    void OnDisable()
    {
        // Gives input back if the popup is deactivated or destroyed before it reaches exiting.
        if (disabledInput && state != State.exiting)
            EnableGameInput(true);
    }
}
