using UnityEngine;

/// <summary>
/// Base of the game's scene singletons. Every AdsHelper member the game calls is static, so the
/// base needs no members; the scene holds the one AdsHelper.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
}
