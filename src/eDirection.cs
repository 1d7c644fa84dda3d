/// <summary>
/// Grid directions: North is y - 1, East x + 1, South y + 1 and West x - 1. None, the default,
/// means not moving.
/// </summary>
public enum eDirection {
    None,
    North,
    East,
    South,
    West
}
