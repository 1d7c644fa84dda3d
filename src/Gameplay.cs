namespace Gameplay
{
    /// <summary>
    /// Gives the Gameplay namespace a type so the files that import it compile; nothing uses it.
    /// </summary>
    internal static class GameplayNamespaceMarker
    {
    }
}
