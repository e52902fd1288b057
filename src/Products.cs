using System.Collections.Generic;
using Store;

/// <summary>
/// In-app products, bought through the app store.
/// </summary>
public static class Products
{
    /// <summary>
    /// Coins added by a paid coins_small and coins_big purchase.
    /// </summary>
    public const int COINS_SMALL = 5;
    public const int COINS_BIG = 15;

    /// <summary>
    /// Product id to the store's price text; a product appears once the store has a price for it.
    /// </summary>
    public static Dictionary<string, string> priceConverter = new Dictionary<string, string>();

    /// <summary>
    /// Takes the store's prices; calling it again only takes them again.
    /// </summary>
    public static void init()
    {
        syncPrices();
    }

    /// <summary>
    /// Takes new prices and the store's answers to purchases: a paid coins pack adds its coins, a
    /// paid all_levels stops the ads, and each answer ends the loading screen.
    /// </summary>
    public static void update()
    {
        syncPrices();

        string productId;
        bool paid;
        while (AppStore.TryGetAnswer(out productId, out paid))
        {
            if (paid)
            {
                if (productId.EndsWith("coins_small"))
                {
                    PlayerSave.current.coins += COINS_SMALL;
                }
                else if (productId.EndsWith("coins_big"))
                {
                    PlayerSave.current.coins += COINS_BIG;
                }
                else if (productId.EndsWith("all_levels"))
                {
                    PlayerSave.current.showAds = false;
                }
                PlayerSave.flush();
            }
            InGameUI.endLoading(paid);
        }
    }

    /// <summary>
    /// Shows the loading screen until update receives the store's answer.
    /// </summary>
    public static void purchase(string productId)
    {
        InGameUI.showLoading();
        AppStore.Purchase(productId);
    }

    private static void syncPrices()
    {
        foreach (KeyValuePair<string, string> price in AppStore.Prices)
        {
            priceConverter[price.Key] = price.Value;
        }
    }
}
