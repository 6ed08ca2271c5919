// Loot that refills hard currency (LootItem tells the menus to refresh).
public class HardCurrencyPack : StoreItem
{
}
