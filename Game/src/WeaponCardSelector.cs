/*
 * Builds a horizontal row of weapon cards in front of a GUI camera for the current mini game, lets
 * the player drag the row sideways, and applies the chosen weapon's stats to the hunt. Awake
 * restores the saved weapon for the mini game type and finds its index in the valid weapon list.
 * SpawnWeaponCards then creates one card per valid weapon, caches its stats in GunStats and
 * selects that index. Button_Pressed takes the "buttonWeapon:ID" names given to each card's
 * ReportButton, checks ownership, saves the choice, highlights the card and calls UpdateWeapon.
 * Update moves all cards by the clamped drag change each frame.
 */
using UnityEngine; using System.Collections; using System.Collections.Generic; using System.Text.RegularExpressions; using System.Linq;
	public class WeaponCardSelector : MonoBehaviour
	{
		public List<GameObject> weaponCards = new List<GameObject> ();
		public float xSeparation;
		public float yPos;
		public float zDist;
		public Camera GuiCam;
		public GameObject weaponCardPrefab;
		/// <summary>
		/// Static instance, set in Awake only when a MiniGameManager exists.
		/// </summary>
		public static WeaponCardSelector m;
		/// <summary>
		/// Index into validMiniGameWeapons of the saved weapon; it is -1 when the saved item is not
		/// in that list, and then no card starts selected.
		/// </summary>
		private int selectedWep;
		
		/// <summary>
		/// One entry per valid weapon, indexed like the list and like each card's weaponId; a
		/// weapon with no Clip Size keeps a default entry whose data is null, so UpdateWeapon logs
		/// and returns for it.
		/// </summary>
		private GunStat[] GunStats;
		private bool spawned;
		/// <summary>
		/// World x component of one card step, which Update uses to bound the drag.
		/// </summary>
		private float stepCardX;
		/// <summary>
		/// Accumulated drag offset, kept between minus seven steps and 0.
		/// </summary>
		private float dragX;
		
		private struct GunStat
		{
			public string clipSiz;
			public string scoreIncrease;
			public string itemIncrease;
			public string freeLives;
			public string stability;
			public string zoom;
			public string spread;
			public ViewableItem data;
		}
		
		private void Awake ()
		{
			// Without a mini game manager the selector deactivates itself and leaves m unset.
			if (MiniGameManager.m == null) {
				gameObject.SetActive (false);
				return;
			}
			
			m = this;
			
			// Fallback weapon ID per mini game type, used only when no choice is saved under the
			// key Button_Pressed writes; any other type falls back to an empty string.
			string try_this = string.Empty;
		if ( MiniGameManager.m.currentMiniGameData[ "Mini Game Type" ] == "Duck Hunting" ) {
			try_this = "411fddbd-baa7-4417-9b9a-a5cbc802976f";
		}
		else if ( MiniGameManager.m.currentMiniGameData[ "Mini Game Type" ] == "Varmint Hunting" ) {
			try_this = "85a78984-924a-4c37-a873-96f9eed2884e";
		}
		else if ( MiniGameManager.m.currentMiniGameData[ "Mini Game Type" ] == "Spin Game" ) {
			try_this = "wpn-wheel-shotgun";
		}
		string weaponId = Client.GetString(string.Format("MiniGame_{0}_activeGunId", MiniGameManager.m.currentMiniGameData["Mini Game Type"]), try_this);
		MiniGameManager.m.currentWeaponData = GenericEditor.GetItem(weaponId);
			selectedWep = MiniGameManager.m.validMiniGameWeapons.IndexOf (MiniGameManager.m.currentWeaponData);
		}
		
		
		
		
		// Use this for initialization
		void Start ()
		{
			if (weaponCardPrefab == null) Debug.LogError ("weaponCardPrefab is NULL!!!!");
			if (GuiCam == null) Debug.LogError ("weaponCardSelector.cs GuiCam is NULL!!!!");
		}
		
		public void SpawnWeaponCards ()
		{
			// Cards are built once; later calls return at once.
			if (spawned) return;
			
			Vector3 cardPos = GuiCam.transform.position;
			
			cardPos += GuiCam.transform.forward * zDist;	// card distance in front of the cam
			cardPos += GuiCam.transform.up * yPos;		// card height
			
			Vector3 addCardX = GuiCam.transform.right * xSeparation;
			stepCardX = addCardX.x;
			// Starting one step back puts the first card one separation left of the point in front
			// of the camera, so three weapons land at -1, 0 and +1 steps.
			cardPos -= addCardX;
			
			
			GunStats = new GunStat[MiniGameManager.m.validMiniGameWeapons.Count];
			
			for (int i = 0; i < MiniGameManager.m.validMiniGameWeapons.Count; i++) {
				
				var weapon = (ViewableItem)MiniGameManager.m.validMiniGameWeapons [i];
				
				var card = (GameObject)Instantiate (weaponCardPrefab, cardPos, Quaternion.identity);
				cardPos += addCardX;
				
				// A weapon the inventory holds none of shows the lock sprite and later gets its
				// stats text cleared.
				bool isLocked = (Inventory.GetItemQuantity (weapon.ID) <= 0);
				
			card.FindRecursive("lockedSprite").SetActive(isLocked);
				
				if (card != null) {
					weaponCards.Add (card);
					#region shooting gallery
				WeaponCard weaponCard = card.GetComponentInChildren<WeaponCard>();
				if (!weaponCard) {
					Debug.LogError("cant find weaponCard component !!!");
					return;
				}
				// The card's weaponId is the list index, which SelectCard and UpdateWeapon use to
				// find the card and the GunStats entry.
				weaponCard.weaponId = i;
				#endregion shooting gallery
				
					// Text
				
						float scale = 1.0f;
						// Rifle icons are shrunk to 0.68 of the sprite's current x scale, applied
						// to both x and y; a base scale of 1 becomes 0.68 by 0.68.
						if( weapon["Weapon Type"] == "Rifle" ) {	// "Weapon Type"
							scale = 0.68f;
						}
				var weaponNo = weapon["Icon"];	// "Icon"
				weaponCard.weaponSprite.SetSprite(weaponNo);
						scale *= weaponCard.weaponSprite.scale.x;
				weaponCard.weaponSprite.scale = new Vector3(scale, scale, 1);
						
						var showPhoto = weapon["Prefab"];	// "Prefab"
						
						string weaponName = string.Empty;
						weaponName = weapon["Display Name"];	// "Display Name"
						
						if (!string.IsNullOrEmpty(weaponName)) {
					weaponCard.weaponName.text = weaponName;
						}
						
				string clipSiz = weapon["Clip Size"];	// "Clip Size"
						
						if( ! string.IsNullOrEmpty( clipSiz ) ) {		// if tool is a weapon
							
					string sprayAng = weapon["Spray Cone"];		// "Spray Cone"
							// The whole spray cone value is kept; a missing value is shown as empty.
							if( sprayAng == null ) sprayAng = string.Empty;
					string percinc = weapon["Score Percent Increase"];	// "Score Percent Increase"
							
					string itemPercInc = weapon["Item Drop Percent Increase"];	// "Item Drop Percent Increase"
							
					string freeShots = weapon["Free Shot Bonus"];	// "Free Shot Bonus"
							
					string scope = weapon["Scope"];			// "Scope"
							
					string stability = weapon["Stability Rate"];	// "Stability Rate"
							
							
							
							// Missing bonus values become "0" so the stats text shows zero and the
							// later int parses read zero.
							if( string.IsNullOrEmpty(percinc) ) percinc = "0";
							if( string.IsNullOrEmpty(itemPercInc) ) itemPercInc = "0";
							if( string.IsNullOrEmpty(freeShots) ) freeShots = "0";
							if( string.IsNullOrEmpty(scope) ) scope = "0";
							if( string.IsNullOrEmpty(stability) ) stability = "0";
							
							
							GunStats[i].clipSiz = clipSiz;
							GunStats[i].scoreIncrease = percinc;
							GunStats[i].itemIncrease = itemPercInc;
							GunStats[i].freeLives = freeShots;
							GunStats[i].stability = stability;
							GunStats[i].zoom = scope;
							GunStats[i].spread = sprayAng;
							GunStats[i].data = weapon;
							
							if (string.IsNullOrEmpty(scope)) {
								scope = "3.0x";
							} else {
								scope += "x";
							}
							
							// Duck shooting cards list Spread; other modes list Zoom with an "x"
							// suffix instead.
							if (MiniGameManager.m.duckShoot) {
							weaponName = "Clip Size : " + clipSiz + "\nSpread : " + sprayAng + "\nScore bonus : " + percinc + "%\nItem Bonus : " + itemPercInc + "%\nExtra Life : " + freeShots;
							}
							else {
								weaponName = "Clip Size : " + clipSiz + "\nZoom : " + scope + "\nScore bonus : " + percinc + "%\nItem Bonus : " + itemPercInc + "%\nExtra Life : " + freeShots;
							}
							
						if (! string.IsNullOrEmpty(weaponName)) {
						weaponCard.weaponStats.text = weaponName;
						}
							
							if( isLocked ) {
							weaponCard.weaponStats.text = string.Empty;
							}
							
						}
						
				var report = card.GetComponentInChildren<ReportButton>();
				report.Report_To = gameObject;
						// The name has the "buttonWeapon:ID" form that Button_Pressed splits on
						// the colon.
						report.Button_Name = "buttonWeapon:" + weapon.ID;
						
						
						
						
                // The saved weapon's card is highlighted and its stats applied as it is spawned.
                if (i == selectedWep)
					{
                    weaponCard.SetSelection(true);
                    UpdateWeapon(i);
                }
                else
					{
                    weaponCard.SetSelection(false);
                }
					
				}
				
			}
			
			spawned = true;
		}
		
		public void DestroyWeaponCards ()
		{
			// Removes from the front until the list is empty, destroying each card object.
			while (weaponCards.Count > 0) {
				
				var item = weaponCards [0];
				
				weaponCards.RemoveAt (0);
			
			Destroy (item);
			}
		}
		
		/// <summary>
		/// Only changes highlighting: the card whose weaponId equals wepID is selected and every
		/// other card is deselected.
		/// </summary>
		public void SelectCard (int wepID)
		{
			for (int i = 0; i < weaponCards.Count; i++) {
			
				var weaponCard = weaponCards [i].GetComponentInChildren<WeaponCard> ();
				
				if (weaponCard) {
					if (weaponCard.weaponId == wepID)
						weaponCard.SetSelection (true);
					else
						weaponCard.SetSelection (false);
				}
			}
		}

		// Update UIText and InGame weapon stat to the selected weapon
		private void UpdateWeapon (int wepID)
		{
				
				GunStat selectedGun = GunStats [wepID];
				
			ViewableItem selectedWeaponTool = selectedGun.data;
			
			if (selectedWeaponTool == null) {
				Debug.LogError ("gun stat missing tool data");
				return;
			}
			
			MiniGameManager.m.currentWeaponData = selectedWeaponTool;
			
			// Weapons are respawned after currentWeaponData is switched to the selected item.
			PlayerData.m.SpawnWeapons (true);
				
				HuntController.m.gunZoomText.text = selectedGun.zoom + "x";
				
				float zoom = 0;
				// maxZoom takes the parsed Scope value; a failed parse leaves zoom at 0.
				if (float.TryParse (selectedGun.zoom, out zoom)) {
			}
				
			HuntController.m.currentWeapon.maxZoom = zoom;
			
			HuntController.m.currentWeapon.statClipSize = selectedWeaponTool["Clip Size"].Int();			// statClipSize
			HuntController.m.currentWeapon.statSpreadAdjust = selectedWeaponTool["Spray Cone"].Float();		// statSpreadAdjust
			HuntController.m.currentWeapon.statStability = selectedWeaponTool["Stability Rate"].Int();		// statStability
				
				int outputInt;
				#region spread adjust
				// zoom is reused here for the spread, after maxZoom was already set; a parsed
				// spread replaces the Spray Cone stat set above: 5 gives Clamp01(4 × 0.15) = 0.6,
				// so statSpreadAdjust 2.8 and reticle scale 1.6, while spreads of 1 or less give 1
				// and 1, and spreads above about 7.67 cap at 4 and 2.
				if (float.TryParse (GunStats [wepID].spread, out zoom)) {
				// reduce spread, otherwise found it scales too huge
				float adjustedZoom = Mathf.Clamp01((zoom - 1f) * 0.15f);
				HuntController.m.currentWeapon.statSpreadAdjust = 1f + (adjustedZoom * 3f);
				HuntController.m.setReticleScaleUp(1f + adjustedZoom);
				}
				#endregion spread adjust
				
				if (int.TryParse (GunStats [wepID].freeLives, out outputInt)) {
					// The miss display gets two plus the Free Shot Bonus, so a bonus of 1 gives 3.
					ShotgunBulletMissManager.m.setupMissDisplay(2 + outputInt);
			}
				if (int.TryParse (GunStats [wepID].scoreIncrease, out outputInt)) {
					HuntController.m.setScoreBonusPercent(outputInt);
			}
			
			
		}

		static Dictionary<string, int> ID_TO_INDEX_LUT;
    static Dictionary<string, int> INDEX_TO_ID_LUT;

		public bool Button_Pressed (string button_name)
		{
			bool result = true;
			
			string button_ID = null;
			// The name is split on ':' into the button kind and the weapon ID; a name without a
			// colon leaves button_ID null.
			if( button_name.Contains(":") ) {
				string[] split_name = button_name.Split( new char[] {':'} );
				button_name = split_name[0];
				button_ID = split_name[1];
			}
			
			switch (button_name) {
			    case "buttonWeapon":
					
					var weapon = GenericEditor.GetItem(button_ID);
					
					// Unowned or unknown weapons play the disabled sound and return false; every
					// other path, including unrecognised button names, returns true.
					if( Inventory.GetItemQuantity(button_ID) <= 0 || weapon == null ) {
						
						Sound.Play(Sounds.Disabled);
						
						return false;
					}
					
					var i = MiniGameManager.m.validMiniGameWeapons.IndexOf(weapon);
						
						SelectCard(i);
						
					// Saving under the key Awake reads makes this weapon the default next time
					// this mini game type loads.
					Client.SetString(string.Format("MiniGame_{0}_activeGunId", MiniGameManager.m.currentMiniGameData[ "Mini Game Type" ]), weapon.ID);

							MiniGameManager.gunIndex = i;
							UpdateWeapon (i);
					
							HuntController.m.FormatGUI ();
							
					break;
				default:
					break;
			}
		
		return result;
		}
			
		void Update ()
		{
			var pastX = dragX;
			
			// Pixel drag is scaled by twice the camera's orthographic size over the screen width
			// before being added.
			var sensX = INPUT.m.dragXY.x * 2 * ((GuiCam.orthographicSize) / Screen.width);
			dragX += sensX;
			
			// With stepCardX of 2 the row can slide at most 14 units left of its start and never
			// right of it.
			dragX = Mathf.Clamp (dragX, -(stepCardX * 7), 0);
			
			// Only the change since last frame is applied, so the cards move by the clamped
			// difference rather than the whole offset.
			var moveX = dragX - pastX;
			
			foreach (var go in weaponCards) {
				go.transform.Translate (moveX, 0, 0);
			}
		}
		
	}
