using System;
using UnityEngine;

/// <summary>
/// Base of the pickups. LevelController configures each one while it is still inactive, shows it
/// with Spawn and removes it with Despawn, which also works on objects that were never activated.
/// </summary>
public abstract class Collectable : MonoBehaviour, ILevelPosition {
    public static event Action<Collectable> OnCollectableDespawn;

    public const float spawnDuration = 0.5f;

    private bool despawned;

    public int LevelPosition {
        get;
        set;
    }

    /// <summary>
    /// Whether touching the player picks this up now.
    /// </summary>
    protected virtual bool CanCollect {
        get {
            return true;
        }
    }

    /// <summary>
    /// Pops in from zero scale; the collider stays off until the pop-in ends.
    /// </summary>
    public virtual void Spawn() {
        GetComponent<Collider>().enabled = false;
        Vector3 scale = transform.localScale;
        transform.localScale = Vector3.zero;
        Go.to(transform, spawnDuration, new GoTweenConfig().scale(scale).setEaseType(GoEaseType.BackOut).onComplete(OnSpawnComplete));
    }

    void OnSpawnComplete(AbstractGoTween tween) {
        GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Listeners hear of the removal once, then the object is destroyed at once.
    /// </summary>
    public void Despawn() {
        if (despawned) {
            return;
        }
        despawned = true;
        if (OnCollectableDespawn != null) {
            OnCollectableDespawn(this);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Raises the subclass's own collected event.
    /// </summary>
    protected abstract void RaiseCollected();

    void OnTriggerEnter(Collider other) {
        if (despawned || !CanCollect || other.GetComponent<Player>() == null) {
            return;
        }
        RaiseCollected();
        Despawn();
    }

    void OnDestroy() {
        Go.killAllTweensWithTarget(transform);
    }
}
