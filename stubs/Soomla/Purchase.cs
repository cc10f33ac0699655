// Stand-in for the Soomla store plug-in (Soomla.Store): how an item is paid for, and the market
// product a real-money item is sold as.
namespace Soomla.Store
{
	public abstract class PurchaseType
	{
	}

	/// <summary>
	/// Paid with real money through the billing stand-in (see Billing).
	/// </summary>
	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem { get; private set; }

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}
	}

	/// <summary>
	/// Paid by taking amount from the balance of the item targetItemId (a currency or a good).
	/// </summary>
	public class PurchaseWithVirtualItem : PurchaseType
	{
		internal string TargetItemId { get; private set; }
		internal int Amount { get; private set; }

		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
			TargetItemId = targetItemId;
			Amount = amount;
		}
	}

	/// <summary>
	/// A market product. MarketPriceAndCurrency is the text the market answers with; it is filled
	/// on the items that SoomlaStore.StartIabServiceInBg reports.
	/// </summary>
	public class MarketItem
	{
		public string ProductId { get; private set; }
		public string MarketPriceAndCurrency { get; internal set; }
		internal double Price { get; private set; }

		internal MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}
}
