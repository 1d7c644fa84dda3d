/*
 * Drives the end-of-round overlay, in which up to three panels slide in from x = -30: achievement
 * progress with a claim button, a double-coins purchase, and an earn-coins rewarded video.
 * OnEnable refreshes the purchase and achievement text and schedules DelayedEntry 0.25 s later.
 * DelayedEntry parks the panels off-screen and slides in only those that apply, and OnDisable
 * slides the shown ones out to x = 30. Coin payouts run as coroutines that add to
 * UserDetails.playerdetails in shrinking chunks. Claiming an achievement advances
 * AchievementsManager and brings the next achievement's panel in.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DeathOverlay : MonoBehaviour
{
    /// <summary>
    /// The EARN label and the paid ad reward both read this remote key with the same fallback of
    /// 35, so the amount shown and the amount paid come from the same setting.
    /// </summary>
    private const string k_earnCoinsAmountRemoteKey = "EarnCoinsAmount";
    private const int k_earnCoinsAmountDefault = 35;
    public tk2dTextMesh     RewardText;
    public tk2dTextMesh     RewardText2;
    public GameObject       AchievementPanel;
    public GameObject       IAPPanel;
    public GameObject       EarnCoins;
    public tk2dTextMesh     EarnCoinsText;
    /// <summary>
    /// Sampled once in DelayedEntry to decide whether the earn-coins panel slides in on entry.
    /// </summary>
    bool                    AdvertAvailable = false;
    public GameObject       ClaimButton;
    public tk2dTextMesh     AchievementText;
    public GameObject       IAPButton;
    public tk2dTextMesh     IAPText;
    public AudioSource      audiosrc;

    /// <summary>
    /// Limits how many further offers NewAdvert can make after ad rewards. OnDisable resets it to 3
    /// each time the overlay closes.
    /// </summary>
    int                     NumberofAdsToShow = 3;

    private void Awake()
    {
        // This is subscribed in Awake and removed in OnDestroy, so the handler stays attached for
        // the object's lifetime.
        AdsHelper.OnRewardVideoComplete += OnRewardVideoComplete;
    }

    private void OnDestroy()
    {
        AdsHelper.OnRewardVideoComplete -= OnRewardVideoComplete;
    }

    private void OnEnable()
    {
        IAPButton.SetActive(!UserDetails.DoubleCoins);
        IAPText.gameObject.SetActive(UserDetails.DoubleCoins);
        AchievementText.text = AchievementsManager.Instance.GetDisplayText();
        // The purchase widgets are set here as well as in DelayedEntry, so they are already
        // correct during the 0.25 s before the panels move.
        Timer.In(0.25f, DelayedEntry);
    }

    public void DelayedEntry()
    {
        IAPButton.SetActive(!UserDetails.DoubleCoins);
        IAPText.gameObject.SetActive(UserDetails.DoubleCoins);

        // Hidden first; AchievementProcessing shows the claim button again if the current
        // achievement is complete.
        ClaimButton.SetActive(false);
        AchievementProcessing();

        AdvertAvailable = AdsHelper.IsAvailable(AdsHelper.ePlacement.Default);

        // Every panel is snapped to x = -30 before any tween starts, so a panel skipped below
        // stays off-screen instead of wherever the last showing left it.
        EarnCoins.SetActive(true);
        Vector3 pos = EarnCoins.transform.position;
        pos.x = -30;
        EarnCoins.transform.position = pos;
        EarnCoinsText.text = $"EARN {RemoteSettings.GetInt(k_earnCoinsAmountRemoteKey, k_earnCoinsAmountDefault)}";

        IAPPanel.SetActive(true);
        pos = IAPPanel.transform.position;
        pos.x = -30;
        IAPPanel.transform.position = pos;
        
        pos = AchievementPanel.transform.position;
        pos.x = -30;
        AchievementPanel.transform.position = pos;

        if (UserDetails.ARCADEMODE == true)
        {
            pos            = AchievementPanel.transform.position;
            pos.x          = 0;
            Go.to(AchievementPanel.transform, 0.5f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        }
        // The purchase panel comes in either when coins are already doubled, where it shows
        // IAPText instead of the button, or when the billing client is connected so a purchase can
        // be made.
        if ((UserDetails.DoubleCoins == true) || (UM_InAppPurchaseManager.Client.IsConnected == true))
        {
            pos = IAPPanel.transform.position;
            pos.x = 0;
            Go.to(IAPPanel.transform, 0.7f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        }

        if (AdvertAvailable == true)
        {
            pos = EarnCoins.transform.position;
            pos.x = 0;
            Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        }        
    }

    private void OnDisable()
    {
        NumberofAdsToShow = 3;
        ClaimButton.SetActive(false);
        Vector3 pos = AchievementPanel.transform.position;
        pos.x = 30;
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        // An x above -25 is treated as "was slid in". Panels still parked at -30 are left alone
        // rather than tweened across the screen.
        if (IAPPanel.transform.position.x > -25 )
        {
            pos = IAPPanel.transform.position;
            pos.x = 30;
            Go.to(IAPPanel.transform, 0.5f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        }
        if (EarnCoins.transform.position.x > -25)
        {
            pos = EarnCoins.transform.position;
            pos.x = 30;
            Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        }
    }

    public void ShowAdvert()
    {
        // The panel leaves before the video plays, so it cannot be pressed again while the advert
        // is showing.
        Vector3 pos = EarnCoins.transform.position;
        pos.x = 30;
        Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        AdsHelper.ShowVideo(AdsHelper.ePlacement.Default);
    }

    private void OnRewardVideoComplete(bool success)
    {
        // Pays only when the menu is in the LevelComplete state, DoubleCoinsAdvert is false, and
        // the video succeeded. The amount is re-read from remote settings and multiplied by
        // CoinMultiplier.
        if (MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.LevelComplete && UserDetails.DoubleCoinsAdvert == false && success)
        {
            int rewardAmount = RemoteSettings.GetInt(k_earnCoinsAmountRemoteKey, k_earnCoinsAmountDefault);
            StartCoroutine(GiveAdvertReward(rewardAmount * UserDetails.Instance.CoinMultiplier()));
            // Half a second later, NewAdvert may slide the panel back in for another video.
            Timer.In(0.5f, NewAdvert);

            AnalyticsHelper.Instance.Event("Earn_Coins_Advert");
        }
    }

    public void NewAdvert()
    {
        // Each re-offer uses up one of NumberofAdsToShow, so after the first video at most three
        // more offers appear before the overlay closes.
        if (NumberofAdsToShow > 0 && AdsHelper.IsAvailable(AdsHelper.ePlacement.Default))
        {
            NumberofAdsToShow--;
            Vector3 pos = EarnCoins.transform.position;
            pos.x = -30;
            EarnCoins.transform.position = pos;

            pos = EarnCoins.transform.position;
            pos.x = 0;
            Go.to(EarnCoins.transform, 0.6f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));
        }
    }

    public void IAPPressed()
    {
        UM_InAppClient billing = UM_InAppPurchaseManager.Client;
        if (billing.IsConnected)
        {
            // Subscribed just before each purchase, and OnPurchaseFinished removes itself the
            // first time it runs.
            billing.OnPurchaseFinished += OnPurchaseFinished;
            billing.Purchase("DoubleCoins");
        }
    }

    private void OnPurchaseFinished(UM_PurchaseResult result)
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;

        if (result.isSuccess)
        {
            IAPButton.SetActive(false);
            IAPText.gameObject.SetActive(true);
            UserDetails.Instance.PurchasedDoubleCoins();
        }
    }

    public void ClaimReward()
    {
        RewardText.text = AchievementsManager.Instance.GetReward().ToString();
        RewardText2.text = AchievementsManager.Instance.GetReward().ToString();
        ClaimButton.SetActive(false);
        // The labels show the unmultiplied reward, while GiveReward pays and counts down the
        // multiplied amount.
        StartCoroutine(GiveReward(AchievementsManager.Instance.GetReward() * UserDetails.Instance.CoinMultiplier()));
    }

    public IEnumerator GiveReward(int coins)
    {
        if (UserDetails.AudioOn)
        {
            audiosrc.Play();
        }
        while (coins > 0)
        {
            // Each step pays one fifth of what remains plus one, which is never more than coins
            // when coins is at least 1, so the count ends at exactly zero. For example, 35 goes
            // 27, 21, 16, 12, 9, 7, 5, 3, 2, 1, 0.
            int removeamount = 1 + coins/5;

            UserDetails.playerdetails.Currency += removeamount;
            UserDetails.playerdetails.PiggyBankCoins += removeamount;

            coins -= removeamount;
            string temp = coins.ToString();
            RewardText.text = temp;
            RewardText2.text = temp;

            // Any remaining count of 100 or more is displayed as 999.
            if (temp.Length >= 3)
            {
                RewardText.text = "999";
                RewardText2.text = "999";
            }

            yield return new WaitForSecondsRealtime(0.05f);
        }
        audiosrc.Stop();

        // Outside arcade mode, one frame passes before the achievement is marked claimed.
        if (UserDetails.ARCADEMODE == false)
        {
            yield return null;
        }

        // Claimed is set before advancing. The panel then slides out, and after 0.3 s
        // NewAchievement re-runs AchievementProcessing for the next achievement and slides it in
        // from -30.
        AchievementsManager.Instance.SetClaimed();
        AchievementsManager.Instance.NextAchievement();

        Vector3 pos = AchievementPanel.transform.position;
        pos.x = 30;
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(pos, useLocalSpace:false).setEaseType(GoEaseType.QuadInOut));
        Timer.In(0.3f, NewAchievement);
        yield return null;
    }

    public IEnumerator GiveAdvertReward(int coins)
    {
        if (UserDetails.AudioOn)
        {
            audiosrc.Play();
        }
        while (coins > 0)
        {
            // Dividing by ten gives smaller, longer-running steps than GiveReward, for example 35,
            // 31, 27, 24. Only Currency is credited here, not PiggyBankCoins.
            int removeamount = 1 + coins/10;

            UserDetails.playerdetails.Currency += removeamount;

            coins -= removeamount;

            yield return new WaitForSecondsRealtime(0.05f);
        }
        audiosrc.Stop();
        yield return null;
    }

    public void NewAchievement()
    {
        AchievementProcessing();
        Vector3 pos = AchievementPanel.transform.position;
        pos.x = -30;
        AchievementPanel.transform.position = pos;
        pos = AchievementPanel.transform.position;
        pos.x = 0;
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));

    }

    /// <summary>
    /// Completed achievements get the claim button and completed text. Otherwise the progress text
    /// and reward are shown, with rewards of four or more digits displayed as 9999.
    /// </summary>
    private void AchievementProcessing()
    {
        if (AchievementsManager.Instance.GetAchieved() == true)
        {
            ClaimButton.SetActive(true);
            AchievementText.text = AchievementsManager.Instance.GetCompletedDisplayText();
        }
        else
        {
            AchievementText.text = AchievementsManager.Instance.GetDisplayText();
            
            string temp = AchievementsManager.Instance.GetReward().ToString();
            RewardText.text = temp;
            RewardText2.text = temp;

            if (temp.Length >= 4)
            {
                RewardText.text = "9999";
                RewardText2.text = "9999";
            }
        }
    }
}
