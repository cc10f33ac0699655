// Stand-in for the Soomla store plug-in (Soomla.Store): a local inventory kept in PlayerPrefs; the
// billing stand-in answers unpaid. SoomlaStore registers the catalogue and starts the billing.
using System.Collections.Generic;
using System.Globalization;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		// Registered currencies, goods and currency packs, by item id, in registration order.
		static readonly List<VirtualItem> items = new List<VirtualItem>();

		public static bool Initialized { get; private set; }

		/// <summary>
		/// Registers the assets' currencies, goods and currency packs, then raises
		/// StoreEvents.OnSoomlaStoreInitialized.
		/// </summary>
		public static void Initialize(IStoreAssets storeAssets)
		{
			if (Initialized)
			{
				UnityEngine.Debug.LogError("SoomlaStore.Initialize: the store is already initialized");
				return;
			}
			if (storeAssets == null)
			{
				UnityEngine.Debug.LogError("SoomlaStore.Initialize: no store assets given");
				return;
			}

			register(storeAssets.GetCurrencies());
			register(storeAssets.GetGoods());
			register(storeAssets.GetCurrencyPacks());

			Initialized = true;
			StoreEvents.RaiseSoomlaStoreInitialized();
		}

		/// <summary>
		/// Starts the billing stand-in, which answers at once with the registered market products
		/// and their catalogue prices.
		/// </summary>
		public static void StartIabServiceInBg()
		{
			if (!Initialized)
			{
				UnityEngine.Debug.LogError("SoomlaStore.StartIabServiceInBg: the store is not initialized");
				return;
			}

			List<MarketItem> marketItems = new List<MarketItem>();
			foreach (VirtualItem item in items)
			{
				PurchasableVirtualItem purchasable = item as PurchasableVirtualItem;
				if (purchasable == null)
					continue;
				PurchaseWithMarket market = purchasable.PurchaseType as PurchaseWithMarket;
				if (market == null)
					continue;

				MarketItem answered = new MarketItem(market.MarketItem.ProductId, market.MarketItem.Price);
				answered.MarketPriceAndCurrency = answered.Price.ToString("0.00", CultureInfo.InvariantCulture);
				marketItems.Add(answered);
			}
			StoreEvents.RaiseMarketItemsRefreshFinished(marketItems);
		}

		/// <summary>
		/// For the host, when a fresh launch is simulated: drops every event subscription, the
		/// registered assets, Initialized and the billing switch. Balances stay in PlayerPrefs.
		/// </summary>
		public static void ResetStandIn()
		{
			StoreEvents.ClearSubscriptions();
			items.Clear();
			Initialized = false;
			Billing.AnswersPaid = false;
		}

		/// <summary>
		/// The registered item with this id, or null.
		/// </summary>
		internal static VirtualItem FindItem(string itemId)
		{
			foreach (VirtualItem item in items)
			{
				if (item.ItemId == itemId)
					return item;
			}
			return null;
		}

		static void register(VirtualItem[] assets)
		{
			if (assets == null)
				return;
			foreach (VirtualItem item in assets)
			{
				if (item == null || string.IsNullOrEmpty(item.ItemId))
				{
					UnityEngine.Debug.LogError("SoomlaStore.Initialize: an asset without an item id was skipped");
					continue;
				}
				if (FindItem(item.ItemId) != null)
				{
					UnityEngine.Debug.LogError("SoomlaStore.Initialize: item id " + item.ItemId + " is used twice; the second was skipped");
					continue;
				}
				items.Add(item);
			}
		}
	}
}
