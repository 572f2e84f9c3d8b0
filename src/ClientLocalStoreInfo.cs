/*
 * Holds the store's currency packs once Init runs; until then the list is null.
 */
using Soomla.Store;

public static class ClientLocalStoreInfo
{
    public static System.Collections.Generic.List<VirtualCurrencyPack> VirtualCurrencyPacks = null;
    public static void Init()
    {
        VirtualCurrencyPacks = StoreInfo.CurrencyPacks;
    }
}
