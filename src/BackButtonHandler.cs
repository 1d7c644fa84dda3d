/*
 * Lets the back key press a button on this GameObject while it is enabled. The handler tries an
 * active tk2d item first, then an active, interactable Unity Button. If neither applies it returns
 * false, so the controller asks older handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonHandler : MonoBehaviour, IBackButtonHandler
{
    public bool OnBackButton()
    {
        var tkButton = GetComponent<tk2dUIItem>();
        if (tkButton && tkButton.isActiveAndEnabled)
        {
            tkButton.SimulateClick();
            return true;
        }

        var button = GetComponent<Button>();
        if (button && button.isActiveAndEnabled && button.IsInteractable())
        {
            button.onClick.Invoke();
            return true;
        }

        return false;
    }

    private void OnEnable() => BackButtonController.AddHandler(this);
    private void OnDisable() => BackButtonController.RemoveHandler(this);
}
