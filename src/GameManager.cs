/*
 * Runs a play session: it builds normal, bonus and arcade levels through the LevelController,
 * tallies score and pickups in SessionStats (or in the UserDetails arcade counters while arcade
 * mode is on), and plays the victory and failure sequences that hand control to the menus. In
 * Awake it subscribes to static events from LevelController, Player, Enemy, Bit, Coin, Fruit,
 * Letter and Powerup, so gameplay objects report to it without holding a reference. SpawnLevel and
 * SpawnBonusLevel set the session fields that PhysicalLevelSpawn then reads to pick which level to
 * build. Update counts down the bit-combo and powerup timers that reset the combo and the score
 * multiplier. Its own static events announce game start and end and round start and end.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(LevelController))]
public class GameManager : MonoBehaviour
{
    static GameManager instance;
    public static GameManager Instance {
        get {
            // Falls back to searching the scene when Instance is read before Awake has assigned
            // the field.
            return instance ?? (instance = FindObjectOfType<GameManager>());
        }
    }

    /// <summary>
    /// Raised by SpawnOverworld, while OnGameEnd is raised by SetMainMenu.
    /// </summary>
    public static event Action OnGameBegin;
    public static event Action OnGameEnd;
    /// <summary>
    /// Raised when the player first gives input on a spawned level; OnRoundEnd is raised at the
    /// start of both Failure and Victory.
    /// </summary>
    public static event Action OnRoundBegin;
    public static event Action OnRoundEnd;

    /// <summary>
    /// Seconds a bit combo survives: OnBitCollected refills bitComboTimer to this, and Update
    /// clears the combo once the timer drops below zero.
    /// </summary>
    public const float bitComboDuration = 3;

    public const int scorePerTime = 25;
    public const int scorePerEnemy = 50;
    public const int scorePerBit = 50;
    public const int scorePerCoin = 1;
    public const int scorePerFruit = 50;
    public const int scorePerLetter = 50;
    public const int scorePerPowerup = 50;
    public const int scoreForAllBits = 0;
    public const int scoreForAllFruit = 500;
    public const int scoreForAllLetters = 500;
    /// <summary>
    /// Multiplied by the player's coin multiplier and credited to both Currency and PiggyBankCoins
    /// in OnAllLettersCollected.
    /// </summary>
    public const int coinsForAllLetters = 10;
    /// <summary>
    /// Lifts score and "+1s" pop-ups above the player's position.
    /// </summary>
    public static readonly Vector3 scoreTextOffset = new Vector3(0, 0.5f, 0);

    [SerializeField] CloudSpriteController cloudController = null;
    [SerializeField] Overworld overworld = null;

    [SerializeField] Level[] levels = null;
    [SerializeField] Level[] bonusLevels = null;
    [SerializeField] Level[] arcadeLevels = null;

    [Header("Prefabs")]
    [SerializeField] PopUpText scoreTextPrefab = null;
    [SerializeField] PopUpText bonusTimePrefab = null;
 
    [Header("Audio")]
    [SerializeField] AudioSource audioSourceBitCombo = null;
    [SerializeField] AudioClip audioBitCombo = null;
    [SerializeField] AudioClip audioBitComboMax = null;
    [SerializeField] AudioClip audioTimeBonus = null;
    [SerializeField] AudioClip audioLevelTransition = null;
    [SerializeField] AudioClip audioError = null;
    [SerializeField] AudioClip ShieldPowerUpClip = null;
    [Header("UI")]
    [SerializeField] LevelComplete levelComplete = null;
    [SerializeField] PowerUpRunningOut powerupRunningOut = null;
    public LevelTimer levelTimer = null;

    [SerializeField] tk2dTextMesh completeText = null;
    [SerializeField] tk2dTextMesh getreadyText = null;
    [SerializeField] PopUpPanel GameStartPopUp = null;
    [SerializeField] AchievementPopUp AchievementPanel;

    public LevelController levelController;
    public SessionStats sessionStats;
    /// <summary>
    /// Both timers are decremented every frame in Update and go negative when idle; a negative
    /// value is what triggers the combo and multiplier resets.
    /// </summary>
    float bitComboTimer;
    float powerupTimer;
    public tk2dTextMesh LevelText;

    /// <summary>
    /// 1 normally and 2 while a Score powerup runs; it drops back to 1 when powerupTimer expires or
    /// when a shield replaces a running powerup.
    /// </summary>
    int scoreMultiplier = 1;


    public bool IsBonusLevel {
        get {
            return sessionStats.isBonusLevel; 
        }
        private set {
            sessionStats.isBonusLevel = value;
        }
    }

    public int CurrentLevel {
        get {
            return sessionStats.level;
        }
        set {
            sessionStats.level = value;
        }
    }

    public int LevelCount => levels.Length;
    public int BonusLevelCount => bonusLevels.Length;

    public SessionStats SessionStats {
        get {
            return sessionStats;
        }
    }

    /// <summary>
    /// Returns a shallow copy so callers cannot reorder the serialized array, though the Level
    /// objects themselves are shared.
    /// </summary>
    public Level[] Levels {
        get {
            return levels.Clone() as Level[];
        }
    }

    public Level[] BonusLevels {
        get {
            return bonusLevels.Clone() as Level[];
        }
    }

    public Level[] ArcadeLevels
    {
        get
        {
            return arcadeLevels.Clone() as Level[];
        }
    }
    

    /// <summary>
    /// Tears down the player and level and shows the background of the highest level reached. The
    /// index wraps with a modulo, so with 12 levels a HighestLevel of 14 draws levels[2] but still
    /// passes 14 as the level number.
    /// </summary>
    public void SetMainMenu()
    {
        if (levelController.Player != null)
        {
            levelController.Player.Despawn();
        }
        levelTimer.Reset ();
        levelController.Despawn ();
		cloudController.StartContinuousCycle(2.5f);

        if (UserDetails.AudioOn && audioLevelTransition) {
            AudioSource.PlayClipAtPoint(audioLevelTransition, Vector3.zero);
		}
		getreadyText.gameObject.SetActive(false);

		overworld.enabled = false;
        int i = UserDetails.playerdetails.HighestLevel;
        levelController.SpawnBackground (levels [i % levels.Length], i);

        OnGameEnd?.Invoke();

    }

    /// <summary>
    /// With newInit a fresh SessionStats is created, which drops the previous score and counters;
    /// without it they carry over. The tutorial is switched on only in arcade mode on arcade level
    /// 0.
    /// </summary>
    public void SpawnLevel(int level, bool newInit = false)
    {
        if (UserDetails.AudioOn && audioLevelTransition)
        {
            AudioSource.PlayClipAtPoint(audioLevelTransition, Vector3.zero);
        }


        if (newInit)
        {
            sessionStats = new SessionStats();
            Instance.sessionStats.bitColoursCollected = new List<int>();
            Instance.sessionStats.ContinueTaken = false;
        }

        sessionStats.isBonusLevel = false;
        CurrentLevel = level;
        UserDetails.TutorialActive = UserDetails.ARCADEMODE ? UserDetails.ArcadeLevel == 0 : false;
        cloudController.SetToNormal();
        PhysicalLevelSpawn();

    }

    /// <summary>
    /// Reads isBonusLevel before ARCADEMODE, so a bonus level takes priority over arcade mode.
    /// fruitsCollected is cleared here because OnFruitCollected compares it against 8 to award the
    /// all-fruit bonus.
    /// </summary>
    public void PhysicalLevelSpawn()
    {
        overworld.enabled = false;
        sessionStats.fruitsCollected = 0;
		if (sessionStats.isBonusLevel)
        {
            levelController.SpawnBonus(bonusLevels[CurrentLevel % bonusLevels.Length], CurrentLevel);
            levelTimer.gameObject.SetActive(true);

            AnalyticsHelper.Instance.Event("Started_Bonus_Level", new Dictionary<string, object> {
                { "Level", CurrentLevel +1}
            });
        }
        else if (UserDetails.ARCADEMODE)
        {
            levelController.Spawn(ChooseArcadeLevel(), CurrentLevel);
            AnalyticsHelper.Instance.Event("Started_Arcade_Level", new Dictionary<string, object> { { "Arcade Level", UserDetails.ArcadeLevel } });
        }
        else
        {
            levelController.Spawn(levels[CurrentLevel % levels.Length], CurrentLevel);
            // Stored one-based, so level index 0 is saved as 1.
            UserDetails.playerdetails.LastLevelPlayed = CurrentLevel + 1;

            AnalyticsHelper.Instance.Event("Started_Level", new Dictionary<string, object> {
                { "Level", CurrentLevel +1}
            });
        }
        // Half a second after spawning, arcade levels after the first show "GO!"; every other case
        // shows "GET READY!".
        if (UserDetails.ARCADEMODE && UserDetails.ArcadeLevel > 0)
        {
            Timer.In(0.5f, SetGo);
        }
        else if (UserDetails.ARCADEMODE)
        {
            Timer.In(0.5f, SetGetReady);
        }
		else
		{
			Timer.In(0.5f, SetGetReady);
		}
    }

    /// <summary>
    /// Draws a level through Random() and removes it, so no level repeats until both pools are
    /// empty: first from the first half of the arcade levels, then from the second half, then
    /// refills both and starts again. The pools must already exist, which PlayArcade ensures by
    /// calling InitArcadeLevels first.
    /// </summary>
    private Level ChooseArcadeLevel()
    {
        Level Result;

        if (ArcadeLevelSet1.Count > 0)
        {
            Result = ArcadeLevelSet1.Random();
            ArcadeLevelSet1.Remove(Result);
        }
        else if (ArcadeLevelSet2.Count > 0)
        {
            Result = ArcadeLevelSet2.Random();
            ArcadeLevelSet2.Remove(Result);
        }
        else
        {
            InitArcadeLevels();
            Result = ArcadeLevelSet1.Random();
            ArcadeLevelSet1.Remove(Result);
        }
        return Result;
    }


    private List<Level> ArcadeLevelSet1;
    private List<Level> ArcadeLevelSet2;
    public void InitArcadeLevels()
    {
        // Integer division splits the levels, so 7 arcade levels give a first pool of 3 and a
        // second pool of 4.
        ArcadeLevelSet1 = ArcadeLevels.Take(ArcadeLevels.Length / 2).ToList();
        ArcadeLevelSet2 = ArcadeLevels.Skip(ArcadeLevels.Length / 2).ToList();
    }

    /// <summary>
    /// Sets isBonusLevel to true before PhysicalLevelSpawn so that its bonus branch is taken, and
    /// resets the level timer and turns the tutorial off for the bonus round.
    /// </summary>
    public void SpawnBonusLevel(int level, bool newInit = false)
    {
        if (newInit) {
            sessionStats = new SessionStats();
            Instance.sessionStats.bitColoursCollected = new List<int>();
        }

        sessionStats.isBonusLevel = true;
        UserDetails.TutorialActive = false;
        levelTimer.Reset ();
        CurrentLevel = level;
        cloudController.StartBonusCycle ();
        PhysicalLevelSpawn();
    }

    public Overworld ReturnOverworld()
    {
        return overworld;
    }

    /// <summary>
    /// Starts a fresh SessionStats, clears any level, enables the overworld and raises OnGameBegin.
    /// </summary>
    public void SpawnOverworld()
    {
        sessionStats = new SessionStats();

        levelTimer.Reset ();
        levelController.Despawn ();
		cloudController.StartContinuousCycle(2.5f);

		overworld.enabled = true;
        if (UserDetails.AudioOn && audioLevelTransition)
        {
            AudioSource.PlayClipAtPoint(audioLevelTransition, Vector3.zero);
        }

        OnGameBegin?.Invoke();
    }

    /// <summary>
    /// In arcade mode points go to UserDetails.ArcadeScore, otherwise to the session score. The
    /// "+N" pop-up appears only when display is true and a player exists, so points are still
    /// counted without a player.
    /// </summary>
    public void AddScore(int scoreToAdd, bool display = true)
    {
        if (UserDetails.ARCADEMODE)
        {
            UserDetails.ArcadeScore += scoreToAdd;
            if (UserDetails.ArcadeScore > UserDetails.playerdetails.ArcadeHighscore)
            {
                // Called on every scoring event while the high score is exceeded. Any single-play
                // guard lives in MusicManager (AlreadyReachedHighScore is cleared in PlayArcade and ResetArcade).
                MusicManager.Instance.PlayHighscoresJingle();
            }
        }
        else
        {
            sessionStats.score += scoreToAdd;
        }
        if (!display)
            return;

        Player player = levelController.Player;
        
        if (player == null)
            return; 

        PopUpText scoreText = Instantiate<PopUpText>(scoreTextPrefab);

        scoreText.transform.position = player.transform.position + scoreTextOffset;
        scoreText.SetText(string.Format("+{0}", scoreToAdd));

    }

    
    /// <summary>
    /// Does nothing without a player that can move, and plays the error clip when no shields are
    /// stocked or one is already active. A running powerup is cancelled first, because the shield
    /// reuses the single powerupTimer and running-out bar.
    /// </summary>
    public void ApplyShield()
    {
        if (LevelController.Instance.Player == null)
            return;

        if (!LevelController.Instance.Player.CanMove)
            return;

        if (UserDetails.playerdetails.amountOfShields < 1 || LevelController.Instance.Player.IsShielded)
        {
            if (UserDetails.AudioOn && audioError)
            {
                AudioSource.PlayClipAtPoint(audioError, Vector3.zero);
            }
            return;
        }

        if (LevelController.Instance.Player.IsPoweredUp)
		{
            scoreMultiplier = 1;
			LevelController.Instance.Player.ResetPowerup ();
			powerupRunningOut.ClearBar ();
		}

        // Spends one stocked shield, and the shield counts toward the session's powerup tally.
        UserDetails.playerdetails.amountOfShields--;
        levelController.ClearPowerupsAndSpawn();


        sessionStats.powerupsCollected++;

        // Because this reuses powerupTimer, the score multiplier reset in Update also waits on the
        // shield's duration.
        powerupTimer = Powerup.GetPowerupDuration(Powerup.ePowerupType.Shield);
        powerupRunningOut.DisplayBar(Powerup.ePowerupType.Shield);
        levelController.Player.ApplyShieldPowerUp ();

        MusicManager.Instance.PlayPowerUp(ShieldPowerUpClip);
    }

    /// <summary>
    /// Uses real-time waits so the sequence still advances if the time scale has been changed. The
    /// achievement panel is shown only outside arcade mode.
    /// </summary>
    IEnumerator Failure()
    {
        OnRoundEnd?.Invoke();
		powerupRunningOut.ClearBar();
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_RoundEnd;
        getreadyText.gameObject.SetActive(false);
        yield return new WaitForSecondsRealtime(0.5f);
		MusicManager.Instance.PlayFailure ();
        yield return new WaitForSecondsRealtime(0.5f);
        levelComplete.SetupLevelCompleteScreen(false);
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.LevelComplete;

        if (!UserDetails.ARCADEMODE)
            AchievementPanel.Show();
    }

    /// <summary>
    /// Shows the complete text, plays the victory music, then converts the whole seconds left on
    /// the timer into points, one second per tick. Bonus levels outside arcade mode get no time
    /// bonus.
    /// </summary>
    IEnumerator Victory()
    {
        OnRoundEnd?.Invoke();
        levelTimer.gameObject.SetActive(true);
        levelTimer.Stablise();
        powerupRunningOut.ClearBar();
        completeText.gameObject.SetActive(true);
        completeText.text = sessionStats.isBonusLevel ? "BONUS COMPLETE!" : "PUZZLE COMPLETE!";
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_RoundEnd;
        yield return new WaitForSecondsRealtime(0.5f);
		MusicManager.Instance.PlayVictory ();
		yield return new WaitForSecondsRealtime(1.75f);
        
        completeText.text ="BONUS!";

        if (UserDetails.ARCADEMODE)
        {
            UserDetails.ArcadeLevel++;

            // The cast truncates, so 12.7 seconds left pays 12 ticks; in arcade each tick adds 25
            // times the multiplier, so 12 seconds at multiplier 1 adds 300, one tick every 0.035
            // seconds.
            int timeLeft = (int)levelTimer.GameTimer;
            sessionStats.timeLeft = timeLeft;
            int TimeMultiplier = 1;
            while (timeLeft > 0)
            {
                if (timeLeft < 5)
                {
                    TimeMultiplier = 2;
                }
                timeLeft--;
                levelTimer.SetTime(timeLeft);
                UserDetails.ArcadeScore += scorePerTime * scoreMultiplier;
                if (UserDetails.AudioOn)
                {
                    AudioSource.PlayClipAtPoint(audioTimeBonus, Vector3.zero);
                }
                yield return new WaitForSecondsRealtime(0.035f);
            }
        }
        else
        {
            if (!Instance.sessionStats.isBonusLevel)
            {
                int timeLeft = (int)levelTimer.GameTimer;
                sessionStats.timeLeft = timeLeft;
                // Records whether every tile was touched before the results screen reads the
                // stats.
                sessionStats.allTilesPainted = levelController.CheckAllTilesTouched();
                int TimeMultiplier = 1;
                while (timeLeft > 0)
                {
                    if (timeLeft < 5)
                    {
                        TimeMultiplier = 2;
                    }
                    timeLeft--;
                    levelTimer.SetTime(timeLeft);
                    sessionStats.score += scorePerTime * scoreMultiplier;
                    if (UserDetails.AudioOn)
                    {
                        AudioSource.PlayClipAtPoint(audioTimeBonus, Vector3.zero);
                    }
                    // Ticks every 0.1 seconds until the value checked before the decrement drops
                    // below 5, after which each tick takes 0.2 seconds.
                    yield return new WaitForSecondsRealtime(0.1f * TimeMultiplier);
                }
            }
        }

        levelTimer.gameObject.SetActive(false);
        completeText.gameObject.SetActive(false);

        // Arcade goes straight to another level with newInit true, so the session stats restart
        // every level while the running totals stay in UserDetails. The level itself comes from
        // ChooseArcadeLevel; newLevel only wraps the stored index back to 0.
        if (UserDetails.ARCADEMODE)
        {
            int newLevel = CurrentLevel + 1;
            if (newLevel > arcadeLevels.Length - 1) newLevel = 0;
            MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_Active;
            SpawnLevel(newLevel, true);
        }
        else
        {
            levelComplete.SetupLevelCompleteScreen(true);
            MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.LevelComplete;
        }
    }



    void OnLevelDespawning()
    {

    }
    void OnLevelSpawned()
    {

    }
    /// <summary>
    /// Reads the zero-based level and checks the thresholds from highest down, so the first match
    /// wins: level 30 returns 5, level 2 returns 1.
    /// </summary>
    public int GetTarget(SessionStats sessionStats)
    {
        if (sessionStats.level >= 90) return 8;           //level 90 onwards

        if (sessionStats.level >= 25) return 5;           //level 25 onwards

        if (sessionStats.level >= 10) return 4;           //level 10 onwards

        if (sessionStats.level >= 3) return 3;            //level 4 onwards

        return 1;                                        //levels 1-3

    }

    /// <summary>
    /// Adds the all-bits award without a pop-up, then starts the victory sequence.
    /// </summary>
    void OnAllBitsCollected()
    {
        AddScore(scoreForAllBits, false);
        UserDetails.Instance.NotFirstPlayThrough();
        StartCoroutine(Victory());
    }

    /// <summary>
    /// Dying on a bonus level ends it as a victory; on other levels it opens the continue prompt,
    /// and a failure is only run if StartFailure is called afterwards.
    /// </summary>
    void OnPlayerKilled(Player player)
    {
        if (sessionStats.isBonusLevel) {
            StartCoroutine(Victory());
        } else {
            MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_Continue;
        }
    }

    /// <summary>
    /// Calls Stablise on the timer before the failure sequence starts.
    /// </summary>
    public void StartFailure()
    {
        levelTimer.Stablise();
        StartCoroutine(Failure());
    }

    /// <summary>
    /// The player holds still until input arrives, which raises OnRoundBegin through
    /// OnPlayerReceivedInput.
    /// </summary>
    void OnPlayerSpawned(Player player)
    {
        player.WaitingForInput = true;
    }

    void OnPlayerReceivedInput(Player player)
    {
		OnRoundBegin?.Invoke();
    }

    void OnAllFruitsCollected()
    {
        // The multiplier is read when all fruit are collected, and the points are paid 0.75
        // seconds later.
        StartCoroutine(DelayedPoints(scoreForAllFruit * scoreMultiplier, 0.75f));
    }

    void OnAllLettersCollected()
    {
        sessionStats.wordComplete = true;
        StartCoroutine(DelayedPoints(scoreForAllLetters * scoreMultiplier, 0.75f));
        UserDetails.playerdetails.Currency += coinsForAllLetters * UserDetails.Instance.CoinMultiplier();
        UserDetails.playerdetails.PiggyBankCoins += coinsForAllLetters * UserDetails.Instance.CoinMultiplier();
    }

    /// <summary>
    /// Unlike Victory and Failure, this wait uses scaled game time.
    /// </summary>
    IEnumerator DelayedPoints(int points, float delay)
    {
        yield return new WaitForSeconds(delay);
        AddScore(points);
        yield return null;
    }

    IEnumerator DelayedFeedback(string text, float delay, Vector3 position)
    {
        yield return new WaitForSeconds(delay);
        PopUpText scoreText = Instantiate<PopUpText>(bonusTimePrefab);

        scoreText.transform.position = position;
        scoreText.SetText(text);
        yield return null;
    }

    void OnEnemyKilled(Enemy enemy)
    {
        sessionStats.enemiesKilled++;
        AddScore(scorePerEnemy * scoreMultiplier);
    }

    /// <summary>
    /// Each bit extends the combo, and the score scales with it: the third bit in a combo with the
    /// multiplier at 2 gives 50 × 3 × 2 = 300. A combo of exactly 8 plays the max clip and gets no
    /// time bonus; any other count raises the pitch by 0.1 per step (combo 1 gives 1.0) and adds
    /// one second to the level timer.
    /// </summary>
    void OnBitCollected(Bit bit)
    {
        sessionStats.bitsCollected++;
        sessionStats.bitCombo++;
        AddScore(scorePerBit * sessionStats.bitCombo * scoreMultiplier);

        cloudController.StartCycle(0.125f);

        bitComboTimer = bitComboDuration;

        
        if (sessionStats.bitCombo == 8)
        {
            if (UserDetails.AudioOn)
            {
                AudioSource.PlayClipAtPoint(audioBitComboMax, Vector3.zero);
            }
        }
        else
        {
            audioSourceBitCombo.pitch = 0.9f + sessionStats.bitCombo * 0.1f;

            if (UserDetails.AudioOn)
            {
                audioSourceBitCombo.PlayOneShot(audioBitCombo);
            }

            // The second is added even when no player exists to show the "+1s" pop-up.
            levelTimer.GameTimer++;

            Player player = levelController.Player;
            if (player == null)
                return;
            StartCoroutine(DelayedFeedback("+1s", 0.75f, (player.transform.position + scoreTextOffset)));

        }


    }

    /// <summary>
    /// Coins earned equal the score multiplier times the coin multiplier, and the same amount is
    /// added as score. Arcade credits ArcadeCoins, Currency and PiggyBankCoins; other modes credit
    /// the session's coin count and Currency.
    /// </summary>
    private void OnCoinCollected(Coin coin)
    {
        if (UserDetails.ARCADEMODE)
        {
            UserDetails.ArcadeCoins += scoreMultiplier * UserDetails.Instance.CoinMultiplier();
            UserDetails.playerdetails.Currency += scoreMultiplier * UserDetails.Instance.CoinMultiplier();
            UserDetails.playerdetails.PiggyBankCoins += scoreMultiplier * UserDetails.Instance.CoinMultiplier();
        }
        else
        {
            sessionStats.coinsCollected += scoreMultiplier * UserDetails.Instance.CoinMultiplier();
            UserDetails.playerdetails.Currency += scoreMultiplier * UserDetails.Instance.CoinMultiplier();
        }
        AddScore(UserDetails.Instance.CoinMultiplier() * scoreMultiplier);
    }

    /// <summary>
    /// The fruit reward grows with the count, so the fourth fruit gives 200 times the multiplier.
    /// Exactly 8 fruit in one spawn triggers the all-fruit bonus.
    /// </summary>
    void OnFruitCollected(Fruit fruit)
    {
        if (UserDetails.ARCADEMODE)
        {
            UserDetails.ArcadeFruit++;
        }
        sessionStats.fruitsCollected++;
        AddScore(scorePerFruit * sessionStats.fruitsCollected * scoreMultiplier);
        if (sessionStats.fruitsCollected == 8)
        {
            OnAllFruitsCollected();
        }
    }

    void OnLetterCollected(Letter letter)
    {
        if (UserDetails.ARCADEMODE)
        {
            UserDetails.ArcadeLetters++;
        }
        sessionStats.lettersCollected++;
        AddScore(scorePerLetter * scoreMultiplier);
    }

    /// <summary>
    /// Shield pickups add no score. Every type sets the shared powerup timer and bar; Timer also
    /// pauses the level timer and Score doubles the multiplier until that timer expires.
    /// </summary>
    void OnPowerupCollected(Powerup powerup)
    {
        sessionStats.powerupsCollected++;
        if(powerup.PowerupType != Powerup.ePowerupType.Shield)
            AddScore(scorePerPowerup * scoreMultiplier);
        powerupTimer = Powerup.GetPowerupDuration(powerup.PowerupType);
        powerupRunningOut.DisplayBar(powerup.PowerupType);
       
		switch (powerup.PowerupType) {
		case Powerup.ePowerupType.Timer:
			levelTimer.PauseTimer ();
			break;
        case Powerup.ePowerupType.Score:
            scoreMultiplier = 2;
            break;
        }
    }

    /// <summary>
    /// Assigns the singleton and sets CurrentLevel to -1. Every static subscription here has a
    /// matching removal in OnDestroy, since the static events would otherwise keep calling a
    /// destroyed object.
    /// </summary>
    void Awake()
    {
        levelController = GetComponent<LevelController>();
        instance = this;
        CurrentLevel = -1;
        LevelController.OnLevelDespawning += OnLevelDespawning;
        LevelController.OnLevelSpawned += OnLevelSpawned;
        LevelController.OnAllBitsCollected += OnAllBitsCollected;
        LevelController.OnAllLettersCollected += OnAllLettersCollected;
        Player.OnPlayerKilled += OnPlayerKilled;
        Player.OnPlayerSpawned += OnPlayerSpawned;
        Player.OnPlayerReceivedInput += OnPlayerReceivedInput;
        Enemy.OnEnemyKilled += OnEnemyKilled;
        Bit.OnBitCollected += OnBitCollected;
        Coin.OnCoinCollected += OnCoinCollected;
        Fruit.OnFruitCollected += OnFruitCollected;
        Letter.OnLetterCollected += OnLetterCollected;
        Powerup.OnPowerupCollected += OnPowerupCollected;

    }

    void OnDestroy()
    {
        LevelController.OnLevelDespawning -= OnLevelDespawning;
        LevelController.OnLevelSpawned -= OnLevelSpawned;
        LevelController.OnAllBitsCollected -= OnAllBitsCollected;
        LevelController.OnAllLettersCollected -= OnAllLettersCollected;
        Player.OnPlayerKilled -= OnPlayerKilled;
        Player.OnPlayerSpawned -= OnPlayerSpawned;
        Player.OnPlayerReceivedInput -= OnPlayerReceivedInput;
        Enemy.OnEnemyKilled -= OnEnemyKilled;
        Bit.OnBitCollected -= OnBitCollected;
        Coin.OnCoinCollected -= OnCoinCollected;
        Fruit.OnFruitCollected -= OnFruitCollected;
        Letter.OnLetterCollected -= OnLetterCollected;
        Powerup.OnPowerupCollected -= OnPowerupCollected;
    }

    /// <summary>
    /// SetGo and SetGetReady are scheduled from PhysicalLevelSpawn half a second after a level
    /// spawns.
    /// </summary>
    void SetGo()
    {
        getreadyText.gameObject.GetComponent<tk2dTextMesh>().text = "GO!";
		getreadyText.gameObject.SetActive(true);
	}

	void SetGetReady()
	{
        getreadyText.gameObject.GetComponent<tk2dTextMesh>().text = "GET READY!";
        getreadyText.gameObject.SetActive(true);
	}
    
    void SetSwipe()
    {
        getreadyText.gameObject.GetComponent<tk2dTextMesh>().text = "GO!";
    }


    /// <summary>
    /// Runs the two countdowns, hides the ready text, sets the screen scale and keeps the level
    /// label current.
    /// </summary>
    void Update()
    {
        bitComboTimer -= Time.deltaTime;

        if (bitComboTimer < 0)
        {
            sessionStats.bitCombo = 0;
        }

        powerupTimer -= Time.deltaTime;

        if (powerupTimer < 0)
        {
            scoreMultiplier = 1;
        }

        // Because && binds tighter than ||, the text hides when the player has moved or when the
        // menu is in neither PreGame_Display nor InGame_Active.
        if (UserDetails.PlayerMoved || MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.PreGame_Display && MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.InGame_Active)
        {
            getreadyText.gameObject.SetActive(false);


            if (sessionStats.isBonusLevel)
            {
                // While that condition holds on a bonus level, this rewrites the level's timestamp
                // every frame to 86400 seconds (24 hours) from now.
                UserDetails.playerdetails.bonusLevelTimes[CurrentLevel] = DateTime.UtcNow.AddSeconds(86400);
            }
        }

        // Compares height to width, so a 2048×1536 portrait screen gives 1.333, which is under
        // 1.34 and scales to 0.8.
        if((Screen.height / (float)Screen.width) < 1.34f)
        {
            transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else
        {
            transform.localScale = Vector3.one;
        }

        // Labels are one-based: arcade uses ArcadeLevel and the other modes use CurrentLevel.
        if (UserDetails.ARCADEMODE)
        {
            LevelText.text = "LEVEL " + (UserDetails.ArcadeLevel + 1).ToString();
        }
        else if (Instance.sessionStats.isBonusLevel)
        {
            LevelText.text = "BONUS LEVEL " + (CurrentLevel + 1).ToString();
        }
        else
        {
            LevelText.text = "LEVEL " + (CurrentLevel + 1).ToString();
        }
    }
    
    /// <summary>
    /// The order matters: the arcade pools must exist and ARCADEMODE must be set before SpawnLevel,
    /// because PhysicalLevelSpawn reads both to pick an arcade level.
    /// </summary>
    public void PlayArcade()
    {
        MusicManager.Instance.AlreadyReachedHighScore = false;
        InitArcadeLevels();
        UserDetails.ARCADEMODE = true;
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.PreGame_Display;
        Instance.SpawnLevel(0, true);
        GameStartPopUp.OpenPanelPressed();
    }
}
