using UnityEngine;
using Soomla.Store;
/// <summary>
/// Soomla store catalogue. The item IDs, and the market product IDs on packs, must match the
/// entries configured in the app stores.
/// </summary>
public class HexatizedStoreAssets : IStoreAssets {
	/// <summary>
	/// see parent.
	/// IMPORTANT NOTICE!!!
	/// Never get a version that equals to 0!!!
	/// </summary> 
	public int GetVersion() {
		// Soomla treats a change in this version as a changed catalogue, so raise it whenever the
		// assets below change.
		return 1;
	}
	
	/* Virtual Currencies */
	
	public const string HEXATIZED_CURRENCY_ID = "hexatized_currency";

	/// <summary>
	/// VirtualCurrency: HEXATIZED_CURRENCY, name = "Money".
	/// </summary>
	public static VirtualCurrency HEXATIZED_CURRENCY = new VirtualCurrency (
            "Money",										// name
            "",											// description
            HEXATIZED_CURRENCY_ID											// item id
		);

    /// <summary>
    /// This pack's name says 100 Hex, but the amount granted is 80.
    /// </summary>
    public const string HUND_HEX_PACK_PRODUCT_ID = "currency_1";

	/// <summary>
	/// VirtualCurrencyPack: HUND_HEX_PACK, name = "100 Hex", 80 currencies, 1.99.
	/// </summary>
	public static VirtualCurrencyPack HUND_HEX_PACK = new VirtualCurrencyPack (
            "100 Hex",                                     // name
            "Get 100 Hex",                        			// description
            HUND_HEX_PACK_PRODUCT_ID,                                      // item id
            80,                                            // number of currencies in the pack
            HEXATIZED_CURRENCY_ID,                                  // the currency associated with this pack
            new PurchaseWithMarket(HUND_HEX_PACK_PRODUCT_ID, 1.99)
    );


    public const string SIX_HUND_HEX_PACK_PRODUCT_ID = "currency_2";

	/// <summary>
	/// VirtualCurrencyPack: SIX_HUND_HEX_PACK, name = "600 Hex", 600 currencies, 4.99.
	/// </summary>
	public static VirtualCurrencyPack SIX_HUND_HEX_PACK = new VirtualCurrencyPack (
            "600 Hex",                                   // name
            "Get 600 Hex",                      			  // description
            SIX_HUND_HEX_PACK_PRODUCT_ID,                                    // item id
            600,                                           // number of currencies in the pack
            HEXATIZED_CURRENCY_ID,                                  // the currency associated with this pack
            new PurchaseWithMarket(SIX_HUND_HEX_PACK_PRODUCT_ID, 4.99)             
		);


	public const string TSD_FOUR_HUND_HEX_PACK_PRODUCT_ID = "currency_3";

	/// <summary>
	/// VirtualCurrencyPack: TSD_FOUR_HUND_HEX_PACK, name = "1400 Hex", 1400 currencies, 9.99.
	/// </summary>
	public static VirtualCurrencyPack TSD_FOUR_HUND_HEX_PACK = new VirtualCurrencyPack (
            "1400 Hex",                                   // name
            "Get 1400 Hex",                      			  // description
            TSD_FOUR_HUND_HEX_PACK_PRODUCT_ID,                                    // item id
            1400,                                           // number of currencies in the pack
            HEXATIZED_CURRENCY_ID,                                  // the currency associated with this pack
            new PurchaseWithMarket(TSD_FOUR_HUND_HEX_PACK_PRODUCT_ID, 9.99)             
		);


    public const string THREE_TSD_HEX_PACK_PRODUCT_ID = "currency_4";

	/// <summary>
	/// VirtualCurrencyPack: THREE_TSD_HEX_PACK, name = "3000 Hex", 3000 currencies, 19.99.
	/// </summary>
	public static VirtualCurrencyPack THREE_TSD_HEX_PACK = new VirtualCurrencyPack (
            "3000 Hex",                                     // name
            "Get 3000 Hex",                      			// description
            THREE_TSD_HEX_PACK_PRODUCT_ID,                                      // item id
            3000,                                            // number of currencies in the pack
            HEXATIZED_CURRENCY_ID,                                  // the currency associated with this pack
            new PurchaseWithMarket(THREE_TSD_HEX_PACK_PRODUCT_ID, 19.99)             
		);



	public const string TEN_TSD_HEX_PACK_PRODUCT_ID = "currency_5";

	/// <summary>
	/// VirtualCurrencyPack: TEN_TSD_HEX_PACK, name = "10000 Hex", 10000 currencies, 59.99.
	/// </summary>
	public static VirtualCurrencyPack TEN_TSD_HEX_PACK = new VirtualCurrencyPack (
            "10000 Hex",                                     // name
            "Get 10000 Hex",                      			// description
            TEN_TSD_HEX_PACK_PRODUCT_ID,                                      // item id
            10000,                                            // number of currencies in the pack
            HEXATIZED_CURRENCY_ID,                                  // the currency associated with this pack
            new PurchaseWithMarket(TEN_TSD_HEX_PACK_PRODUCT_ID, 59.99)             
		);
	
	
	/* Virtual Goods */

    public const string JOKERBURST_ITEM_ID = "joker_spawn";
	
	/// <summary>
	/// Single-use goods are consumed on use and paid for with the in-game currency, not real money.
	/// </summary>
	public static VirtualGood JOKERBURST_GOOD = new SingleUseVG (
            "Joker Burst",													// name
			"Purchase 1 Joker Burst!",													// description
            JOKERBURST_ITEM_ID,													// item id
			new PurchaseWithVirtualItem (HEXATIZED_CURRENCY_ID, 8)				// the way this virtual good is purchased
		);

    public const string BOMB_ITEM_ID = "bomb_item";

	public static VirtualGood BOMB_GOOD = new SingleUseVG (
			"Bomb",													// name
            "Purchase 1 Bomb!",													// description
			BOMB_ITEM_ID,													// item id
            new PurchaseWithVirtualItem(HEXATIZED_CURRENCY_ID, 14)				// the way this virtual good is purchased
		);
		

    public const string SECOND_LIFE_ITEM_ID = "second_life";
	
	/// <summary>
	/// Priced at 23 Hex; the three power-up prices rise in step with their value.
	/// </summary>
	public static VirtualGood SECOND_LIFE_GOOD = new SingleUseVG (
			"Second Life",													// name
			"Purchase 1 Second Life!",													// description
            SECOND_LIFE_ITEM_ID,													// item id
            new PurchaseWithVirtualItem(HEXATIZED_CURRENCY_ID, 23)				// the way this virtual good is purchased
		);
	
	/* Virtual Categories */
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
			"General", new System.Collections.Generic.List<string>(new string[] { 
            JOKERBURST_ITEM_ID,
            BOMB_ITEM_ID,
            SECOND_LIFE_ITEM_ID
		}));

    public const string NO_ADS_ID = "no_ads";

    /// <summary>
    /// A lifetime good is bought once and kept, so a repeat purchase does not stack.
    /// </summary>
    public static VirtualGood NO_ADS = new LifetimeVG(
            "No Ads",                                          // name
            "No More Ads!",                               // description
            NO_ADS_ID,                                              // item id
            new PurchaseWithMarket(NO_ADS_ID, 0.99)
            );

	#region IStoreAssets implementation
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{HEXATIZED_CURRENCY};
	}
	
	public VirtualGood[] GetGoods() {
		// Every good handed to the store has to appear here, NO_ADS included, even though it has
		// no category.
		return new VirtualGood[]{BOMB_GOOD, JOKERBURST_GOOD, SECOND_LIFE_GOOD, NO_ADS};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{HUND_HEX_PACK, SIX_HUND_HEX_PACK, TSD_FOUR_HUND_HEX_PACK, THREE_TSD_HEX_PACK, TEN_TSD_HEX_PACK};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{GENERAL_CATEGORY};
	}

	#endregion
}
