/*
 * Writes one player or session value into a text mesh every frame, chosen by the serialized
 * ScoreType. Most types are a plain formatted read of UserDetails or GameManager. The coin and
 * star types also watch for changes, pulsing the display outward through an optional ScorePulse
 * when the value changes and calling PulseIn every 0.75 unscaled seconds while it stays the same.
 * The shield type swaps its sprite between colour and black-and-white as the count crosses zero.
 */
using UnityEngine;

public class ScoreDisplay : MonoBehaviour
{
    /// <summary>
    /// Unity stores enum fields by their number, as the trailing comments show, so reordering these
    /// values would change what existing objects display.
    /// </summary>
    public enum ScoreTypeEnum
    {
        In_Game_Score, //0
        In_Game_Highscore, //1
        Menu_Highscore, //2
        Menu_Coins, //3
        Menu_Unlocks, //4
        Menu_HighestLevel, //5
        Bonus_Coins, //6
        Piggy_Bank_Coins, //7
        Menu_Arcade_Score, //8
        Panel_Arcade_Score, //9
        Panel_Arcade_Level, //10
        Panel_Arcade_HighScore, //11
        Panel_Arcade_Highest_Level, //12
        Menu_Arcade_Level, //13
        Menu_Score, //14
        Menu_Panel_Highscore, //15
        Menu_TotalStars, //16
        AmountOfShields, //17
        CurrentLevel, //18
    }

    [SerializeField]
    ScoreTypeEnum ScoreType;

    [SerializeField]
    tk2dTextMesh score;

    /// <summary>
    /// Last seen values, compared each frame to detect a change that should trigger a pulse.
    /// </summary>
    int previouscoins;
    int previousstars;
    int previousshields;
    /// <summary>
    /// Unscaled seconds since the last change, used to time the return pulse.
    /// </summary>
    float time;

    ScorePulse scorePulse;
    tk2dSprite sprite;

    /// <summary>
    /// The shield display needs a tk2dSprite on this object or a child; the ScorePulse is optional
    /// and null-checked wherever it is used.
    /// </summary>
    void Awake()
    {
        scorePulse = GetComponent<ScorePulse>();
        sprite = GetComponentInChildren<tk2dSprite>();
    }

    void Start()
    {
        // Seeded so the starting balance on the first frame does not count as a change.
        previouscoins = UserDetails.playerdetails.Currency;
        if(ScoreType == ScoreTypeEnum.AmountOfShields)
        {
            // With no shields the sprite stays as set in the scene and previousshields stays 0, so
            // Update swaps the sprite only once a shield is gained.
            if(UserDetails.playerdetails.amountOfShields < 1)
            {
                return;
            }
            else
            {
                sprite.SetSprite("Shield");
                previousshields = UserDetails.playerdetails.amountOfShields;
            }
        }
    }
	
	void Update()
    {
        // Nothing is written until the player data exists.
        if(UserDetails.Instance == null || UserDetails.playerdetails == null)
        {
            return;
        }

        // Text is rewritten every frame rather than only when the value changes.
        switch(ScoreType)
        {
            case ScoreTypeEnum.In_Game_Score:
            // Arcade mode is checked before the bonus level; bonus levels show no score at all.
            if(UserDetails.ARCADEMODE)
            {
                score.text = UserDetails.ArcadeScore.ToString();
            }
            else
            if(GameManager.Instance.IsBonusLevel)
            {
                score.text = string.Empty;
            }
            else
            {
                score.text = GameManager.Instance.SessionStats.score.ToString();
            }
                break;
            case ScoreTypeEnum.In_Game_Highscore:
            if(UserDetails.ARCADEMODE)
            {
                score.text = string.Format("HIGH {0}", UserDetails.playerdetails.ArcadeHighscore);
            }
            else
            if(GameManager.Instance.IsBonusLevel)
            {
                score.text = string.Empty;
            }
            else
            {
                score.text = string.Format("HIGH {0}", UserDetails.GetLevelScore(GameManager.Instance.CurrentLevel));
            }
                break;
            case ScoreTypeEnum.Menu_Score:
                score.text = "SCORE " + GameManager.Instance.SessionStats.score;
                break;
            case ScoreTypeEnum.Menu_Panel_Highscore:
                score.text = "HIGH SCORE " + UserDetails.GetLevelScore(GameManager.Instance.CurrentLevel);
                break;
            case ScoreTypeEnum.Menu_Highscore:
                score.text = string.Format("HIGH SCORE {0}", UserDetails.playerdetails.Highscore);
                break;
            case ScoreTypeEnum.Menu_HighestLevel:
                score.text = string.Format("HIGHEST LEVEL {0}", UserDetails.playerdetails.HighestLevel);
                break;
            case ScoreTypeEnum.Menu_Arcade_Score:
                score.text = string.Format("HIGH SCORE {0}", UserDetails.playerdetails.ArcadeHighscore);
                break;
            case ScoreTypeEnum.Menu_Arcade_Level:
                // Arcade levels are zero-based, so 0 is shown as level 1, as on the end panel.
                score.text = string.Format("HIGHEST LEVEL {0}", UserDetails.playerdetails.ArcadeHighestLevel + 1);
                break;
            case ScoreTypeEnum.Panel_Arcade_Score:
                score.text = "You Scored " + UserDetails.ArcadeScore;
                break;
            case ScoreTypeEnum.Panel_Arcade_Level:
                score.text = "You Reached LEVEL " + (UserDetails.ArcadeLevel + 1);
                break;
            case ScoreTypeEnum.Panel_Arcade_HighScore:
                score.text = "HIGHSCORE " + UserDetails.playerdetails.ArcadeHighscore;
                break;
            case ScoreTypeEnum.Panel_Arcade_Highest_Level:
                score.text = "HIGHEST LEVEL " + (UserDetails.playerdetails.ArcadeHighestLevel + 1);
                break;
            case ScoreTypeEnum.Menu_Coins:
                // Capped for display, so 123456 coins show as 99999, while the change check below
                // compares the uncapped value.
                score.text = Mathf.Min(99999, UserDetails.playerdetails.Currency).ToString();
                // On a change the display pulses out, larger on bonus levels (1.5 rather than
                // 1.3); once the value holds for more than 0.75 seconds PulseIn brings it back,
                // and it is called again every 0.75 seconds after that.
                if(previouscoins != UserDetails.playerdetails.Currency)
                {
                    previouscoins = UserDetails.playerdetails.Currency;
                    time = 0;
                    if(scorePulse)
                    {
                        if(GameManager.Instance.IsBonusLevel)
                        {
                            scorePulse.PulseOut(1.5f);
                        }
                        else
                        {
                            scorePulse.PulseOut(1.3f);
                        }
                    }
                }
                else
                {
                    // Unscaled time, so the return pulse still happens while the game is paused.
                    time += Time.unscaledDeltaTime;
                    if(time > 0.75f)
                    {
                        time = 0;
                        if(scorePulse)
                        {
                            scorePulse.PulseIn();
                        }
                    }
                }
                break;
            case ScoreTypeEnum.Bonus_Coins:
                score.text = Mathf.Min(99999, UserDetails.playerdetails.Currency).ToString();
                break;
            case ScoreTypeEnum.Menu_Unlocks:
                score.text = string.Format("{0}/{1}", CharacterManager.Instance.UnlockedCount, CharacterManager.Instance.CharacterCount);
            break;
            case ScoreTypeEnum.Menu_TotalStars:
                // Overworld, character selection and main menu show progress out of the maximum of
                // three stars per level; with 20 levels that reads as "/60".
                if(MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Overworld ||
                    MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Menu_CharacterSelection ||
                    MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Menu_Main)
                {
                    score.text = UserDetails.playerdetails.totalStars + "/" + GameManager.Instance.Levels.Length * 3;
                }
                else
                {
                    score.text = UserDetails.playerdetails.totalStars.ToString();
                }

                if(previousstars != UserDetails.playerdetails.totalStars)
                {
                    previousstars = UserDetails.playerdetails.totalStars;
                    time = 0;
                    if(scorePulse)
                    {
                        scorePulse.PulseOut(1.3f);
                    }
                }
                else
                {
                    time += Time.unscaledDeltaTime;
                    if(time > 0.75f)
                    {
                        time = 0;
                        if(scorePulse)
                        {
                            scorePulse.PulseIn();
                        }
                    }
                }

                break;
            case ScoreTypeEnum.Piggy_Bank_Coins:
                // Piggy bank coins use a lower cap of 9999.
                score.text = score.text = Mathf.Min(9999, UserDetails.playerdetails.PiggyBankCoins).ToString();
                break;
            case ScoreTypeEnum.AmountOfShields:
                score.text = UserDetails.playerdetails.amountOfShields.ToString();

                if(scorePulse)
                {
                    // Keeps the icon looping while any shields remain; ScorePulse checks AutoPulse
                    // on enable and whenever a scale-down leg finishes.
                    scorePulse.AutoPulse = UserDetails.playerdetails.amountOfShields > 0;
                }

                if(previousshields != UserDetails.playerdetails.amountOfShields)
                {
                    previousshields = UserDetails.playerdetails.amountOfShields;
                    // Zero shields switches to the black-and-white sprite, and any count above
                    // zero switches back.
                    if(previousshields < 1)
                    {
                        sprite.SetSprite("Shield_B&W");
                    }
                    else
                    {
                        sprite.SetSprite("Shield");
                    }
                }
                break;
            case ScoreTypeEnum.CurrentLevel:
            if(UserDetails.ARCADEMODE)
            {
                score.text = "Level " + (UserDetails.ArcadeLevel + 1);
            }
            else 
            if(GameManager.Instance.IsBonusLevel)
            {
                score.text = "BONUS LEVEL";
            }
            else
            {
                // CurrentLevel is zero-based, so level index 0 shows as "Level 1".
                score.text = "Level " + (GameManager.Instance.CurrentLevel + 1);
            }

            break;
        }
	}
}
