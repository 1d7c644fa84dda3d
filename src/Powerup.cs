using System;
using UnityEngine;

/// <summary>
/// Score, Timer or Destroy pickup; the effects live in GameManager, LevelTimer, Enemy and Player.
/// LevelController compares the exact type, so this class must not be subclassed.
/// </summary>
public class Powerup : Collectable {
    public enum ePowerupType { None, Score, Timer, Destroy, Shield }

    public static event Action<Powerup> OnPowerupCollected;

    [SerializeField] private tk2dSprite sprite;
    [SerializeField] private AudioClip collectAudioClip;

    public ePowerupType PowerupType {
        get;
        set;
    }

    /// <summary>
    /// Removes the power-up at once, whatever state it is in.
    /// </summary>
    public void ForceDespawn() {
        Despawn();
    }

    void OnEnable() {
        SetPowerupSprite(sprite, PowerupType);
    }

    protected override void RaiseCollected() {
        if (OnPowerupCollected != null) {
            OnPowerupCollected(this);
        }
        if (collectAudioClip != null && MusicManager.Instance != null) {
            MusicManager.Instance.PlayPowerUp(collectAudioClip);
        }
    }

    /// <summary>
    /// Seconds a power-up lasts: 5 for Score, Timer and Destroy, 3 for Shield, 0 for None.
    /// </summary>
    public static float GetPowerupDuration(ePowerupType type) {
        switch (type) {
            case ePowerupType.None: return 0f;
            case ePowerupType.Shield: return 3f;
            default: return 5f;
        }
    }

    /// <summary>
    /// Sprite named after the type, e.g. "Shield".
    /// </summary>
    public static void SetPowerupSprite(tk2dSprite sprite, ePowerupType type) {
        if (sprite && type != ePowerupType.None) {
            sprite.SetSprite(type.ToString());
        }
    }
}
