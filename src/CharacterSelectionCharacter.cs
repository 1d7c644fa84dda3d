/*
 * Drives one slot of the character selection view. UpdateSprite picks the sprite and tint from the
 * IsComingSoon, IsRandom and Character values. LateUpdate eases a selected slot toward scale 22 at
 * a position that offsets its parent, and eases the others back to their start position and scale
 * 12, using unscaled time.
 */
using UnityEngine;

public class CharacterSelectionCharacter : MonoBehaviour
{
    public static readonly Vector3 selectedScale = new Vector3(22f, 22f, 22f);

    [SerializeField] private tk2dSprite sprite;

    private Vector3 initialPosition;
    private tk2dSpriteAnimator spriteAnimator;

    public bool IsSelected;

    public bool IsComingSoon { get; set; }

    public bool IsRandom { get; set; }

    public CharacterManager.Character Character { get; set; }

    public void UpdateSprite()
    {
        
        // Coming soon takes precedence, then random. Both remaining branches read
        // Character.SpriteCollection, so Character must be set unless one of those flags is true.
        if (IsComingSoon)
        {
            sprite.SetSprite("character1_front1");
        }
        else if(IsRandom)
        {
            sprite.SetSprite("RandomCharacterSelection");
        }
        else if (IsSelected)
        {
            sprite.Collection =Character.SpriteCollection.spriteCollection;
            sprite.SetSprite("character1_front4");

        }
        else
        {
            sprite.Collection = Character.SpriteCollection.spriteCollection;
            sprite.SetSprite("character1_front4");
        }

        if (Character == null)
        {
            // Locked characters, and slots with no character that are not random, get a 0.15 grey
            // tint. Coming soon overrides any tint with black.
            sprite.color = IsRandom ? Color.white : new Color(0.15f, 0.15f, 0.15f, 1);
        }
        else
        {
            sprite.color = Character.Unlocked ? Color.white : new Color(0.15f, 0.15f, 0.15f, 1);
        }
                
        if (IsComingSoon)
        {
            sprite.color = Color.black;
        }

    }

    /// <summary>
    /// The position at enable time becomes the rest position that unselected slots ease back to.
    /// </summary>
    private void OnEnable() => initialPosition = transform.localPosition;

    private void LateUpdate()
    {
        if (IsSelected)
        {
            // Negating the parent's local position places the slot at the grandparent's origin
            // when the parent has no rotation or scale.
            transform.localPosition = -transform.parent.localPosition;
            // The factor unscaledDeltaTime / 0.1 closes about a sixth of the gap per frame at 60
            // fps, regardless of timeScale. Frames of 0.1 s or longer snap straight to the target
            // because Lerp clamps its factor.
            sprite.scale = Vector3.Lerp(sprite.scale, selectedScale, Time.unscaledDeltaTime / 0.1f);
            sprite.SortingOrder = 1;
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, initialPosition, Time.unscaledDeltaTime / 0.1f);
            sprite.scale = Vector3.Lerp(sprite.scale, new Vector3(12f, 12f, 12f), Time.unscaledDeltaTime / 0.1f);
            sprite.SortingOrder = 0;
        }
    }
}
