/*
 * Shows one arcade achievement at a time on a sliding panel and pays out its coin reward.
 * AchievementPopUp reacts to static level and round events: Show fills the text and, 0.25 s later,
 * slides the panel from x = -28 to 0, while Hide slides it to x = 28. AchievementsManager is a
 * persistent singleton over a static list of goals. Gameplay events add progress only to the
 * active goal, and every change is saved to PlayerPrefs. Claiming runs the coin payout coroutine,
 * marks the goal claimed, recomputes the active goal and then slides the next one in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementPopUp : MonoBehaviour
{
    /// <summary>
    /// RewardText2 receives the same string as RewardText at every point where this class writes
    /// them.
    /// </summary>
    public tk2dTextMesh RewardText;
    public tk2dTextMesh RewardText2;
    public GameObject AchievementPanel;
    public GameObject ClaimButton;
    public tk2dTextMesh AchievementText;
    public AudioSource audiosrc;
    

    public bool IsShown { get; private set; }

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed popup leaves these static
        // events.
        LevelController.OnLevelSpawned += Show;
        LevelController.OnLevelDespawning += Hide;
        GameManager.OnRoundBegin += Hide;
        GameManager.OnRoundEnd += Hide;
    }

    private void OnDestroy()
    {
        LevelController.OnLevelSpawned -= Show;
        LevelController.OnLevelDespawning -= Hide;
        GameManager.OnRoundBegin -= Hide;
        GameManager.OnRoundEnd -= Hide;
    }

    //Show achievement component
    public void Show()
    {
        // Outside arcade mode, or on any arcade level other than 0, Show does nothing and the
        // panel stays where it was.
        if (!UserDetails.ARCADEMODE)
            return;
        
        if (UserDetails.ArcadeLevel != 0)
            return;

        // Set immediately so the text is current before the delayed entry. AchievementProcessing
        // overwrites it later, with the completed text when a claim is pending.
        AchievementText.text = AchievementsManager.Instance.GetDisplayText();
        // The panel moves 0.25 s after the call, through DelayedEntry.
        Timer.In(0.25f, DelayedEntry);

    }

    public void DelayedEntry()
    {
        // Hidden first. AchievementProcessing turns it back on only when the active goal is
        // achieved and not yet claimed.
        ClaimButton.SetActive(false);
        AchievementProcessing();
        // Snapping to x = -28 before tweening to x = 0 over 0.5 s starts each entry from the side
        // opposite to where Hide sends the panel (x = 28). The y and z values are kept.
        AchievementPanel.transform.position = new Vector3(-28, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z);
        Go.to(AchievementPanel.transform, 0.5f, new GoTweenConfig().position(new Vector3(0, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.QuadInOut));
    }

    private void Update()
    {

        // Because && binds tighter than ||, this hides when the player has moved, when the menu is
        // in neither PreGame_Display nor InGame_Active, or when arcade mode is off. The check runs
        // every frame, so Hide and its tween are started again on each frame the condition holds.
        if (UserDetails.PlayerMoved == true || (MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.PreGame_Display && MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.InGame_Active || UserDetails.ARCADEMODE == false))
            Hide();
    }

    //Hide achievement component
    public void Hide()
    {
        ClaimButton.SetActive(false);
        // Only the panel moves. Its texts keep their values until the next Show or NewAchievement
        // refreshes them.
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(new Vector3(28, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.QuadInOut));
    }

    public void ClaimReward()
    {
        // The label first shows the base reward, but the coroutine grants the reward times
        // CoinMultiplier. Example: with reward 15 and multiplier 2 the label shows 15, then the
        // first tick takes 7 of the 30 coins and shows 23.
        RewardText.text = AchievementsManager.Instance.GetReward().ToString();
        RewardText2.text = AchievementsManager.Instance.GetReward().ToString();
        // Turning the button off before the coroutine starts means the claim cannot be triggered
        // through it again while coins are paid out.
        ClaimButton.SetActive(false);
        StartCoroutine(GiveReward(AchievementsManager.Instance.GetReward() * UserDetails.Instance.CoinMultiplier()));
    }

    public IEnumerator GiveReward(int coins)
    {
        while (coins > 0)
        {
            // Each tick moves 1 + coins / 5 (integer division). That is at least 1 and never more
            // than what remains, so the loop ends at exactly 0, and Currency and PiggyBankCoins
            // each gain the full amount. Example with 15: steps of 4, 3, 2, 2, 1, 1, 1, 1 leave
            // 11, 8, 6, 4, 3, 2, 1, 0.
            int removeamount = 1 + coins / 5;
            UserDetails.playerdetails.Currency += removeamount;
            UserDetails.playerdetails.PiggyBankCoins += removeamount;
            coins -= removeamount;
            string temp = coins.ToString();
            RewardText.text = temp;
            RewardText2.text = temp;
            // A remaining count of 100 or more shows as 999. Smaller counts show as they are.
            if (temp.Length >= 3)
            {
                RewardText.text = "999";
                RewardText2.text = "999";
            }

            // Real time is used, so the payout keeps running while Time.timeScale is 0. Fifteen
            // coins take 8 ticks, about 0.4 s.
            yield return new WaitForSecondsRealtime(0.05f);
        }

        // SetClaimed must come before NextAchievement. ActiveAchievement counts
        // achieved-and-claimed goals, so in the other order the index would stay on the goal just
        // paid.
        AchievementsManager.Instance.SetClaimed();
        AchievementsManager.Instance.NextAchievement();
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(new Vector3(28, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.QuadInOut));

        // NewAchievement is scheduled 0.3 s after this 0.4 s exit tween starts. It snaps the panel
        // to x = -28 and slides the next goal in.
        Timer.In(0.3f, NewAchievement);

        yield return null;
    }

    public void NewAchievement()
    {
        // Fills the texts for the goal NextAchievement just selected, before the panel re-enters.
        // This entry takes 0.4 s, against the 0.5 s of DelayedEntry.
        AchievementProcessing();
        AchievementPanel.transform.position = new Vector3(-28, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z);
        Go.to(AchievementPanel.transform, 0.4f, new GoTweenConfig().position(new Vector3(0, AchievementPanel.transform.position.y, AchievementPanel.transform.position.z), false).setEaseType(GoEaseType.QuadInOut));
    }

    private void AchievementProcessing()
    {
        // GetAchieved is true only for an achieved goal that is not yet claimed, so a claimed goal
        // falls to the progress branch. The completed branch writes no reward text, so that text
        // keeps its last value.
        if (AchievementsManager.Instance.GetAchieved())
        {
            ClaimButton.SetActive(true);
            AchievementText.text = AchievementsManager.Instance.GetCompletedDisplayText();
        }
        else
        {
            AchievementText.text = AchievementsManager.Instance.GetDisplayText();

            string textcontent = AchievementsManager.Instance.GetReward().ToString();
            RewardText.text = textcontent;
            RewardText2.text = textcontent;

            // Rewards of four digits or more would show as 9999. The rewards set in
            // PopulateAchievements run from 5 to 150, so they show as written.
            if (textcontent.Length >= 4)
            {
                RewardText.text = "9999";
                RewardText2.text = "9999";
            }
        }
    }
}

/// <summary>
/// Holds the data for one goal. Name is also the PlayerPrefs key prefix, so it must stay unique and
/// unchanged for saved progress to load. Action and Item are compared as exact strings with the
/// values AddProgress receives.
/// </summary>
public class Achievement
{
    public string Name = "NO_NAME";
    public string Action = "COLLECT"; //Action must be 16 or less characters
    public string CompleteText = "COLLECTED"; // Upto 13 Characters
    public string Item = "COINS"; //Item must be 13 or less characters
    public int Progress;
    /// <summary>
    /// Once reached, Progress is clamped to Target by AddProgress, so it does not read above it
    /// there.
    /// </summary>
    public int Target;
    public bool Achieved;
    public bool Claimed;
    public int Reward;


}

public class AchievementsManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives any one manager. The order of its entries matters because the active
    /// index is the number of achieved-and-claimed goals.
    /// </summary>
    public static List<Achievement> AchievementsList = new List<Achievement>();
    private static AchievementsManager instance = null;
    /// <summary>
    /// Index into AchievementsList of the single goal that receives progress and is displayed.
    /// Within this class, only ActiveAchievement sets it.
    /// </summary>
    public int ActiveAchievementIndex;


    public static AchievementsManager Instance { get { return instance; } }

    /// <summary>
    /// Each handler passes an action and item pair. AddProgress adds 1 only when that pair matches
    /// the active goal, so kills and pickups of other kinds leave progress unchanged.
    /// </summary>
    void OnEnemyKilled(Enemy enemy)
    {
        Instance.AddProgress("DEFEAT", "ENEMIES" , 1);
    }
    void OnBitCollected(Bit bit)
    {
        Instance.AddProgress("COLLECT", "PIECES", 1);
    }
    void OnCoinCollected(Coin coin)
    {
        Instance.AddProgress("COLLECT", "COINS", 1);
    }
    void OnFruitCollect(Fruit fruit)
    {
        Instance.AddProgress("COLLECT", "FRUIT", 1);
    }
    void OnPowerupCollected(Powerup powerup)
    {
        Instance.AddProgress("COLLECT", "POWERUPS", 1);
    }

    void Awake()
    {

        // A second manager destroys its own GameObject and returns before populating or
        // subscribing. Its OnDestroy still runs the -= lines, and removing a handler that was
        // never added leaves a C# event unchanged.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        // Unity's DontDestroyOnLoad applies only to root objects, so the manager is unparented
        // first.
        transform.parent = null;
        DontDestroyOnLoad(gameObject);
        // PopulateAchievements must run before LoadGameProgress, which walks the list to apply
        // saved values and then picks the active goal.
        PopulateAchievements();
        LoadGameProgress();

        Enemy.OnEnemyKilled += OnEnemyKilled;
        Bit.OnBitCollected += OnBitCollected;
        Coin.OnCoinCollected += OnCoinCollected;
        Fruit.OnFruitCollected += OnFruitCollect;
        Powerup.OnPowerupCollected += OnPowerupCollected;



    }

    void OnDestroy()
    {
        Enemy.OnEnemyKilled -= OnEnemyKilled;
        Bit.OnBitCollected -= OnBitCollected;
        Coin.OnCoinCollected -= OnCoinCollected;
        Fruit.OnFruitCollected -= OnFruitCollect;
        Powerup.OnPowerupCollected -= OnPowerupCollected;
    }

    /// <summary>
    /// Unity calls this with true on pause and false on resume, and progress is saved in both
    /// cases.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        SaveGameProgress();
    }

    void OnApplicationQuit()
    {
        SaveGameProgress();
    }

    public void SaveGameProgress()
    {
        foreach (Achievement achievement in AchievementsList)
        {
            // Each goal uses three keys: Name holds Progress as an int, while Name + "Achieved"
            // and Name + "Claimed" hold "True" or "False" strings.
            PlayerPrefs.SetInt(achievement.Name, achievement.Progress);
            if(achievement.Achieved)
                PlayerPrefs.SetString(achievement.Name + "Achieved", "True");
            else
                PlayerPrefs.SetString(achievement.Name + "Achieved", "False");
            if (achievement.Claimed)
                PlayerPrefs.SetString(achievement.Name + "Claimed", "True");
            else
                PlayerPrefs.SetString(achievement.Name + "Claimed", "False");
            

        }

    }

    public void LoadGameProgress()
    {
        foreach (Achievement achievement in AchievementsList)
        {
            // A missing key leaves the value set by PopulateAchievements (progress 0, flags
            // false). Any stored string other than "True" reads as false.
            if (PlayerPrefs.HasKey(achievement.Name))
                achievement.Progress = PlayerPrefs.GetInt(achievement.Name);
            if (PlayerPrefs.HasKey(achievement.Name + "Achieved"))
            {
               string boolCheck = PlayerPrefs.GetString(achievement.Name + "Achieved");
                if (boolCheck == "True")
                    achievement.Achieved = true;
                else
                    achievement.Achieved = false;
            }
            if (PlayerPrefs.HasKey(achievement.Name + "Claimed"))
            {
                string boolCheck = PlayerPrefs.GetString(achievement.Name + "Claimed");
                if (boolCheck == "True")
                    achievement.Claimed = true;
                else
                    achievement.Claimed = false;
            }            
        }
        ActiveAchievement();
    }

    public void PopulateAchievements()
    {
        // The arguments are name, action, target, item, reward and complete text, an order that
        // differs from the field order in Achievement. The list has eight tiers of five goals,
        // with rewards of 5, 15, 25, 35, 50, 75, 100 and 150.
        AchievementsList.Add(AddAchievement("NAME1", "COLLECT", 1, "COINS", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME2", "COLLECT", 1, "FRUIT", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME3", "COLLECT", 8, "PIECES", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME5", "COLLECT", 2, "POWERUPS", 5, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME6", "DEFEAT", 2, "ENEMIES", 5, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME7", "COLLECT", 4, "COINS", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME8", "COLLECT", 2, "FRUIT", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME9", "COLLECT", 16, "PIECES", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME11", "COLLECT", 4, "POWERUPS", 15, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME12", "DEFEAT", 4, "ENEMIES", 15, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME13", "COLLECT", 8, "COINS", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME14", "COLLECT", 4, "FRUIT", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME15", "COLLECT", 32, "PIECES", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME17", "COLLECT", 8, "POWERUPS", 25, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME18", "DEFEAT", 8, "ENEMIES", 25, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME19", "COLLECT", 16, "COINS", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME20", "COLLECT", 8, "FRUIT", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME21", "COLLECT", 64, "PIECES", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME23", "COLLECT", 16, "POWERUPS", 35, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME24", "DEFEAT", 16, "ENEMIES", 35, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME25", "COLLECT", 32, "COINS", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME26", "COLLECT", 16, "FRUIT", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME27", "COLLECT", 128, "PIECES", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME29", "COLLECT", 32, "POWERUPS", 50, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME30", "DEFEAT", 32, "ENEMIES", 50, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME31", "COLLECT", 64, "COINS", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME32", "COLLECT", 32, "FRUIT", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME33", "COLLECT", 128, "PIECES", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME35", "COLLECT", 64, "POWERUPS", 75, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME36", "DEFEAT", 64, "ENEMIES", 75, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME37", "COLLECT", 64, "COINS", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME38", "COLLECT", 64, "FRUIT", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME39", "COLLECT", 64, "PIECES", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME41", "COLLECT", 64, "POWERUPS", 100, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME42", "DEFEAT", 64, "ENEMIES", 100, "DEFEATED"));

        AchievementsList.Add(AddAchievement("NAME43", "COLLECT", 128, "COINS", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME44", "COLLECT", 128, "FRUIT", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME45", "COLLECT", 128, "PIECES", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME47", "COLLECT", 128, "POWERUPS", 150, "COLLECTED"));
        AchievementsList.Add(AddAchievement("NAME48", "DEFEAT", 128, "ENEMIES", 150, "DEFEATED"));
    }

    private Achievement AddAchievement(string name, string action, int target, string item, int reward, string completetext)
    {
        Achievement tempAchievement = new Achievement();
        tempAchievement.Name = name;
        tempAchievement.Action = action;
        tempAchievement.Target = target;
        tempAchievement.Item = item;
        tempAchievement.Reward = reward;
        tempAchievement.CompleteText = completetext;
        return tempAchievement;
    }

    public void ActiveAchievement()
    {
        // Reset before counting, so each call recomputes from the whole list instead of advancing
        // from the previous index.
        ActiveAchievementIndex = 0;
        // Counts every achieved and claimed goal, not a leading run, so claims are expected in
        // list order. Once all 40 are claimed the last goal stays active, already claimed.
        foreach (Achievement achievement in AchievementsList)
        {
            if (achievement.Achieved && achievement.Claimed)
                ActiveAchievementIndex++;

        }
        // Example: with all 40 claimed, the count is 40 and Min brings it to 39.
        ActiveAchievementIndex = Mathf.Min(ActiveAchievementIndex, AchievementsList.Count - 1);
    }

    public void IncrementAchievementsToNextLevel(bool Increment)
    {
    }

    public void AddProgress(string action, string item, int increment = 1)
    {
        // Outside arcade mode, nothing changes and nothing is saved.
        if (!UserDetails.ARCADEMODE)
            return;
        
        if (AchievementsList[ActiveAchievementIndex].Action == action && AchievementsList[ActiveAchievementIndex].Item == item)
        {

            AchievementsList[ActiveAchievementIndex].Progress += increment;
                      
        }
        // This check runs after every call, matching or not. Example: a goal with target 8 and
        // progress 7 reaches 8 on one matching pickup, which sets Achieved. Any overshoot is
        // clamped back to Target.
        if (AchievementsList[ActiveAchievementIndex].Progress >= AchievementsList[ActiveAchievementIndex].Target)
        {
            AchievementsList[ActiveAchievementIndex].Progress = AchievementsList[ActiveAchievementIndex].Target;
            AchievementsList[ActiveAchievementIndex].Achieved = true;
        }
        // Every call writes all goals to PlayerPrefs, including calls whose event did not match.
        SaveGameProgress();        
    }

    /// <summary>
    /// Marks any goal in the whole list whose progress has reached its target, not only the active
    /// one. It neither clamps Progress nor changes the active index.
    /// </summary>
    public void CheckAllAchieved()
    {
        foreach (var achievement in AchievementsList)
        {
            if (achievement.Progress >= achievement.Target)
            {
                achievement.Achieved = true;
            }

        }
    }

    public void NextAchievement()
    {
        ActiveAchievement();
    }

    public string GetDisplayText()
    {
       
            // Builds Action, a line break, Progress/Target, a space and Item. Example: COLLECT
            // above 3/8 PIECES.
            return (AchievementsList[ActiveAchievementIndex].Action + "\n" + AchievementsList[ActiveAchievementIndex].Progress + "/" + AchievementsList[ActiveAchievementIndex].Target + " " + AchievementsList[ActiveAchievementIndex].Item).ToString();       
    }

     public string GetCompletedDisplayText()
    {
        // Writes Target on both sides of the slash, so a completed goal reads, for example,
        // DEFEATED above 16/16 ENEMIES whatever Progress holds.
        return (AchievementsList[ActiveAchievementIndex].CompleteText + "\n" + AchievementsList[ActiveAchievementIndex].Target + "/" + AchievementsList[ActiveAchievementIndex].Target + " " + AchievementsList[ActiveAchievementIndex].Item).ToString();
    }

    public bool GetAchieved()
    {
        // A claimed goal (the last one, once all are claimed) offers no claim.
        return AchievementsList[ActiveAchievementIndex].Achieved && !AchievementsList[ActiveAchievementIndex].Claimed;
    }

    public int GetReward()
    {
        return AchievementsList[ActiveAchievementIndex].Reward;
    }

    /// <summary>
    /// Leaves ActiveAchievementIndex unchanged. NextAchievement recomputes it afterwards.
    /// </summary>
    public void SetClaimed()
    {
        AchievementsList[ActiveAchievementIndex].Claimed = true;
    }
}
