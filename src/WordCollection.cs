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
    /// A random word of exactly the given length, or null when none fits. The list holds uppercase
    /// A-Z words only.
    /// </summary>
    public string GetWordWithLetters(int letters)
    {
        List<string> fits = new List<string>();
        foreach (string word in words)
        {
            if (word.Length == letters)
            {
                fits.Add(word);
            }
        }
        return fits.Count == 0 ? null : fits.Random();
    }
}
