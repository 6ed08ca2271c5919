using System.Collections.Generic;

public class ExpLevel
{
	// level index	
	public int levelIndex {get; private set;}								

	// xp needed to get to next level from this one	
	public int expToNextLvl {get; private set;}								

	// level the players ENERGY will be set to (can only go down)		
	public int playersEnergyLvl {get; private set;}		

	// rewards - just items - store's, money, gems etc are elsewhere
	public List<LootItem> lootItems = new List<LootItem>();		

	// load the data
	public void Load(ViewableItem viewableItem, int index)
	{
		levelIndex = index;
		expToNextLvl = viewableItem.GetPropInt("Experience Required for Next Level");
		playersEnergyLvl = viewableItem.GetPropInt("Player's Energy Level");

		// Rewards come from a group named by the index, e.g. "Group_XpLevelUpRewards_3"; a missing
		// or empty group gives no rewards.
		List<ViewableItem> tool = GenericEditor.GetGroup("Group_XpLevelUpRewards_" + levelIndex);
		if(tool != null && tool.Count > 0)
		{
			// lootItems is never cleared, so loading twice appends duplicates.
			for(int n = 0; n < tool.Count; n ++)
			{
				// add a loot item
				lootItems.Add(new LootItem(tool[n]));
			}
		}
	}
}
