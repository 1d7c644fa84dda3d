using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The words a level can spell with its letters.
/// </summary>
public class WordCollection : ScriptableObject
{
    [SerializeField]
    private string[] words = new string[0];

    /// <summary>
    /// A random uppercase A-Z word of exactly the given length, or null when none fits.
    /// </summary>
    public string GetWordWithLetters(int letters)
    {
        List<string> fits = new List<string>();
        foreach (string word in words)
        {
            string upper = word.Trim().ToUpperInvariant();
            if (upper.Length == letters && letters > 0 && IsAToZ(upper))
            {
                fits.Add(upper);
            }
        }
        return fits.Count == 0 ? null : fits.Random();
    }

    private static bool IsAToZ(string word)
    {
        foreach (char c in word)
        {
            if (c < 'A' || c > 'Z')
            {
                return false;
            }
        }
        return true;
    }
}
