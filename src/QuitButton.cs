/*
 * Sends quitting through a confirmation menu: QuitButtonPressed swaps the pause menu for the
 * confirmation menu, NoPressed swaps them back, and YesPressed restores the pause menu, toggles
 * pause through MenuManager and starts the game's failure sequence.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class QuitButton : MonoBehaviour
{
    [SerializeField]
    MenuManager menuManager;

    [SerializeField]
    GameManager gameManager;

    [SerializeField]
    GameObject PauseMenu;

    [SerializeField]
    GameObject AreYouSureMenu;

	public void QuitButtonPressed()
    {
        PauseMenu.SetActive(false);
        AreYouSureMenu.SetActive(true);
    }


    public void YesPressed()
    {
        PauseMenu.SetActive(true);
        AreYouSureMenu.SetActive(false);
        menuManager.TogglePause();
        gameManager.StartFailure();
    }

    public void NoPressed()
    {
        PauseMenu.SetActive(true);
        AreYouSureMenu.SetActive(false);
    }
}
