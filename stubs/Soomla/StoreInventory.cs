// Stand-in for the Soomla store plug-in (Soomla.Store): the inventory. Balances of the registered
// currencies and goods are kept in UnityEngine.PlayerPrefs, so they survive a relaunch.
namespace Soomla.Store
{
	public static class StoreInventory
	{
		const string BalanceKeyPrefix = "soomla_balance_";

		/// <summary>
		/// The balance of a registered currency or good; 0 (and an error log) for anything else.
		/// </summary>
		public static int GetItemBalance(string itemId)
		{
			VirtualItem item = findOrLog(itemId, "GetItemBalance");
			if (item == null)
				return 0;
			if (!hasBalance(item))
			{
				UnityEngine.Debug.LogError("StoreInventory.GetItemBalance: " + itemId + " is a currency pack, which has no balance");
				return 0;
			}
			return readBalance(item);
		}

		/// <summary>
		/// Adds amount to the balance; giving a currency pack adds its currency.
		/// </summary>
		public static void GiveItem(string itemId, int amount)
		{
			VirtualItem item = findOrLog(itemId, "GiveItem");
			if (item != null)
				changeBalance(item, amount);
		}

		/// <summary>
		/// Takes amount from the balance, never below 0; taking a currency pack takes its currency.
		/// </summary>
		public static void TakeItem(string itemId, int amount)
		{
			VirtualItem item = findOrLog(itemId, "TakeItem");
			if (item != null)
				changeBalance(item, -(long)amount);
		}

		/// <summary>
		/// Real-money items go to the billing stand-in.
		/// </summary>
		public static void BuyItem(string itemId)
		{
			VirtualItem found = findOrLog(itemId, "BuyItem");
			if (found == null)
				return;
			PurchasableVirtualItem item = found as PurchasableVirtualItem;
			if (item == null)
			{
				UnityEngine.Debug.LogError("StoreInventory.BuyItem: " + itemId + " cannot be bought");
				return;
			}

			if (item.PurchaseType is PurchaseWithMarket)
				Billing.Purchase(item);
			else
				UnityEngine.Debug.LogError("StoreInventory.BuyItem: " + itemId + " is not sold on the market; the game gives and takes such items itself");
		}

		/// <summary>
		/// Gives what one purchase of item brings: one good, or a pack's currency amount.
		/// </summary>
		internal static void GiveBought(PurchasableVirtualItem item)
		{
			changeBalance(item, 1);
		}

		static VirtualItem findOrLog(string itemId, string caller)
		{
			VirtualItem item = SoomlaStore.FindItem(itemId);
			if (item == null)
			{
				if (SoomlaStore.Initialized)
					UnityEngine.Debug.LogError("StoreInventory." + caller + ": unknown item id " + itemId);
				else
					UnityEngine.Debug.LogError("StoreInventory." + caller + ": unknown item id " + itemId + " (the store is not initialized)");
			}
			return item;
		}

		static bool hasBalance(VirtualItem item)
		{
			return item is VirtualCurrency || item is VirtualGood;
		}

		static int readBalance(VirtualItem item)
		{
			return UnityEngine.PlayerPrefs.GetInt(BalanceKeyPrefix + item.ItemId, 0);
		}

		/// <summary>
		/// Changes the balance by change (clamped to 0..int.MaxValue, and to 1 for a lifetime
		/// good), stores it and raises the balance event with the new balance and the amount that
		/// was really added (negative for a take).
		/// </summary>
		static void changeBalance(VirtualItem item, long change)
		{
			VirtualCurrencyPack pack = item as VirtualCurrencyPack;
			if (pack != null)
			{
				VirtualItem currency = SoomlaStore.FindItem(pack.CurrencyItemId);
				if (!(currency is VirtualCurrency))
				{
					UnityEngine.Debug.LogError("StoreInventory: pack " + pack.ItemId + " names the unknown currency " + pack.CurrencyItemId);
					return;
				}
				changeBalance(currency, change * pack.CurrencyAmount);
				return;
			}

			int oldBalance = readBalance(item);
			long newBalance = oldBalance + change;
			long max = item is LifetimeVG ? 1 : int.MaxValue;
			if (newBalance < 0)
				newBalance = 0;
			if (newBalance > max)
				newBalance = max;

			int balance = (int)newBalance;
			int added = balance - oldBalance;
			UnityEngine.PlayerPrefs.SetInt(BalanceKeyPrefix + item.ItemId, balance);

			if (item is VirtualCurrency)
				StoreEvents.RaiseCurrencyBalanceChanged((VirtualCurrency)item, balance, added);
			else
				StoreEvents.RaiseGoodBalanceChanged((VirtualGood)item, balance, added);
		}
	}
}
