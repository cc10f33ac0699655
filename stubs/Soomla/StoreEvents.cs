// Stand-in for the Soomla store plug-in (Soomla.Store): the store's events. Raised by the local
// inventory and the billing stand-in; raising with no subscriber does nothing.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;
		public static event Action OnSoomlaStoreInitialized;
		/// <summary>(currency, new balance, amount added; negative for a take)</summary>
		public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
		/// <summary>(good, new balance, amount added; negative for a take)</summary>
		public static event Action<VirtualGood, int, int> OnGoodBalanceChanged;
		/// <summary>(item, payload)</summary>
		public static event Action<PurchasableVirtualItem, string> OnItemPurchased;
		/// <summary>(item, payload, extra info)</summary>
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<int> OnUnexpectedStoreError;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;

		internal static void RaiseMarketItemsRefreshFinished(List<MarketItem> items)
		{
			Action<List<MarketItem>> handler = OnMarketItemsRefreshFinished;
			if (handler != null)
				handler(items);
		}

		internal static void RaiseSoomlaStoreInitialized()
		{
			Action handler = OnSoomlaStoreInitialized;
			if (handler != null)
				handler();
		}

		internal static void RaiseCurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
		{
			Action<VirtualCurrency, int, int> handler = OnCurrencyBalanceChanged;
			if (handler != null)
				handler(currency, balance, amountAdded);
		}

		internal static void RaiseGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
		{
			Action<VirtualGood, int, int> handler = OnGoodBalanceChanged;
			if (handler != null)
				handler(good, balance, amountAdded);
		}

		internal static void RaiseItemPurchased(PurchasableVirtualItem item, string payload)
		{
			Action<PurchasableVirtualItem, string> handler = OnItemPurchased;
			if (handler != null)
				handler(item, payload);
		}

		internal static void RaiseMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
		{
			Action<PurchasableVirtualItem, string, Dictionary<string, string>> handler = OnMarketPurchase;
			if (handler != null)
				handler(item, payload, extra);
		}

		internal static void RaiseUnexpectedStoreError(int errorCode)
		{
			Action<int> handler = OnUnexpectedStoreError;
			if (handler != null)
				handler(errorCode);
		}

		internal static void RaiseMarketPurchaseCancelled(PurchasableVirtualItem item)
		{
			Action<PurchasableVirtualItem> handler = OnMarketPurchaseCancelled;
			if (handler != null)
				handler(item);
		}

		internal static void RaiseMarketPurchaseStarted(PurchasableVirtualItem item)
		{
			Action<PurchasableVirtualItem> handler = OnMarketPurchaseStarted;
			if (handler != null)
				handler(item);
		}

		internal static void ClearSubscriptions()
		{
			OnMarketItemsRefreshFinished = null;
			OnSoomlaStoreInitialized = null;
			OnCurrencyBalanceChanged = null;
			OnGoodBalanceChanged = null;
			OnItemPurchased = null;
			OnMarketPurchase = null;
			OnUnexpectedStoreError = null;
			OnMarketPurchaseCancelled = null;
			OnMarketPurchaseStarted = null;
		}
	}
}
