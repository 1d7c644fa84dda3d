using UnityEngine;

/// <summary>
/// Something that stands on a level tile, addressed by the packed index y * Width + x.
/// </summary>
public interface ILevelPosition {
    int LevelPosition { get; set; }

    GameObject gameObject { get; }
}
