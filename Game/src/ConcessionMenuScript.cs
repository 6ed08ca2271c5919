/*
 * Shows the details menu for a concession building: its name, a countdown to the next collection,
 * its rewards and one drop-chance item, plus buttons to speed up, edit or delete it. OpenMenu
 * fills the UI from the ConcessionData and its scene object's ConcessionScript. Update closes the
 * menu once the timer runs out. CloseButton destroys the item rows that OpenMenu created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConcessionMenuScript : MenuScript {
	public TimerBarScript TimerBar;
	
	internal ConcessionData concession;

	private UILabel TitleText;
	
	private Transform uiDropChances;
	private Transform uiItemTemplate;
	private UIGrid gridDropChanceItems;
	private List<Transform> uiItems = new List<Transform>();
	
	/// <summary>
	/// Looks up the UI parts once. The drop-chance section and item template start hidden, and the
	/// grid that lays out copied items is the template's parent.
	/// </summary>
	private void Awake() {
		TitleText = transform.FindRecursive("TitleText").label();

		uiDropChances = transform.FindRecursive("DropChances");
		uiItemTemplate = transform.FindRecursive("Item Drop Template");
		uiDropChances.SetActive(false);
		uiItemTemplate.SetActive(false);
		gridDropChanceItems = uiItemTemplate.parent.GetComponent<UIGrid>();
	}
	
	private void Update() {
		if(menuRoot.activeInHierarchy) {
			if(TimerBar.secondsLeft <= 0) {
				this.CloseButton();
			}
		}
	}
	
	public void EditButton() {
		MainControlScript.parkSceneController.SetState(ParkSceneScript.ParkSceneStates.Edit);
		MainControlScript.parkSceneController.SelectEditObject(concession.sceneObject.gameObject);
		this.CloseButton();
	}
	
	public void OpenMenu(ConcessionData Concession) {
		
		// If any other checked menu is open, this menu is hidden and nothing is filled in.
		foreach(GameObject menuRoot in MainControlScript.parkSceneController.MenuRootsToCheck) {
			if(menuRoot != this.menuRoot && menuRoot.activeInHierarchy) {
				this.menuRoot.SetActive(false);
				return;
			}
		}
		
		concession = Concession;
		ConcessionScript cs = concession.sceneObject.GetComponent<ConcessionScript>();
		
		TitleText.text = concession.data["Display Name"];

		TimeSpan GenerationFreqTimeSpan = GameUtil.TimeSpanFromMinutes(concession.data["Generation Frequency in Minutes"].Float());
		string timerText = GameUtil.FormatTimeSpan(GenerationFreqTimeSpan);
		// The timer is set from the script's next collection time and the generation frequency,
		// which the data gives in minutes.
		TimerBar.SetupTimer(cs.nextCollectTime, GenerationFreqTimeSpan);
		
		// The menu is only filled in and opened while time remains; with a finished timer OpenMenu
		// returns without showing it.
		if(TimerBar.secondsLeft > 0) {			
			GpcBtn speedUpBttn = transform.FindRecursive("ButtonSpeedUp").GetComponent<GpcBtn> ();
			speedUpBttn.OnClickCallback = bttn => {
				TimerSpeedUpMenu.Ref.OpenMenu(cs.nextCollectTime, (float minutes, bool isFree) => {
					// Skipping time moves lastCollectTime earlier: for example, a 30-minute
					// speed-up shifts it back by 30 minutes.
					concession.lastCollectTime = concession.lastCollectTime.Add(GameUtil.TimeSpanFromMinutes(-minutes));
					Plugins.m.sendRGA("Use_Speed_Up", concession.data["Display Name"] + ";Building Collection;" + (isFree ? "Free_SpeedUp" : TimerSpeedUpMenu.Ref.lastSpeedUpUsed["Display Name"]) + ";;;;;;;" + MainControlScript.Instance.PlayerLevel + ";");
				});
			};

			GpcBtn speedUpCompleteBttn = transform.FindRecursive("ButtonCompleteNow").GetComponent<GpcBtn> ();
			TimerSpeedUpMenu.Ref.SetupCompleteNowButton(speedUpCompleteBttn.transform, cs.nextCollectTime, MainControlScript.CurrencyTypes.HardCurrency);
			speedUpCompleteBttn.OnClickCallback = bttn => {
				TimerSpeedUpMenu.Ref.OpenMenuDynamicPrices(cs.nextCollectTime, (float minutes) => {
					concession.lastCollectTime = concession.lastCollectTime.Add(GameUtil.TimeSpanFromMinutes(-minutes));
					string[] metricsData = TimerSpeedUpMenu.Ref.GetLastCompleteNow_MetricData();
					Plugins.m.sendStoreRGA("Complete_Now", concession.data["Display Name"] + ";Building Collection;;;;;;0;" + MainControlScript.Instance.GetCurrency(MainControlScript.CurrencyTypes.XP) + ";" + MainControlScript.Instance.PlayerLevel + ";Sink", metricsData[0], metricsData[1], metricsData[2]);
				}, null, MainControlScript.CurrencyTypes.HardCurrency);
			};

			Transform currencyTransform = transform.FindRecursive("Currency");
			currencyTransform.FindRecursive("Amount").SetText(concession.data["Soft Currency Reward"]);
			
			Transform xpTransform = transform.FindRecursive("XP");
			xpTransform.FindRecursive("Amount").SetText(concession.data["XP Reward"]);
			
			// Rows from a previous opening are destroyed before new ones are built.
			foreach(Transform uiItem in uiItems) {
				Destroy(uiItem.gameObject);
			}
			uiItems.Clear();
			
			List<ViewableItem> rewards = GenericEditor.GetGroup("Group_Rewards_" + concession.data.ID);
			if(rewards != null) {
				List<SerializableSortedStrings> possibleRewards = Rewards.GetAllPossibleRewardsData(rewards);
				
				uiDropChances.SetActive(true);
				// The template is activated before copying so the copy starts active, then hidden
				// again afterwards.
				uiItemTemplate.SetActive(true);
				
				// Only the first possible reward gets a row.
				SerializableSortedStrings equipment = possibleRewards[0];
				Transform equipmentItem = uiItemTemplate.CopyNGUI();
				equipmentItem.name = equipment["Display Name"];
				
				if(!equipmentItem.FindRecursive("Icon").SetIconKeepSizePreserveRatio(ToolHelper.GetIconPathWithName(equipment))) {
					// A row whose icon cannot be set is hidden but still kept in uiItems so it is
					// destroyed later.
					equipmentItem.SetActive(false);
				}else{
					
					string text = equipment["DropChance"];
					// The chance is left-padded to three characters, so "5" shows as "  5%".
					while(text.Length < 3) {
						text = " " + text;
					}
					
					equipmentItem.FindRecursive("Chance").SetText(
						(uiItems.Count > 0 ? ", " : string.Empty) +
						text + "%");
				}
				ToolHelper.SetRarityIcon(equipmentItem.FindRecursive("RarityCircle"), equipment);
				uiItems.Add(equipmentItem);
				
				uiItemTemplate.SetActive(false);
				// Asks the grid to lay out the new rows again.
				gridDropChanceItems.repositionNow = true;
			}else{
				uiDropChances.SetActive(false);
			}
			
			base.OpenMenu();
		}
	}
	
	public override void CloseButton() {
		base.CloseButton();
		foreach(Transform uiItem in uiItems) {
			Destroy(uiItem.gameObject);
		}
		uiItems.Clear();
	}
	
	public void DeleteButton() {
		// Removes the building from the scene and from the concession list, then saves before
		// closing.
		LayoutScript.Ref.destroyObject(concession.sceneObject.gameObject);
		MainControlScript.Instance.concessionDatas.Remove(concession);
		MainControlScript.Save();
		this.CloseButton();
	}
}
