// Stand-in for the Soomla store plug-in (Soomla.Store): the catalogue types a game's store assets
// are built from (currencies, currency packs, goods, categories).
using System.Collections.Generic;

namespace Soomla.Store
{
	/// <summary>
	/// The catalogue handed to SoomlaStore.Initialize.
	/// </summary>
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name { get; private set; }
		public string ItemId { get; private set; }

		// The description is only text for a store screen; nothing here reads it.
		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			ItemId = itemId;
		}
	}

	/// <summary>
	/// An item with a price: paid on the market (real money) or with another item's balance.
	/// </summary>
	public abstract class PurchasableVirtualItem : VirtualItem
	{
		internal PurchaseType PurchaseType { get; private set; }

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}
	}

	/// <summary>
	/// A pack is not held: giving (or buying) one adds its amount of its currency.
	/// </summary>
	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		internal int CurrencyAmount { get; private set; }
		internal string CurrencyItemId { get; private set; }

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
			string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	/// <summary>
	/// A good that is used up: its balance counts how many are held.
	/// </summary>
	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	/// <summary>
	/// A good that is owned or not: its balance is never above 1.
	/// </summary>
	public class LifetimeVG : VirtualGood
	{
		public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	/// <summary>
	/// A named group of goods, for a store screen; the inventory does not use it.
	/// </summary>
	public class VirtualCategory
	{
		public VirtualCategory(string name, List<string> goodItemIds)
		{
		}
	}
}
