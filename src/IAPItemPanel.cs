/*
 * Binds one IAPItem to its shop row. setValues reprices the item, fills the icon, description,
 * price and counts, and then picks one of three states: a normal price, the free label, or a
 * disabled maximum-boost state. The item field must be assigned before setValues runs, and the
 * shop calls setValues again after every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPItemPanel : AbstractIAPPanel
{

    public Image icon;
    public Image hexCoinImage;

    public Text currentCountLabel;
    public Text maxCountLabel;
    public Text descriptionLabel;

    public Text addValueLabel;

    public Text priceLabel;
    public Text freeLabel;
    public Button buyButton;
    public Image buyButtonImage;
    [HideInInspector]
    public IAPItem item;

    public override void setValues()
    {
        icon.sprite = item.icon;
        descriptionLabel.text = item.description;

        item.calcPrize();
        priceLabel.text = item.prize.ToString();
        hexCoinImage.enabled = true;
        priceLabel.enabled = true;
        freeLabel.enabled = false;

        buyButtonImage.sprite = item.buttonSprite;

        if (item.type == IAPItem.IAPItemType.Points)
        {
            // A boost at its cap gets a disabled button and no price; below the cap, a free flag
            // swaps the coin price for the free label.
            if (item.purchaseAble())
            {
                buyButton.interactable = true;
                addValueLabel.text = "+ " + item.amount.ToString() + " 个";
                addValueLabel.alignment = TextAnchor.UpperCenter;

                if (item.isFree)
                {
                    priceLabel.enabled = false;
                    hexCoinImage.enabled = false;
                    freeLabel.enabled = true;
                }
            }
            else
            {
                addValueLabel.text = "maximum\nboost";
                addValueLabel.alignment = TextAnchor.MiddleCenter;
                buyButton.interactable = false;
                priceLabel.enabled = false;
                hexCoinImage.enabled = false;
            }
            maxCountLabel.text = "/" + item.getMaxCount();
        }
        else
        {
            buyButton.interactable = true;
            addValueLabel.text = "+ " + item.amount.ToString() + " 物品";

            if (item.isFree)
            {
                priceLabel.enabled = false;
                hexCoinImage.enabled = false;
                freeLabel.enabled = true;
            }
        }



        currentCountLabel.text = item.getCurrentCount().ToString();

        // setValues runs on every shop refresh, so old listeners are cleared first; otherwise each
        // refresh would add another handler and one click would buy several times.
        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(() =>
        {
            Shop.Instance.purchase(item);
        });
    }


    void purchaseItem()
    {
        Shop.Instance.purchase(item);
    }
}
