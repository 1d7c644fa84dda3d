using System;
using UnityEngine;

/// <summary>
/// One of the eight coloured puzzle pieces. Bits are taken in list order: only the head bit is
/// collectable, the others can be touched without effect.
/// </summary>
public class Bit : Collectable {
    public enum eColor { Blue, Green, Turquoise, Pink, Red, Orange, Yellow, Purple }

    public static event Action<Bit> OnBitCollected;

    /// <summary>
    /// Display colours, indexed by eColor; the same values as LevelController's table.
    /// </summary>
    private static readonly string[] colourCodes = { "#47BDFAFF", "#6AFF35FF", "#35FFAFFF", "#FC67E2FF", "#FF5034FF", "#FFA70FFF", "#FDE228FF", "#AA4AFBFF" };

    [SerializeField] private GameObject icon;

    private bool collectable;

    public eColor Color {
        get;
        set;
    }

    protected override bool CanCollect {
        get {
            return collectable;
        }
    }

    public void SetCollectable(bool collectable) {
        this.collectable = collectable;
    }

    /// <summary>
    /// The object whose Renderer shows the bit's colour.
    /// </summary>
    public GameObject GetIcon() {
        return icon;
    }

    protected override void RaiseCollected() {
        if (OnBitCollected != null) {
            OnBitCollected(this);
        }
    }

    /// <summary>
    /// HUD slot sprite: the colour name, with "_Grey" while not yet collected.
    /// </summary>
    public static void SetBitSprite(tk2dSprite sprite, eColor color, bool grey = true) {
        if (sprite) {
            sprite.SetSprite(color.ToString() + (grey ? "_Grey" : string.Empty));
        }
    }

    public static void SetBitParticleSystem(ParticleSystem particles, eColor color) {
        if (!particles) {
            return;
        }
        UnityEngine.Color colour;
        ColorUtility.TryParseHtmlString(colourCodes[(int)color], out colour);
        ParticleSystem.MinMaxGradient gradient = new ParticleSystem.MinMaxGradient();
        gradient.colorMin = colour;
        gradient.colorMax = colour;
        ParticleSystem.MainModule main = particles.main;
        main.startColor = gradient;
    }
}
