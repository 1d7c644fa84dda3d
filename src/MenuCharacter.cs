using UnityEngine;

public class MenuCharacter : MonoBehaviour
{
    [SerializeField] private tk2dSpriteAnimator animations;

    /// <summary>
    /// Change the character animation to scream, then return back to idle. This is called from the 
    /// animator of the character in the pause menu
    /// </summary>
    public void ChangeToScreamAnim()
    {
        // Only the scream is started here; the return to idle relies on the animation's own setup.
        animations.Play("CrazyFront");
    }

    void OnEnable()
    {
        CharacterManager characterManager = CharacterManager.Instance;
        // Without a CharacterManager the animator keeps whatever library and clip it already had.
        if (characterManager == null) return;
        animations.Library = characterManager.CurrentCharacter.Animations;
        animations.Play("HappyFront");
    }
}
