/*
 * Holds one level's layout and rules as a Unity asset created from the editor menu: grid size, the
 * positions counted as floor, spawn position lists, enemy counts, up to three objectives, coin and
 * letter counts, star values and an optional character requirement. Array data leaves only as
 * copies, so callers can edit what they receive without altering the asset. Positions are single
 * integers in row-major order, which IsFloor(x, y) builds from a grid coordinate before scanning
 * the floor list.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "level#.asset", menuName = "8BitBomb/Level")]
public class Level : ScriptableObject
{
    [SerializeField]
    private int width = 7, height = 7;

    [SerializeField]
    private int[] tiles = new int[0];

    [SerializeField]
    private int[] playerSpawns = new int[0];

    [SerializeField]
    private int[] bitSpawns = new int[0];

    [SerializeField]
    private int enemyWanders;

    [SerializeField]
    private int enemySeekers;

    [SerializeField]
    private int[] enemySpawns = new int[0];

    /// <summary>
    /// Three slots by default; LevelObjectives reads them by index and the Has...Objective checks
    /// scan every slot, so an unset slot counts as Word, the enum's first value.
    /// </summary>
    [SerializeField]
    private Objective[] objectives = new Objective[3];
    public enum Objective
    {
        Word,
        Time,
        Fruits,
        ColourIn
    }

    [SerializeField]
    private int[] coinSpawns = new int[0];

    [SerializeField]
    private int coins;

    public int Coins
    {
        get
        {
            return coins;
        }
    }

    [SerializeField]
    private int letters;

    public int Letters
    {
        get
        {
            return letters;
        }
    }

    [SerializeField]
    private int[] fruitSpawns = new int[0];

    [SerializeField]
    private int[] powerupSpawns = new int[0];

    [SerializeField]
    private int levelStars;

    public int LevelStars
    {
        get
        {
            return levelStars;
        }
    }

    [SerializeField]
    private bool requiresCharacter;
    public bool RequiresCharacter
    {
        get
        {
            return requiresCharacter;
        }
    }

    [SerializeField]
    private string characterID;
    public string CharacterID
    {
        get
        {
            // Reports no character whenever the requirement flag is off, even if the serialized
            // field holds a value; StarCost reports zero in the same case.
            return requiresCharacter ? characterID : null;
        }
    }

    [SerializeField]
    private int starCost;
    public int StarCost
    {
        get
        {
            return requiresCharacter ? starCost : 0;
        }
    }

    [SerializeField]
    private int theme;

    public int Width
    {
        get
        {
            return width;
        }
    }

    public int Height
    {
        get
        {
            return height;
        }
    }

    public int TilesCount
    {
        get
        {
            return tiles.Length;
        }
    }

    public int[] Tiles
    {
        get
        {
            // Clone gives a fresh array on each call, so a caller's changes stay out of the shared
            // asset; the other array properties do the same.
            return tiles.Clone() as int[];
        }
    }

    public int[] PlayerSpawns
    {
        get
        {
            return playerSpawns.Clone() as int[];
        }
    }

    public int[] BitSpawns
    {
        get
        {
            return bitSpawns.Clone() as int[];
        }
    }

    public int Wanders
    {
        get
        {
            return enemyWanders;
        }
    }

    public int Seekers
    {
        get
        {
            return enemySeekers;
        }
    }

    public int[] EnemySpawns
    {
        get
        {
            return enemySpawns.Clone() as int[];
        }
    }

    public Objective LevelObjectives(int objectiveNumber)
    {
        // An index outside the array throws IndexOutOfRangeException rather than returning a
        // default.
        return objectives[objectiveNumber];
    }

    public bool HasPaintObjective()
    {
        foreach (var objective in objectives)
        {
            if (objective == Objective.ColourIn)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasTimeObjective()
    {
        foreach (var objective in objectives)
        {
            if (objective == Objective.Time)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFloor(int position)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            if (tiles[i] == position)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFloor(int x, int y)
    {
        // Row-major: with width 7, cell (3, 2) becomes 2 * 7 + 3 = 17; x is not checked against
        // width, so (7, 0) and (0, 1) both map to 7.
        return IsFloor(y * width + x);
    }
}
