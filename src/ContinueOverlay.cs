/*
 * Runs the continue screen after a failure: a countdown that taps shorten, a button that pays the
 * next entry of ContinueCosts in coins, and an advert button, each of which revives the level.
 * Show and Hide toggle the component, so OnEnable sets up the panels and slides them in, or starts
 * failure at once when no continue is possible, and OnDisable slides them out. continuesUsed picks
 * the price and rises with each continue; it resets when the menu reaches the main menu, the
 * overworld or level completion. Any menu state other than InGame_Continue hides the overlay.
 */
using UnityEngine;
using DG.Tweening;

public class ContinueOverlay : MonoBehaviour {
	public tk2dTextMesh CountDownDisplay = default;
	public Collider ContinueCollider = default;
	public Collider AdCollider = default;
	/// <summary>
	/// Seconds left; OnEnable resets it to 11, so the first number shown is 10.
	/// </summary>
	public float CountdownTimer = 11f;
	[SerializeField]
	private int[] ContinueCosts = default;

	[SerializeField]
	private GameManager gameManager = default;
	public GameObject ContinuePanel = default;
	public GameObject AdvertPanel = default;
	public GameObject CoinPanel = default;
	public tk2dTextMesh BannerText = default;
	public tk2dTextMesh ButtonText = default;

    #region State
    private int continuesUsed = 0;
	#endregion

	public bool IsShown {
		get; private set;
	}

	public void Hide() {
		if (!IsShown)
			return;

		IsShown = false;

		this.enabled = false;
	}

	public void Show() {
		if (IsShown)
			return;

		IsShown = true;

		this.enabled = true;
	}

	public void ShowAdvert()
    {
        AdsHelper.ShowVideo(AdsHelper.ePlacement.Default);
	}

	public void PayCoins() {
		int price = ContinueCosts[continuesUsed];

		// With too few coins the press does nothing and the overlay stays as it is.
		if (price <= UserDetails.playerdetails.Currency) {
			UserDetails.playerdetails.Currency -= price;

			Continue();
		}
	}


    #region Effects
    private void Continue()
    {
        // Raising the count first means the next failure charges the next price.
        continuesUsed++;
        GameManager.Instance.sessionStats.ContinueTaken = true;
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_Active;
        gameManager.levelController.RespawnEnemies();
        gameManager.levelController.SpawnPlayer();
        gameManager.levelController.ClearPowerupsOnly();
        gameManager.levelController.SpawnPowerups();
        gameManager.levelTimer.SetTimer();
    }
    #endregion

    #region Listeners
    private void OnMenuStateChanged (MenuManager.MenuStateEnum state)
    {
        switch (state)
        {
            case MenuManager.MenuStateEnum.Menu_Main:
            case MenuManager.MenuStateEnum.Overworld:
            case MenuManager.MenuStateEnum.LevelComplete:
                this.continuesUsed = 0;
                break;
        }

        if (state != MenuManager.MenuStateEnum.InGame_Continue)
        {
            this.Hide();
            return;
        }
    }

    private void OnRewardVideoComplete (bool success)
    {
        // Revives only while this screen is up, so an advert that finishes in another state does
        // not revive the player.
        if(MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.InGame_Continue && success)
        {
            Continue();
            AnalyticsHelper.Instance.Event("Continue_Advert");
        }
    }

    private void TweenUp (AbstractGoTween tween)
    {
        // TweenUp and TweenDown hand over to each other, pulsing the countdown between scales 1.25
        // and 0.8 every half second until OnDisable kills the tweens on its transform.
        Go.to(CountDownDisplay.transform, 0.5f, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.CircInOut).onComplete(TweenDown));
    }

    private void TweenDown (AbstractGoTween tween)
    {
        Go.to(CountDownDisplay.transform, 0.5f, new GoTweenConfig().scale(0.8f).setEaseType(GoEaseType.CircInOut).onComplete(TweenUp));
    }
    #endregion

    private void Awake ()
    {
        MenuManager.OnMenuStateChanged += OnMenuStateChanged;
        AdsHelper.OnRewardVideoComplete += OnRewardVideoComplete;
    }

    private void OnDestroy ()
    {
        MenuManager.OnMenuStateChanged -= OnMenuStateChanged;
        AdsHelper.OnRewardVideoComplete -= OnRewardVideoComplete;
    }

	private void Update() {
        // The countdown pauses while an advert is on screen.
        if (AdsHelper.IsAdShown)
            return;

		if (CountdownTimer > -0.5f) {
			CountdownTimer -= Time.unscaledDeltaTime;

			// Each new touch or click takes a second off; the mouse is checked only when there are
			// no touches, so a tap that Unity also reports as a mouse press counts once.
			if (Input.touchCount > 0) {
				for (int i = 0; i < Input.touches.Length; i++) {
					if (Input.touches[i].phase == TouchPhase.Began) {
						CountdownTimer -= 1f;
					}
				}
			} else if (Input.GetMouseButtonDown(0)) {
				CountdownTimer -= 1f;
			}

			// Below zero the text stays at 0 until the timer reaches -0.5, when failure starts and
			// the number is hidden.
			if(CountdownTimer >= 0f)
				CountDownDisplay.text = Mathf.FloorToInt(CountdownTimer).ToString();
		}
		else {
			gameManager.StartFailure();
			CountDownDisplay.gameObject.SetActive(false);
		}
    }

	private void OnDisable ()
    {
		// hide option while panels animate
		ContinueCollider.enabled = false;
		AdCollider.enabled = false;
		Go.killAllTweensWithTarget(CountDownDisplay.transform);

        // Panels slide out only when Hide disabled just this component; if the whole object went
        // inactive, the tweens are skipped.
        if(gameObject.activeInHierarchy == false)
            return;

		Go.to(ContinuePanel.transform, 0.35f, new GoTweenConfig().position(new Vector3(28.0f, this.ContinuePanel.transform.position.y, this.ContinuePanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		// Coin and advert panels slide out only if they moved in; they start at -28, so a position
		// above -25 means they moved.
		if(CoinPanel.transform.position.x > -25f)
			Go.to(CoinPanel.transform, 0.45f, new GoTweenConfig().position(new Vector3(28.0f, this.CoinPanel.transform.position.y, this.CoinPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		if(AdvertPanel.transform.position.x > -25f)
			Go.to(AdvertPanel.transform, 0.55f, new GoTweenConfig().position(new Vector3(28.0f, this.AdvertPanel.transform.position.y, this.AdvertPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
	}

	private void OnEnable ()
    {
        #region Error Checks
        bool hasAd = AdsHelper.IsAvailable(AdsHelper.ePlacement.Default);

        // Gives up at once when every price has been used, or when no advert is available and the
        // next price is unaffordable: with costs {50, 100}, the third failure goes straight to
        // failure. The length check comes first so the index stays in range.
        if (continuesUsed >= ContinueCosts.Length || (!hasAd && UserDetails.playerdetails.Currency < ContinueCosts[continuesUsed]))
        {
            GameManager.Instance.StartFailure();
            return;
        }
        #endregion

        #region Pricing
        int price = ContinueCosts[continuesUsed];
        bool hasEnoughMoney = price <= UserDetails.playerdetails.Currency;
        #endregion

        #region Initialise GUI
        UserDetails.PlayerMoved = false;
        gameManager.levelTimer.Stablise();
        ContinueCollider.enabled = true;
        AdCollider.enabled = true;
        
        CountDownDisplay.gameObject.SetActive(true);
        CountdownTimer = 11f;
        ButtonText.text = price.ToString();

        // reset position
        ContinuePanel.transform.position = new Vector3(-28.0f, this.ContinuePanel.transform.position.y, this.ContinuePanel.transform.position.z);
        AdvertPanel.transform.position = new Vector3(-28.0f, this.AdvertPanel.transform.position.y, this.AdvertPanel.transform.position.z);
        CoinPanel.transform.position = new Vector3(-28.0f, this.CoinPanel.transform.position.y, this.CoinPanel.transform.position.z);
        #endregion

        #region Animations
        // kick off animations
        Go.to(ContinuePanel.transform, 0.40f, new GoTweenConfig().position(new Vector3(0.0f, this.ContinuePanel.transform.position.y, this.ContinuePanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		
		if(hasEnoughMoney)
			Go.to(CoinPanel.transform, 0.50f, new GoTweenConfig().position(new Vector3(0.0f, this.CoinPanel.transform.position.y, this.CoinPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		if(hasAd)
			Go.to(AdvertPanel.transform, 0.60f, new GoTweenConfig().position(new Vector3(0.0f, this.AdvertPanel.transform.position.y, this.AdvertPanel.transform.position.z)).setEaseType(GoEaseType.QuadInOut));
		
		// Starts the countdown's pulse loop.
		TweenDown(null);
        #endregion
    }
}
