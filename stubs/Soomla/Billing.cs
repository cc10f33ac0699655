// Stand-in for the Soomla store plug-in (Soomla.Store): the market billing service. It charges
// nobody: it answers every purchase as unpaid (cancelled) unless a test sets AnswersPaid.
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class Billing
	{
		/// <summary>
		/// Test switch: when true the billing answers purchases as paid. Default false; cleared by
		/// SoomlaStore.ResetStandIn.
		/// </summary>
		public static bool AnswersPaid;

		internal static void Purchase(PurchasableVirtualItem item)
		{
			StoreEvents.RaiseMarketPurchaseStarted(item);

			if (!AnswersPaid)
			{
				UnityEngine.Debug.Log("Billing stand-in: purchase of " + item.ItemId + " answered unpaid");
				StoreEvents.RaiseMarketPurchaseCancelled(item);
				return;
			}

			StoreInventory.GiveBought(item);
			StoreEvents.RaiseMarketPurchase(item, "", new Dictionary<string, string>());
			StoreEvents.RaiseItemPurchased(item, "");
		}
	}
}
