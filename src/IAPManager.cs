/*
 * Wraps UM_InAppPurchaseManager.Client as a singleton whose constructor subscribes to the connect,
 * purchase and restore callbacks, so the first use of Instance wires them up. After a successful
 * connection or restore it reconciles purchases: it grants double coins if they were bought and
 * are not yet active, and consumes any owned BoomBank or OneThousandCoins products. A failed
 * connection retries after 60 seconds. Successful purchases are reported to analytics, and
 * consumable products are consumed.
 */
using System;
using UnityEngine;


public class IAPManager
{
    #region Constants

    public const string k_boomBank = "BoomBank";
    public const string k_doubleCoins = "DoubleCoins";
    public const string k_oneThousandCoins = "OneThousandCoins";

    #endregion


    /// <summary>
    /// Created when the class is first used, which also runs the constructor's callback
    /// subscriptions once.
    /// </summary>
    public static readonly IAPManager Instance = new IAPManager();


    private IAPManager()
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnServiceConnected;
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinished;
        UM_InAppPurchaseManager.Client.OnRestoreFinished += OnRestoreFinished;
    }


    public bool IsConnected
    {
        get { return UM_InAppPurchaseManager.Client.IsConnected; }
    }


    /// <summary>
    /// Does nothing when already connected, so repeated calls do not reconnect.
    /// </summary>
    public void Connect()
    {
        if (IsConnected)
        {
            return;
        }

        UM_InAppPurchaseManager.Client.Connect();
    }

    /// <summary>
    /// Does nothing until connected. CheckDoubleCoins runs first so that DoubleCoins reflects the
    /// stored state before the store is asked about the product.
    /// </summary>
    public void CheckPurchases()
    {
        if (!IsConnected)
        {
            return;
        }

        UserDetails.Instance.CheckDoubleCoins();

        if (!UserDetails.DoubleCoins)
        {
            if (UM_InAppPurchaseManager.Client.IsProductPurchased(k_doubleCoins))
            {
                UserDetails.Instance.GiveDoubleCoins();
            }
        }

        if (UM_InAppPurchaseManager.Client.IsProductPurchased(k_boomBank))
        {
            UM_InAppPurchaseManager.Client.Consume(k_boomBank);
        }

        if (UM_InAppPurchaseManager.Client.IsProductPurchased(k_oneThousandCoins))
        {
            UM_InAppPurchaseManager.Client.Consume(k_oneThousandCoins);
        }
    }

    public void RestorePurchases()
    {
        if (!IsConnected)
        {
            return;
        }

        UM_InAppPurchaseManager.Client.RestorePurchases();
    }


    #region Callbacks

    private void OnServiceConnected(UM_BillingConnectionResult result)
    {
        if (result.isSuccess)
        {
            Debug.LogFormat(
                "IAPManager: succesfully connected to billing service. message = '{0}'",
                result.message);

            CheckPurchases();
        }
        else
        {
            Debug.LogErrorFormat(
                "IAPManager: failed to connect to billing service. message = '{0}'",
                result.message);

            // Each failure schedules another Connect, so retries repeat every 60 seconds until a
            // connection succeeds.
            Timer.In(60, Connect);
        }
    }

    private void OnPurchaseFinished(UM_PurchaseResult result)
    {
        if (result.isSuccess)
        {
            Debug.LogFormat(
                "IAPManager: succesful purchase of product '{0}', TransactionId = '{1}'",
                result.product.id, result.TransactionId);

            AnalyticsHelper.Instance.Transaction
            (
                result.product.id,
                Convert.ToDecimal(result.product.ActualPriceValue),
                result.product.CurrencyCode
            );

            // Only consumable products are consumed here; double coins is granted from the
            // purchase check in CheckPurchases instead.
            if (result.product.IsConsumable)
            {
                UM_InAppPurchaseManager.Client.Consume(result.product);
            }
        }
        else
        {
            Debug.LogErrorFormat(
                "IAPManager: failed to purchase product '{0}', ResponceCode = '{1}'",
                result.product.id, result.ResponceCode);
        }
    }

    private void OnRestoreFinished(UM_BaseResult result)
    {
        if (result.IsSucceeded)
        {
            Debug.Log("IAPManager: succesful restore of purchases.");
            CheckPurchases();
        }
        else
        {
            Debug.LogError("IAPManager: failed to restore purchases.");
        }
    }

    #endregion
}
