using System;
using UnityEngine;

/// <summary>
/// One fruit per type; LevelController shows them one at a time.
/// </summary>
public class Fruit : Collectable {
    public enum eFruitType { Apple, Banana, Cherry, Grapes, Lemon, Pear, Strawberry, Watermelon }

    public static event Action<Fruit> OnFruitCollected;

    [SerializeField] private tk2dSprite sprite;

    public eFruitType FruitType {
        get;
        set;
    }

    void OnEnable() {
        SetFruitSprite(sprite, FruitType, false);
    }

    protected override void RaiseCollected() {
        if (OnFruitCollected != null) {
            OnFruitCollected(this);
        }
    }

    /// <summary>
    /// Sprite named after the type, with "_Grey" while not yet collected.
    /// </summary>
    public static void SetFruitSprite(tk2dSprite sprite, eFruitType type, bool grey) {
        if (sprite) {
            sprite.SetSprite(type.ToString() + (grey ? "_Grey" : string.Empty));
        }
    }
}
