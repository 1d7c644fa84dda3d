/*
 * Builds and runs the end-of-round screen for arcade, bonus and normal levels. Show may first
 * divert to a forced video, counted per mode against a remote setting, and re-enter itself when
 * the video ends. It then activates the screen and starts the star animation.
 * SetupLevelCompleteScreen picks the layout and writes results into UserDetails: high scores, the
 * per-level star bitmask, total stars and highest level. DoubleCheckPrevention limits most of
 * those writes to once per showing until Hide resets it. The navigation buttons reset arcade
 * totals, hide the screen and change MenuManager state, and the double-coins path chains
 * DoubleCoins, OnRewardVideoComplete, GiveReward and ClaimRewardAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity;
using Gameplay;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelComplete : MonoBehaviour
{
    // Buttons Colours
    private static readonly Color k_buttonColorDisabled = new Color32(60, 60, 60, 255);
    private static readonly Color k_buttonColorEnabled = new Color32(255, 90, 36, 255);

    [Header("UI Elements")]
    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    private GameObject arcadeButtons = null; // Buttons for arcade mode

    [SerializeField]
    private GameObject bonusButtons = null; // Buttons for bonus levels

    [SerializeField]
    private GameObject completeButtons = null; // Buttons for when level is completed

    [SerializeField]
    private GameObject failedButtons = null; // Buttons for when level is failed

    [SerializeField]
    private tk2dUIItem nextButton = null; // Level Complete next button

    [SerializeField]
    private GameObject DoubleCoinsButton = null; // Gives the player double coins if they watch a video

    [SerializeField]
    private GameObject ClaimedButton = null; // displayed after the player receives their reward

    [SerializeField]
    private tk2dTextMesh coinsText = null; // coins collected in last level
    [SerializeField]
    private tk2dTextMesh fruitText = null; // fruits collected in last level
    [SerializeField]
    private tk2dTextMesh wordText = null; // word collected in last level

    [SerializeField]
    private GameObject NormalDisplay = null; // Normal level UI 

    [SerializeField]
    private GameObject BonusDisplay = null; // Bonus level UI

    [SerializeField]
    private GameObject ArcadeDisplay = null; // Arcade level UI

    [SerializeField]
    private tk2dTextMesh arcadecoins = null; // Coins collected in Arcade 

    [SerializeField]
    private tk2dTextMesh arcadefruit = null; // Fruit collected in Arcade

    [SerializeField]
    private tk2dTextMesh arcadeletters = null; // Lettered unlocked in Arcade

    [SerializeField]
    private tk2dTextMesh completeText = null; // Text displayed when a level is completed or failed
     
    [SerializeField]
    private tk2dTextMesh levelText = null; // text in top right of the screen showing the current level

    [SerializeField]
    private tk2dTextMesh gameOverText = null; // text for game over text

    [SerializeField]
    private ScorePulse HighScorePulse = null; // representation of the highscore when achieved

    [SerializeField]
    private ParticleSystem HighScoreParticles = null; // particles displayed when highscore achieved

    [SerializeField]
    private GameObject NoStarsDisplay = null; // special display to be shown when a level is failed

    /// <summary>
    /// Used by index 0 to 2, so it needs at least three entries; star i belongs to objective i, and
    /// its active state also means "already earned" to ObjectiveNotPreviouslyCompleted.
    /// </summary>
    [SerializeField]
    private GameObject[] stars = null; // objects inside the level complete display representing the three stars

    [SerializeField]
    private tk2dSprite[] objectives = null; // level objectives

    /// <summary>
    /// Shown when the current level has a time objective.
    /// </summary>
    [SerializeField]
    private GameObject smallS = null;

    [SerializeField]
    private tk2dTextMesh[] objectiveText = null; // text representation of the objectives

    [SerializeField]
    private PuzzleAnimation puzzleAnim = null; // Animates the letters spinning into the correct positions to form a complete puzzle

    [SerializeField]
    private PopUpPanel GameStartPopUp = null; // The Level Intro PopUp

    [SerializeField]
    private ParticleSystem CoinParticle = null; // Represents coins collected in session

    [SerializeField]
    private ParticleSystem CoinParticle2 = null; // Represents coins collected in session

    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor = null; // Reference to coin particle attractor (bonus round)

    [SerializeField]
    private CoinParticleAttractor coinParticleAttractor2 = null; // Reference to coin particle attractor (bonus round)


    [SerializeField]
    private AudioSource audiosource = null;

    [SerializeField]
    private AudioSource celebrationAudioSource = null;

    [SerializeField]
    private GameObject starGameObject = null;

    /// <summary>
    /// Set by the arcade branch of SetupLevelCompleteScreen and read at its end to start the
    /// delayed celebration.
    /// </summary>
    bool HighScoreReached = false;
    /// <summary>
    /// The last value passed to SetupLevelCompleteScreen, reused when Show rebuilds the screen.
    /// </summary>
    bool Complete = false;
    /// <summary>
    /// Set only for a passed level whose next level needs a character other than the selected one;
    /// it keeps its last value when no next level exists.
    /// </summary>
    bool NextLevelLockedByStars = false;
    /// <summary>
    /// True at start and after each Hide; a build clears it, so stat writes, totalStars increments
    /// and most analytics run once per showing.
    /// </summary>
    bool DoubleCheckPrevention = true;
    /// <summary>
    /// Stops CheckForcedAdvert from counting twice in one showing, including the second Show call
    /// made by ForcedAdvertComplete; Hide clears it.
    /// </summary>
    bool CheckedForcedAd = false;
    /// <summary>
    /// Set by SetupLevelCompleteScreen and cleared by the navigation buttons; while it is set, Show
    /// rebuilds the layout itself.
    /// </summary>
    bool AlreadyShown = false;

    public bool IsShown
    {
        get;
        private set;
    }

    /// <summary>
    /// Unsubscribes itself first, so it runs once per forced video, and retries Show whatever
    /// success reports; CheckedForcedAd makes that retry skip the advert check.
    /// </summary>
    private void ForcedAdvertComplete(bool success)
    {
        AdsHelper.OnRewardVideoComplete -= ForcedAdvertComplete;
        Show();
    }

    /// <summary>
    /// Returns true when it started a forced video and Show must stop. For example, with
    /// QuestForcedAdEvery at 3, counts 1 and 2 return false, and 3 plays the video and resets the
    /// count to 0. A setting of 0, the default when absent, turns this off. If no GameOver video is
    /// available the count is kept, so the next showing tries again.
    /// </summary>
    bool CheckForcedAdvert() 
    {
        if( CheckedForcedAd )
        {
            return false;
        }

        CheckedForcedAd = true;
      
        if( UserDetails.ARCADEMODE )
        {
            ++UserDetails.ForcedAdArcadeCount;
            // The log reads the setting with -1 as its default, so an absent key shows as -1,
            // while the check below uses 0.
            Debug.LogFormat("CheckForcedAdvert: Arcade = {0}/{1}", UserDetails.ForcedAdArcadeCount, RemoteSettings.GetInt("ArcadeForcedAdEvery", -1));

            int number = RemoteSettings.GetInt("ArcadeForcedAdEvery", 0);

            if( number == 0 || UserDetails.ForcedAdArcadeCount < number )
            {
                return false;
            }
        }
        else 
        {
            ++UserDetails.ForcedAdQuestCount;
            Debug.LogFormat("CheckForcedAdvert: Quest = {0}/{1}", UserDetails.ForcedAdQuestCount, RemoteSettings.GetInt("QuestForcedAdEvery", -1));

            int number = RemoteSettings.GetInt("QuestForcedAdEvery", 0);

            if( number == 0 || UserDetails.ForcedAdQuestCount < number )
            {
                return false;
            }
        }

        if( AdsHelper.IsAvailable(AdsHelper.ePlacement.GameOver) )
        {
            if( UserDetails.ARCADEMODE )
            {
                UserDetails.ForcedAdArcadeCount = 0;
            }
            else 
            {
                UserDetails.ForcedAdQuestCount = 0;
            }

            AdsHelper.OnRewardVideoComplete += ForcedAdvertComplete;
            AdsHelper.ShowVideo(AdsHelper.ePlacement.GameOver);
            return true;
        }

        return false;
    }

    private void Awake()
    {
        // The subscription lasts until OnDestroy, and the screen starts inactive until Show
        // activates it.
        AdsHelper.OnRewardVideoComplete += OnRewardVideoComplete;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        AdsHelper.OnRewardVideoComplete -= OnRewardVideoComplete;
    }

    public void Hide()
    {
        // Hiding an already hidden screen changes nothing, so the flags below are reset only once
        // per showing.
        if (!IsShown)
        {
            return;
        }

        IsShown = false;
        DoubleCheckPrevention = true;
        CheckedForcedAd = false;

        gameObject.SetActive(false);
        puzzleAnim.gameObject.SetActive(false);
        puzzleAnim.enabled = false;
        // DisableButtons also hides the stars, so the next build starts only from the stored
        // bitmask.
        DisableButtons();
    }
     
    public void Show()
    {
        // The advert check comes before the IsShown test; when a video starts, the screen stays
        // inactive until ForcedAdvertComplete calls Show again.
        if(CheckForcedAdvert())
        {
            return;
        }

        if( IsShown )
        {
            return;
        }

        IsShown = true;
         
        gameObject.SetActive(true);
        // Started after SetActive, since Unity cannot start a coroutine on an inactive object.
        StartCoroutine(StarPops());

        // The screen is rebuilt here only if an earlier build exists; a first showing is built by
        // a SetupLevelCompleteScreen call.
        if(AlreadyShown)
        {
            SetupLevelCompleteScreen( Complete );
        }
    }

    // Enables the correct button sets
    public void ActivateCompleteButtons()
    {
        arcadeButtons.SetActive(false);
        bonusButtons.SetActive(false);
        completeButtons.SetActive(true);
        failedButtons.SetActive(false);

        // A locked next button loses its collider and colour cycling and turns grey, so it can't
        // be pressed.
        nextButton.GetComponent<Collider>().enabled = !NextLevelLockedByStars;
        nextButton.GetComponent<ColourCycle>().enabled = !NextLevelLockedByStars;
        nextButton.GetComponent<tk2dSlicedSprite>().color = !NextLevelLockedByStars ? k_buttonColorEnabled : k_buttonColorDisabled;
    }
    // Enables the correct button sets
    public void ActivateBonusButtons()
    {
        arcadeButtons.SetActive(false);
        bonusButtons.SetActive(true);
        completeButtons.SetActive(false);
        failedButtons.SetActive(false);
        // Stays hidden until GiveReward shows it after a successful double-coins video.
        ClaimedButton.SetActive(false);
    }

    // Enables the correct button sets
    public void ActivateArcadeButtons()
    {
        arcadeButtons.SetActive(true);
        bonusButtons.SetActive(false);
        completeButtons.SetActive(false);
        failedButtons.SetActive(false);
    }

    // Enables the correct button sets
    public void ActivateFailButtons()
    {
        arcadeButtons.SetActive(false);
        bonusButtons.SetActive(false);
        completeButtons.SetActive(false);
        failedButtons.SetActive(true);
    }

    // Enables the correct button sets
    public void DisableButtons()
    {
        arcadeButtons.SetActive(false);
        bonusButtons.SetActive(false);
        completeButtons.SetActive(false);
        failedButtons.SetActive(false);
        // Stars must be hidden here because ObjectiveNotPreviouslyCompleted treats an active star
        // as already earned.
        stars[0].SetActive(false);
        stars[1].SetActive(false);
        stars[2].SetActive(false);
    }

    /// <summary>
    /// Writes the objective label, then returns true only when the star was inactive and the
    /// objective is met this session, lighting the star as it does so. An already active star
    /// returns false and stays on, and an unmet objective leaves it off. The result means "newly
    /// earned", which lets the caller add to totalStars without counting stored stars twice.
    /// </summary>
    public bool ObjectiveNotPreviouslyCompleted(SessionStats sessionStats, Level.Objective objectiveType, GameObject star, tk2dSprite objectiveSprite, tk2dTextMesh objectiveTextMesh)
    {
        bool objectiveResult = false;

        switch (objectiveType)
        {
            case Level.Objective.Word:
                objectiveTextMesh.text = "Make A Word";
                objectiveResult = sessionStats.wordComplete;
                if (star.activeSelf)
                {
                    return false;
                }
                star.SetActive(objectiveResult);
                return star.activeSelf;

            case Level.Objective.Fruits:
                int fruitTarget = GameManager.Instance.GetTarget(sessionStats);
                // For example, a target of 3 with 3 fruits collected meets it, and a target of 1
                // gets the singular label.
                objectiveResult = sessionStats.fruitsCollected >= fruitTarget;

                if (fruitTarget <= 1)
                {
                    objectiveTextMesh.text = "Collect " + fruitTarget + " fruit";
                }
                else
                {
                    objectiveTextMesh.text = "Collect " + fruitTarget + " Fruits";
                }
                if (star.activeSelf)
                {
                    return false;
                }
                star.SetActive(objectiveResult);
                return star.activeSelf;


            case Level.Objective.ColourIn:
                objectiveResult = sessionStats.allTilesPainted;
                objectiveTextMesh.text = "Painted all tiles";
                if (star.activeSelf)
                {
                    return false;
                }
                star.SetActive(objectiveResult);
                return star.activeSelf;


            case Level.Objective.Time:
                objectiveTextMesh.text = "Finish in 25";
                // Met only with more than five seconds left and no continue taken; a timeLeft of 5
                // fails.
                objectiveResult = sessionStats.timeLeft > 5 && !sessionStats.ContinueTaken;
                if (star.activeSelf)
                {
                    return false;
                }
                star.SetActive(objectiveResult);
                return star.activeSelf;


            default:
                // Any other objective value throws.
                throw new ArgumentOutOfRangeException("objectiveType", objectiveType, null);
        }
    }

    public void SetupLevelCompleteScreen(bool complete)
    {
        // Storing complete and AlreadyShown lets Show rebuild this same result after a Hide.
        Complete = complete;
        AlreadyShown = true;
        SessionStats sessionStats = GameManager.Instance.SessionStats;

        if (UserDetails.ARCADEMODE)
        {
            NormalDisplay.SetActive(false);
            BonusDisplay.SetActive(false);
            ArcadeDisplay.SetActive(true);
            puzzleAnim.gameObject.SetActive(false);

            arcadecoins.text = UserDetails.ArcadeCoins.ToString();
            arcadefruit.text = UserDetails.ArcadeFruit.ToString();
            arcadeletters.text = UserDetails.ArcadeLetters.ToString();
            ActivateArcadeButtons();

    
            // Guards one-time work for this showing: the high score is compared and stored, and
            // the run's end is recorded, only once even if the screen is rebuilt.
            if (DoubleCheckPrevention)
            {
                if (UserDetails.ArcadeScore > UserDetails.playerdetails.ArcadeHighscore) //If new highscore
                {
                    HighScoreReached = true;
                    // The stored best becomes this score, so a rebuild after Hide compares equal
                    // and doesn't celebrate again.
                    UserDetails.playerdetails.ArcadeHighscore = UserDetails.ArcadeScore;
                    MusicManager.Instance.PlayHighscoresJingle();

                }
                else
                {
                    HighScoreReached = false;

                    // Without a new best, the score pulse is shrunk to 0.8.
                    HighScorePulse.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                }
                AnalyticsHelper.Instance.Event("Ended_Arcade", new Dictionary<string, object>()
                    {
                        {"Level",UserDetails.ArcadeLevel},
                        {"Score", UserDetails.ArcadeScore}
                    });
                DoubleCheckPrevention = false;
            }
            // This is outside the guard; raising a maximum again changes nothing.
            if (UserDetails.ArcadeLevel > UserDetails.playerdetails.ArcadeHighestLevel)
            {
                UserDetails.playerdetails.ArcadeHighestLevel = UserDetails.ArcadeLevel;
            }
            gameOverText.gameObject.SetActive(true);
            gameOverText.text = "Game\nOver";
            // Color.clear hides the level and result text while their objects stay active.
            levelText.color = Color.clear;
            completeText.color = Color.clear;
        }
        else
        {

            NormalDisplay.SetActive(!sessionStats.isBonusLevel);
            BonusDisplay.SetActive(sessionStats.isBonusLevel);
            ArcadeDisplay.SetActive(false);
            puzzleAnim.gameObject.SetActive(!sessionStats.isBonusLevel);

            if (!sessionStats.isBonusLevel)
            {
                puzzleAnim.enabled = true;
                puzzleAnim.SetPiecesActive(sessionStats.bitColoursCollected);
            }
            if (sessionStats.isBonusLevel)
            {

                coinsText.text = sessionStats.coinsCollected.ToString();
                fruitText.text = sessionStats.fruitsCollected.ToString();
                wordText.text = sessionStats.wordCollected;
                // Offered only when a DoubleCoins video is ready.
                DoubleCoinsButton.SetActive(AdsHelper.IsAvailable(AdsHelper.ePlacement.DoubleCoins) );
                gameOverText.text = "BONUS";
                gameOverText.gameObject.SetActive(true);
                levelText.color = Color.clear;
                completeText.color = Color.clear;
                // The reported level number is 1-based.
                AnalyticsHelper.Instance.Event("Ended_Bonus_Level", new Dictionary<string, object>()
                {
                    {"Level", sessionStats.level+1},
                    {"Coins", sessionStats.coinsCollected}
                });
                ActivateBonusButtons();
            }
            else // not a bonus level
            {
                levelText.text = string.Format("Level {0}", sessionStats.level + 1);
                levelText.color = Color.white;
                gameOverText.gameObject.SetActive(false);


                int starCount = 0;
                for (int i = 0; i < 3; i++)
                {
                    int starMask = 1 << i; // Used to determine which stars have previously been achieved per level

                    // Bit i of levelStars[level] records star i; a stored value of 5 (binary 101)
                    // lights stars 0 and 2 before any objective is checked.
                    if ((starMask & UserDetails.playerdetails.levelStars[sessionStats.level]) == starMask) // Check if star has been achieved
                    {
                        stars[i].SetActive(true); // Display these stars
                    }

                    // The order of the && terms matters. The guard stops objectives from being
                    // checked again on a rebuild. The objective check runs, and may light a star,
                    // before complete is tested, so a failed run still shows objectives met this
                    // time but adds nothing to totalStars.
                    if (DoubleCheckPrevention && ObjectiveNotPreviouslyCompleted(sessionStats, LevelController.Instance.CurrentLevel.LevelObjectives(i), stars[i], objectives[i], objectiveText[i]) && complete)
                    {
                        // Update Total Stars
                        UserDetails.playerdetails.totalStars++;
                    }

                    objectives[i].SetSprite(stars[i].activeSelf ? "Tick_Icon" : "Cross_Icon");


                    if (stars[i].activeSelf)
                    {
                        // This counts stored stars as well as new ones.
                        ++starCount;
                    }
                }

                if(DoubleCheckPrevention)
                {
                    // One-time work for this showing: the time marker and the end-of-level
                    // analytics.
                    smallS.SetActive(LevelController.Instance.CurrentLevel.HasTimeObjective());

                    if (sessionStats.level == 0) //If the player just finished the tutorial
                    {
                        AnalyticsHelper.Instance.Event("Tutorial_Complete");
                    }

                    AnalyticsHelper.Instance.Event("Ended_Level", new Dictionary<string, object>()
                        {
                            { "Complete", complete },
                            {"Level", sessionStats.level+1},
                            {"Score", sessionStats.score},
                            {"Stars", starCount},
                            {"Used_Continue", sessionStats.ContinueTaken}
                        });
                }
                // Cleared after the loop, so a later build in this showing shows stored stars
                // without checking objectives again.
                DoubleCheckPrevention = false;

                // A pass needs complete and at least one star, stored ones included; completing
                // with only the word objective met gives 1 and passes, while completing with none
                // shows the failed layout.
                if (starCount > 0 && complete) // Completed with at least one star
                {
                    for (int i = 0; i < 3; i++)
                    {
                        objectives[i].SetSprite(stars[i].activeSelf ? "Tick_Icon" : "Cross_Icon");

                        int starMask = 1 << i; // Used to determine which stars have previously been achieved per level

                        if (stars[i].activeSelf)
                        {
                            // OR only adds bits, so stored stars are never removed; stored 1 plus
                            // a new star 2 gives 5. Bits are written only on a pass, so stars lit
                            // in a failed run are not kept.
                            UserDetails.playerdetails.levelStars[sessionStats.level] |= starMask;
                        }
                    }
                    UserDetails.SetLevelScore(sessionStats.level, sessionStats.score);

                    // Levels beyond the last index are skipped. NextLevelLockedByStars is set
                    // only for a next level that needs another character; any other next level
                    // clears it.
                    if (GameManager.Instance.Levels.Length > sessionStats.level + 1)
                    {
                        var level = GameManager.Instance.Levels[sessionStats.level + 1];
                        // The required character is compared with the character currently
                        // selected.
                        if (level.RequiresCharacter && CharacterManager.Instance.CurrentCharacter.CharacterID != level.CharacterID)
                        {
                            NextLevelLockedByStars = true;
                        }
                        else
                        {
                            NextLevelLockedByStars = false;
                        }
                    }

                    completeText.text = "PASSED";
                    completeText.color = Color.white;
                    ActivateCompleteButtons();
                    NoStarsDisplay.gameObject.SetActive(false);
                    starGameObject.SetActive(true);

                    // HighestLevel holds the 1-based number of the highest passed level and only
                    // grows.
                    if (sessionStats.level + 1 > UserDetails.playerdetails.HighestLevel && starCount > 0 && complete)
                    {
                        UserDetails.playerdetails.HighestLevel = sessionStats.level + 1;
                    }

                }
                else
                {
                    completeText.text = "Failed";
                    completeText.color = Color.white;
                    ActivateFailButtons();
                    NoStarsDisplay.SetActive(true);
                    starGameObject.SetActive(false);

                    // On a failed normal level, the best score is kept in bonuslevelScores at this
                    // level's index.
                    if (sessionStats.score > UserDetails.playerdetails.bonuslevelScores[sessionStats.level])
                    {
                        UserDetails.playerdetails.bonuslevelScores[sessionStats.level] = sessionStats.score;
                    }
                    
                }
            }
        }

        if( HighScoreReached )
        {
            // The celebration happens only in arcade mode, 0.2 s after the build.
            if( UserDetails.ARCADEMODE )
            {
                Timer.In(0.2f, HighScoreCelebration);
            }
        }

        // Progress is saved here only when CanUnlockStarCharacter returns true.
        if (CharacterManager.Instance.CanUnlockStarCharacter())
        {
            UserDetails.Instance.SaveGameProgress();
        }
    }

    /// <summary>
    /// Waits 2.75 s, then pulses each active star 0.2 s apart, skipping inactive ones without
    /// delay; with stars 0 and 2 lit, they pulse at 2.75 s and 2.95 s.
    /// </summary>
    IEnumerator StarPops()
    {
        yield return new WaitForSeconds(2.75f);

        for( int i = 0; i < 3; ++i )
        {
            if (stars[i].activeSelf)
            {
                TweenStar(stars[i].transform);
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return null;
    }

    void TweenStar( Transform transform )
    {
        // Each call builds a new chain: scale to 2 over 0.4 s, hold 0.4 s, then back to 1 over 0.3
        // s, 1.1 s in all.
        var scaleOut = new GoTween( transform, 0.4f, new GoTweenConfig().scale(2) );
        var scaleIn = new GoTween(transform, 0.3f, new GoTweenConfig().scale(1));

        GoTweenChain stairway = new GoTweenChain();
        stairway.append( scaleOut ).appendDelay( 0.4f ).append( scaleIn );
        stairway.play();
    }

    private void HighScoreCelebration()
    {
        HighScoreParticles.Play();
        HighScorePulse.PulseOutAndReturn(1.3f);

        // Particles and pulse always play, but the sound plays only when audio is on.
        if (UserDetails.AudioOn)
        {
            celebrationAudioSource.Play();
        }
    }

    /// <summary>
    /// Clears the arcade run totals and rebuilds the arcade levels; the back, home and next buttons
    /// call it even outside arcade mode.
    /// </summary>
    private void ResetArcade()
    {
        GameManager.Instance.InitArcadeLevels();

        UserDetails.ArcadeCoins = 0;
        UserDetails.ArcadeFruit = 0;
        UserDetails.ArcadeLetters = 0;
        UserDetails.ArcadeScore = 0;
        UserDetails.ArcadeLevel = 0;
        MusicManager.Instance.AlreadyReachedHighScore = false;

    }

    public void BackButton()
    {
        // Clearing AlreadyShown before Hide stops the next Show from rebuilding this result.
        AlreadyShown = false;
        ResetArcade();
        Hide();
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Overworld;
    }

    public void HomeButton()
    {
        AlreadyShown = false;
        ResetArcade();
        Hide();
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Menu_Main;
    }

    /// <summary>
    /// This doesn't hide the screen or clear AlreadyShown, and it resets arcade totals only in
    /// arcade mode.
    /// </summary>
    public void LevelCompleteCharacterSelect()
    {
        if (UserDetails.ARCADEMODE)
        {
            ResetArcade();
        }
        MenuManager.Instance.CharacterSelectButtonPressed();
    }

    public void ReplayButton()
    {
        AlreadyShown = false;
        // An arcade replay restarts at level 0 through the pre-game display, with the intro popup
        // after one second; other modes replay the current level straight into play.
        if (UserDetails.ARCADEMODE)
        {
            ResetArcade();
            GameManager.Instance.CurrentLevel = 0;
            MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.PreGame_Display;
            Timer.In(1.0f, GameStartPopUp.OpenPanelPressed);
        }
        else
        {
            MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_Active;
        }
        // This reads CurrentLevel after the arcade reset, so arcade spawns level 0.
        GameManager.Instance.SpawnLevel(GameManager.Instance.CurrentLevel, true);
        Hide();
    }

    public void NextButton()
    {
        // At the last level there is no next level and the player goes to the main menu.
        if (GameManager.Instance.CurrentLevel < GameManager.Instance.LevelCount - 1)
        {
            int newLevel = GameManager.Instance.CurrentLevel + 1;
            Level level = GameManager.Instance.Levels[newLevel];
            // A next level that needs a different character sends the player to the overworld
            // without spawning it.
            if (level.RequiresCharacter && level.CharacterID != CharacterManager.Instance.CurrentCharacter.CharacterID)
            {
                MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Overworld;
            }
            else
            {
                MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.PreGame_Display;
                Timer.In(1.0f, GameStartPopUp.OpenPanelPressed);
                GameManager.Instance.SpawnLevel(newLevel, true);
            }
            // Whichever branch ran, the screen is reset and hidden.
            AlreadyShown = false;
            ResetArcade();
            Hide();
        }
        else
        {
            AlreadyShown = false;
            ResetArcade();
            MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Menu_Main;
            Hide();
        }
    }

    #region Bonus Rounds

    public void DoubleCoins()
    {
        // The flag marks the next reward video as the double-coins one for the shared completion
        // handler.
        UserDetails.DoubleCoinsAdvert = true;

        AdsHelper.ShowVideo(AdsHelper.ePlacement.DoubleCoins);
    }

    /// <summary>
    /// Shares the reward event with ForcedAdvertComplete, and acts only in the LevelComplete menu
    /// state with DoubleCoinsAdvert set, which CheckForcedAdvert never sets. The flag is cleared
    /// even on failure, so a later video isn't mistaken for this one.
    /// </summary>
    private void OnRewardVideoComplete(bool success)
    {
        if (MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.LevelComplete)
        {
            if (UserDetails.DoubleCoinsAdvert)
            {
                UserDetails.DoubleCoinsAdvert = false;

                if (success)
                {
                    StartCoroutine(GiveReward());
                }

                return;
            }
        }
    }

    IEnumerator GiveReward()
    {
        // Waits for the video to close before swapping the buttons and playing the coin animation.
        yield return new WaitUntil(() => !AdsHelper.IsAdShown);

        {
            // we need to double the coins...
            DoubleCoinsButton.SetActive(false);
            ClaimedButton.SetActive(true);
            StartCoroutine(ClaimRewardAnimation());
            AnalyticsHelper.Instance.Event("Doubled_Coins_Advert");
        }
    }

    public IEnumerator ClaimRewardAnimation()
    {
        // Real-time waits keep this running even when timeScale is 0. Particles spawn 4 units
        // below the screen, are attracted after 0.75 s, and the sound and totals follow 1.35 s
        // later, about 2.6 s in all.
        yield return new WaitForSecondsRealtime(0.5f);
        ParticleSystem coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(0, 4, 0), Quaternion.Euler(new Vector3(270, 0, 0)));
        ParticleSystem coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(0, 4, 0), Quaternion.Euler(new Vector3(270, 0, 0)));
        yield return new WaitForSecondsRealtime(0.75f);
        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);
        yield return new WaitForSecondsRealtime(1.35f);
        if (UserDetails.AudioOn) // Success Noise
        {
            audiosource.Play();
        }

        // The label shows double while Currency gains one more coinsCollected; 40 collected gives
        // a label of 80 and 40 more coins.
        coinsText.text = (GameManager.Instance.SessionStats.coinsCollected*2).ToString();
        UserDetails.playerdetails.Currency += GameManager.Instance.SessionStats.coinsCollected;
    }

    #endregion
}
