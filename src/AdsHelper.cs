/*
 * Connects the game to two ad SDKs: IronSource for rewarded videos and an offerwall, and Tapjoy
 * for an offerwall placement whose virtual-currency balance is turned into in-game currency. Awake
 * subscribes every SDK callback, initializes IronSource and then starts the Tapjoy connection,
 * whose success handler fetches the balance and requests the placement's content. While any ad is
 * open, IsAdShown is true and Time.timeScale is 0, and both are restored when it closes. Each
 * Tapjoy balance response is compared with the last balance kept in PlayerPrefs, so only increases
 * are credited. Callers use the static Show/IsAvailable methods and hear results through the two
 * static events.
 */
using UnityEngine;
using System;
using TapjoyUnity;
using System.Collections.Generic;

public class AdsHelper : MonoSingleton<AdsHelper>
{
    public enum ePlacement
    {
        Default,
        DoubleCoins,
        GameOver,
        Startup
    }

    /// <summary>
    /// Both events start with an empty handler, so invoking them with no subscribers does not
    /// throw.
    /// </summary>
    public static event Action<bool, int> OnOfferwallComplete = (success, credits) => { };
    public static event Action<bool> OnRewardVideoComplete = (success) => { };

    /// <summary>
    /// Set true by the open/show handlers of both SDKs and false by their close/dismiss handlers.
    /// </summary>
    public static bool IsAdShown { get; private set; }

    /// <summary>
    /// PlayerPrefs key for the last Tapjoy balance seen; it is the baseline that new balances are
    /// diffed against.
    /// </summary>
    private const string tapjoyBalanceKey = "TapjoyBalance";
    private const string tapjoyPlacementName = "OfferWall";

    /// <summary>
    /// Stays null until Tapjoy connects; ShowOfferwall and IsOfferwallAvailable both check for null
    /// before using it.
    /// </summary>
    private static TJPlacement tapjoyPlacement = null;
    private static Timer.Callback fu;

    /// <summary>
    /// Any value without its own case, Default included, maps to the default rewarded-video
    /// placement name.
    /// </summary>
    private static string GetPlacementName(ePlacement placement)
    {
        switch (placement)
        {
            case ePlacement.DoubleCoins: return "Double_Coins";
            case ePlacement.GameOver: return "Game_Over";
            case ePlacement.Startup: return "Startup";

            default: return "DefaultRewardedVideo";
        }
    }

    /// <summary>
    /// Refreshes the Tapjoy balance on entering the main menu or active play; the answer arrives
    /// later in TapjoyOnGetCurrencyBalance.
    /// </summary>
    private void OnMenuStateChanged(MenuManager.MenuStateEnum state)
    {
        if (Tapjoy.IsConnected)
        {
            if (state == MenuManager.MenuStateEnum.Menu_Main || state == MenuManager.MenuStateEnum.InGame_Active)
            {
                Tapjoy.GetCurrencyBalance();
            }
        }
    }

    private void Awake()
    {
        IsAdShown = false;

        MenuManager.OnMenuStateChanged += this.OnMenuStateChanged;

        IronSourceEvents.onOfferwallClosedEvent += this.OfferwallClosedEvent;
        IronSourceEvents.onOfferwallOpenedEvent += this.OfferwallOpenedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent += this.OfferwallShowFailedEvent;
        IronSourceEvents.onOfferwallAdCreditedEvent += this.OfferwallAdCreditedEvent;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += this.GetOfferwallCreditsFailedEvent;

        IronSourceEvents.onRewardedVideoAdOpenedEvent += this.RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += this.RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += this.RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += this.RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += this.RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += this.RewardedVideoAdShowFailedEvent;
        
        // Client-side callbacks are what deliver OfferwallAdCreditedEvent below.
        IronSourceConfig.Instance.setClientSideCallbacks(true);

        IronSource.Agent.init("YOUR_IRONSOURCE_APP_KEY", IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.OFFERWALL);
        IronSource.Agent.shouldTrackNetworkState(true);

        Tapjoy.OnConnectSuccess += this.TapyjoyOnConnectSuccess;

        TJPlacement.OnContentShow += this.TapjoyOnContentShow;
        TJPlacement.OnContentDismiss += this.TapjoyOnContentDismiss;

        Tapjoy.OnGetCurrencyBalanceResponse += this.TapjoyOnGetCurrencyBalance;
        Tapjoy.OnEarnedCurrency += this.TapjoyOnEarnedCurrency;

        // Connecting comes after all handlers are subscribed, so a quick OnConnectSuccess is not
        // missed.
        TapjoyTryConnect();
    }

    private void OfferwallOpenedEvent()
    {
        IsAdShown = true;
        // Zero time scale freezes scaled-time gameplay while the ad covers the screen.
        Time.timeScale = 0f;
    }
    private void OfferwallClosedEvent()
    {
        IsAdShown = false;
        Time.timeScale = 1f;
    }
    private void OfferwallShowFailedEvent(IronSourceError error)
    {
        OnOfferwallComplete(false, 0);
    }
    /// <summary>
    /// A missing or unparsable "credits" value leaves amount at 0 but still reports success; the
    /// cast expects the value to be a string.
    /// </summary>
    private void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        int amount = 0;
        if (dict.ContainsKey("credits"))
            int.TryParse((string)dict["credits"], out amount);

        OnOfferwallComplete(true, amount);
    }
    private void GetOfferwallCreditsFailedEvent(IronSourceError error)
    {
    }

    private void RewardedVideoAdOpenedEvent()
    {
        IsAdShown = true;
        Time.timeScale = 0f;
    }
    private void RewardedVideoAdClosedEvent()
    {
        IsAdShown = false;
        Time.timeScale = 1f;
    }
    private void RewardedVideoAdStartedEvent()
    {
    }
    private void RewardedVideoAdEndedEvent()
    {
    }
    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        OnRewardVideoComplete(false);
    }
    /// <summary>
    /// Only this event reports true; a show failure reports false, and closing alone reports
    /// nothing.
    /// </summary>
    private void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        OnRewardVideoComplete(true);
    }

    /// <summary>
    /// Static so both instance handlers and static methods can call it; it does nothing while
    /// already connected.
    /// </summary>
    private static void TapjoyTryConnect()
    {
        if (Tapjoy.IsConnected)
        {
            return;
        }


        Tapjoy.Connect("YOUR_TAPJOY_SDK_KEY");
    }
    /// <summary>
    /// Each successful connect creates a fresh placement, replacing any earlier one, and starts
    /// loading its content.
    /// </summary>
    private void TapyjoyOnConnectSuccess()
    {
        Tapjoy.GetCurrencyBalance();

        tapjoyPlacement = TJPlacement.CreatePlacement(tapjoyPlacementName);
        tapjoyPlacement.RequestContent();
    }
    private void TapjoyOnContentShow(TJPlacement placement)
    {
        IsAdShown = true;
        Time.timeScale = 0f;
    }
    /// <summary>
    /// The balance is queried twice, now and again 4 seconds later; if the placement has no content
    /// ready, a new request is made so a later IsOfferwallAvailable can return true.
    /// </summary>
    private void TapjoyOnContentDismiss(TJPlacement placement)
    {
        IsAdShown = false;
        Time.timeScale = 1f;

        Tapjoy.GetCurrencyBalance();

        Timer.In(4f, Tapjoy.GetCurrencyBalance);
        OnOfferwallComplete(false, 0);

        if (!placement.IsContentReady())
        {
            placement.RequestContent();
        }
    }
    /// <summary>
    /// Example: stored 50, reported 80 gives the player 30 and stores 80. A lower report adds
    /// nothing but still lowers the stored baseline.
    /// </summary>
    private void TapjoyOnGetCurrencyBalance(string currency, int balance)
    {
        int currentBalance = PlayerPrefs.GetInt(tapjoyBalanceKey, 0);
        if (currentBalance < balance)
        {
            UserDetails.playerdetails.Currency += (balance - currentBalance);
        }

        PlayerPrefs.SetInt(tapjoyBalanceKey, balance);
    }
    /// <summary>
    /// The earned amount is not added here; crediting happens only through the balance diff, so the
    /// same currency is not counted twice.
    /// </summary>
    private void TapjoyOnEarnedCurrency(string currency, int amount)
    {
        Tapjoy.GetCurrencyBalance();
    }

    /// <summary>
    /// Does nothing when no video is available and does not check placement capping; IsAvailable
    /// covers both checks.
    /// </summary>
    public static void ShowVideo(ePlacement placement = ePlacement.Default)
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo(GetPlacementName(placement));
        }
    }
    public static bool IsAvailable(ePlacement placement = ePlacement.Default)
    {
        return IronSource.Agent.isRewardedVideoAvailable() && !IronSource.Agent.isRewardedVideoPlacementCapped(GetPlacementName(placement));
    }

    public static void ShowOfferwall()
    {
        if (tapjoyPlacement != null && tapjoyPlacement.IsContentReady())
            tapjoyPlacement.ShowContent();
    }
    /// <summary>
    /// When Tapjoy is not connected or has no placement yet, this also starts a connection attempt
    /// and returns false for this call.
    /// </summary>
    public static bool IsOfferwallAvailable()
    {
        if (Tapjoy.IsConnected && tapjoyPlacement != null)
        {
            return tapjoyPlacement.IsContentReady();
        }

        TapjoyTryConnect();
        return false;
    }

    /// <summary>
    /// The pause state is forwarded to IronSource; on resume the Tapjoy balance is refreshed, or a
    /// connection is tried if none exists.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);

        if (!isPaused)
        {
            if (Tapjoy.IsConnected)
            {
                Tapjoy.GetCurrencyBalance();
            }
            else
            {
                TapjoyTryConnect();
            }
        }
    }
}
