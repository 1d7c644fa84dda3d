/*
 * Picks the enemy's animation and eye sprite each frame from its facing direction and its
 * vulnerable or respawn state, and tints the body with the colour Enemy passes in. During a
 * respawn it runs a chain of colour tweens that flicker the body between white and the enemy
 * colour until the respawn timer ends.
 */
using UnityEngine;
using SA.Common.Pattern;

[RequireComponent(typeof(Enemy))]
public class EnemyAnimations : MonoBehaviour {

    private const float respawnDuration = 0.2f;

    [SerializeField] private tk2dSpriteAnimator animations;
    [SerializeField] private tk2dSprite eyes;

    private Enemy enemy;
    private float vulnerableTimer;
    Color enemyColor = Color.white;
    private float currentRespawnTime = 0f;
    float respawnFrameValue = 0f;
    int frame = 0;

    private void Awake() {
        enemy = GetComponent<Enemy>();
        currentRespawnTime = 0f;
    }

    /// <summary>
    /// LateUpdate runs after Enemy.Update, so it reads the direction set during this frame's
    /// movement.
    /// </summary>
    private void LateUpdate() {
        eDirection direction = enemy.FacingDirection;
        // North faces back unflipped, West back flipped, South front flipped and East front
        // unflipped; None and other values show the unflipped front.
        animations.Sprite.FlipX = direction == eDirection.West || direction == eDirection.South;
        eyes.FlipX = direction == eDirection.West || direction == eDirection.South;


        bool isBack = direction == eDirection.North || direction == eDirection.West;
        if (enemy.IsVulnerable) {
            animations.Play(isBack ? "BackVulnerable" : "FrontVulnerable");
            eyes.SetSprite(isBack ? "enemy1_back_eyes" : "enemy1_front_eyes");
            animations.Sprite.color = Color.white;
        }
        else if (enemy.IsRespawn) {
            animations.Play(isBack ? "BackRespawn" : "FrontRespawn");
            eyes.SetSprite(isBack ? "enemy1_back_eyes" : "enemy1_front_eyes");
        }
        else {
            animations.Play(isBack ? "BackMove" : "FrontMove");
            eyes.SetSprite(isBack ? "enemy1_back_eyes" : "enemy1_front_eyes");
            animations.Sprite.color = enemyColor;
        }
    }

    public void BeginRespawn(float respawnTime) {
        currentRespawnTime = 0f;
        respawnFrameValue = 0.04f;

        animations.Sprite.color = Color.white;
        // Fades from white to the enemy colour in 0.2 s and then hands over to FlickerSprite,
        // which keeps swapping every 0.2 s until IsRespawn turns false.
        Go.to(animations.Sprite, respawnDuration, new GoTweenConfig().colorProp("color", enemyColor).setEaseType(GoEaseType.BackOut).onComplete(FlickerSprite));
    }

    void FlickerSprite(AbstractGoTween tween) {
        if (!enemy.IsRespawn) {
            return;
        }
        if (animations.Sprite.color == enemyColor)
        {
            Go.to(animations.Sprite, respawnDuration, new GoTweenConfig().colorProp("color", Color.white).setEaseType(GoEaseType.BackOut).onComplete(FlickerSprite));
        }
        else
        {
            Go.to(animations.Sprite, respawnDuration, new GoTweenConfig().colorProp("color", enemyColor).setEaseType(GoEaseType.BackOut).onComplete(FlickerSprite));
        }
    }

    public void SetLayers(int increment) {
        // The eyes always draw one order above the body, and each step of increment raises both by
        // two, e.g. increment 1 gives body 5 and eyes 6.
        animations.Sprite.SortingOrder = 3 + increment * 2;
        eyes.SortingOrder = 4 + increment * 2;
    }

    public void SetColors(Color thisColor) {
        enemyColor = thisColor;
    }
}
