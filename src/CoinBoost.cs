/*
 * Offers two ways to earn coins: a double-coins in-app purchase, and an offerwall whose credits
 * are paid out with sound and particle effects. OnEnable switches to the purchased display if
 * double coins are already owned. ShowAdvert raises a flag before it opens the offerwall, and the
 * completion handler, which is subscribed for the object's whole lifetime, pays out only when that
 * flag is set and the offer succeeded. The payout coroutine runs on the menu manager while its
 * particle animation runs here, so disabling this screen stops only the animation.
 */
using DG.Tweening;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoinBoost : MonoBehaviour
{
    public GameObject IAPButton;
    public GameObject IAPText;
    public GameObject IAPPurchased;
    public tk2dSprite AdsButton;
    public tk2dTextMesh AdsText;
    public AudioSource audiosrc;
    public AudioSource audiosrc2;
    [SerializeField]
    private ParticleSystem CoinParticle = default;
    [SerializeField]
    private ParticleSystem CoinParticle2 = default;
    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor = default;
    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor2 = default;

    public int RewardValue = 25;

    private bool rewardAdQueued = false;

    #region Ad Callback Listeners
    private void Awake()
    {
        // Subscribed in Awake and removed only in OnDestroy, so the handler stays registered
        // across disable and enable.
        AdsHelper.OnOfferwallComplete += OnOfferwallComplete;
    }

    private void OnDestroy()
    {
        AdsHelper.OnOfferwallComplete -= OnOfferwallComplete;
    }
    #endregion
    private void OnEnable()
    {
        if (UserDetails.DoubleCoins)
        {
            IAPButton.SetActive(false);
            IAPText.SetActive(false);
            IAPPurchased.SetActive(true);
        }

        MenuManager.Instance.EnablePurchasables();
    }

    private void OnDisable ()
    {
        StopAllCoroutines();
    }

    public void ShowAdvert()
    {
        rewardAdQueued = true;
        AdsHelper.ShowOfferwall();
    }

    public void IAPPressed()
    {
        UM_InAppClient iapClient = UM_InAppPurchaseManager.Client;
        if (iapClient.IsConnected)
        {
            // Subscribes on each press and unsubscribes in the handler, so each purchase attempt
            // gets one callback; without a connection the press does nothing.
            iapClient.OnPurchaseFinished += OnPurchaseFinished;
            iapClient.Purchase("DoubleCoins");
        }
    }

    private void OnPurchaseFinished(UM_PurchaseResult result)
    {
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;

        // Unlocks only on a success for the same product id that was passed to Purchase.
        if (result.isSuccess && result.product.id == "DoubleCoins")
        {
            IAPButton.SetActive(false);
            IAPText.SetActive(false);
            IAPPurchased.SetActive(true);
            UserDetails.Instance.PurchasedDoubleCoins();

            if (UserDetails.AudioOn)
            {
                audiosrc2.Play();
            }
        }
    }

    private IEnumerator GiveAdvertReward(int coins)
    {
        // A zero or negative credit count gives no reward, no sound and no analytics event.
        if (coins > 0)
        {
            AnalyticsHelper.Instance.Event("Offer_Wall_Reward");
            yield return new WaitForSecondsRealtime(0.5f);
            if (UserDetails.AudioOn)
            {
                audiosrc.Play();
            }
            StartCoroutine(ClaimRewardAnimation());
            yield return new WaitForSecondsRealtime(1f);
            // Pays out in chunks of 1 + coins/10. For 25 coins the chunks are 3, 3, 2, 2, 2, 2, …
            // until the total is reached. It runs on the menu manager, so closing this screen does
            // not cut the payout short.
            while (coins > 0)
            {
                int removeamount = 1 + (int)(coins / 10f);
                // Each chunk goes into both the spendable balance and the piggy bank.
                UserDetails.playerdetails.Currency += removeamount;
                UserDetails.playerdetails.PiggyBankCoins += removeamount;
                coins -= removeamount;
                yield return new WaitForSecondsRealtime(0.05f);
            }
            MenuManager.Instance.CoinsObtained();
            audiosrc.Stop();
        }

        yield return null;
    }

    public IEnumerator ClaimRewardAnimation()
    {
        yield return new WaitForSecondsRealtime(0.25f);

        // Both systems spawn offset by (3.5, -3.5, -11) from this object and rotated 270 degrees
        // on x, and they are handed to the attractors 0.75 seconds later.
        ParticleSystem coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(-3.5f, 3.5f, 11), Quaternion.Euler(new Vector3(270f, 0f, 0f)));
        ParticleSystem coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(-3.5f, 3.5f, 11), Quaternion.Euler(new Vector3(270f, 0f, 0f)));

        yield return new WaitForSecondsRealtime(0.75f);

        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);
    }

    #region Ad Callback Listeners
    private void OnOfferwallComplete(bool success, int credits)
    {
        if (rewardAdQueued && success)
        {
            MenuManager.Instance.StartCoroutine(GiveAdvertReward(credits));
        }

        // The flag clears after any completion, so a later offerwall completion that ShowAdvert
        // did not start pays nothing.
        rewardAdQueued = false;
    }
    #endregion
}
