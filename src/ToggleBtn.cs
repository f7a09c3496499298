/*
 * Shows exactly one of two purchase buttons, the currency one or the ads one, depending on the
 * flag, and passes the level number and price to the visible button's Setup.
 */
using UnityEngine;

public class ToggleBtn: MonoBehaviour
{
    public PurchaseBtn ForCurrency;
    public PurchaseBtn ForAds;
    
    public void Handle(bool buyForCurrency,int levelNumber,long price)
    {
        if (buyForCurrency)
        {
            ForCurrency.gameObject.SetActive(true);
            ForAds.gameObject.SetActive(false);
            ForCurrency.Setup(levelNumber,price);
        }
        else
        {
            ForCurrency.gameObject.SetActive(false);
            ForAds.gameObject.SetActive(true);
            ForAds.Setup(levelNumber,price);
        }
    }
}
