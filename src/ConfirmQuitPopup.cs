/*
 * Popup panel whose button callback logs and then quits the application.
 */
using UnityEngine;

public class ConfirmQuitPopup : PopUpPanel
{
    #region Button Callbacks
    public void QuitApplication()
    {
        Debug.Log("Quitting Application");
        Application.Quit();
    }
    #endregion
}
