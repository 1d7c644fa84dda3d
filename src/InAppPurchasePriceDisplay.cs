/*
 * Each frame while the store client is connected, shows the currency symbol followed by the
 * Product id's actual price in displayText.
 */
using UnityEngine;

public class InAppPurchasePriceDisplay : MonoBehaviour
{
    public tk2dTextMesh displayText;
    public string Product = string.Empty;

    void Update()
    {
        if (UM_InAppPurchaseManager.Client.IsConnected)
            displayText.text = PreciseLocale.GetCurrencySymbol() + UM_InAppPurchaseManager.GetProductById(Product).ActualPrice;
    }
}
