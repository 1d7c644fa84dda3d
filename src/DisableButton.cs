/*
 * Each frame, greys out the button and turns off its collider while
 * MenuManager.Instance.PauseDisplay is active, and restores the enabled colour and collider
 * otherwise. Either sprite reference may be left unassigned and is then skipped.
 */
using UnityEngine;

public class DisableButton : MonoBehaviour
{
    public tk2dSlicedSprite ButtonSlicedSprite;
    public tk2dSprite       ButtonSprite;
    public Collider         ButtonCollider;
    public Color            DisabledColour;
    public Color            EnabledColour;
	void Update ()
    {
	    // Polling every frame means the button follows the pause display without any event
	    // subscription.
	    if (MenuManager.Instance.PauseDisplay.activeSelf == true)
        {
            if (ButtonSlicedSprite != null)
            {
                ButtonSlicedSprite.color = DisabledColour;
            }
            if (ButtonSprite != null)
            {
                ButtonSprite.color = DisabledColour;
            }
            ButtonCollider.enabled = false;
        }
        else
        {
            if (ButtonSlicedSprite != null)
            {
                ButtonSlicedSprite.color = EnabledColour;
            }
            if (ButtonSprite != null)
            {
                ButtonSprite.color = EnabledColour;
            }
            ButtonCollider.enabled = true;
        }
	}
}
