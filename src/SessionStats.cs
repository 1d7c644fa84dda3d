using System;
using System.Collections.Generic;

/// <summary>
/// Counters and flags of the current run. Serializable so GameManager's field exists before Awake.
/// </summary>
[Serializable]
public class SessionStats
{
    /// <summary>
    /// -1 until a level has been spawned.
    /// </summary>
    public int level = -1;
    public bool isBonusLevel;
    public int score;
    public int timeLeft;
    public bool allTilesPainted;
    public bool wordComplete;
    public string wordCollected = "";
    public bool ContinueTaken;
    public List<int> bitColoursCollected = new List<int>();
    public int bitCombo;
    public int bitsCollected;
    public int coinsCollected;
    public int fruitsCollected;
    public int lettersCollected;
    public int powerupsCollected;
    public int enemiesKilled;
}
