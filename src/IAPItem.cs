/*
 * Serializable description of one shop entry whose kind decides where its stock lives. Coin packs
 * and consumable items are balances in the Soomla store inventory under a store ID, while point
 * boosts are plain integers in PlayerPrefs under keys built from the boost kind. calcPrize
 * reprices a boost from its stored count, and getMaxCount, validateCurrentCount and purchaseAble
 * cap that same count. Facebook, Rating and Video entries get an empty store ID and report a count
 * of zero.
 */
using UnityEngine;

[System.Serializable]
public class IAPItem  {

	public enum IAPItemType
	{
		Hex, Points, Item, Facebook, Rating, Video
	}
	public enum PointsType
	{
		Orange, White, Violet, Blue, SameColor, MoreThan3Connected, Unconnected, ClearBase, ClearAdditionStep
	}

	public enum ItemType
	{
		JokerBurst, ClearAll
	}

	public Sprite icon;
	public Sprite buttonSprite;

	public string description;
	public IAPItemType type;
	public PointsType pointsType;
	public ItemType itemType;
	public int amount;

	public bool isPurchasedWithRealMoney;

	/// <summary>
	/// Set at runtime by the shop to offer the entry without charging currency.
	/// </summary>
	[HideInInspector]
	public bool isFree;

	public int prize;
	[HideInInspector]
	public string realMoneyPrize;
	
	[HideInInspector]
	string id = string.Empty;


	/// <summary>
	/// Only the Hex kind uses the ID passed to setID; Points and Item derive theirs from the
	/// sub-enum, and every other kind gets an empty string.
	/// </summary>
	public string getStoreAssetsID()
	{
		switch (type)
		{
			case IAPItemType.Hex:
				return id;
			case IAPItemType.Points:
				return getPointsTypeID();
			case IAPItemType.Item:
				return getItemID();
		}

		return string.Empty;
	}

	string getPointsTypeID()
	{
		switch (pointsType)
		{
			case PointsType.Blue:
				return "ColorScore" + BubbleColor.blue;
			case PointsType.White:
				return "ColorScore" + BubbleColor.white;
			case PointsType.Violet:
				return "ColorScore" + BubbleColor.violet;
			case PointsType.Orange:
				return "ColorScore" + BubbleColor.orange;
			case PointsType.MoreThan3Connected:
				return "MoreThan3Score";
			case PointsType.SameColor:
				return "ScoreTypeScore" + ScoreHandler.SCORETYPE.SAMECOLOR;
			case PointsType.Unconnected:
				return "ScoreTypeScore" + ScoreHandler.SCORETYPE.UNCONNECTED;
			case PointsType.ClearBase:
				return "ScoreTypeScore" + ScoreHandler.SCORETYPE.CLEAR;
			case PointsType.ClearAdditionStep:
				return "ClearCountScore";
		}

		return string.Empty;
	}

	string getItemID()
	{
		switch (itemType)
		{
			case ItemType.JokerBurst:
				return "joker_spawn";
			case ItemType.ClearAll:
				return "bomb_item";
		}

		return string.Empty;
	}

	public void setID(string _id)
	{
		id = _id;
	}

	public int getCurrentCount()
	{
		if (type == IAPItemType.Hex || type == IAPItemType.Item)
		{
			return Soomla.Store.StoreInventory.GetItemBalance(getStoreAssetsID());
		}
		else if (type == IAPItemType.Points)
		{
			return PlayerPrefs.GetInt(getStoreAssetsID());
		}
		
		return 0;
	}

	/// <summary>
	/// Only Points entries are repriced; other kinds keep the inspector prize. Example: a color
	/// boost stored at 55 falls in the 51 to 60 band and costs 75, and a clear-step boost at 2000
	/// costs 400. At or above the cap the price becomes -1, which the shop reads as maximum
	/// reached.
	/// </summary>
	public void calcPrize()
	{
		if (type == IAPItemType.Points)
		{
			int currentAmount = PlayerPrefs.GetInt(getStoreAssetsID());

			if (pointsType == PointsType.ClearAdditionStep)
			{
				if (currentAmount <= 1500)
				{
					prize = 250;
				}
				else if (currentAmount < 2500)
				{
					prize = 400;
				}
				else
				{
					//-1 because then it makes no sense to also give the amount --> '-1' makes sense for later tests
					prize = -1;
				}
			}
			else
			{
				if (currentAmount <= 40)
				{
					prize = 50;
				}
				else if (currentAmount <= 50)
				{
					prize = 60;
				}
				else if (currentAmount <= 60)
				{
					prize = 75;
				}
				else if (currentAmount <= 70)
				{
					prize = 90;
				}
				else if (currentAmount <= 80)
				{
					prize = 110;
				}
				else if (currentAmount <= 90)
				{
					prize = 130;
				}
				else if (currentAmount < 100)
				{
					prize = 150;
				}
				else
				{
					prize = -1;
				}
			}
		}
	}

	public int getMaxCount()
	{
		if (type == IAPItemType.Points)
		{
			if (pointsType == PointsType.ClearAdditionStep)
				return 2500;
			else
				return 100;
		}

		return 0;
	}

	public void validateCurrentCount()
	{
		if (type != IAPItemType.Points)
			return;

		if (getCurrentCount() > getMaxCount())
		{
			PlayerPrefs.SetInt(getStoreAssetsID(), getMaxCount());
		}
	}

	/// <summary>
	/// For kinds other than Points the max is 0, so this is false unless the stored count is
	/// negative.
	/// </summary>
	public bool purchaseAble()
	{
		return getCurrentCount() < getMaxCount();
	}
}
