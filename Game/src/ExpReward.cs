// Loot worth an amount of hunter experience (LootItem adds it to PlayerData).
public class ExpReward : StoreItem
{
	public int amount;
}
