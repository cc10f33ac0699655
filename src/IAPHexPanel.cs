/*
 * Fills one shop row from its IAPItem and wires the buy button. Hex items start a store purchase
 * through Shop, while Facebook, Rating and Video items play a rewarded ad through ADHandler and
 * tint the row. Assign item before calling setValues.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class IAPHexPanel : AbstractIAPPanel {
    public Image icon;
    public Text addValueLabel;
    public Text priceLabel;
    public Button buyButton;
    public Image buyButtonImage;
    public Image backgroundImage;

    [HideInInspector]
    public IAPItem item;

	public override void setValues(){

        // Clearing listeners lets a reused panel call setValues again without one click firing
        // several actions.
        buyButton.onClick.RemoveAllListeners();

        buyButtonImage.sprite = item.buttonSprite;
        icon.sprite = item.icon;
        addValueLabel.text = item.amount.ToString();

        if(item.type == IAPItem.IAPItemType.Hex)
        {
            // The store's price string is shown as it is, and the background is reset to white
            // because the ad branches below tint it.
            priceLabel.text = item.realMoneyPrize;

            backgroundImage.color = Color.white;
            // The delegate reads the item field when clicked, not when wired, so reassigning item
            // later changes what gets bought.
            buyButton.onClick.AddListener(delegate
                {
                    Shop.Instance.purchase(item);
                });
            return;
        }
        
        if(item.type == IAPItem.IAPItemType.Facebook)
        {
            priceLabel.text = "观看广告";
            buyButton.onClick.AddListener(delegate
                {
                    // Facebook and Rating pass true as the third argument; Video passes false.
                    ADHandler.Instance.PlayV4VCAd("Coins", false, true);
                });
            backgroundImage.color = new Color(0, 0.5882353f, 0.5333333f); //009689
            priceLabel.color = new Color(0, 0.5882353f, 0.5333333f);
        }
        else if(item.type == IAPItem.IAPItemType.Rating)
        {
            priceLabel.text = "观看广告";
            buyButton.onClick.AddListener(delegate
                {
                	ADHandler.Instance.PlayV4VCAd("Coins", false, true);
                });
            backgroundImage.color = new Color(0.4078431f, 0.6235294f, 0.2196078f);
            priceLabel.color = new Color(0.4078431f, 0.6235294f, 0.2196078f);
        }
        else if(item.type == IAPItem.IAPItemType.Video)
        {
            priceLabel.text = "观看广告";
            buyButton.onClick.AddListener(delegate
                {
                    ADHandler.Instance.PlayV4VCAd("Coins", false, false);
                });
            
            backgroundImage.color = new Color(0, 0.5882353f, 0.5333333f); //009689
            priceLabel.color = new Color(0, 0.5882353f, 0.5333333f);
        }
	}

	private void disableButton()
	{
		backgroundImage.gameObject.SetActive(false);
	}
}
