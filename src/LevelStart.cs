/*
 * Fills the level intro popup each time it is enabled. It picks a button set by tutorial state,
 * then the arcade, bonus or normal display and its title. For normal levels it writes the three
 * objective descriptions and marks the stars already stored in levelStars. The buttons set the
 * MenuManager state and close the popup, and PlayButton also sets the get-ready text to "GO!".
 */
using System;
using Gameplay;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelStart : MonoBehaviour
{
    [SerializeField]
    private GameObject NormalDisplay = null; // Normal level UI 

    [SerializeField]
    private GameObject BonusDisplay = null; // Bonus level UI

    [SerializeField]
    private GameObject ArcadeDisplay = null; // Arcade level UI

    [SerializeField]
    private tk2dTextMesh titleText; // Text above level icon

    [SerializeField]
    private PopUpPanel GameStartPopUp = null; // Reference to level start popup window

    /// <summary>
    /// Used by index 0 to 2, so it needs at least three entries, as does objectiveText.
    /// </summary>
    [SerializeField]
    private tk2dSprite[] stars = null; // Reference to level start stars sprites

    [SerializeField]
    private tk2dTextMesh[] objectiveText = null; // Text descriptions of level objectives

    /// <summary>
    /// Hidden on each enable and shown again by CheckObjective for a time objective.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh SmallS = null; // Represents time objective

    [SerializeField]
    private GameObject ButtonSet1 = null; // First button set

    [SerializeField]
    private GameObject ButtonSet2 = null; // Second Button set

    [SerializeField]
    private tk2dTextMesh GetReadyText; // GO text

    private void OnEnable()
    {
        // Reset first, because CheckObjective can only turn it on.
        SmallS.gameObject.SetActive(false);

        // During the tutorial the second button set replaces the first.
        if (UserDetails.TutorialActive)
        {
            ButtonSet1.SetActive(false);
            ButtonSet2.SetActive(true);
        }
        else
        {
            ButtonSet1.SetActive(true);
            ButtonSet2.SetActive(false);
        }

        SessionStats sessionStats = GameManager.Instance.SessionStats;

        if (UserDetails.ARCADEMODE)
        {
            ArcadeDisplay.SetActive(true);
            NormalDisplay.SetActive(false);
            BonusDisplay.SetActive(false);
            titleText.text = "ARCADE";

        }
        else
        {
            NormalDisplay.SetActive(!sessionStats.isBonusLevel);
            BonusDisplay.SetActive(sessionStats.isBonusLevel);
            ArcadeDisplay.SetActive(false);

            if (sessionStats.isBonusLevel)
            {
                titleText.text = "BONUS\nGOALS";
            }
            else //Plus 1 because the levels in game manager begin at 0
            {
                titleText.text = string.Format("Level {0}\nGOALS", GameManager.Instance.CurrentLevel + 1);
                int starMask = UserDetails.playerdetails.levelStars[GameManager.Instance.CurrentLevel]; // Check if the player has attained any stars
                for (int i = 0; i < 3; i++)
                {
                    CheckObjective(LevelController.Instance.CurrentLevel.LevelObjectives(i), objectiveText[i], sessionStats);
                    int objMask = 1 << i;
                    // A star is drawn filled where its bit is set; a mask of 6 (binary 110) fills
                    // stars 1 and 2 and leaves star 0 as a backdrop.
                    stars[i].SetSprite((objMask & starMask) == objMask ? "Star_Icon" : "StarBackdrop_Icon");
                }

            }

        }
    }

    /// <summary>
    /// Writes the description for one objective. Only Time has a side effect, showing SmallS, and
    /// an unknown value throws. A fruit target of 1 reads "Collect 1 Fruit", and 4 reads "Collect 4
    /// Fruits".
    /// </summary>
    private void CheckObjective(Level.Objective objective, tk2dTextMesh objectiveTextMesh, SessionStats sessionStats)
    {
        switch (objective)
        {
            case Level.Objective.Word:
                objectiveTextMesh.text = ("Make A Word");
                break;

            case Level.Objective.Fruits:
                int fruitTarget = GameManager.Instance.GetTarget(sessionStats);
                if (fruitTarget <= 1)
                {
                    objectiveTextMesh.text = ("Collect " + fruitTarget + " Fruit");
                }
                else
                {
                    objectiveTextMesh.text = ("Collect " + fruitTarget + " Fruits");
                }
                break;

            case Level.Objective.ColourIn:
                objectiveTextMesh.text = ("Paint All Tiles");
                break;

            case Level.Objective.Time:
                objectiveTextMesh.text = ("Finish In 25");
                SmallS.gameObject.SetActive(true);
                break;

            default:
                throw new ArgumentOutOfRangeException("objective", objective, null);
        }
    }

    public void BackButton()
    {
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Overworld;
        GameStartPopUp.ClosePanelPressed();
    }

    public void MenuButton()
    {
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.Menu_Main;
        GameStartPopUp.ClosePanelPressed();
    }


    public void PlayButton()
    {
        MenuManager.Instance.MenuState = MenuManager.MenuStateEnum.InGame_Active;
        GameStartPopUp.ClosePanelPressed();
        GetReadyText.gameObject.GetComponent<tk2dTextMesh>().text = "GO!";

    }
}
