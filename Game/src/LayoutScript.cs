/*
 * Keeps MainControlScript.decorations and the park scene in step. Start builds a new game's
 * default layout when the list is empty, then spawns every entry and registers its footprint.
 * Later purchases, drags, cancels and removals go through SpawnDecoration, CanPlace, setCollisions
 * and destroyObject. The blocking set is the only collision state, and CanPlace tests footprints
 * against it, the area bounds and the river line. Every removal saves and asks for one path rescan
 * a frame later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Placement of buildings, decorations, land expansions and paths on the park grid. Keeps
/// MainControlScript.decorations: each Decoration gets its scene object under ParentOfAllPlaceableObjects
/// (local x/z = pos, quarter turns = rot), a grid guide, and a "LayoutSetup" message. Footprints are
/// rectangles of toolData.width x height world units centred on pos; only decorations registered with
/// setCollisions (and marked obstruction) block others.
/// </summary>
public class LayoutScript : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only by the same instance, so an older instance going
	/// away does not wipe a newer one.
	/// </summary>
	public static LayoutScript Ref;
	public static bool initialized;
	/// <summary>
	/// Shared across scenes; Start fills it only when it is empty.
	/// </summary>
	public static List<DecorationInfo> toolData = new List<DecorationInfo>();

	public GameObject ParentOfAllPlaceableObjects;
	public GameObject gridGuidePrefab;
	public GameObject pathPrefab;
	/// <summary>
	/// The x line that splits water from land in CanPlace: water-restricted items must end left of
	/// it, and others must start right of it. The default equals areaMin.x, so the land test passes
	/// for anything inside the area.
	/// </summary>
	public float riverXForPaths = -1000f;
	public Vector2 areaMin = new Vector2(-1000f, -1000f);
	public Vector2 areaMax = new Vector2(1000f, 1000f);
	// Placed on a new game (local x, z; y = quarter turns)
	public string[] newGameToolIds = new string[0];
	/// <summary>
	/// Paired with newGameToolIds by index; extra entries in the longer array are ignored.
	/// </summary>
	public Vector3[] newGamePositions = new Vector3[0];

	/// <summary>
	/// The bought decoration still waiting for confirm or cancel; IsPurchase and Update read it.
	/// </summary>
	internal Decoration consideringPurchase;
	internal Decoration lastDecorationPurchased;
	internal Decoration startingBuilding;
	internal bool running_reCalcPathsCR;

	/// <summary>
	/// The footprints CanPlace tests against; only obstruction decorations are added.
	/// </summary>
	readonly HashSet<Decoration> blocking = new HashSet<Decoration>();
	/// <summary>
	/// Captured by PurchaseDecoration. CancelPurchase refunds it, and ConfirmPlacedDecoration
	/// treats 0 as a free placement from stock.
	/// </summary>
	int pendingPrice;
	MainControlScript.CurrencyTypes pendingPriceType;
	string pendingPriceEventCurrency;

	// Placement info of every placeable item: buildings, decorations, land expansions and the path tile.
	// "Width"/"Height" come from the data (defaults: buildings 5, expansions 15, decorations 2, path 3).
	public static void LoadToolData()
	{
		toolData = new List<DecorationInfo>();
		Action<string, DecorationInfo.DecorationType, int> add = (group, type, size) => {
			// A group missing from the data counts as empty.
			foreach (ViewableItem item in GenericEditor.GetGroup(group) ?? new List<ViewableItem>())
			{
				DecorationInfo info = new DecorationInfo { id = item.ID, type = type, obstruction = true };
				// An empty field takes the group default, and anything else goes through Int, so
				// "3.5" gives 3. A decoration with Width "3" and no Height is 3 x 2.
				info.width = string.IsNullOrEmpty(item["Width"]) ? size : item["Width"].Int();
				info.height = string.IsNullOrEmpty(item["Height"]) ? size : item["Height"].Int();
				toolData.Add(info);
			}
		};
		add(ToolHelper.Group_Buildings, DecorationInfo.DecorationType.Concession, 5);
		add(ToolHelper.Group_Decorations, DecorationInfo.DecorationType.Decoration, 2);
		add(ToolHelper.Group_ExpansionData, DecorationInfo.DecorationType.Expansion, 15);
		// The path comes from no data group; its size is the path cell, so snapping and footprint
		// agree.
		toolData.Add(new DecorationInfo { id = "path", type = DecorationInfo.DecorationType.Path, width = PathNode.pathNodeSize, height = PathNode.pathNodeSize, obstruction = true });
	}

	void Awake()
	{
		Ref = this;
		// Stays false until Start has spawned and registered everything.
		initialized = false;
		if (!ParentOfAllPlaceableObjects) ParentOfAllPlaceableObjects = gameObject;
	}

	void Start()
	{
		// Filled lazily, so data loaded earlier is not loaded again.
		if (toolData.Count == 0) LoadToolData();
		List<Decoration> decorations = MainControlScript.Instance.decorations;
		if (decorations.Count == 0)
		{
			// New game: the default layout, always with the starting building.
			string startId = ToolHelper.generalSettings != null ? ToolHelper.generalSettings["Starting Building"] : null;
			for (int i = 0; i < newGameToolIds.Length && i < newGamePositions.Length; i++)
			{
				Decoration dec = new Decoration { toolId = newGameToolIds[i], uniqueId = Guid.NewGuid().ToString(), pos = new Vector2(newGamePositions[i].x, newGamePositions[i].z), rot = (int)newGamePositions[i].y };
				decorations.Add(dec);
				// Its buildings stand finished and owned (not as a purchase waiting for confirmation); the starting
				// building finishes itself (ConcessionScript), with its completion rewards.
				if (DecorationInfo.Get(toolData, dec.toolId)?.type != DecorationInfo.DecorationType.Concession || dec.toolId == startId) continue;
				ConcessionData.newConcessionData(dec.uniqueId, dec.toolId).level = 1;
				Client.Ref["Quantity_" + dec.toolId] = (Inventory.GetItemQuantity(dec.toolId) + 1).ToString();	// quietly: the menus aren't up yet
			}
			// The starting building is added when missing, at the origin with no turn.
			if (!string.IsNullOrEmpty(startId) && !decorations.Any(d => d.toolId == startId))
				decorations.Add(new Decoration { toolId = startId, uniqueId = Guid.NewGuid().ToString() });
		}
		// Iterates a copy so failed entries can be removed inside the loop. An entry that cannot
		// spawn is dropped from the saved list for good.
		foreach (Decoration dec in decorations.ToArray())
		{
			if (SpawnDecoration(dec) == null) { decorations.Remove(dec); continue; }
			// Registered without a CanPlace check, so saved overlaps are kept as they are.
			setCollisions(dec, true);
			if (dec.gridGuide) dec.gridGuide.SetActive(false);
		}
		string starting = ToolHelper.generalSettings != null ? ToolHelper.generalSettings["Starting Building"] : null;
		// Null when the setting is missing or nothing matches.
		startingBuilding = decorations.FirstOrDefault(d => d.toolId == starting);
		PathNode.CheckAllNodes();
		// Turns true only after every decoration is spawned and registered.
		initialized = true;
		reCalcPaths();
	}

	void OnDestroy()
	{
		if (Ref == this) { Ref = null; initialized = false; }
	}

	void Update()
	{
		// In edit mode a tap on a placed decoration selects it, and the selected one follows a drag and snaps
		// where it is released (buildings do both themselves).
		ParkSceneScript park = MainControlScript.parkSceneController;
		// Runs only in edit mode, and not while PathNodesManager is enabled.
		if (!park || park.parkState != ParkSceneScript.ParkSceneStates.Edit || (PathNodesManager.Ref && PathNodesManager.Ref.enabled)) return;
		foreach (Decoration dec in MainControlScript.Instance.decorations.ToArray())
		{
			if (dec.toolData == null || dec.toolData.type != DecorationInfo.DecorationType.Decoration || !dec.sceneObject) continue;
			ClickControllerScript ccs = dec.sceneObject.GetComponent<ClickControllerScript>();
			if (ccs == null) continue;
			ccs.check = true;
			bool current = dec.sceneObject == park.CurrentEditObject;
			// Only the selected object gets the drag plane, so only it can be dragged.
			ccs.dragPlane = current ? MainControlScript.Instance.CameraDragPlane.collider : null;
			if (current && (ccs.state == ClickControllerScript.ClickStates.Released || ccs.state == ClickControllerScript.ClickStates.ReleasedOff))
				checkObjectMove(dec.sceneObject);
			else if (!current && ccs.state == ClickControllerScript.ClickStates.Released && (park.CurrentEditObject == null || !IsPurchase(park.CurrentEditObject)))
				park.SelectEditObject(dec.sceneObject);
			if (ccs.state == ClickControllerScript.ClickStates.Released || ccs.state == ClickControllerScript.ClickStates.ReleasedOff)
				ccs.state = ClickControllerScript.ClickStates.Idle;
		}
	}

	// ---------- lookups ----------
	public Decoration getDecoration(GameObject obj)
	{
		if (!obj) return null;
		// Linear search; gives null for any object not placed through this script.
		return MainControlScript.Instance.decorations.FirstOrDefault(d => d.sceneObject == obj);
	}

	public List<Decoration> GetDecorationsOfType(DecorationInfo.DecorationType type, bool includeInactive)
	{
		// With includeInactive false, only entries whose scene object is active in the hierarchy
		// are kept, which also drops entries without one.
		return MainControlScript.Instance.decorations.Where(d => d.toolData != null && d.toolData.type == type
			&& (includeInactive || (d.sceneObject && d.sceneObject.activeInHierarchy))).ToList();
	}

	public Rect getDecorationRect(Decoration dec)
	{
		float w = dec.toolData.width, h = dec.toolData.height;
		// pos is the centre, and odd quarter turns swap width and height: a 4 x 2 at (10, 6) with
		// rot 1 gives Rect(9, 4, 2, 4).
		if ((dec.rot & 1) == 1) { float t = w; w = h; h = t; }
		return new Rect(dec.pos.x - w / 2f, dec.pos.y - h / 2f, w, h);
	}

	public bool getDecorationsAtPos(float x, float y, List<Decoration> decorations, List<Decoration> output)
	{
		foreach (Decoration dec in decorations)
		{
			if (dec.toolData == null) continue;
			Rect r = getDecorationRect(dec);
			// The 0.01 margin widens each rect so points on an edge count. Entries already in
			// output are not added twice.
			if (x > r.xMin - 0.01f && x < r.xMax + 0.01f && y > r.yMin - 0.01f && y < r.yMax + 0.01f && !output.Contains(dec))
				output.Add(dec);
		}
		// True when output holds anything, including entries it held before the call.
		return output.Count > 0;
	}

	public bool getDecorationsAtPos(Vector3 coord, List<Decoration> decorations, List<Decoration> output)
	{
		Vector3 local = ParentOfAllPlaceableObjects.transform.InverseTransformPoint(coord);
		return getDecorationsAtPos(local.x, local.z, decorations, output);
	}

	// ---------- collisions ----------
	// checkOnly: true when dec fits where it is. Otherwise registers (set) or releases dec's cells.
	public bool setCollisions(Decoration dec, bool set, bool checkOnly = false)
	{
		if (dec == null || dec.toolData == null) return false;
		// checkOnly ignores set and changes nothing.
		if (checkOnly) return CanPlace(dec);
		// Releasing always returns true, whether or not dec was registered.
		if (!set) { blocking.Remove(dec); return true; }
		if (dec.toolData.obstruction) blocking.Add(dec);
		return true;
	}

	public bool CanPlace(Decoration dec)
	{
		Rect r = getDecorationRect(dec);
		// The whole footprint must lie inside areaMin..areaMax.
		if (r.xMin < areaMin.x || r.yMin < areaMin.y || r.xMax > areaMax.x || r.yMax > areaMax.y) return false;
		bool water = dec.data != null && dec.data["Placement Restriction"] == "Water";
		// Expansions are exempt from the river line.
		if (dec.toolData.type != DecorationInfo.DecorationType.Expansion && (water ? r.xMax > riverXForPaths : r.xMin < riverXForPaths)) return false;
		foreach (Decoration other in blocking)
		{
			// Skips dec itself and any entry that shares its live scene object.
			if (other == dec || other.sceneObject == dec.sceneObject && dec.sceneObject) continue;
			Rect o = getDecorationRect(other);
			// The 0.01 inset lets edges touch. Two 2-wide items centred at x 0 and x 2 span [-1,
			// 1] and [1, 3], and 1 > 1.01 fails, so they do not overlap.
			if (r.xMin < o.xMax - 0.01f && r.xMax > o.xMin + 0.01f && r.yMin < o.yMax - 0.01f && r.yMax > o.yMin + 0.01f) return false;
		}
		return true;
	}

	// ---------- scene objects ----------
	GameObject LoadPrefab(Decoration dec)
	{
		if (dec.toolData.type == DecorationInfo.DecorationType.Path)
			return pathPrefab ? pathPrefab : Resources.Load(ToolHelper.dirDecorations + "path") as GameObject;
		// Other kinds need their data row for the prefab name.
		if (dec.data == null) return null;
		string dir = dec.toolData.type == DecorationInfo.DecorationType.Concession ? ToolHelper.dirBuildings
			: dec.toolData.type == DecorationInfo.DecorationType.Expansion ? ToolHelper.dirExpansions : ToolHelper.dirDecorations;
		return Resources.Load(dir + dec.data["Prefab"]) as GameObject;
	}

	// Creates the decoration's scene object (or re-places the existing one) and sends it "LayoutSetup".
	public GameObject SpawnDecoration(Decoration dec)
	{
		// Resolved lazily for entries loaded from a save, which carry only toolId.
		if (dec.toolData == null) dec.toolData = DecorationInfo.Get(toolData, dec.toolId);
		if (dec.toolData == null) { Debug.LogError("[LayoutScript] no placement info for " + dec.toolId); return null; }
		if (!dec.sceneObject)
		{
			GameObject prefab = LoadPrefab(dec);
			GameObject obj;
			if (prefab) obj = Instantiate(prefab) as GameObject;
			else
			{
				// No prefab in the views: a bare object with the components its kind needs.
				obj = new GameObject(dec.data != null ? dec.data["Display Name"] : dec.toolId);
				// The collider is the footprint, 2 units tall, so taps can hit it.
				obj.AddComponent<BoxCollider>().size = new Vector3(dec.toolData.width, 2f, dec.toolData.height);
				obj.AddComponent<ClickControllerScript>();
				switch (dec.toolData.type)
				{
					case DecorationInfo.DecorationType.Concession: obj.AddComponent<ddBuilding>(); obj.AddComponent<ConcessionScript>(); break;
					case DecorationInfo.DecorationType.Expansion: obj.AddComponent<ExpansionScript>(); break;
					case DecorationInfo.DecorationType.Path: obj.AddComponent<PathNode>(); break;
					default: obj.AddComponent<DecorationScript>(); break;
				}
			}
			// Parenting comes before moveObject so the local position lands in the park's space.
			obj.transform.parent = ParentOfAllPlaceableObjects.transform;
			dec.sceneObject = obj;
			moveObject(dec);
			AddGridGuidPlacement(dec);
			// DontRequireReceiver lets objects without a handler take the message without an
			// error.
			obj.SendMessage("LayoutSetup", dec, SendMessageOptions.DontRequireReceiver);
		}
		else moveObject(dec);
		return dec.sceneObject;
	}

	public GameObject CreateDecoration(string toolId, Vector3 coord)
	{
		Decoration dec = new Decoration { toolId = toolId, uniqueId = Guid.NewGuid().ToString(), toolData = DecorationInfo.Get(toolData, toolId) };
		Vector3 local = ParentOfAllPlaceableObjects.transform.InverseTransformPoint(coord);
		dec.pos = new Vector2(local.x, local.z);
		// Added before spawning and removed again if spawning fails.
		MainControlScript.Instance.decorations.Add(dec);
		GameObject obj = SpawnDecoration(dec);
		if (obj == null) { MainControlScript.Instance.decorations.Remove(dec); return null; }
		// Registered without a CanPlace check.
		setCollisions(dec, true);
		obj.SendMessage("JustCreated", SendMessageOptions.DontRequireReceiver);
		return obj;
	}

	public void moveObject(Decoration dec)
	{
		if (dec == null || !dec.sceneObject) return;
		dec.sceneObject.transform.localPosition = new Vector3(dec.pos.x, 0f, dec.pos.y);
		// rot counts quarter turns, so 1 is 90 degrees around y.
		dec.sceneObject.transform.localRotation = Quaternion.Euler(0f, 90f * dec.rot, 0f);
	}

	public void moveObject(GameObject obj) { moveObject(getDecoration(obj)); }

	// A dragged object is released: snap it to the grid and keep the new spot (checked on confirm).
	public void checkObjectMove(GameObject obj)
	{
		Decoration dec = getDecoration(obj);
		if (dec == null) return;
		Vector3 local = ParentOfAllPlaceableObjects.transform.InverseTransformPoint(obj.transform.position);
		// Paths snap to their cell size and everything else to whole units: 7.4 with step 3 is
		// 2.47 cells, rounded to 2, giving 6.
		int step = dec.toolData.type == DecorationInfo.DecorationType.Path ? PathNode.pathNodeSize : 1;
		dec.pos = new Vector2(GameUtil.RoundToNearestInterval(local.x, step), GameUtil.RoundToNearestInterval(local.z, step));
		moveObject(dec);
		if (MainControlScript.parkSceneController) MainControlScript.parkSceneController.UpdateCheckRedHighlight(dec, Vector2.zero, true, null);
	}

	public void AddGridGuidPlacement(Decoration dec)
	{
		if (!dec.sceneObject) return;
		// Replaces any old guide, so each object has at most one.
		if (dec.gridGuide) Destroy(dec.gridGuide);
		GameObject guide = gridGuidePrefab ? Instantiate(gridGuidePrefab) as GameObject : new GameObject();
		// TintGridGuide finds the guide by this exact name.
		guide.name = "Grid Placement Guide(Clone)";
		// As a child it turns with the object, so it is scaled to the unturned footprint and
		// lifted 0.02 off the ground.
		guide.transform.parent = dec.sceneObject.transform;
		guide.transform.localPosition = new Vector3(0f, 0.02f, 0f);
		guide.transform.localRotation = Quaternion.identity;
		guide.transform.localScale = new Vector3(dec.toolData.width, 1f, dec.toolData.height);
		dec.gridGuide = guide;
	}

	public static void TintGridGuide(GameObject sceneObject, Color color)
	{
		if (!sceneObject) return;
		// Transform.FindChild looks only at direct children, which is where AddGridGuidPlacement
		// puts the guide.
		Transform guide = sceneObject.transform.FindChild("Grid Placement Guide(Clone)");
		if (!guide) return;
		foreach (Renderer r in guide.GetComponentsInChildren<Renderer>(true))
			if (r.material) r.material.color = color;
	}

	// ---------- purchase ----------
	// Finds room near the camera's look point, charges the price the store set, creates the Decoration
	// and its scene object. Null when there is no room.
	public GameObject PurchaseDecoration(string toolId, string uniqueId)
	{
		DecorationInfo info = DecorationInfo.Get(toolData, toolId);
		// Both placement info and a data row are required.
		if (info == null || GenericEditor.GetItem(toolId) == null) return null;
		Decoration dec = new Decoration { toolId = toolId, uniqueId = string.IsNullOrEmpty(uniqueId) ? Guid.NewGuid().ToString() : uniqueId, toolData = info };
		Vector3 look = ParentOfAllPlaceableObjects.transform.InverseTransformPoint(MainControlScript.Instance.GetCameraLookPos());
		// The spot search runs before any charge, so finding no room costs nothing.
		if (!FindFreeSpot(dec, new Vector2(Mathf.Round(look.x), Mathf.Round(look.z)))) return null;

		ParkSceneScript park = MainControlScript.parkSceneController;
		pendingPrice = park ? park.PurchasePrice : 0;
		// Real money is never charged here.
		pendingPriceType = park ? park.PurchasePriceType : MainControlScript.CurrencyTypes.RealMoney;
		pendingPriceEventCurrency = park ? park.PurchasePriceEventCurrencyID : null;
		if (pendingPrice > 0 && pendingPriceType != MainControlScript.CurrencyTypes.RealMoney)
		{
			bool paid = pendingPriceType == MainControlScript.CurrencyTypes.EventCurrency
				? MainControlScript.Instance.AdjustCurrency(-pendingPrice, pendingPriceEventCurrency)
				: MainControlScript.Instance.AdjustCurrency(-pendingPrice, pendingPriceType);
			// A failed payment returns before anything is added.
			if (!paid) return null;
		}

		MainControlScript.Instance.decorations.Add(dec);
		consideringPurchase = dec;
		lastDecorationPurchased = dec;
		GameObject obj = SpawnDecoration(dec);
		// Rolls back the list and the pending purchase when nothing spawned.
		if (obj == null) { MainControlScript.Instance.decorations.Remove(dec); consideringPurchase = null; return null; }
		return obj;
	}

	bool FindFreeSpot(Decoration dec, Vector2 center)
	{
		int step = dec.toolData.type == DecorationInfo.DecorationType.Path ? PathNode.pathNodeSize : 1;
		// Searches square rings outward. Ring 0 is the centre and ring r has 8r border cells, so
		// 61 rings cover a 121 x 121 square of 14641 spots, each step units apart.
		for (int ring = 0; ring <= 60; ring++)
			for (int dx = -ring; dx <= ring; dx++)
				for (int dz = -ring; dz <= ring; dz++)
				{
					// Skips inner cells, which smaller rings already tried.
					if (Mathf.Abs(dx) != ring && Mathf.Abs(dz) != ring) continue;
					dec.pos = new Vector2(center.x + dx * step, center.y + dz * step);
					// Leaves dec.pos at the first spot that fits; on failure it holds the last
					// spot tried.
					if (CanPlace(dec)) return true;
				}
		return false;
	}

	public bool IsPurchase(GameObject obj)
	{
		return consideringPurchase != null && obj && consideringPurchase.sceneObject == obj;
	}

	public void ConfirmDecorationPurchase()
	{
		consideringPurchase = null;
	}

	// A bought (or unstored) decoration is placed for good: it joins the inventory count.
	public void ConfirmPlacedDecoration(Decoration dec)
	{
		// With nothing charged, the item comes out of stock: a stored copy lowers both the stored
		// and redeemable counts, and otherwise a redeemable one is used.
		if (Inventory.GetItemStoredQuantity(dec.toolId) > 0 && pendingPrice == 0)
		{
			Inventory.IncrementItemStoredQuantity(dec.toolId, -1);
			Inventory.IncrementItemRedeemableQuantity(dec.toolId, -1);
		}
		else if (Inventory.GetItemRedeemableQuantity(dec.toolId) > 0 && pendingPrice == 0)
			Inventory.IncrementItemRedeemableQuantity(dec.toolId, -1);
		// The owned count grows by one whether or not the item was paid for.
		Inventory.IncrementItemQuantity(dec.toolId, 1);
		Sound.Play(Sounds.Purchase);
	}

	// The purchase is called off: buildings refund and remove themselves; decorations are refunded here.
	public void CancelPurchase(Decoration dec)
	{
		consideringPurchase = null;
		if (dec.toolData.type == DecorationInfo.DecorationType.Concession && dec.sceneObject)
		{
			// Buildings handle their own cancel. destroyObject then runs only if the decoration is
			// still registered afterwards.
			dec.sceneObject.SendMessage("CancelButton", SendMessageOptions.DontRequireReceiver);
			if (dec.sceneObject && getDecoration(dec.sceneObject) != null) destroyObject(dec.sceneObject);
			return;
		}
		// The refund takes the same currency route as the charge in PurchaseDecoration.
		if (pendingPrice > 0 && pendingPriceType != MainControlScript.CurrencyTypes.RealMoney)
		{
			if (pendingPriceType == MainControlScript.CurrencyTypes.EventCurrency)
				MainControlScript.Instance.AdjustCurrency(pendingPrice, pendingPriceEventCurrency);
			else
				MainControlScript.Instance.AdjustCurrency(pendingPrice, pendingPriceType);
		}
		destroyObject(dec.sceneObject);
	}

	// ---------- removal ----------
	public void cleanUpSceneObject(Decoration dec)
	{
		if (dec == null) return;
		// Entries without placement info are released as well.
		if (dec.toolData == null || dec.toolData.obstruction) blocking.Remove(dec);
		if (dec.gridGuide) Destroy(dec.gridGuide);
		// Neither the scene object nor the list entry is removed here; destroyObject does both.
		if (dec.sceneObject) dec.sceneObject.SendMessage("LayoutDestroyObject", SendMessageOptions.DontRequireReceiver);
	}

	public void destroyDecoration(Decoration dec)
	{
		if (dec == null) return;
		// Bookkeeping only; the scene object stays.
		MainControlScript.Instance.decorations.Remove(dec);
		blocking.Remove(dec);
		if (consideringPurchase == dec) consideringPurchase = null;
	}

	public bool destroyObject(GameObject obj)
	{
		Decoration dec = getDecoration(obj);
		if (dec == null) return false;
		ParkSceneScript park = MainControlScript.parkSceneController;
		// The edit selection is cleared first, so nothing still points at the object being
		// destroyed.
		if (park && park.CurrentEditObject == obj) { park.CurrentEditObject = null; park.currentEditDecoration = null; }
		cleanUpSceneObject(dec);
		destroyDecoration(dec);
		Destroy(obj);
		// Every removal is saved at once.
		MainControlScript.Save();
		reCalcPaths();
		return true;
	}

	// Paths under a placed object are removed.
	public void cleanUpPaths(Decoration dec)
	{
		if (dec == null || dec.toolData == null || dec.toolData.type == DecorationInfo.DecorationType.Path) return;
		Rect r = getDecorationRect(dec);
		// GetDecorationsOfType returns a new list, so destroying paths inside the loop does not
		// change the list being walked. Each destroyObject requests a rescan, and the running flag
		// folds these into one.
		foreach (Decoration path in GetDecorationsOfType(DecorationInfo.DecorationType.Path, true))
		{
			Rect p = getDecorationRect(path);
			if (r.xMin < p.xMax - 0.01f && r.xMax > p.xMin + 0.01f && r.yMin < p.yMax - 0.01f && r.yMax > p.yMin + 0.01f)
				destroyObject(path.sceneObject);
		}
		PathNode.CheckAllNodes();
		reCalcPaths();
	}

	// The walkers' grid is scanned again (next frame) after the layout changed.
	public void reCalcPaths()
	{
		// Calls while a rescan is pending are dropped. An inactive object cannot start coroutines,
		// so then nothing is scheduled.
		if (!running_reCalcPathsCR && gameObject.activeInHierarchy) StartCoroutine(reCalcPathsCR());
	}

	IEnumerator reCalcPathsCR()
	{
		running_reCalcPathsCR = true;
		// Waiting a frame lets objects passed to Destroy be gone before the scan, and gathers many
		// layout changes into one scan.
		yield return null;
		if (AstarPath.active) AstarPath.active.Scan();
		running_reCalcPathsCR = false;
	}
}
