using System;
using UnityEngine;

/// <summary>
/// A letter of the level word. The enum names are the letters themselves, since the collected word
/// is built from them.
/// </summary>
public class Letter : Collectable {
    public enum eCharacter { A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static event Action<Letter> OnLetterCollected;

    [SerializeField] private tk2dTextMesh text;

    public eCharacter Character {
        get;
        set;
    }

    void OnEnable() {
        text.text = Character.ToString();
    }

    protected override void RaiseCollected() {
        if (OnLetterCollected != null) {
            OnLetterCollected(this);
        }
    }
}
