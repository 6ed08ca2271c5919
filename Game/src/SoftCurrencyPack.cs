// Loot that refills soft currency (LootItem tells the menus to refresh).
public class SoftCurrencyPack : StoreItem
{
}
