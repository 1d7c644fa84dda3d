using UnityEngine;

/// <summary>
/// The level themes. The indexer wraps any index, since callers pass level numbers.
/// </summary>
public class ThemeCollection : ScriptableObject
{
    [SerializeField]
    private Theme[] themes = new Theme[0];

    public Theme this[int index]
    {
        get
        {
            if (themes.Length == 0)
            {
                return null;
            }
            int wrapped = index % themes.Length;
            return themes[wrapped < 0 ? wrapped + themes.Length : wrapped];
        }
    }
}
