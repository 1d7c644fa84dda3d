/*
 * Each frame hides the indicator, then scans for locked characters not yet marked as seen that the
 * player can afford. A character qualifies by stars when its price is in stars, or by coins when
 * it is neither star-priced nor gatcha-only. A match shows the indicator only when this
 * component's location matches the current menu state, and it sets the star marker. Opening
 * character selection marks the indicated character as seen, so it stops triggering the indicator.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSelectIndicator : MonoBehaviour
{
    public GameObject SelectionIndicator;
    public GameObject StarCharacterIndicator;
    public List<int> hasBeenchecked = new List<int>();
    /// <summary>
    /// The value 999 marks that no character is currently indicated.
    /// </summary>
    public int currentindicatedindex = 999;

    public IndicatorLocationEnum IndicatorLocation = IndicatorLocationEnum.MainMenu;

    public enum IndicatorLocationEnum
    {
        MainMenu = 1,
        Overworld = 2,
        LevelComplete = 3
    }

    void Update()
    {
        // Cleared every frame before CheckIndicator, so it stays on only while some character
        // qualifies.
        SelectionIndicator.SetActive(false);
        CheckIndicator();
        if (MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Menu_CharacterSelection)
        {
            SetViewedCharacter();
        }
    }

    private void CheckIndicator()
    {
        // The loop continues after a match, so the last qualifying character sets
        // currentindicatedindex and the star marker.
        for (int i = 0; i < CharacterManager.Instance.characters.Length; i++)
        {
            if (!hasBeenchecked.Contains(i) && !CharacterManager.Instance.characters[i].Unlocked)
            {
                if (UserDetails.playerdetails.totalStars >= CharacterManager.Instance.characters[i].Price && CharacterManager.Instance.characters[i].PriceIsStars)
                {
                    SetIndicatorAtIndex(i, true);
                }
                else if (UserDetails.playerdetails.Currency >= CharacterManager.Instance.characters[i].Price && !CharacterManager.Instance.characters[i].PriceIsStars && !CharacterManager.Instance.characters[i].GatchaOnly)
                {
                    SetIndicatorAtIndex(i, false);
                }

            }
        }
    }

    private void SetIndicatorAtIndex(int index, bool canBuyWithStars)
    {
        if (IndicatorLocation == IndicatorLocationEnum.MainMenu && MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Menu_Main)
            SelectionIndicator.SetActive(true);

        if (IndicatorLocation == IndicatorLocationEnum.Overworld && MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.Overworld)
            SelectionIndicator.SetActive(true);

        if (IndicatorLocation == IndicatorLocationEnum.LevelComplete && MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.LevelComplete)
            SelectionIndicator.SetActive(true);

        StarCharacterIndicator.SetActive(canBuyWithStars);


        currentindicatedindex = index;
    }

    private void SetViewedCharacter()
    {
        if (currentindicatedindex != 999)
        {
            // Only this one index is marked as seen. Another affordable character can be indicated
            // on the next frame, and the list is kept only in memory here.
            hasBeenchecked.Add(currentindicatedindex);
            currentindicatedindex = 999;
        }
    }
}
