using System;

/// <summary>
/// Coin pickup; GameManager applies its value.
/// </summary>
public class Coin : Collectable {
    public static event Action<Coin> OnCoinCollected;

    protected override void RaiseCollected() {
        if (OnCoinCollected != null) {
            OnCoinCollected(this);
        }
    }
}
