/*
 * Runs a prize machine: one button either pays for a draw, using a due free draw first and
 * otherwise deducting gatchaCost from currency, or redeems the prize already shown. Paying fires
 * the "blow" animator trigger. Explode swaps the bomb for the redeem label, and GeneratePrize
 * picks a prize and tweens it in; when that tween finishes, the button is enabled again. Redeeming
 * grants the reward and saves, and two seconds later the overlay fades while PreGatchaReset and
 * ResetGatcha restore the idle machine. The gatchaInProgress and redeemed flags gate this cycle,
 * and quitting mid-cycle grants any prize not yet redeemed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class GatchaMachine : MonoBehaviour
{
    [SerializeField] private ParticleSystem boomParticles, fireworkParticles;

    [SerializeField] private tk2dSprite bomb, plunger, arms, detonator;

    [SerializeField] private tk2dTextMesh prizeText;
    [SerializeField] private GameObject payText, redeemText, freeText;
    [SerializeField] private tk2dTextMesh timerText;

    [SerializeField] private GameObject character, shield, coin;

    [SerializeField] tk2dUIItem button;
    tk2dUITweenItem tweenItem;
    /// <summary>
    /// Small starting scale, set in Awake; each reset shrinks prize objects to it, and the reveal
    /// tweens grow them from it to Vector3.one.
    /// </summary>
    Vector3 scaleFrom;

    [SerializeField] private AudioSource source1;
    [SerializeField] private AudioSource source2;
    [SerializeField] private AudioClip prizeWinAudioClip;
    [SerializeField] private Animator overlay;
    
    Animator animator;

    GatchaHelper gatchaHelper;
    ColourCycle colorCycle;
    Animator tntAnimator;
    tk2dSpriteAnimator detonatorAnimator;

    GameObject currentPrizeGameObject;
	GatchaHelper.Prize currentPrize = GatchaHelper.Prize.None;

    /// <summary>
    /// True from a successful purchase until ResetGatcha runs; while set, the button redeems
    /// instead of buying, and closing, Update and the coin-bought handler do nothing.
    /// </summary>
    bool gatchaInProgress;
    /// <summary>
    /// Set on the first redeem so repeated presses cannot grant the prize twice; OnApplicationQuit
    /// also reads it to decide whether a pending prize still needs granting.
    /// </summary>
    bool redeemed;
    /// <summary>
    /// Cached by ResetGatcha so Update can spot the moment the free-draw countdown ends and refresh
    /// the machine once.
    /// </summary>
    bool freeGatchaAvailable;
    /// <summary>
    /// Kept so OnDestroy removes the same delegate that Awake added to MenuManager.OnCoinsBought.
    /// </summary>
    Action onCoinsBought;

    CharacterManager.Character characterToUnlock;

    /// <summary>
    /// Ids still on offer; ShowCharacterPrize removes ids whose character is already unlocked.
    /// </summary>
    public List<string> charactersInGatcha = new List<string>();
    public int gatchaCost;

    /// <summary>
    /// Attempts to exit if we are not currently gatcha-ing
    /// </summary>
    public void AttemptClose() 
    {
        // Closing is refused from purchase until the machine resets, so the screen stays open
        // while a prize is pending.
        if (gatchaInProgress)
            return;

		var manager = MenuManager.Instance;
        if (manager == null) 
            return;

        manager.BackButtonFromGatcha();
    }

    /// <summary>
    /// Reset machine to state before any purchases made
    /// </summary>
    void PreGatchaReset()
    {
        colorCycle.SetColourManually(Color.red);
        colorCycle.enabled = false;

        freeText.SetActive(false);
        payText.SetActive(true);
        redeemText.SetActive(false);

        timerText.gameObject.SetActive(false);
		prizeText.gameObject.SetActive(false);

        character.SetActive(false);
		// Shrinking each prize back to scaleFrom lets the next reveal tween grow it from small
		// again.
		character.transform.localScale = scaleFrom;

        coin.SetActive(false);
        coin.transform.localScale = scaleFrom;
        shield.SetActive(false);
        shield.transform.localScale = scaleFrom;

        // A leftover "blow" trigger is cleared before "reset" is set, so only the reset transition
        // is queued.
        animator.ResetTrigger("blow");
        animator.SetTrigger("reset");

        bomb.gameObject.SetActive(true);
        detonator.gameObject.SetActive(true);
        plunger.gameObject.SetActive(true);
        arms.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets the machine back to idle state, showing button for next purchase
    /// </summary>
    void ResetGatcha()
    {
        redeemed = false;
		currentPrize = GatchaHelper.Prize.None;
        gatchaInProgress = false;

        overlay.SetBool("fade", false);

        button.enabled = true;
        tweenItem.enabled = true;

		bool isMoneyAvailable = false;

        // A free draw is due once freeGatchaTime is at or before the current UTC time; it counts
        // as affordable whatever the currency, and the countdown is hidden.
        if (UserDetails.playerdetails.freeGatchaTime <= DateTime.UtcNow)
        {
            freeGatchaAvailable = true;

            isMoneyAvailable = true;

            freeText.SetActive(true);
            payText.SetActive(false);
            redeemText.SetActive(false);

            timerText.gameObject.SetActive(false);
        }
        else
        {
            freeGatchaAvailable = false;

            isMoneyAvailable = UserDetails.playerdetails.Currency >= gatchaCost;

            freeText.SetActive(false);
            payText.SetActive(true);
            redeemText.SetActive(false);

            timerText.gameObject.SetActive(true);
        }

        // The detonator animation, the button's colour cycling and the bomb's "ticking" flag
        // together show whether a draw can start now.
        if (isMoneyAvailable)
        {
            detonatorAnimator.Play();
            colorCycle.enabled = true;
        }
        else 
        {
            detonatorAnimator.Stop();
            colorCycle.enabled = false;
        }

        tntAnimator.SetBool("ticking", isMoneyAvailable); 
    }

    public void OnGatchaButton()
    {
        // When idle, the same button buys a draw; once a draw is in progress, it redeems.
        if (gatchaInProgress)
            OnRedeem();
        else
            OnPurchase();
    }

    void OnPurchase() 
    {
		bool allowGatcha = false;
        // The free claim is tried first, so currency is deducted only when ClaimFreeGatcha returns
        // false and the balance covers gatchaCost; for example, currency 300 with cost 250 leaves
        // 50.
        if (UserDetails.Instance.ClaimFreeGatcha())
		{
			allowGatcha = true;
        }
        else if (UserDetails.playerdetails.Currency >= gatchaCost) 
        {
			allowGatcha = true;

			// TAKE THAT MONEY!
            UserDetails.playerdetails.Currency -= gatchaCost;
        }

        if (allowGatcha) 
        {
            // Input stays off until the prize reveal tween completes and PrizeFinishedShowing
            // turns it back on.
            button.enabled = false;
            tweenItem.enabled = false;

            animator.SetTrigger("blow");
            animator.ResetTrigger("reset");

            gatchaInProgress = true;
        }
        else
        {
            MenuManager.Instance.NotEnoughMoney();
        }
    }

    void OnRedeem()
    {
        if (redeemed)
            return;

        redeemed = true;

        button.enabled = false;
        tweenItem.enabled = false;
        
        // The shown prize grows to 1.5 times its size over 0.4 s, holds, then shrinks back over
        // 0.4 s.
        TweenPrize(currentPrizeGameObject.transform, 0.4f, 0.4f, 1.5f);


		switch(currentPrize.type)
		{
			case GatchaHelper.ePrizeType.Character:
                characterToUnlock.Unlocked = true;
                CharacterManager.Instance.CheckAchievements();
				break;
				
			case GatchaHelper.ePrizeType.Coin:
				UserDetails.playerdetails.Currency += currentPrize.amount;
				break;

			case GatchaHelper.ePrizeType.Shield:
				UserDetails.playerdetails.amountOfShields = UserDetails.playerdetails.amountOfShields + currentPrize.amount;
				break;
		}

		// Progress is saved after the reward is applied, so the grant is stored.
		UserDetails.Instance.SaveGameProgress();

        // Define delay where it will fade out
        Timer.In(2, BeginFadeOut);
    }

    /// <summary>
    /// Tweens the prize container in, holds, then out to original size
    /// </summary>
    void TweenPrize(Transform transform, float timeIn, float timeOut, float scaleTo)
    {
        // The chain tweens to scaleTo times the current scale, waits timeIn seconds, then tweens
        // back to the captured scale; for example, (1,1,0) with scaleTo 1.5 peaks at (1.5,1.5,0).
        // Celebration is timed to fire when the first tween ends.
        var scale = transform.localScale;
        var scaleBy = transform.localScale * scaleTo;
        
        // Tween in
        var tween = new GoTween(transform, timeIn, new GoTweenConfig().scale(scaleBy).setEaseType(GoEaseType.BackOut));

        Timer.In(timeIn, Celebration);

        // Tween out
        var tween2 = new GoTween(transform, timeOut, new GoTweenConfig().scale(scale).setEaseType(GoEaseType.BackIn));

        var chain = new GoTweenChain();
        chain.append(tween).appendDelay(timeIn).append(tween2);
        chain.play();
    }

    void Celebration()
    {
        if (UserDetails.AudioOn)
            source1.PlayOneShot(prizeWinAudioClip);
		
		fireworkParticles.Play();
    }

    void BeginFadeOut()
    {
        // The visuals are restored with the reset, once the overlay covers the machine.
        Timer.In(0.5f, PreGatchaReset);

        overlay.SetBool("fade", true);
        
        // Define delay where the purchase is reset
        Timer.In(0.5f, ResetGatcha);
    }

    /// <summary>
    /// Hides the bomb assembly and countdown, shows the redeem label, and 0.15 s later BombOut
    /// plays the second sound; both sounds depend on UserDetails.AudioOn.
    /// </summary>
    public void Explode()
    {
        if (UserDetails.AudioOn)
            source1.Play();
			
		boomParticles.Play();

        payText.SetActive(false);
        freeText.SetActive(false);
        redeemText.SetActive(true);

        timerText.gameObject.SetActive(false);

        bomb.gameObject.SetActive(false);
        detonator.gameObject.SetActive(false);
        plunger.gameObject.SetActive(false);
        arms.gameObject.SetActive(false);

        Timer.In(0.15f, BombOut);
    }

    void BombOut()
    {
        if (UserDetails.AudioOn)
            source2.Play();
    }

    /// <summary>
    /// Uses GatchaHelper to generate a new prize, generates the corresponding item to the prize and displays it in the gatcha
    /// </summary>
    public void GeneratePrize()
    {
        // The prize type chooses which object is revealed; any other type reveals nothing.
        currentPrize = gatchaHelper.GetPrize();

        switch (currentPrize.type)
        {
            case GatchaHelper.ePrizeType.Character:
                ShowCharacterPrize();
                break;
            case GatchaHelper.ePrizeType.Coin:
                ShowCoinPrize();
                break;
            case GatchaHelper.ePrizeType.Shield:
                ShowShieldPrize();
                break;
            default:
                break;
        }
    }

    void ShowCharacterPrize() 
    {
        // First check to see if they still have any characters left in 'gatcha;, if not, default to money
        int i = charactersInGatcha.Count;
        // Walking from the end lets RemoveAt drop unlocked characters without skipping the element
        // that shifts into the removed slot; removals persist in the list for later draws.
        while (i --> 0)
        {
            var character = CharacterManager.Instance.ReturnCharacterById(charactersInGatcha[i]);
            if (character.Unlocked)
                charactersInGatcha.RemoveAt(i);
        }

        if (charactersInGatcha.Count > 0) 
        {
            // Get a random character that has yet to be unlocked
            string characterId = charactersInGatcha[UnityEngine.Random.Range(0, charactersInGatcha.Count)];
            characterToUnlock = CharacterManager.Instance.ReturnCharacterById(characterId);

            character.gameObject.SetActive(true);
            currentPrizeGameObject = character.gameObject;

            var animator = character.GetComponent<tk2dSpriteAnimator>();
            // Swapping in the drawn character's animation library lets one shared character object
            // show any character.
            animator.Library = characterToUnlock.Animations;
            animator.Play("HappyFront");

            SetPrizeText(characterToUnlock.Name);

            // The one-second bounce from scaleFrom to full size ends in PrizeFinishedShowing,
            // which enables the button again for redeeming; the coin and shield reveals work the
            // same way.
            Go.to(character.gameObject.transform, 1, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceInOut).onComplete(PrizeFinishedShowing));
        }
        else 
        {
            // Default to coins
            currentPrize = new GatchaHelper.Prize() 
            {
                type = GatchaHelper.ePrizeType.Coin,
                amount = 750
            };
            ShowCoinPrize();
        }
    }

    void ShowCoinPrize() 
    {
        coin.gameObject.SetActive(true);
        currentPrizeGameObject = coin.gameObject;

        SetPrizeText(currentPrize.amount.ToString());

        Go.to(coin.gameObject.transform, 1, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceInOut).onComplete(PrizeFinishedShowing));
    }

    void ShowShieldPrize()
    {
        shield.gameObject.SetActive(true);
        currentPrizeGameObject = shield.gameObject;

        SetPrizeText(currentPrize.amount.ToString());

        Go.to(shield.gameObject.transform, 1, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BounceInOut).onComplete(PrizeFinishedShowing));
    }

    void SetPrizeText(string prize) 
    {
        prizeText.text = prize;
        prizeText.gameObject.SetActive(true);
    }

    void PrizeFinishedShowing(AbstractGoTween tween) 
    {
        button.enabled = true;
        tweenItem.enabled = true;
    }

    #region Unity Callbacks

    void Awake()
    {
        animator = GetComponent<Animator>();
        gatchaHelper = GetComponent<GatchaHelper>();
        // Components are read from the button, bomb and detonator here, so those serialized
        // references must be assigned before Awake runs.
        colorCycle = button.GetComponent<ColourCycle>();
        tweenItem = button.GetComponent<tk2dUITweenItem>();
        tntAnimator = bomb.GetComponent<Animator>();
        detonatorAnimator = detonator.gameObject.GetComponent<tk2dSpriteAnimator>();

        // After a coin purchase, the handler rechecks affordability, but only while idle, so a
        // draw in progress is left alone.
        MenuManager.OnCoinsBought += onCoinsBought = () => 
        {
            // Check to see if we should recheck resources
            if (!gatchaInProgress)
                ResetGatcha();
        };
        

        scaleFrom = new Vector3(0.1f, 0.1f, 0);

        // The object deactivates itself at start, so OnEnable, which resets the machine, runs each
        // time the screen is shown later.
        this.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MenuManager.OnCoinsBought -= onCoinsBought;
    }

    void OnEnable()
    {
        PreGatchaReset();
        ResetGatcha();
    }

    void Update()
    {
        if (gatchaInProgress) return;

        DateTime freeDate = UserDetails.playerdetails.freeGatchaTime;
        DateTime now = DateTime.UtcNow;

        // Once the free time has passed, ResetGatcha runs one time; it sets freeGatchaAvailable,
        // so later frames skip it.
        if (now < freeDate)
        {
            TimeSpan time = freeDate - now;
            // Remaining time is rounded to the nearest minute and printed as hours:minutes; for
            // example, 89.6 minutes becomes 90 and shows "01:30".
            long minutes = (long)(time.TotalMinutes + 0.5f);
            timerText.text = string.Format("NEXT FREE IN {0:00}:{1:00}", minutes / 60, minutes % 60);
        }
        else if (!freeGatchaAvailable)
            ResetGatcha();
    }

    void OnApplicationQuit()
    {
        // Main reason: if user quits app while gatcha is 'pending', put prize into playerdetails
        if (gatchaInProgress && !redeemed) 
        {
            // When the app quits between purchase and redeem, this grants the same reward that
            // OnRedeem would, then saves and leaves the machine idle.
            switch(currentPrize.type)
            {
                case GatchaHelper.ePrizeType.Character:
                    characterToUnlock.Unlocked = true;
                    break;
                    
                case GatchaHelper.ePrizeType.Coin:
                    UserDetails.playerdetails.Currency += currentPrize.amount;
                    break;

                case GatchaHelper.ePrizeType.Shield:
                    UserDetails.playerdetails.amountOfShields = UserDetails.playerdetails.amountOfShields + currentPrize.amount;
                    break;
            }

            // Save
            var instance = UserDetails.Instance;
            if (instance != null) 
                instance.SaveGameProgress();

            // Reset
            PreGatchaReset();
            ResetGatcha();
        }
    }

    #endregion
}
