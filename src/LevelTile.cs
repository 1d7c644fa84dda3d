using UnityEngine;

/// <summary>
/// Floor tile of a level or of the overworld path; its Renderer carries the theme material.
/// </summary>
public class LevelTile : MonoBehaviour, ILevelPosition {
    public const float spawnDuration = 0.5f;

    public int LevelPosition {
        get;
        set;
    }

    public bool HasBeenTouched {
        get;
        set;
    }

    /// <summary>
    /// Pops the tile in from zero scale.
    /// </summary>
    public void Spawn() {
        Vector3 scale = transform.localScale;
        transform.localScale = Vector3.zero;
        Go.to(transform, spawnDuration, new GoTweenConfig().scale(scale).setEaseType(GoEaseType.BackOut));
    }

    /// <summary>
    /// Destroys the tile and its children at once, so it also works while inactive.
    /// </summary>
    public void Despawn() {
        Destroy(gameObject);
    }

    void OnDestroy() {
        Go.killAllTweensWithTarget(transform);
    }
}
