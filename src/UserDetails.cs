/*
 * Holds the player's saved progress in a static Details object and moves it to and from
 * PlayerPrefs. The single instance, kept across scene loads, creates Details in Awake and loads
 * it; saving happens on application pause and quit. Loading needs GameManager's level counts and
 * reschedules local reward notifications once the refill and free-gatcha times are known. Static
 * flags for modes, audio and arcade counters sit alongside and are read directly by other scripts.
 */
using System;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// Plain data for one player; LoadGameProgress overwrites these defaults only for keys that exist.
/// </summary>
public class Details
{
	public int Currency = 0;
	public int PiggyBankCoins = 0;
	public int Highscore = 0;
	public int HighestLevel = 0;
	public int ArcadeHighscore = 0;
	public int ArcadeHighestLevel = 0;
	/// <summary>
	/// One value per level, read as a bit mask in which bits 0 to 2 each mark one star.
	/// </summary>
	public int[] levelStars;
	public int totalStars = 0;
	public int[] levelScores;
	public int[] bonuslevelScores;

	public int amountOfShields = 0;
	
	/// <summary>
	/// 86400 seconds, which is 24 hours.
	/// </summary>
	public const float bonusTimeLengthInSeconds = 86400f;
	public DateTime[] bonusLevelTimes;
	
	// Refill every 4 hours
	public const float refillTimeLengthInSeconds = 14400f;
	/// <summary>
	/// Defaults to the moment of creation, so on a fresh install the reward can be claimed at once.
	/// </summary>
	public DateTime energyRefillTime = DateTime.UtcNow;

	/// <summary>
	/// 12 hours, which is 43200 seconds.
	/// </summary>
	public const float freeGatchaTimeLengthInSeconds = 12f * 60f * 60f;
	public DateTime freeGatchaTime = DateTime.UtcNow;
	public int LastLevelPlayed = -1;
}

public class UserDetails : MonoBehaviour
{
	public static bool DoubleCoins;
	public static bool CharacterBonus;
	
	public static bool PlayerMoved;
	
	public static bool TriggeredNotification;

	public static bool AudioOn = true;
	public static bool MusicOn = true;

	public static bool TutorialActive = true;

	public static bool hasShownTutorial;

	#region database and storage
	/// <summary>
	/// Set by Awake; the getter falls back to searching the scene while it is still null.
	/// </summary>
	private static UserDetails _instance;
	public static UserDetails Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<UserDetails>();
			}
			return _instance;
		}
	}
	#endregion
	#region attributes


	public static bool ARCADEMODE;
	
	
    public static int ArcadeScore = 0;
    public static int ArcadeFruit = 0;
    public static int ArcadeCoins = 0;

    public static int ArcadeLetters = 0;
    public static int ArcadeLevel = 0;

    public static bool isFirstPlayThrough = true;

    //on intersitial events count at start of game
    public static int ForcedAdArcadeCount = 0;
    public static int ForcedAdQuestCount = 0;

	public static bool DoubleCoinsAdvert;
    #endregion
    #region functions
	/// <summary>
	/// Shared by all static members; it is null until Awake runs, so static calls made before then
	/// fail.
	/// </summary>
	public static Details playerdetails = null;
	
	public void LoadGameProgress()
	{
		// Load currency (stars)
		if (PlayerPrefs.HasKey("Currency"))
		{
			playerdetails.Currency = PlayerPrefs.GetInt("Currency");
		}

		if (PlayerPrefs.HasKey("PiggyBank"))
		{
			playerdetails.PiggyBankCoins = PlayerPrefs.GetInt("PiggyBank");
		}

		if (PlayerPrefs.HasKey("Highscore"))
		{
			playerdetails.Highscore = PlayerPrefs.GetInt("Highscore");
		}

		if (PlayerPrefs.HasKey("HighestLevel"))
		{
			playerdetails.HighestLevel = PlayerPrefs.GetInt("HighestLevel");
		}
		
		
		if (PlayerPrefs.HasKey("ArcadeHighscore"))
		{
			playerdetails.ArcadeHighscore = PlayerPrefs.GetInt("ArcadeHighscore");
		}

		if (PlayerPrefs.HasKey("ArcadeHighestLevel"))
		{
			playerdetails.ArcadeHighestLevel = PlayerPrefs.GetInt("ArcadeHighestLevel");
		}

		if (PlayerPrefs.HasKey("Shields"))
		{
			playerdetails.amountOfShields = PlayerPrefs.GetInt("Shields");
		}

		// Missing audio keys default to 1, meaning on.
		MusicOn = PlayerPrefs.GetInt("Music", 1) == 1;
		AudioOn = PlayerPrefs.GetInt("Audio", 1) == 1;

		ForcedAdArcadeCount = PlayerPrefs.GetInt("ForcedAdArcadeCount", 0);
		ForcedAdQuestCount = PlayerPrefs.GetInt("ForcedAdQuestCount", 0);
		
		// FirstPlay stays 1 until NotFirstPlayThrough writes 0. On a first play the shield count
		// is raised to at least 3 but never lowered.
		isFirstPlayThrough = (PlayerPrefs.GetInt("FirstPlay", 1) == 1);

		if (isFirstPlayThrough)
		{
			playerdetails.amountOfShields = Mathf.Max(playerdetails.amountOfShields, 3);
		}

		// Only the presence of the key matters, not its value.
		hasShownTutorial = PlayerPrefs.HasKey("TutorialShown");

		if (PlayerPrefs.HasKey("RefillTime"))
		{
			// Times are stored as DateTime.ToBinary longs in text form; long.Parse throws on text
			// that is not a number.
			playerdetails.energyRefillTime =
				DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("RefillTime")));
		}
		
		if (PlayerPrefs.HasKey("FreeGatchaTime"))
		{
			playerdetails.freeGatchaTime =
				DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("FreeGatchaTime")));
		}

		// Runs after both times are loaded, so notifications are scheduled from the saved times
		// rather than the defaults.
		ResetRewardNotifications();

		LoadLevelStars();

		LoadBonusLevelTimers();

		// Load characters after user details
		if (CharacterManager.Instance)
		{
			CharacterManager.Instance.LoadCharacters();
			CharacterManager.Instance.CheckAchievements();
		}
	}

	private void LoadLevelStars()
	{
		// Sized from GameManager's current level count; keys for levels beyond that count are not
		// read, and missing keys give 0.
		int[] storedArr = new int[GameManager.Instance.LevelCount];

		for (int i = 0; i < storedArr.Length; i++)
		{
			storedArr[i] = PlayerPrefs.GetInt(string.Format("LevelStars-{0}", i), 0);
		}

		playerdetails.levelStars = storedArr;
		
		if (PlayerPrefs.HasKey("TotalStars"))
		{
			playerdetails.totalStars = PlayerPrefs.GetInt("TotalStars");
			Debug.Log("SAVED STAR TOTAL - " + playerdetails.totalStars);
		}
		else
		{
			// With no saved total, stars are counted from each level's three low bits, e.g. a
			// value of 5 (binary 101) adds 2.
			for (int i = 0; i < storedArr.Length; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					int bitSet = 1 << j;
					if ((bitSet & playerdetails.levelStars[i]) == bitSet)
					{
						playerdetails.totalStars++;
					}
				}
			}
			Debug.Log("NO TOTAL STAR VALUE - CALCULATED AS + " + playerdetails.totalStars);

		}
			int[] storedScoreArr = new int[GameManager.Instance.LevelCount];
			for (int i = 0; i < storedScoreArr.Length; i++)
			{
				storedScoreArr[i] = PlayerPrefs.GetInt(string.Format("levelScores-{0}", i), 0);
			}
			playerdetails.levelScores = storedScoreArr;
			int[] storedBonusScoreArr = new int[GameManager.Instance.LevelCount];
			for (int i = 0; i < storedBonusScoreArr.Length; i++)
			{
				storedBonusScoreArr[i] = PlayerPrefs.GetInt(string.Format("bonuslevelScores-{0}", i), 0);
			}
			playerdetails.bonuslevelScores = storedBonusScoreArr;
	}

	private void LoadBonusLevelTimers()
	{
		DateTime[] storedArr = new DateTime[GameManager.Instance.BonusLevelCount];
		for (int i = 0; i < storedArr.Length; i++)
		{
			string v = string.Format("BonusLevelTime-{0}", i);
			var def = DateTime.MinValue;
			// A missing key falls back to DateTime.MinValue in the same binary text form, so
			// unplayed bonus levels read as long expired.
			string stored = PlayerPrefs.GetString(v, def.ToBinary().ToString());
			storedArr[i] = DateTime.FromBinary(long.Parse(stored));
		}
		playerdetails.bonusLevelTimes = storedArr;
	}

	public void SaveGameProgress()
	{
		// There is nothing to save before Awake has set the instance and created Details.
		if (_instance == null || playerdetails == null)
		{
			return;
		}
		
		PlayerPrefs.SetInt("Currency", playerdetails.Currency);
		PlayerPrefs.SetInt("PiggyBank", playerdetails.PiggyBankCoins);

		// Highscore is not written here; SaveLevelStars recomputes and stores it.
		PlayerPrefs.SetInt("HighestLevel", playerdetails.HighestLevel);
		
		PlayerPrefs.SetString("RefillTime", playerdetails.energyRefillTime.ToBinary().ToString());
		PlayerPrefs.SetString("FreeGatchaTime", playerdetails.freeGatchaTime.ToBinary().ToString());
		
		PlayerPrefs.SetInt("ArcadeHighscore", playerdetails.ArcadeHighscore);
		PlayerPrefs.SetInt("ArcadeHighestLevel", playerdetails.ArcadeHighestLevel);

		PlayerPrefs.SetInt("Shields", playerdetails.amountOfShields);
		
		PlayerPrefs.SetInt("Audio", AudioOn ? 1 : 0);
		PlayerPrefs.SetInt("Music", MusicOn ? 1 : 0);

		PlayerPrefs.SetInt("ForcedAdArcadeCount", ForcedAdArcadeCount);
		PlayerPrefs.SetInt("ForcedAdQuestCount", ForcedAdQuestCount);
		
		SaveLevelStars();

		SaveBonusLevelTimers();

		if (CharacterManager.Instance)
		{
			CharacterManager.Instance.SaveCharacters();
		}

		// Writes all pending PlayerPrefs changes to disk, including those made by
		// NotFirstPlayThrough and ShownTutorial.
		PlayerPrefs.Save();
	}

	private void SaveLevelStars()
	{
		for (int i = 0; i < playerdetails.levelStars.Length; i++)
		{
			PlayerPrefs.SetInt(string.Format("LevelStars-{0}", i), playerdetails.levelStars[i]);
		}
		PlayerPrefs.SetInt("TotalStars", playerdetails.totalStars);
		int currentScore = 0;

		for (int i = 0; i < playerdetails.levelScores.Length; i++)
		{
			PlayerPrefs.SetInt(string.Format("levelScores-{0}", i), playerdetails.levelScores[i]);
			currentScore += playerdetails.levelScores[i];
		}
		for (int i = 0; i < playerdetails.bonuslevelScores.Length; i++)
		{
			PlayerPrefs.SetInt(string.Format("bonuslevelScores-{0}", i), playerdetails.bonuslevelScores[i]);
			currentScore += playerdetails.bonuslevelScores[i];

		}
		// Highscore is the sum of every level and bonus score and replaces the stored value, e.g.
		// level scores 100 and 250 plus a bonus of 50 give 400.
		PlayerPrefs.SetInt("Highscore", currentScore);
		playerdetails.Highscore = currentScore;
	}

	private void SaveBonusLevelTimers()
	{
		for (int i = 0; i < playerdetails.bonusLevelTimes.Length; i++)
		{
			PlayerPrefs.SetString(string.Format("BonusLevelTime-{0}", i), playerdetails.bonusLevelTimes[i].ToBinary().ToString());
		}
	}

	public void NotFirstPlayThrough()
	{
		// Not flushed here; the change is written out at the next PlayerPrefs.Save.
		PlayerPrefs.SetInt("FirstPlay", 0);
		isFirstPlayThrough = false;
	}

	public void ShownTutorial()
	{
		PlayerPrefs.SetInt("TutorialShown", 1);
		hasShownTutorial = true;
	}
	#region Update

	private void Update()
	{
		// Clamps the totals every frame, so a value above the cap lasts at most until the next
		// Update.
		if (playerdetails.Currency > 99999)
		{
			playerdetails.Currency = 99999;
		}
		if (playerdetails.PiggyBankCoins > 9999)
		{
			playerdetails.PiggyBankCoins = 9999;
		}
	}
	#endregion
	#endregion
	#region purchaseOnDoubleCoins

	//The following should only be called if the app is installed for the FIRST  time!
	public void PurchasedDoubleCoins()
	{
		PlayerPrefs.SetInt("DOUBLECOINS", 1);
		DoubleCoins = true;
	}


	/// <summary>
	/// Does the same as PurchasedDoubleCoins and also sends an analytics event.
	/// </summary>
	public void GiveDoubleCoins()
	{
		PlayerPrefs.SetInt("DOUBLECOINS", 1);
		DoubleCoins = true;
		AnalyticsHelper.Instance.Event("Give_Double_Coins");
	}

	public void CheckDoubleCoins()
	{
		DoubleCoins = (PlayerPrefs.GetInt("DOUBLECOINS", 0) == 1);
	}
	#endregion
	#region purchaseOnFirstInstallersMultiply coins

	public int CoinMultiplier()
	{
		// Each bonus doubles the result: 1 with neither, 2 with one, 4 with both.
		int multiply = 1;
		if (DoubleCoins)
		{
			multiply *= 2;
		}
		if (CharacterBonus)
		{
			multiply *= 2;
		}

		return multiply;
	}

	#endregion

	
	
	#region Drop refill
	
	public bool ClaimReward()
	{
		// The reward can be claimed once now reaches the stored time. Claiming sets the next one
		// 14400 s (4 hours) ahead and reschedules notifications; otherwise the method returns
		// false and changes nothing.
		if (DateTime.UtcNow >= playerdetails.energyRefillTime)
		{
			playerdetails.energyRefillTime = DateTime.UtcNow.AddSeconds(Details.refillTimeLengthInSeconds);
			ResetRewardNotifications();
			return true;
		}
		return false;
	}

	public bool ClaimFreeGatcha()
	{
		// Follows the same pattern with a 12-hour cooldown.
		if (DateTime.UtcNow >= playerdetails.freeGatchaTime)
		{
			playerdetails.freeGatchaTime = DateTime.UtcNow.AddSeconds(Details.freeGatchaTimeLengthInSeconds);
			ResetRewardNotifications();
			return true;
		}
		return false;
	}

	private void ResetRewardNotifications()
	{
		// Cancelling first keeps repeated calls from stacking notifications; only timers still in
		// the future are scheduled.
		UM_NotificationController.Instance.CancelAllLocalNotifications();

		if (DateTime.UtcNow < playerdetails.energyRefillTime)
		{
			// Rounded up to whole seconds, e.g. 90.2 s left gives 91.
			int secondsToNextReward = Mathf.CeilToInt((float)(playerdetails.energyRefillTime - DateTime.UtcNow).TotalSeconds);
			UM_NotificationController.Instance.ScheduleLocalNotification("Short Fused!", "Your Bonus Boom is ready!", secondsToNextReward);
		}

		if (DateTime.UtcNow < playerdetails.freeGatchaTime)
		{
			int secondsToNextReward = Mathf.CeilToInt((float)(playerdetails.freeGatchaTime - DateTime.UtcNow).TotalSeconds);
			UM_NotificationController.Instance.ScheduleLocalNotification("Short Fused!", "Your Prize is ready!", secondsToNextReward);
		}
	}
	#endregion


	void Awake()
	{
		// A second copy destroys its own object, leaving the first one as the instance.
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			_instance = this;
			// Detached to the scene root, since DontDestroyOnLoad applies only to root objects.
			transform.parent = null;
			DontDestroyOnLoad(gameObject);
		}
		playerdetails = new Details();
		LoadGameProgress();
		CheckDoubleCoins();
	}

	void OnApplicationPause(bool loseFocus)
	{
		// Unity calls this on both pause and resume, so progress is saved each time.
		SaveGameProgress();
	}

	void OnApplicationQuit()
	{
		SaveGameProgress();
	}

	#region Arcadelevels

	public static int GetLevelScore(int level)
	{
		var arr =  playerdetails.levelScores;
		// Levels outside the array read as 0.
		if (level >= 0 && level < arr.Length)
		{
			return arr[level];
		}
		return 0;
	}

	public static void SetLevelScore(int level, int score)
	{
		var arr = playerdetails.levelScores;
		if (level >= 0 && level < arr.Length)
		{
			// Keeps the best score and never goes below 0, e.g. a stored 300 with a new 250 stays
			// 300; levels outside the array are ignored.
			arr[level] = Mathf.Max(0, arr[level], score);
		}
	}

	#endregion

}
