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
	/// Paid with another item's balance; the game gives and takes such items itself.
	/// </summary>
	public class PurchaseWithVirtualItem : PurchaseType
	{
		public PurchaseWithVirtualItem(string targetItemId, int amount)
		{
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
