/*
 * Runs the game's front-end as one screen state machine. Setting MenuState records a return state,
 * calls ChangeMenuDisplay to hide every panel and show only those for the new state, and then
 * raises OnMenuStateChanged. Button handlers change MenuState and, except for the menu, shield,
 * daily-reward-hide and tutorial handlers, return early while the play intro runs. That intro
 * chains tweens and timers from the lighter hand to the fuse to the bomb, and only its end calls
 * GameManager.PlayArcade. The class also drives pause and time scale, the Facebook bonus, coin
 * purchases with their 99999 cap, and the animated payout of the piggy-bank coins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using DG.Tweening;

using System;

public class MenuManager : MonoBehaviour, IBackButtonHandler
{

    /// <summary>
    /// Screen states; ChangeMenuDisplay has one case per member, and Tutorial opens only a popup.
    /// </summary>
    public enum MenuStateEnum
    {
        SplashScreen,
        Menu_Main,
        Menu_CharacterSelection,
        InGame_Active,
        InGame_Continue,
        InGame_RoundEnd,
        PreGame_Display,
        Tutorial,
        /// <summary>
        /// Overworld is pinned to 9, so 8 is unused and LevelComplete and Gatcha take 10 and 11;
        /// any stored or compared integer values depend on this numbering.
        /// </summary>
        Overworld = 9,
        LevelComplete,
        Gatcha,
    }

    private static MenuManager _instance;

    /// <summary>
    /// Looks up the scene object on first use and caches it; if no MenuManager exists the lookup
    /// gives null and is retried on the next access.
    /// </summary>
    public static MenuManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType(typeof(MenuManager)) as MenuManager;

            return _instance;
        }
    }

    /// <summary>
    /// Starts true; TogglePause changes it only while in InGame_Active, and OnApplicationPause
    /// reads it to choose the time scale.
    /// </summary>
    public bool GamePaused = true;
    /// <summary>
    /// Raised by the MenuState setter after the display has switched, so listeners see the new
    /// panels already active.
    /// </summary>
    public static System.Action<MenuStateEnum> OnMenuStateChanged;
    /// <summary>
    /// Raised after a coin pack purchase, after a piggy-bank payout, or by CoinsObtained.
    /// </summary>
    public static System.Action OnCoinsBought;

    /// <summary>
    /// Cleared by PlayGameWithControlDelay and set again by AllowControl once the delay passes.
    /// </summary>
    public bool AllowInput = true;
    [Header("UI Items")]
    public LevelTimer GameTimer;
    public Texture2D shareTexture;

    public GameObject PlayButton;
    public AchievementPopUp AchievementDisplay;
    public GameObject PlayParticles;
    public Transform LighterHand;
    public MenuCharacter menuCharacter;
    public GameObject FuseFlame;
    public AudioSource CoinsPurchasedAudio;

    [Header("Pause Menu")]
    public GameObject PauseButton;
    public GameObject PauseDisplay;
    public tk2dTextMesh PauseText;
    /// <summary>
    /// True from the first press of Play until BombOffScreen; while set, most button handlers
    /// return at once so the intro cannot be broken.
    /// </summary>
    private bool playpressed;

    [Header("Menu Items")]
    [SerializeField]
    private SplashScreen SplashScreen;
    [SerializeField]
    private GameObject MainMenu;
    [SerializeField]
    private GameObject MenuGeneric;
    [SerializeField]
    private GameObject CharacterSelection;
    [SerializeField]
    private GameObject InGame;
    [SerializeField]
    private GameObject InGamePassive;
    [SerializeField]
    private ContinueOverlay InGameContinue;
    [SerializeField]
    private DeathOverlay InGameDeath;
    [SerializeField]
    public LevelStart LevelStartPanel;
    [SerializeField]
    private DailyReward Dailyreward;
    [SerializeField]
    private GameObject Overworld;
    [SerializeField]
    private LevelComplete levelComplete;
    [SerializeField]
    private GameObject TimerTextDisplay;


    [SerializeField]
    private PopUpPanel TutorialPopUp;


    [SerializeField]
    private ParticleSystem CoinParticle;
    [SerializeField]
    private ParticleSystem CoinParticle2;
    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor;
    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor2;
    [SerializeField]
    private ParticleSystem ExplosionParticle;
    [SerializeField]
    private GameObject BombObject;
    [SerializeField]
    private GameObject StarObject;
    [SerializeField]
    private AudioSource PrimaryAudioSource;
    [SerializeField]
    private AudioSource SecondaryAudioSource;
    [SerializeField]
    private AudioSource TertiaryAudioSource;
    [SerializeField]
    private AudioClip BuyFailed;
    [SerializeField]
    private AudioClip ShieldBuySuccessful;
    [SerializeField]
    private GameObject FacebookButton;
    [SerializeField]
    private GameObject FacebookEarnCoinsText;
    [SerializeField]
    private GameObject FacebookLoggedInText;
    [SerializeField]
    private GameObject FacebookLoggedoutText;
    [SerializeField]
    private GameObject CoinMultiplier;

    [SerializeField]
    private CloudController cloudController;

    /// <summary>
    /// Coins taken and shields added per BuyShields call.
    /// </summary>
    [SerializeField]
    private int shieldCost;
    [SerializeField]
    private int numberOfShieldsToBuy;

    [SerializeField]
    private GameObject gatchaScreen;
    [SerializeField]
    private PopUpPanel ConfirmQuitPopup;
    /// <summary>
    /// Chooses where BackButtonFromGatcha returns to and stops the setter from recording a return
    /// state while the gatcha screen is open.
    /// </summary>
    private bool GatchaFromCharacterSelect;


    /// <summary>
    /// Held only in memory, so the hand-lighting intro plays once per launch and later presses go
    /// straight to lighting the fuse.
    /// </summary>
    private bool DoneIntroSequenceThisboot;

    public bool PopUpActivated;

    public OffScreenMenu SettingsMenu;

    private MenuStateEnum _menuState;
    /// <summary>
    /// State that BackButtonPressed and BackButtonFromGatcha return to; DelayCharacterSelect sets
    /// it to LevelComplete as a marker.
    /// </summary>
    private MenuStateEnum _lastMenuState;
    public MenuStateEnum MenuState
    {
        get
        {
            return _menuState;
        }
        set
        {
            // Same-state sets do nothing, so panels are not rebuilt and listeners are not called
            // twice.
            if (_menuState == value)
                return;

            Debug.LogFormat("MenuState: {0}", value);

            // The outer test reduces to leaving any state other than character selection. Inside,
            // the return state is recorded only when gatcha was not opened from character
            // selection and the state being left is not Gatcha. Trace: Main to CharacterSelection
            // records Main; CharacterSelection to Gatcha records nothing; Gatcha back to
            // CharacterSelection records nothing, so Back then still goes to Main.
            if (_menuState != MenuStateEnum.Menu_CharacterSelection ||
                GatchaFromCharacterSelect == false && _menuState != MenuStateEnum.Menu_CharacterSelection)
            {
                if (GatchaFromCharacterSelect == false && _menuState != MenuStateEnum.Gatcha)
                {
                    _lastMenuState = MenuState;
                }
            }


            _menuState = value;

            // Runs before the event so the correct panels are active when listeners react.
            ChangeMenuDisplay();

            if (OnMenuStateChanged != null)
            {
                OnMenuStateChanged(_menuState);
            }
        }
    }

    /// <summary>
    /// Sets the frame rate and resets time scale and pause UI, then starts the game services, store
    /// and Facebook setup before showing the splash screen.
    /// </summary>
    private void Start()
    {
        Application.targetFrameRate = 60;
        Time.timeScale = 1f;
        PauseButton.SetActive(true);
        PauseDisplay.SetActive(false);

        // Achievements are checked each time the game service reports a connection, including
        // connections started later by the achievements and leaderboard buttons.
        UM_GameServiceManager.OnConnectionStateChnaged += x => {
            if (x == UM_ConnectionState.CONNECTED)
            {
                CharacterManager.Instance.CheckAchievements();
            }
        };

        UM_GameServiceManager.Instance.Connect();

        IAPManager.Instance.Connect();

        //This is to delay the look-up on startup until everything else is set up.
        Timer.In(2f, () => Facebook.Unity.FB.Init(DeactivateFacebookComponents));

        // The field already defaults to SplashScreen, the first enum value, so this assignment
        // hits the setter's early return; the direct ChangeMenuDisplay call below is what shows
        // the splash screen.
        _lastMenuState = MenuStateEnum.SplashScreen;
        MenuState = MenuStateEnum.SplashScreen;

        ChangeMenuDisplay();

        MusicManager.Instance.GetSFXSources();

        BackButtonController.AddHandler(this);
    }

    /// <summary>
    /// Returns true to say the back key was handled; this happens only on the main menu with no
    /// popup open and no intro running, where it opens the quit prompt.
    /// </summary>
    public bool OnBackButton()
    {
        if (MenuState == MenuStateEnum.Menu_Main && PopUpActivated == false && playpressed == false)
        {
            ConfirmQuitPopup.OpenPanelPressed();
            return true;
        }

        return false;
    }


    /// <summary>
    /// Fed to FB.Init as its callback and also run one second after login or logout. It shows one
    /// of three labels: logged in and bonus claimed, bonus claimed but logged out, or not yet
    /// connected with the earn-coins offer.
    /// </summary>
    private void DeactivateFacebookComponents()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            if (Facebook.Unity.FB.IsLoggedIn && PlayerPrefs.HasKey("FacebookConnected"))
            {
                FacebookLoggedInText.SetActive(true);
                FacebookEarnCoinsText.SetActive(false);
                FacebookLoggedoutText.SetActive(false);
            }
            else if (Facebook.Unity.FB.IsLoggedIn == false && PlayerPrefs.HasKey("FacebookConnected"))
            {
                FacebookEarnCoinsText.SetActive(false);
                FacebookLoggedInText.SetActive(false);
                FacebookLoggedoutText.SetActive(true);
            }
            else
            {
                FacebookEarnCoinsText.SetActive(true);
                FacebookLoggedInText.SetActive(false);
                FacebookLoggedoutText.SetActive(false);
            }
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }



    /// <summary>
    /// Hides every panel first and then enables only those for the current state, so any state not
    /// listed in the switch ends up with nothing shown.
    /// </summary>
    private void ChangeMenuDisplay()
    {
        // Also closes the settings menu and stops screen shake on every state change.
        SettingsMenu.CloseMenu();
        ScreenShake.KillShake();
        SplashScreen.Hide();
        MainMenu.SetActive(false);
        MenuGeneric.SetActive(false);
        CharacterSelection.SetActive(false);
        InGame.SetActive(false);
        InGamePassive.SetActive(false);
        InGameContinue.Hide();
        InGameDeath.enabled = false;
        GameTimer.gameObject.SetActive(false);
        Overworld.SetActive(false);
        levelComplete.Hide();
        TimerTextDisplay.SetActive(false);
        gatchaScreen.SetActive(false);
        LevelStartPanel.gameObject.SetActive(false);



        switch (MenuState)
        {
            case MenuStateEnum.SplashScreen:
                SplashScreen.Show();
                break;

            case MenuStateEnum.Menu_Main:


                // Puts the menu character at x = -40 and tweens it to x = 0 over one second, so it
                // slides in each time the main menu opens.
                Vector3 guymove = menuCharacter.transform.position;
                guymove.x = -40f;
                menuCharacter.transform.position = guymove;
                guymove.x = 0f;
                Go.to(menuCharacter.transform, 1f, new GoTweenConfig().position(guymove).setEaseType(GoEaseType.BackOut));

                MainMenu.SetActive(true);
                MenuGeneric.SetActive(true);
                FuseFlame.SetActive(false);

                GameManager.Instance.SetMainMenu();

                // Keeps the Play button disabled if the main menu is shown again while the intro
                // is still running.
                PlayButton.GetComponent<Collider>().enabled = !playpressed;
                PlayButton.GetComponent<ColourCycle>().enabled = !playpressed;

                UserDetails.Instance.SaveGameProgress();
                UserDetails.ARCADEMODE = false;

                break;

            case MenuStateEnum.Menu_CharacterSelection:
                CharacterSelection.SetActive(true);
                MenuGeneric.SetActive(true);

                break;

            case MenuStateEnum.Overworld:
                Overworld.SetActive(true);

                GameManager.Instance.SpawnOverworld();
                UserDetails.Instance.SaveGameProgress();
                UserDetails.ARCADEMODE = false;
                break;

            case MenuStateEnum.InGame_Active:

                InGame.SetActive(true);
                InGamePassive.SetActive(true);

                GameTimer.gameObject.SetActive(true);

                TimerTextDisplay.SetActive(true);
                break;

            case MenuStateEnum.InGame_Continue:

                InGamePassive.SetActive(true);
                InGameContinue.Show();
                TimerTextDisplay.SetActive(false);
                break;

            case MenuStateEnum.InGame_RoundEnd:
                InGamePassive.SetActive(true);
                InGame.SetActive(true);
                if (GameManager.Instance.sessionStats.isBonusLevel == false)
                    TimerTextDisplay.SetActive(true);
                break;

            case MenuStateEnum.PreGame_Display:
                // A multiplier above 1 shows a badge such as "x2"; at 1 or less the badge is
                // hidden.
                int multi = UserDetails.Instance.CoinMultiplier();
                if (multi > 1)
                {
                    CoinMultiplier.SetActive(true);
                    CoinMultiplier.GetComponentInChildren<tk2dTextMesh>().text = "x" + multi;
                }
                else
                {
                    CoinMultiplier.SetActive(false);
                }
                InGame.SetActive(true);
                InGamePassive.SetActive(true);
                if (UserDetails.ARCADEMODE || GameManager.Instance.IsBonusLevel)
                {
                    StarObject.SetActive(false);
                }
                else
                {
                    StarObject.SetActive(true);
                }
                // Opens the level start panel 0.1 seconds later, only on the first play-through.
                if (UserDetails.isFirstPlayThrough == true)
                {
                    Timer.In(0.1f, () => LevelStartPanel.gameObject.SetActive(true));
                }
                GameTimer.gameObject.SetActive(true);

                TimerTextDisplay.SetActive(true);
                break;

            // Nothing else is shown here; the popup opens after 0.01 seconds through a timer.
            case MenuStateEnum.Tutorial:
                Timer.In(.01f, () => TutorialPopUp.OpenPanelPressed());
                break;

            // Saves progress and submits both high scores before showing the results, and also
            // enables the death overlay component.
            case MenuStateEnum.LevelComplete:

                InGamePassive.SetActive(true);
                UserDetails.Instance.SaveGameProgress();
                UM_GameServiceManager.Instance.SubmitScore("Highscores_Leaderboard", UserDetails.playerdetails.Highscore);
                UM_GameServiceManager.Instance.SubmitScore("Arcade_Leaderboard", UserDetails.playerdetails.ArcadeHighscore);
                levelComplete.Show();
                InGameDeath.enabled = true;
                break;
            case MenuStateEnum.Gatcha:
                gatchaScreen.SetActive(true);
                break;
        }

        // Asks the music manager for the sound sources again after the panels have been switched.
        MusicManager.Instance.GetSFXSources();
    }

    /// <summary>
    /// The first press starts the hand tween, which calls HandHitBomb at its end; later presses
    /// call HandHitBomb directly. Either path ends in BombOffScreen, which clears playpressed.
    /// </summary>
    public void PlayButtonPressed()
    {
        if (playpressed == true)
            return;

        playpressed = true;
        PlayButton.GetComponent<Collider>().enabled = !playpressed;
        // Fixes the button to one colour before stopping its colour cycle so it stays lit while
        // disabled.
        PlayButton.GetComponent<ColourCycle>().SetColourManually(new Color(1f, 0.34f, 0.12f));
        PlayButton.GetComponent<ColourCycle>().enabled = !playpressed;

        if (!DoneIntroSequenceThisboot)
        {
            DoneIntroSequenceThisboot = true;
            MoveHandIn();
        }
        else
        {
            HandHitBomb();
        }
    }

    /// <summary>
    /// Plays the match sound, jumps the hand to x = -30 and tweens it to x = -7.5 over 2.85
    /// seconds; the tween's completion lights the fuse.
    /// </summary>
    private void MoveHandIn()
    {
        MusicManager.Instance.PlayMatchLit();
        if (UserDetails.AudioOn)
        {
            menuCharacter.GetComponent<AudioSource>().Play();
        }

        Vector3 moveTo = LighterHand.position;
        moveTo.x = -30;
        LighterHand.position = moveTo;

        moveTo.x = -7.5f;
        Go.to(LighterHand, 2.85f, new GoTweenConfig().position(moveTo).setEaseType(GoEaseType.BackOut).onComplete(HandHitBomb));
    }

    /// <summary>
    /// The optional tween argument lets this serve as a tween completion callback and also be
    /// called directly from PlayButtonPressed.
    /// </summary>
    private void HandHitBomb(AbstractGoTween tween = null)
    {
        FuseFlame.SetActive(true);
        Timer.In(0.15f, LightFuse);
    }

    /// <summary>
    /// Runs 0.15 seconds after the flame appears; it stops the character's audio and starts the
    /// hand and bomb exits together.
    /// </summary>
    private void LightFuse()
    {
        MusicManager.Instance.PlayScream();
        menuCharacter.GetComponent<AudioSource>().Stop();
        MoveHandOut();
        MoveBombOut();
    }

    /// <summary>
    /// Tweens the hand back to x = -30 over half a second.
    /// </summary>
    private void MoveHandOut()
    {
        Vector3 moveTo = LighterHand.position;
        moveTo.x = -30;
       
        Go.to(LighterHand, .5f, new GoTweenConfig().position(moveTo).setEaseType(GoEaseType.BackOut));
    }

    /// <summary>
    /// Switches the character to its scream animation and tweens it to x = 30 over one second;
    /// arcade play starts only when that tween completes.
    /// </summary>
    private void MoveBombOut()
    {
        menuCharacter.ChangeToScreamAnim();
        Vector3 moveTo = menuCharacter.transform.position;
        moveTo.x = 30;
        Go.to(menuCharacter.transform, 1f, new GoTweenConfig().position(moveTo).setEaseType(GoEaseType.BackOut).onComplete(BombOffScreen));

    }

    /// <summary>
    /// Clears playpressed before starting arcade play so the buttons respond again.
    /// </summary>
    private void BombOffScreen(AbstractGoTween tween)
    {
        playpressed = false;
        GameManager.Instance.PlayArcade();
    }

    /// <summary>
    /// Resets time scale and pause UI so a paused session does not carry over into the overworld.
    /// </summary>
    public void PlayGame()
    {
        if (playpressed == true)
            return;

        Time.timeScale = 1f;
        PauseButton.SetActive(true);
        PauseDisplay.SetActive(false);
        MenuState = MenuStateEnum.Overworld;
    }

    /// <summary>
    /// Marks gatcha as opened outside character selection, so the setter records the current state
    /// and Back returns there.
    /// </summary>
    public void OpenGatcha()
    {
        if (playpressed == true)
            return;
        GatchaFromCharacterSelect = false;
        MenuState = MenuStateEnum.Gatcha;
    }

    /// <summary>
    /// Marks gatcha as opened from character selection, so BackButtonFromGatcha goes back to
    /// character selection.
    /// </summary>
    public void OpenGatchaInCharacterSelect()
    {
        if (playpressed == true)
            return;
        GatchaFromCharacterSelect = true;
        MenuState = MenuStateEnum.Gatcha;
    }

    /// <summary>
    /// Reports the panel's own active flag, which ChangeMenuDisplay sets only in the Gatcha state.
    /// </summary>
    public bool GatchaOpen()
    {
        return gatchaScreen.activeSelf;
    }



    /// <summary>
    /// Like PlayGame, but also clears playpressed and blocks input until the timer calls
    /// AllowControl after the given delay.
    /// </summary>
    public void PlayGameWithControlDelay(float delay)
    {
        playpressed = false;
        AllowInput = false;
        Time.timeScale = 1f;
        PauseButton.SetActive(true);
        PauseDisplay.SetActive(false);
        MenuState = MenuStateEnum.Overworld;
        Timer.In(delay, AllowControl);
    }

    private void AllowControl()
    {
        AllowInput = true;
    }


    /// <summary>
    /// Logs an analytics event each time the claim screen is opened.
    /// </summary>
    public void ClaimDailyReward()
    {
        if (playpressed == true)
            return;

        Dailyreward.DisplayClaimScreen();
        AnalyticsHelper.Instance.Event("Claimed_Daily_Reward");
    }

    public void HideDailyReward()
    {
        Dailyreward.HideClaimScreen();
    }

    public void CharacterSelectButtonPressed()
    {
        if (playpressed == true)
            return;

        CharacterSelection.GetComponentInChildren<CharacterSelectionUI>().OpenAtSpecificCharacter(true);
        MenuState = MenuStateEnum.Menu_CharacterSelection;
    }

    public void CharacterSelectButtonPressedInMenu()
    {
        if (playpressed == true)
            return;

        CharacterSelection.GetComponentInChildren<CharacterSelectionUI>().OpenAtSpecificCharacter(false);
        MenuState = MenuStateEnum.Menu_CharacterSelection;
    }

    public void CharacterSelectButtonPressedForSpecificCharacter(CharacterManager.Character specificCharacter)
    {
        if (playpressed == true)
            return;

        CharacterSelection.GetComponentInChildren<CharacterSelectionUI>().OpenAtSpecificCharacter(true, specificCharacter);
        MenuState = MenuStateEnum.Menu_CharacterSelection;
    }

    /// <summary>
    /// When logged in, logs out; otherwise asks for read permissions. Either path refreshes the
    /// Facebook labels one second later.
    /// </summary>
    public void BeginFacebookConnection()
    {

        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogOut();
            Timer.In(1f, () => DeactivateFacebookComponents());
        }
        else
        {
            Facebook.Unity.FB.LogInWithReadPermissions(new string[] { "public_profile" ,"email" }, result =>
            {
                Debug.LogFormat("Facebook.IsLoggedIn = {0}, ILoginResult = {1}", Facebook.Unity.FB.IsLoggedIn, result); ;
                Timer.In(1f, () => DeactivateFacebookComponents());

                // The PlayerPrefs key is set together with the 500-coin grant, so a later login
                // does not pay again.
                if (Facebook.Unity.FB.IsLoggedIn && PlayerPrefs.HasKey("FacebookConnected") == false)
                {
                    UserDetails.playerdetails.Currency += 500;
                    PlayerPrefs.SetInt("FacebookConnected", 1);
                    if (UserDetails.AudioOn)
                    {
                        PrimaryAudioSource.Play();
                    }
                }
            });
        }

    }

    public void NotEnoughMoney()
    {
        if (UserDetails.AudioOn)
        {
            TertiaryAudioSource.PlayOneShot(BuyFailed);
        }
    }

    /// <summary>
    /// On success the purchase sound plays and the cost is taken before the shields are added; with
    /// too little currency nothing changes and only the failure sound plays.
    /// </summary>
    public void BuyShields()
    {
        if (UserDetails.playerdetails.Currency < shieldCost)
        {
            NotEnoughMoney();
            return;
        }

        TertiaryAudioSource.PlayOneShot(ShieldBuySuccessful);

        UserDetails.playerdetails.Currency -= shieldCost;

        UserDetails.playerdetails.amountOfShields += numberOfShieldsToBuy;
    }

    /// <summary>
    /// Goes to the main menu first and switches to character selection 0.01 seconds later.
    /// </summary>
    public void InGameCharacterSelectButtonPressed()
    {
        if (playpressed == true)
            return;


        MenuState = MenuStateEnum.Menu_Main;
        Timer.In(.01f, DelayCharacterSelect);
    }

    /// <summary>
    /// Overwrites the return state recorded by the setter with LevelComplete, which the back
    /// handlers treat as the signal to go to the overworld.
    /// </summary>
    public void DelayCharacterSelect()
    {
        MenuState = MenuStateEnum.Menu_CharacterSelection;
        _lastMenuState = MenuStateEnum.LevelComplete;
    }

    public void MenuButtonPressed()
    {
        MenuState = MenuStateEnum.Menu_Main;
    }

    public void BackButtonPressed()
    {
        if (playpressed == true)
            return;

        // Character selection opened from the game has the LevelComplete marker as its return
        // state, so Back goes to the overworld instead.
        if (_menuState == MenuStateEnum.Menu_CharacterSelection && _lastMenuState == MenuStateEnum.LevelComplete)
        {
            MenuState = MenuStateEnum.Overworld;
        }
        else
        {
            MenuState = _lastMenuState;
        }
    }

    public void BackButtonFromGatcha()
    {
        if (playpressed == true)
            return;

        // Gatcha opened from character selection goes back there; otherwise the same rules as
        // BackButtonPressed apply.
        if (GatchaFromCharacterSelect == true)
        {
            MenuState = MenuStateEnum.Menu_CharacterSelection;
        }
        else
        {
            if (_menuState == MenuStateEnum.Menu_CharacterSelection && _lastMenuState == MenuStateEnum.LevelComplete)
            {
                MenuState = MenuStateEnum.Overworld;
            }
            else
            {
                MenuState = _lastMenuState;
            }
        }
    }

    public void DeathPopUp()
    {
    }

    /// <summary>
    /// Going to the background pauses a running level through TogglePause, which acts only in
    /// InGame_Active.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused && !GamePaused)
        {
            TogglePause();
        }
        // Time stays frozen while the app is paused or the game is paused. On resume with
        // GamePaused true the scale stays 0 until the player unpauses.
        Time.timeScale = isPaused || GamePaused ? 0f : 1f;
    }
    /// <summary>
    /// Only works in InGame_Active; pausing stops screen shake, swaps the pause button for the
    /// pause display and sets time scale to 0.
    /// </summary>
    public void TogglePause()
    {
        if (MenuState != MenuStateEnum.InGame_Active)
            return;

        GamePaused = !GamePaused;


        if (GamePaused)
        {
            ScreenShake.KillShake();
            PauseButton.SetActive(false);
            PauseDisplay.SetActive(true);
            Time.timeScale = 0f;
        }
        else
        {
            Time.timeScale = 1f;
            PauseButton.SetActive(true);
            PauseDisplay.SetActive(false);
        }
    }

    public void AchievementsPressed()
    {
        if (playpressed == true)
            return;

        if (UM_GameServiceManager.Instance.IsConnected == true)
        {
            CharacterManager.Instance.CheckAchievements();
            UM_GameServiceManager.Instance.ShowAchievementsUI();
        }
        else
        {
            UM_GameServiceManager.Instance.Connect();
        }
    }

    public void FirstPlayThrough()
    {
        MenuState = MenuStateEnum.Tutorial;
    }

    public void DisplayTutorial()
    {
        TutorialPopUp.OpenPanelPressed();
    }

    public void HighscoresPressed()
    {
        if (playpressed == true)
            return;

        if (UM_GameServiceManager.Instance.IsConnected == true)
        {
            UM_GameServiceManager.Instance.SubmitScore("Highscores_Leaderboard", UserDetails.playerdetails.Highscore);
            UM_GameServiceManager.Instance.SubmitScore("Arcade_Leaderboard", UserDetails.playerdetails.ArcadeHighscore);
            UM_GameServiceManager.Instance.ShowLeaderBoardsUI();
        }
        else
        {
            UM_GameServiceManager.Instance.Connect();
        }
    }

    /// <summary>
    /// Builds the share message from arcade level and score in arcade mode, or from the session
    /// stats otherwise. The level shown is the stored value plus one, so 0 is shown as 1.
    /// </summary>
    public void SocialSharePressed()
    {
        Analytics.CustomEvent("Used_Generic_Social_Share");
        SessionStats sessionStats = GameManager.Instance.SessionStats;
        string message = string.Empty;

        if (UserDetails.ARCADEMODE == true)
        {
            message = string.Format("I just reached level {0} and scored {1} with {2} on Short Fused! It's explosive! {3}", (UserDetails.ArcadeLevel + 1), UserDetails.ArcadeScore, CharacterManager.Instance.CurrentCharacter.Name, "https://play.google.com/store/apps/details?id=com.example.shortfused&hl=en");
        }
        else
        {
            message = string.Format("I just finished level {0} and scored {1} with {2} on Short Fused! It's explosive! {3}", (sessionStats.level + 1), sessionStats.score, CharacterManager.Instance.CurrentCharacter.Name, "https://play.google.com/store/apps/details?id=com.example.shortfused&hl=en");
        }

        // Storage permission is needed before the share texture is passed to the share call.
        if (PermissionsManager.IsPermissionGranted(AN_Permission.WRITE_EXTERNAL_STORAGE))
        {
            UM_ShareUtility.ShareMedia("Short Fused!", message, shareTexture);
        }
        else
        {
            // The handler starts as null so the delegate can refer to itself; it removes itself on
            // the first result and shares only if write access was granted.
            Action<AN_GrantPermissionsResult> onPermissionResult = null;
            onPermissionResult = delegate (AN_GrantPermissionsResult result) {
                PermissionsManager.ActionPermissionsRequestCompleted -= onPermissionResult;
                if (result.RequestedPermissionsState[AN_Permission.WRITE_EXTERNAL_STORAGE] == AN_PermissionState.GRANTED)
                {
                    UM_ShareUtility.ShareMedia("Short Fused!", message, shareTexture);
                }
            };

            PermissionsManager.ActionPermissionsRequestCompleted += onPermissionResult;
            PermissionsManager.Instance.RequestPermissions(AN_Permission.WRITE_EXTERNAL_STORAGE);
        }
    }

    public void RestorePurchasesPressed()
    {
        if (playpressed == true)
            return;

        IAPManager.Instance.RestorePurchases();
        IAPManager.Instance.CheckPurchases();
    }

    
    /// <summary>
    /// Raises OnCoinsBought on request, without changing the player's currency.
    /// </summary>
    public void CoinsObtained()
    {
        if(OnCoinsBought != null)
        {
            OnCoinsBought();
        }
    }

    /// <summary>
    /// Set while a store purchase is pending so a second request is ignored until
    /// OnPurchaseFinished or EnablePurchasables clears it.
    /// </summary>
    private bool purchaseInProgress = false;
    public void EnablePurchasables()
    {
        purchaseInProgress = false;
    }

    public void PurchaseCoins()
    {
        UM_InAppClient cashier = UM_InAppPurchaseManager.Client;

        // A purchase needs a connected store client, currency below 94999 and no other purchase
        // pending; the handler is subscribed before the purchase call so the result is not missed.
        if (cashier.IsConnected && UserDetails.playerdetails.Currency < 94999 && purchaseInProgress == false)
        {
            purchaseInProgress = true;
            cashier.OnPurchaseFinished += OnPurchaseFinished;
            cashier.Purchase("OneThousandCoins");
        }
    }

    public void PurchaseBoomBank()
    {
        if (UserDetails.playerdetails.PiggyBankCoins > 0)
        {
            UM_InAppClient cashier = UM_InAppPurchaseManager.Client;

            // Requires currency below 99999 minus the bank's balance. For example, with 500 banked
            // the player must hold less than 99499.
            if (cashier.IsConnected && UserDetails.playerdetails.Currency < 99999 - UserDetails.playerdetails.PiggyBankCoins && purchaseInProgress == false)
            {
                purchaseInProgress = true;
                cashier.OnPurchaseFinished += OnPurchaseFinished;
                cashier.Purchase("BoomBank");
            }
        }
    }

    public void TermsofServiceButton()
    {
        Application.OpenURL("http://www.studio.example/termsofservice/");
    }

    public void PrivacyPolicyButton()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }

    public void FeedbackButton()
    {
        Application.OpenURL("http://www.studio.example/support/post-a-ticket/");
    }

    /// <summary>
    /// Unsubscribes and clears the pending flag before checking success, so the next purchase can
    /// begin even after a failed or cancelled one.
    /// </summary>
    private void OnPurchaseFinished(UM_PurchaseResult result) {

        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;
        purchaseInProgress = false;

        if (result.isSuccess) {
            if (result.product.id == "OneThousandCoins") {
                UserDetails.playerdetails.Currency += 1000;
                if (UserDetails.AudioOn)
                {
                    CoinsPurchasedAudio.Play();
                }
                if (OnCoinsBought != null)
                {
                    OnCoinsBought();
                }                
                // The cap is applied after listeners are told, so they run before the currency is
                // clamped to 99999.
                if (UserDetails.playerdetails.Currency > 99999)
                {
                    UserDetails.playerdetails.Currency = 99999;
                }
            }
            else if (result.product.id == "BoomBank")
            {
                // The payout uses the piggy-bank balance at the moment the purchase finishes.
                StartCoroutine(GiveBoomReward(UserDetails.playerdetails.PiggyBankCoins));
            }
        }
    }

    private void PurchaseBoomBankTest()
    {
        StartCoroutine(GiveBoomReward(UserDetails.playerdetails.PiggyBankCoins));
    }

    /// <summary>
    /// Starts the explosion animation, waits 0.75 seconds in real time, then adds the coins in
    /// steps so the balance visibly counts up. Real-time waits keep this running when the time
    /// scale is 0.
    /// </summary>
    private IEnumerator GiveBoomReward(int coins)
    {
        //Grant Reward
        if (coins > 0)
        {
            StartCoroutine(ClaimRewardAnimation());
            yield return new WaitForSecondsRealtime(0.75f);

            while (coins > 0)
            {
                // Each step adds 1 plus a tenth of what is left. This never exceeds the remaining
                // amount, so the total paid equals the bank exactly. Trace for 25: steps of 3, 3,
                // 2, 2 and so on down to 1, ending at 0.
                int removeamount = 1 + (coins / 10);
                UserDetails.playerdetails.Currency += removeamount;
                coins -= removeamount;

                yield return new WaitForSecondsRealtime(0.05f);
            }

            // The bank is emptied only after the whole payout, then listeners are told and the
            // currency is capped at 99999.
            UserDetails.playerdetails.PiggyBankCoins = 0;
            if (OnCoinsBought != null)
            {
                OnCoinsBought();
            }
            if (UserDetails.playerdetails.Currency > 99999)
            {
                UserDetails.playerdetails.Currency = 99999;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Hides the bomb and spawns an explosion below this object. After 0.65 seconds it spawns two
    /// coin particle systems, and 0.75 seconds later it hands them to the attractors and shows the
    /// bomb again.
    /// </summary>
    public IEnumerator ClaimRewardAnimation()
    {
        //Show explosion
        Instantiate(ExplosionParticle, transform.position - new Vector3(0f, 10f, 11f), Quaternion.Euler(new Vector3(210f, 0f, 0f)));
        if (UserDetails.AudioOn)
        {
            SecondaryAudioSource.Play();
        }
        BombObject.SetActive(false);

        // The two real-time waits add up to 0.65 seconds between the explosion and the coins.
        yield return new WaitForSecondsRealtime(0.4f);

        //Show coins that fall
        yield return new WaitForSecondsRealtime(0.25f);
        ParticleSystem coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(0f, 11f, 11f), Quaternion.Euler(new Vector3(270f, 0f, 0f)));
        ParticleSystem coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(0f, 11f, 11f), Quaternion.Euler(new Vector3(270f, 0f, 0f)));


        // Gives the coins time to fall before the attractors pull them in.
        yield return new WaitForSecondsRealtime(0.75f);
        if (UserDetails.AudioOn)
        {
            PrimaryAudioSource.Play();
        }
        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);

        BombObject.SetActive(true);
    }
}
