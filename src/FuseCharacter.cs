/*
 * Animates the character portrait beside the level timer from the current Player's state. Spawn
 * and despawn events, subscribed for the object's lifetime, set and clear player. LateUpdate then
 * plays one animation per frame in priority order: crazy, worried, moving, idle. IsWorried also
 * starts and stops a red-white colour loop in which GlowRed and GlowWhite each start the other on
 * completion. DoingGlow records whether that loop is running, so it is started once and stopped by
 * killing the sprite's tweens.
 */
using UnityEngine;

public class FuseCharacter : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteAnimator animations;

    [SerializeField]
    private LevelTimer timer;

    private Player player;

    private bool    DoingGlow;

    private bool IsWorried()
    {
        if (timer == null)
        {
            return false;
        }

        // Worried means five seconds or less remain while the timer reports it is not stable.
        if (timer.GameTimer <= 5.0f && timer.Stable == false)
        {
            if (DoingGlow == false)
            {
                DoingGlow = true;
                GlowRed(null);
            }

            return true;
        }

        if (DoingGlow == true)
        {
            DoingGlow = false;
            Go.killAllTweensWithTarget(animations.Sprite);
            // Killing the loop can leave the sprite part-way to red, so the colour is reset to
            // white.
            animations.Sprite.color = Color.white;
        }

        return false;
    }

    private void GlowRed(AbstractGoTween tween)
    {
        // The tween argument is unused; the parameter exists so this method fits as an onComplete
        // callback.
        Go.to(animations.Sprite, 0.4f, new GoTweenConfig().colorProp("color", Color.red).setEaseType(GoEaseType.QuadInOut).onComplete(GlowWhite));
    }

    private void GlowWhite(AbstractGoTween tween)
    {
        Go.to(animations.Sprite, 0.4f, new GoTweenConfig().colorProp("color", Color.white).setEaseType(GoEaseType.QuadInOut).onComplete( GlowRed));
    }

    private void OnPlayerDespawn(Player player)
    {
        // With player cleared, LateUpdate returns early, so HappyFront keeps playing until the
        // next spawn.
        this.player = null;
        DoingGlow = false;
        Go.killAllTweensWithTarget(animations.Sprite);
        animations.Sprite.color         = Color.white;
        animations.Play("HappyFront");
    }

    private void OnPlayerSpawned(Player player)
    {
        this.player = player;
    }

    private void Awake()
    {
        Player.OnPlayerDespawn += OnPlayerDespawn;
        Player.OnPlayerSpawned += OnPlayerSpawned;
    }

    private void OnDestroy()
    {
        Player.OnPlayerDespawn -= OnPlayerDespawn;
        Player.OnPlayerSpawned -= OnPlayerSpawned;
    }

    private void OnEnable()
    {
        CharacterManager characterManager = CharacterManager.Instance;

        if (characterManager == null)
        {
            return;
        }
        
        // Takes the animation library of the current character; if there is no CharacterManager,
        // the existing library and animation are left as they were.
        animations.Library = characterManager.CurrentCharacter.Animations;
        animations.Play("HappyFront");
    }

    private void LateUpdate()
    {
        if (player == null)
        {
            return;
        }

        // FlipX is set every frame before any animation is chosen.
        animations.Sprite.FlipX = true;

        if (player.IsCrazy)
        {
            // Crazy wins over worried, so a running glow loop stops as it would in IsWorried.
            if (DoingGlow == true)
            {
                DoingGlow = false;
                Go.killAllTweensWithTarget(animations.Sprite);
                animations.Sprite.color = Color.white;
            }
            animations.Play("CrazyFront");
        }
        else if (IsWorried())
        {
            animations.Play("WorryFront");
        }
        else if (player.IsMoving)
        {
            animations.Play("FrontMove");
        }
        else
        {
            animations.Play("IdleFront");
        }
    }
}
