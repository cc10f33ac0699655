/*
 * Builds the shop screen from the serialized iAPItems list plus free entries added at startup. It
 * creates one panel per item under the coin, points or items tab and keeps every panel in
 * iAPItemPanels, so updateItems can redraw them all. Coin packs are bought for real money through
 * the Soomla store, and the loading screen and inAppPurchaseRunning stay set until a purchase,
 * cancel or error event clears them. Points and items are paid with in-game currency directly
 * inside purchase. Store events are hooked only when initializeSoomla is called, and most handlers
 * end in updateItems.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Soomla.Store;
using UnityEngine.EventSystems;

public class Shop : MonoBehaviour {

	/// <summary>
	/// Prefab templates, cloned once per item by initHex and initItem.
	/// </summary>
	public GameObject dummyIAPItem;
	public GameObject dummyIAPHex;
	public GameObject dummyFreeHex;
	public GameObject dummyIAPPoints;
    public GameObject dummyIAPFacebook;

	public GameObject loadingScreen;

	/// <summary>
	/// The parent of each content panel holds a ScrollRect and is the object shown or hidden as a
	/// tab.
	/// </summary>
	public Transform hexContentPanel;
	public Transform pointsContentPanel;
	public Transform itemsContentPanel;

	public Text currentBalance;

	public Toggle hexToggle;
	public Toggle pointsToggle;
	public Toggle itemsToggle;

	public Sprite hundredHexSprite;
	public Sprite sixHundredHexSprite;
	public Sprite thousandHexSprite;
	public Sprite threeThousandHexSprite;
	public Sprite tenThousandHexSprite;
    public Sprite freeHexSprite;

    public Sprite hexCoinButtonSprite;
    public Sprite popularButtonSprite;
    public Sprite hotDealButtonSprite;
    public Sprite rateButtonSprite;
    public Sprite facebookButtonSprite;
    public Sprite videoButtonSprite;
    public Sprite itemButtonSprite;

	public List<IAPItem> iAPItems;
	/// <summary>
	/// When true, the store-initialized handler grants a starter stock of 5 jokers, 3 bombs and 100
	/// coins.
	/// </summary>
	[HideInInspector]
	public bool initializeSoomlaOnFinish;

	/// <summary>
	/// Every panel created by initHex and initItem; updateItems redraws them in creation order.
	/// </summary>
	List<AbstractIAPPanel> iAPItemPanels = new List<AbstractIAPPanel>();

	public static Shop Instance;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	public void Start () {
        // Extra entries are appended before initializeItems so they also get panels. The balance
        // is read here only if the store is already initialized; otherwise a later updateItems
        // call fills it.
        createAdditionalItems();
		initializeItems();

		if (SoomlaStore.Initialized)
		{
			currentBalance.text = StoreInventory.GetItemBalance("hexatized_currency").ToString();
		}

        loadingScreen.SetActive(false);
	}

    void createAdditionalItems()
    {
        // GetInt returns 0 for a missing key, so the rating offer appears until a nonzero
        // didRateGame is stored.
        if (PlayerPrefs.GetInt("didRateGame") == 0)
        {
            createRatingItem();
        }

        // The Facebook entry joins the list, but initHex returns before building a panel for it.
        createFacebookItem();
        createWatchVideoItem();
    }

    void createFacebookItem()
    {
        IAPItem iapItem = new IAPItem();
        iapItem.amount = 50;
        iapItem.icon = getCurrencySprite("Facebook");
        iapItem.type = IAPItem.IAPItemType.Facebook;
        iapItem.isPurchasedWithRealMoney = false;
        iapItem.buttonSprite = facebookButtonSprite;
        iAPItems.Add(iapItem);
    }

    void createWatchVideoItem()
    {
        IAPItem iapItem = new IAPItem();
        iapItem.amount = 20;
        iapItem.icon = getCurrencySprite("Video");
        iapItem.type = IAPItem.IAPItemType.Video;
        iapItem.isPurchasedWithRealMoney = false;
        iapItem.buttonSprite = videoButtonSprite;
        iAPItems.Add(iapItem);
    }

    void createRatingItem()
    {
        IAPItem iapItem = new IAPItem();
        iapItem.amount = 50;
        iapItem.icon = getCurrencySprite("Rating");
        iapItem.type = IAPItem.IAPItemType.Rating;
        iapItem.isPurchasedWithRealMoney = false;
        iapItem.setID("didRateGame");
        iapItem.buttonSprite = rateButtonSprite;
        iAPItems.Add(iapItem);
    }

	public void initializeScores()
	{
		// These keys match the ones IAPItem builds for Points entries, so they are the starting
		// counts the boost panels show. A color boost starting at 25 is priced 50 by calcPrize,
		// and a clear-step boost at 1000 is priced 250.
		PlayerPrefs.SetInt("ScoreTypeScore" + ScoreHandler.SCORETYPE.SAMECOLOR, 0);
		PlayerPrefs.SetInt("ScoreTypeScore" + ScoreHandler.SCORETYPE.UNCONNECTED, 0);

		PlayerPrefs.SetInt("ColorScore" + BubbleColor.blue, 25);
		PlayerPrefs.SetInt("ColorScore" + BubbleColor.orange, 25);
		PlayerPrefs.SetInt("ColorScore" + BubbleColor.white, 25);
		PlayerPrefs.SetInt("ColorScore" + BubbleColor.violet, 25);

		PlayerPrefs.SetInt("ScoreTypeScore" + ScoreHandler.SCORETYPE.CLEAR, 3000);
		PlayerPrefs.SetInt("ClearCountScore", 1000);

		PlayerPrefs.SetInt("MoreThan3Score", 0);
	}

	public void initializeSoomla()
	{
		// Handlers are attached before Initialize, so an initialized event raised during that call
		// is not missed.
		StoreEvents.OnMarketItemsRefreshFinished += onRefreshItems;
		StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
		StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        StoreEvents.OnItemPurchased += onItemPurchased;
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        StoreEvents.OnUnexpectedStoreError += onUnexpectedErrorInStore;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;

		// When the store is already initialized, this call triggers no starter grant and no
		// background billing start.
		if (!SoomlaStore.Initialized) {
			SoomlaStore.Initialize(new HexatizedStoreAssets());
		}
	}

    void onMarketPurchaseStarted(PurchasableVirtualItem obj)
    {
        UIHandler.Instance.setVisibleLoadingScreen(true);
        // Marks a real-money purchase as running until onMarketPurchase, onMarketPurchaseCancelled
        // or onUnexpectedErrorInStore clears it.
        inAppPurchaseRunning = true;

        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_HEX, "Bought", 0, string.Empty);
        EventHandler.incrementEvent("YOUR_EVENT_ID_HEX_PURCHASE_STARTED", 1);
    }


    void onUnexpectedErrorInStore(int errorCode)
    {
        UIHandler.Instance.setVisibleLoadingScreen(false);
        inAppPurchaseRunning = false;
    }

    void onMarketPurchaseCancelled(PurchasableVirtualItem obj)
    {
        UIHandler.Instance.setVisibleLoadingScreen(false);
        inAppPurchaseRunning = false;
    }

	void onSoomlaStoreInitialized()
	{
		// Starts the in-app billing service in the background once the store is ready, then
		// applies the optional starter grant and redraws every panel.
		SoomlaStore.StartIabServiceInBg();

		if (initializeSoomlaOnFinish)
		{
			StoreInventory.GiveItem("joker_spawn", 5);
			StoreInventory.GiveItem("bomb_item", 3);
			StoreInventory.GiveItem("hexatized_currency", 100);
		}

		updateItems();
	}

    void onItemPurchased(PurchasableVirtualItem item, string payload)
    {
        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Used", 1, "Clear All");
        updateItems();
    }

	void onCurrencyBalanceChanged()
	{
		updateItems();
	}

    void onCurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
    {
        updateItems();
    }

    void onMarketPurchase(PurchasableVirtualItem item, string arg2, Dictionary<string, string> arg3)
    {
        AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.HEXCOIN);
        
        // Ends the loading state opened by purchase or onMarketPurchaseStarted.
        UIHandler.Instance.setVisibleLoadingScreen(false);
        inAppPurchaseRunning = false;
        NotificationPopUp.Instance.showText("购买成功", 1.5f);

        AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_HEX, "Bought", 1, item.Name);
    }

	void createItemsFromCurrencyPacks()
	{
    }

	/// <summary>
	/// Applies to every entry of the given kind at once, then redraws so the free label appears or
	/// disappears immediately.
	/// </summary>
	public void setItemsFree(IAPItem.IAPItemType type, bool beFree)
	{
		foreach (IAPItem item in iAPItems)
		{
			if (item.type == type)
			{
				item.isFree = beFree;
			}
		}

		updateItems();
	}

	/// <summary>
	/// The three free-offer names and any unknown ID all fall back to the free coin sprite.
	/// </summary>
	Sprite getCurrencySprite(string id)
	{
		switch (id)
		{
			case "currency_1":
				return hundredHexSprite;
			case "currency_2":
				return sixHundredHexSprite;
			case "currency_3":
				return thousandHexSprite;
			case "currency_4":
				return threeThousandHexSprite;
			case "currency_5":
				return tenThousandHexSprite;
            case "Facebook":
                return freeHexSprite;
            case "Rating":
                return freeHexSprite;
            case "Video":
                return freeHexSprite;
            default:
                return freeHexSprite;
		}
	}

	public void initializeItems()
	{
		foreach (IAPItem item in iAPItems)
		{
			// Clamping comes first, so no panel ever shows a stored boost count above getMaxCount.
			item.validateCurrentCount();
            // Coin packs and the free offers go to the coin tab; every other kind goes through
            // initItem.
            if (item.type == IAPItem.IAPItemType.Hex || item.type == IAPItem.IAPItemType.Rating || item.type == IAPItem.IAPItemType.Video || item.type == IAPItem.IAPItemType.Facebook)
			{
				initHex(item);
			}
			else
			{
				initItem(item);
			}
		}

		// Point boosts stay free while fewer than five boost purchases have been recorded;
		// setItemsFree also redraws the panels just built.
		if (PlayerPrefs.GetInt("didGetFreeBoostAmount") < 5)
		{
			setItemsFree(IAPItem.IAPItemType.Points, true);
		}
	}

	void initHex(IAPItem item)
	{
        GameObject itemPanel;
		if (item.type == IAPItem.IAPItemType.Hex)
		{
			itemPanel = Instantiate(dummyIAPHex);
		}
		else if (item.type == IAPItem.IAPItemType.Rating || item.type == IAPItem.IAPItemType.Video)
		{
			itemPanel = Instantiate(dummyFreeHex);
		}
        else if (item.type == IAPItem.IAPItemType.Facebook)
        {
            // Facebook entries get no panel at all.
            return;
        }
        else
        {
            itemPanel = Instantiate(dummyFreeHex);
            item.buttonSprite = popularButtonSprite;
        }

        

		IAPHexPanel hexPanel = itemPanel.GetComponent<IAPHexPanel>();
		hexPanel.item = item;
		itemPanel.transform.SetParent(hexContentPanel);

        // The button sprite is chosen before setValues runs, so the panel shows it at once.
        if (item.buttonSprite == null)
        {
            // Rating and Video entries already carry a sprite; coin packs get one by store ID,
            // with currency_3 and currency_5 highlighted.
            if (item.getStoreAssetsID() == "currency_3")
            {
                item.buttonSprite = popularButtonSprite;
            }
            else if (item.getStoreAssetsID() == "currency_5")
            {
                item.buttonSprite = hotDealButtonSprite;
            }
            else
            {
                item.buttonSprite = hexCoinButtonSprite;
            }
        }
		hexPanel.setValues();
		iAPItemPanels.Add(hexPanel);

		// SetParent keeps world scale by default, so local scale is reset to one to undo any
		// scaling picked up from the canvas hierarchy.
		itemPanel.transform.localScale = Vector3.one;
	}

	void initItem(IAPItem item)
	{
		GameObject itemPanel;
		// Only the Item and Points kinds get panels here; any other kind is skipped.
		if (item.type == IAPItem.IAPItemType.Item)
		{
			itemPanel = Instantiate(dummyIAPItem);
		}
		else if (item.type == IAPItem.IAPItemType.Points)
		{
			itemPanel = Instantiate(dummyIAPPoints);
		}
		else
		{
			return;
		}
		IAPItemPanel panel = itemPanel.GetComponent<IAPItemPanel>();
		panel.item = item;
        if (item.buttonSprite == null)
        {
            item.buttonSprite = itemButtonSprite;
        }

		// setValues runs before the panel is parented; the parent and scale are set afterwards.
		panel.setValues();

		if (item.type == IAPItem.IAPItemType.Points)
		{
			itemPanel.transform.SetParent(pointsContentPanel);
		}
		else if (item.type == IAPItem.IAPItemType.Item)
		{
			itemPanel.transform.SetParent(itemsContentPanel);
		}
		else
		{
			Debug.LogError("No itemType selected");
		}
		
		iAPItemPanels.Add(panel);

		itemPanel.transform.localScale = Vector3.one;
	}

	public void updateItems()
	{
		// Each panel recomputes its price and counts, so this call refreshes the whole shop after
		// any purchase or store event.
		for (int i = 0; i < iAPItemPanels.Count; i++)
		{
			iAPItemPanels[i].setValues();
		}

		if (SoomlaStore.Initialized)
		{
			currentBalance.text = StoreInventory.GetItemBalance("hexatized_currency").ToString();
		}
	}

	public void purchase(IAPItem item)
	{
		// Coin packs go through the store's real-money flow, and the loading screen stays until a
		// market callback hides it.
		if (item.type == IAPItem.IAPItemType.Hex)
		{
			UIHandler.Instance.setVisibleLoadingScreen(true);
			inAppPurchaseRunning = true;
			StoreInventory.BuyItem(item.getStoreAssetsID());
		}
		else if (item.type == IAPItem.IAPItemType.Item)
		{
            // prize is the value left by the last setValues, and a negative prize never passes
            // unless the entry is free. Example: a balance of 120 and a prize of 100 gives the
            // item and takes 100 coins.
            if ((StoreInventory.GetItemBalance("hexatized_currency")
                    >= item.prize && item.prize >= 0) || item.isFree)
			{
				
				StoreInventory.GiveItem(item.getStoreAssetsID(), item.amount);
				
				if (item.isFree)
				{
					// Using a free item clears the free flag on every Item entry, not just this
					// one.
					setItemsFree(IAPItem.IAPItemType.Item, false);
				}
				else
				{
					StoreInventory.TakeItem("hexatized_currency", item.prize);
				}
                NotificationPopUp.Instance.showText("购买成功", 1.5f);
				AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.HEXCOIN);

                EventHandler.incrementEvent("YOUR_EVENT_ID_ITEM_BOUGHT", 1);

                if (GameManager.Instance.gameRunning)
                {
                    AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Bought", item.amount, "Ingame");
                }
                else
                {
                    AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_ITEM, "Bought", item.amount, "In Menu");
                }
            }
			else
			{
				showNotEnoughHexPopUp();
			}
		}
		else if (item.type == IAPItem.IAPItemType.Points)
		{
            if ((StoreInventory.GetItemBalance("hexatized_currency") >= item.prize && item.prize >= 0) || item.isFree)
			{
                
                // Adds the boost amount to the stored count under the entry's PlayerPrefs key.
                PlayerPrefs.SetInt(item.getStoreAssetsID(), PlayerPrefs.GetInt(item.getStoreAssetsID()) + item.amount);
				if (item.isFree)
				{
					item.isFree = false;
				}
				else
				{
					StoreInventory.TakeItem("hexatized_currency", item.prize);
				}

                // Paid and free boosts both count here; the purchase that takes the counter from 4
                // to 5 turns off the free offer for all boosts.
                PlayerPrefs.SetInt("didGetFreeBoostAmount", PlayerPrefs.GetInt("didGetFreeBoostAmount") + 1);
				if (PlayerPrefs.GetInt("didGetFreeBoostAmount") >= 5)
				{
					setItemsFree(IAPItem.IAPItemType.Points, false);
				}
                NotificationPopUp.Instance.showText("购买成功", 1.5f);
				AudioHandler.Instance.play(AudioHandler.SOUNDTYPE.HEXCOIN);
                
				EventHandler.incrementEvent("YOUR_EVENT_ID_POINTS_BOUGHT", 1);

                if (GameManager.Instance.gameRunning)
                {
                    AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_POINTS, "Bought", item.amount, "Ingame");
                }
                else
                {
                    AnalyticsHandler.Instance.logEvent(AnalyticsHandler.CATEGORY_POINTS, "Bought", item.amount, "In Menu");
                }
            }
			else
			{
				// At the cap the prize is -1, and a non-negative balance is never below it, so the
				// maximum popup is chosen. A plain shortage of coins shows the not-enough popup
				// instead.
				if (StoreInventory.GetItemBalance("hexatized_currency") < item.prize)
				{
					showNotEnoughHexPopUp();
				}
				else if (item.prize < 0)
				{
					showMaxPointsReachedPopUp();
				}
			}
		}

		// Runs for every kind, including coin packs whose store purchase is still pending.
		updateItems();
	}

	void showMaxPointsReachedPopUp()
	{
		PopUp maxPointsReachedPopUp = new PopUp();
		maxPointsReachedPopUp.description = "booster maximum reached!";

		maxPointsReachedPopUp.addButton("okay", null);

		maxPointsReachedPopUp.lineCount = 1;

		PopUpHandler.Instance.showPopUp(maxPointsReachedPopUp);
	}

	void showNotEnoughHexPopUp()
	{
		PopUp notEnoughPopUp = new PopUp();
		notEnoughPopUp.description = "哎呀，好像你\n不能买这个东西\n去获取更多的金币.";
		
		Button.ButtonClickedEvent buttonClickedEvent = new Button.ButtonClickedEvent();
		
		// The popup button jumps to the coin tab through changeTab.
		buttonClickedEvent.AddListener(() => changeTab("Hex"));
		
		notEnoughPopUp.addButton("获取金币", buttonClickedEvent);

		notEnoughPopUp.lineCount = 3;
		
		PopUpHandler.Instance.showPopUp(notEnoughPopUp);
	}

	void closeAllTabs()
	{
		// Scrolling is stopped before hiding, so a flick in progress does not carry on when the
		// tab is shown again.
		hexContentPanel.transform.parent.GetComponent<ScrollRect>().StopMovement();
		pointsContentPanel.transform.parent.GetComponent<ScrollRect>().StopMovement();
		itemsContentPanel.transform.parent.GetComponent<ScrollRect>().StopMovement();

		hexContentPanel.transform.parent.gameObject.SetActive(false);
		pointsContentPanel.transform.parent.gameObject.SetActive(false);
		itemsContentPanel.transform.parent.gameObject.SetActive(false);
	}

	public void changeTab(string tabName)
	{
		// Sends a synthetic pointer click to the toggle, so the tab changes as if the user had
		// tapped it; an unknown name does nothing.
		PointerEventData data = new PointerEventData(EventSystem.current);

		switch (tabName)
		{
			case "Hex":
				ExecuteEvents.Execute<IPointerClickHandler>(hexToggle.gameObject, data, ExecuteEvents.pointerClickHandler);
				break;
			case "Points":
				ExecuteEvents.Execute<IPointerClickHandler>(pointsToggle.gameObject, data, ExecuteEvents.pointerClickHandler);
				break;
			case "Items":
				ExecuteEvents.Execute<IPointerClickHandler>(itemsToggle.gameObject, data, ExecuteEvents.pointerClickHandler);
				break;
		}
	}

	public void onTabChanged(string tabName)
	{
		// Every tab is closed first, so an unknown name leaves none open.
		closeAllTabs();

		switch (tabName)
		{
			case "Hex":
				hexContentPanel.transform.parent.gameObject.SetActive(true);
				break;
			case "Points":
				pointsContentPanel.transform.parent.gameObject.SetActive(true);
				break;
			case "Items":
				itemsContentPanel.transform.parent.gameObject.SetActive(true);
				break;
		}
	}

	void onRefreshItems(List<Soomla.Store.MarketItem> items)
	{
		foreach(Soomla.Store.MarketItem item in items)
		{
			// A null price becomes empty, and two specific characters are swapped for ordinary
			// spaces before the text is stored.
			string priceAndCurrency = item.MarketPriceAndCurrency ?? string.Empty;

			priceAndCurrency = priceAndCurrency.Replace(((char)130).ToString(), " ");
			priceAndCurrency = priceAndCurrency.Replace(((char)160).ToString(), " ");

			// A missing price was made empty above, so it is shown as a space.
			if (priceAndCurrency == null || priceAndCurrency.Length == 0)
			{ 
				priceAndCurrency = " ";
			}

			// Matching uses getStoreAssetsID, so only entries whose ID equals the product ID are
			// updated. Each match is flagged as a real-money item, and its price is also saved
			// under Price_ plus the product ID.
			foreach (IAPItem iapItem in iAPItems)
			{
				if (iapItem.getStoreAssetsID() == item.ProductId)
				{
					iapItem.isPurchasedWithRealMoney = true;
					iapItem.realMoneyPrize = priceAndCurrency;
					PlayerPrefs.SetString("Price_" + item.ProductId, priceAndCurrency);
				}
			}
		}
		
		updateItems();
	}

	public void close()
	{
		// Returns to the in-game menu or the main menu, depending on UIHandler's inGame flag.
		if (UIHandler.Instance.inGame)
		{
			UIHandler.Instance.openInGameMenu();
		}
		else
		{
			UIHandler.Instance.openMainMenu();
		}
	}

    /// <summary>
    /// Set when a real-money purchase starts and cleared by the purchase, cancel and error
    /// handlers; isPurchasing exposes it.
    /// </summary>
    [HideInInspector]
    public bool inAppPurchaseRunning = false;
    public bool isPurchasing()
    {
        return inAppPurchaseRunning;
    }

    void OnApplicationPause(bool isApplicationPaused)
    {
        
    } 
}
