using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class LevelController : MonoBehaviour
{
    // Statics --------------------------------------------------------------------------------------------------------

    // Singleton instance.
    private static LevelController instance;

    // Level theme collection.
    [SerializeField]
    private ThemeCollection themes;

    [SerializeField]
    private Theme greyscaleTheme;


    // Level word collection.
    [SerializeField]
    private WordCollection words;


    // Prefabs --------------------------------------------------------------------------------------------------------

    [Header("Prefabs")]
    [SerializeField]
    private LevelTile tilePrefab;
    [SerializeField]
    private Player playerPrefab;
    [SerializeField]
    private Enemy seekerPrefab;
    [SerializeField]
    private Enemy wandererPrefab;
    [SerializeField]
    private Bit[] bitPrefabs;
    [SerializeField]
    private Coin coinPrefab;
    [SerializeField]
    private Fruit fruitPrefab;
    [SerializeField]
    private Letter letterPrefab;
    [SerializeField]
    private Powerup powerupPrefab;



    [SerializeField]
    private GameManager gameManager;



    [SerializeField]
    private Color[] EnemyColours;

    private Player player;

    [SerializeField]
    private Dictionary<Bit.eColor, Color> BitColoursInspector = new Dictionary<Bit.eColor, Color>();

    private Coroutine LevelSpawning;
    private Coroutine PowerUpSpawning;



    // Properties -----------------------------------------------------------------------------------------------------



    // This is used to shift the map position.
    public static readonly Vector3 tileOffset = new Vector3(0, -0.255f, 0);

    private List<Color> BitColours = new List<Color>();

    // Tracked level objects.
    private List<int> availableTiles = new List<int>();
    private List<LevelTile> tiles = new List<LevelTile>();
    private List<Collectable> collectables = new List<Collectable>();
    private List<Enemy> enemies = new List<Enemy>();
    private List<Bit> bits = new List<Bit>();
    private List<Coin> coins = new List<Coin>();
    private List<Fruit> fruits = new List<Fruit>();
    private List<Letter> letters = new List<Letter>();
    private List<Powerup> powerups = new List<Powerup>();

    public static event Action OnLevelDespawning;
    public static event Action OnLevelDespawned;
    public static event Action OnLevelSpawning;
    public static event Action OnLevelSpawned;

    public static event Action OnAllEnemiesKilled;
    public static event Action OnAllBitsCollected;
    public static event Action OnAllCoinsCollected;
    public static event Action OnAllFruitsCollected;
    public static event Action OnAllLettersCollected;
    public static event Action OnAllPowerupsCollected;

    public static event Action<Enemy[]> OnEnemiesSpawned;
    public static event Action<Bit[]> OnBitsSpawned;
    public static event Action<Coin[]> OnCoinsSpawned;
    public static event Action<Fruit[]> OnFruitsSpawned;
    public static event Action<Letter[]> OnLettersSpawned;
    public static event Action<Powerup[]> OnPowerupsSpawned;



    // Gets the singleton instance.
    public static LevelController Instance
    {
        get
        {
            // The scene is searched only when no instance is cached yet.
            return instance != null ? instance : instance = FindObjectOfType<LevelController>();
        }
    }

    // Gets the currently spawned level.
    public Level CurrentLevel { get; private set; }

    // Gets the current theme for this level.
    public Theme CurrentTheme { get; private set; }

    // Gets the current word for this level.
    public string CurrentWord { get; private set; }



    // Spawn offset from transform center.
    public Vector3 SpawnOffset { get; set; }

    // Gets the current spawned player.
    public Player Player
    {
        get
        {
            return player;
        }
    }

    // Gets the theme collection.
    public ThemeCollection Themes
    {
        get
        {
            return themes;
        }
    }

    // Methods --------------------------------------------------------------------------------------------------------

    // Despawn method.
    public void Despawn()
    {
        // Skip despawn if nothing is spawned.
        if (CurrentLevel == null)
        {
            return;
        }

        // Stop level spawning coroutine if active.
        if (LevelSpawning != null)
        {
            StopCoroutine(LevelSpawning);

            LevelSpawning = null;
        }

        // Trigger level despawning event.
        if (OnLevelDespawning != null)
        {
            OnLevelDespawning();
        }

        // Temporarily disable collectable despawn event for efficiency.
        Collectable.OnCollectableDespawn -= OnCollectableDespawn;

        // Despawn all objects.
        foreach (LevelTile levelTile in tiles)
        {
            if (levelTile)
            {
                levelTile.Despawn();
            }
        }
        foreach (Collectable collectable in collectables)
        {
            if (collectable)
            {
                collectable.Despawn();
            }
        }
        foreach (Enemy enemy in enemies)
        {
            if (enemy)
            {
                enemy.Despawn();
            }
        }
        if (player)
        {
            player.Despawn();
        }

        // Enable collectable despawn event once again.
        Collectable.OnCollectableDespawn += OnCollectableDespawn;

        // Clear tracked objects.
        availableTiles.Clear();

        tiles.Clear();
        collectables.Clear();

        enemies.Clear();

        bits.Clear();
        coins.Clear();
        fruits.Clear();
        letters.Clear();
        powerups.Clear();

        player = null;

        // Reset last spawned level.
        CurrentLevel = null;
        CurrentTheme = null;
        CurrentWord = null;
        SpawnOffset = Vector3.zero;

        // Spawn end coroutine.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(DespawnLevel());
        }
    }

    /// <summary>
    /// Despawns the tiles but leaves the tiles list and all other state as they are.
    /// </summary>
    public void DespawnOverworld()
    {
        foreach (LevelTile levelTile in tiles)
        {
            if (levelTile)
            {
                levelTile.Despawn();
            }
        }
    }

    public void ClearPowerupsAndSpawn()
    {
        if (powerups.Count>0)
            powerups[0].ForceDespawn();

        // Any pending delayed spawn is stopped first, so only one countdown of 8 seconds runs
        // after the powerup is removed.
        if (PowerUpSpawning != null)
            StopCoroutine(PowerUpSpawning);

        PowerUpSpawning = StartCoroutine(DelayPowerUpSpawn(8f, GameManager.Instance.CurrentLevel));

    }

    public void ClearPowerupsOnly()
    {
        if (powerups.Count > 0)
            powerups[0].Despawn();

        if (PowerUpSpawning != null)
            StopCoroutine(PowerUpSpawning);

    }
    // Spawn method.
    public void Spawn(Level level, int levelTheme)
    {
        // Skip spawn if level is null.
        if (level == null)
        {
            return;
        }

        // Despawn previous level if active.
        Despawn();

        // Set last spawned level.
        CurrentLevel = level;
        // The theme is looked up by index in the theme collection. The word is chosen from the
        // level's letter setting.
        CurrentTheme = themes[levelTheme];
        CurrentWord = words.GetWordWithLetters(level.Letters);

        // Update level offset.
        SpawnOffset = new Vector3(level.Height * 0.5f - 0.5f, 0, level.Width * 0.5f - 0.5f);


        // Trigger level spawning event.
        if (OnLevelSpawning != null)
        {
            OnLevelSpawning();
        }

        // Start spawn coroutine.
        LevelSpawning = StartCoroutine(SpawnLevel());
    }


    /// <summary>
    /// Same as Spawn, but marks the session as a bonus level first. SpawnCoins then sizes the coin
    /// count from the free pool.
    /// </summary>
    public void SpawnBonus(Level level, int levelTheme)
    {
        // Skip spawn if level is null.
        if (level == null)
        {
            return;
        }

        // Despawn previous level if active.
        Despawn();

        GameManager.Instance.sessionStats.isBonusLevel = true;

        // Set last spawned level.
        CurrentLevel = level;
        CurrentTheme = themes[levelTheme];
        CurrentWord = words.GetWordWithLetters(level.Letters);

        // Update level offset.
        SpawnOffset = new Vector3(level.Height * 0.5f - 0.5f, 0, level.Width * 0.5f - 0.5f);


        // Trigger level spawning event.
        if (OnLevelSpawning != null)
        {
            OnLevelSpawning();
        }

        // Start spawn coroutine.
        LevelSpawning = StartCoroutine(SpawnBonusLevel());
    }

    /// <summary>
    /// Spawns a background level.  Overwrites whatever level is spawned.
    /// </summary>
    /// <param name="level">level to spawn</param>
    public void SpawnBackground(Level level, int levelTheme)
    {
        // Skip spawn if level is null.
        if (level == null)
        {
            return;
        }

        if (LevelSpawning != null)
        {
            StopCoroutine(LevelSpawning);
            LevelSpawning = null;
        }

        // Set last spawned level.
        CurrentLevel = level;
        CurrentTheme = themes[levelTheme];
        SpawnOffset = new Vector3(level.Height * 0.5f - 0.5f, 0, level.Width * 0.5f - 0.5f);

        SpawnTiles();
    }

    // Respawns all enemies in the level.
    public void RespawnEnemies()
    {
        foreach (Enemy enemy in enemies)
        {
            if (enemy)
            {
                enemy.Despawn();
            }
        }

        enemies.Clear();
        SpawnEnemies();
    }


    private void SetEnemyColour(Enemy enemy, bool seeker)
    {
        int tempNum = 0;
        int offset = 0;

        if (UserDetails.ARCADEMODE)
        {
            // The colour band steps every 12 arcade levels, or every 20 story levels counting from
            // 1. Each band has a wanderer slot and a seeker slot right after it, capped at index
            // 9, so EnemyColours needs at least 10 entries. Arcade level 30 gives band 2, which is
            // index 4 for a wanderer and 5 for a seeker. Story level 59 gives (59+1)/20 = 3, which
            // is index 6 or 7.
            tempNum = (UserDetails.ArcadeLevel / 12);
        }
        else

        {
            tempNum = ((GameManager.Instance.CurrentLevel + 1) / 20);
        }

        offset = tempNum * 2;

        if (seeker)
            offset++;


        if (offset > 9)
        {
            offset = 9;
        }

        enemy.SetColor(EnemyColours[offset]);
    }

    // Respawns new enemies in the level.
    public void RespawnEnemiesMidGame(Enemy thisenemy, int level)
    {
        //prevent enemies spawning if not in-game or game has changed level (happens if level is completed during timeout)
        if (MenuManager.Instance.MenuState != MenuManager.MenuStateEnum.InGame_Active)
            return;

        if (level != GameManager.Instance.CurrentLevel)
            return;

        if (!UserDetails.PlayerMoved)
            return;

        // The replacement keeps the type of the enemy that was killed.
        bool seeker = thisenemy.seeker;

        //remove killed enemy
        enemies.Remove(thisenemy);

        // Disable to prevent triggering registrations.
        seekerPrefab.gameObject.SetActive(false);
        wandererPrefab.gameObject.SetActive(false);

        // Get enemy spawn positions and limit by level settings.
        int[] spawns = CurrentLevel.EnemySpawns;
        spawns.Shuffle();

        // The spawn array is shuffled in place, so the first entry is a random spawn point. A free
        // tile is used only when the level defines none.
        int i = spawns.Length > 0 ? spawns[0] : GetFreePosition();

        // Get x and y position in level.
        int x = i % CurrentLevel.Width;
        int y = i / CurrentLevel.Width;

        Enemy enemy;

        // Spawn seeker enemy.
        if (seeker)
        {
            enemy = Instantiate(seekerPrefab, transform, false);
            enemy.name = "Enemy (Seeker)";
            // The layer index is the enemy's slot in the list, taken before it is added.
            enemy.GetComponent<EnemyAnimations>().SetLayers(enemies.Count);
            SetEnemyColour(enemy, seeker);

        }

        // Spawn wanderer enemy otherwise.
        else
        {
            enemy = Instantiate(wandererPrefab, transform, false);
            enemy.name = "Enemy (Wanderer)";
            enemy.GetComponent<EnemyAnimations>().SetLayers(enemies.Count);
            SetEnemyColour(enemy, seeker);


        }

        // Set enemy position and spawn.
        enemy.transform.localPosition = GetLevelPosition(x, y);
        enemy.LevelPosition = i;

        enemies.Add(enemy);

        enemy.gameObject.SetActive(true);
        enemy.Spawn();
        // Extra setup runs only for enemies brought back mid-game, not for those placed at level
        // start.
        enemy.SetRespawn();


        // Re-enable prefab registration.
        seekerPrefab.gameObject.SetActive(true);
        wandererPrefab.gameObject.SetActive(true);

        // Trigger enemies spawned event.
        if (OnEnemiesSpawned != null)
        {
            OnEnemiesSpawned(enemies.ToArray());
        }
    }

    // Gets the level position from a level position index.
    public Vector3 GetLevelPosition(int position)
    {
        // A level index packs a cell as y * Width + x. Row y maps to -X and column x to -Z,
        // shifted by SpawnOffset. With Width 10 and Height 8 the offset is (3.5, 0, 4.5), so index
        // 23 (x 3, y 2) lands at (1.5, 0, 1.5).
        return CurrentLevel == null ? Vector3.zero :
            SpawnOffset + new Vector3(-position / CurrentLevel.Width, 0, -position % CurrentLevel.Width);
    }

    public Vector3 GetLevelPosition(int x, int y)
    {
        return CurrentLevel == null ? Vector3.zero :
            SpawnOffset + new Vector3(-y, 0, -x);
    }

    // Gets the level position index from a level position.
    public int GetPosition(Vector3 position)
    {
        if (CurrentLevel == null)
        {
            return -1;
        }

        // This is the inverse of GetLevelPosition. Rounding snaps a point between cells to the
        // nearest cell. The result is not range-checked against the grid, and it is -1 only when
        // no level is spawned.
        position -= SpawnOffset;

        int x = Mathf.RoundToInt(-position.z);
        int y = Mathf.RoundToInt(-position.x);

        return y * CurrentLevel.Width + x;
    }

    // Recolour tile if paint level and this is the player position
    public void TouchTile(int levelPosition)
    {
        // Skip if not paint level.
        if (CurrentLevel.HasPaintObjective() == false)
        {
            return;
        }

        // Repaint tile.
        foreach (LevelTile levelTile in tiles)
        {
            // Each tile is repainted at most once, when the player stands on it. HasBeenTouched
            // stops later visits from changing its material again.
            if (levelTile.LevelPosition == player.LevelPosition && levelTile.HasBeenTouched == false)
            {
                levelTile.GetComponent<Renderer>().material = CurrentTheme.Random;
                levelTile.HasBeenTouched = true;
                break;
            }
        }
    }
    /// <summary>
    /// Returns true when every tile has been touched. With no tiles spawned it also returns true.
    /// </summary>
    public bool CheckAllTilesTouched()
    {
        bool allTouched = true;

        foreach (LevelTile levelTile in tiles)
        {
            if (levelTile.HasBeenTouched == false)
            {
                allTouched = false;
                break;
            }

        }

        return allTouched;
    }


    /// <summary>
    /// Hides the player's tile and the tile it faces so nothing is placed on or directly in front
    /// of the player. They are put back only if they were actually in the list, so the pool keeps
    /// the same entries afterwards. Returns -1 when no tile is free.
    /// </summary>
    private int GetFreePosition()
    {
        int currentPosition = -1;
        int facingPosition = -1;

        // Get positions.
        if (player != null)
        {
            currentPosition = GetPosition(player.transform.localPosition);
            facingPosition = Pathfinding.Instance.PositionInDirection(currentPosition, player.FacingDirection);

            if (!availableTiles.Remove(currentPosition))
            {
                currentPosition = -1;
            }
            if (!availableTiles.Remove(facingPosition))
            {
                facingPosition = -1;
            }
        }

        // Grab a free tile.
        int result = -1;
        if (availableTiles.Count > 0)
        {
            result = availableTiles.Random();
        }

        // Re-add positions.
        if (currentPosition >= 0)
        {
            availableTiles.Add(currentPosition);
        }
        if (facingPosition >= 0)
        {
            availableTiles.Add(facingPosition);
        }

        return result;
    }

    // Despawn level coroutine.
    private IEnumerator DespawnLevel()
    {
        yield return new WaitForSecondsRealtime(2f);

        // Trigger level despawned event.
        if (OnLevelDespawned != null)
        {
            OnLevelDespawned();
        }
    }

    // Spawn level coroutine.
    private IEnumerator SpawnLevel()
    {
        SpawnTiles();

        // Real-time waits keep the build sequence running even when the time scale is zero.
        yield return new WaitForSecondsRealtime(2f);

        // Despawn can run during the wait above and clears CurrentLevel. Spawning then stops here,
        // before anything uses the level.
        if (CurrentLevel == null)
        {
            yield break;
        }

        // The free-tile pool is filled only after the wait. Player, enemy and bit spawn points are
        // taken out first so random placements below cannot use them.
        availableTiles.AddRange(CurrentLevel.Tiles);

        // Remove enemy / player spawn positions from non-enemy spawns.
        foreach (int playerSpawn in CurrentLevel.PlayerSpawns)
        {
            availableTiles.Remove(playerSpawn);
        }
        foreach (int enemySpawn in CurrentLevel.EnemySpawns)
        {
            availableTiles.Remove(enemySpawn);
        }
        foreach (int bitSpawn in CurrentLevel.BitSpawns)
        {
            availableTiles.Remove(bitSpawn);
        }




        // The player is spawned before the enemies so that GetFreePosition, used for extra
        // enemies, can already avoid the player's tile and the tile it faces.
        SpawnPlayer();
        SpawnEnemies();

        SpawnBits();
        SpawnFruits();
        SpawnLetters();
        SpawnPowerups();

        if (UserDetails.ARCADEMODE)
        {
            SpawnCoins();
        }

        // Re-add enemy / player spawns for collectable random spawns.
        foreach (int playerSpawn in CurrentLevel.PlayerSpawns)
        {
            availableTiles.Add(playerSpawn);
        }
        foreach (int enemySpawn in CurrentLevel.EnemySpawns)
        {
            availableTiles.Add(enemySpawn);
        }

        // Remove collected positions from collectable random spawns.
        foreach (Bit bit in bits)
        {
            availableTiles.Remove(bit.LevelPosition);
        }
        foreach (Coin coin in coins)
        {
            availableTiles.Remove(coin.LevelPosition);
        }
        foreach (Fruit fruit in fruits)
        {
            availableTiles.Remove(fruit.LevelPosition);
        }
        foreach (Powerup powerup in powerups)
        {
            availableTiles.Remove(powerup.LevelPosition);
        }
        foreach (Letter letter in letters)
        {
            availableTiles.Remove(letter.LevelPosition);
        }


        yield return new WaitForSecondsRealtime(1f);

        // Trigger level spawned event.
        if (OnLevelSpawned != null)
        {
            OnLevelSpawned();
        }
    }

    private IEnumerator SpawnBonusLevel()
    {
        SpawnTiles();

        yield return new WaitForSecondsRealtime(2f);

        if (CurrentLevel == null)
        {
            yield break;
        }

        availableTiles.AddRange(CurrentLevel.Tiles);

        // Remove player spawn position from non-enemy spawns.
        foreach (int playerSpawn in CurrentLevel.PlayerSpawns)
        {
            availableTiles.Remove(playerSpawn);
        }

        SpawnPlayer();
        SpawnCoins();

        // Re-add player spawn for collectable random spawns.
        foreach (int playerSpawn in CurrentLevel.PlayerSpawns)
        {
            availableTiles.Add(playerSpawn);
        }

        yield return new WaitForSecondsRealtime(1f);

        // Trigger level spawned event.
        if (OnLevelSpawned != null)
        {
            OnLevelSpawned();
        }

        this.LevelSpawning = null;
    }


    private void SpawnTiles()
    {
        // Disable to prevent triggering registrations.
        tilePrefab.gameObject.SetActive(false);

        // Spawn tiles at available level tiles.
        int[] tiles = CurrentLevel.Tiles;

        foreach (int i in tiles)
        {
            // Get x and y position in level.
            int x = i % CurrentLevel.Width;
            int y = i / CurrentLevel.Width;

            // Spawn tile.
            LevelTile tile = Instantiate(tilePrefab, transform, false);
            // Tiles are named "<level>-<x>x<y>" from the decoded column and row.
            tile.name = string.Format("{0}-{1}x{2}", CurrentLevel.name, x, y);

            // Set tile position and spawn.
            tile.transform.localPosition = GetLevelPosition(x, y) + tileOffset;
            tile.LevelPosition = i;

            // Reset touched.
            tile.HasBeenTouched = false;

            // Replace renderer material with a random theme material.
            // Set to greyscale if a paint challenge.
            tile.GetComponent<Renderer>().material =
                CurrentLevel.HasPaintObjective() ? greyscaleTheme.Random : CurrentTheme.Random;

            // Track in tiles list.
            this.tiles.Add(tile);

            tile.gameObject.SetActive(true);
            tile.Spawn();
        }

        // Re-enable prefab registration.
        tilePrefab.gameObject.SetActive(true);
    }



    public void SpawnPlayer()
    {
        // Get player spawn position.
        int[] spawns = CurrentLevel.PlayerSpawns;
        // A random player spawn point is used. A free tile is used only when the level defines
        // none.
        int i = spawns.Length > 0 ? spawns.Random() : GetFreePosition();

        // Get x and y position in level.
        int x = i % CurrentLevel.Width;
        int y = i / CurrentLevel.Width;

        // Disable to prevent triggering registrations.
        playerPrefab.gameObject.SetActive(false);

        // Spawn player.
        player = Instantiate(playerPrefab, transform, false);
        player.name = "Player";

        // Set player position and spawn.
        player.transform.localPosition = GetLevelPosition(x, y);
        player.LevelPosition = i;
        player.gameObject.SetActive(true);
        player.Spawn();

        // Re-enable prefab registration.
        playerPrefab.gameObject.SetActive(true);
    }

    private void SpawnEnemies()
    {
        // Disable to prevent triggering registrations.
        seekerPrefab.gameObject.SetActive(false);
        wandererPrefab.gameObject.SetActive(false);

        // Get enemy spawn positions and limit by level settings.
        int[] spawns = CurrentLevel.EnemySpawns;
        spawns.Shuffle();

        int max = CurrentLevel.Seekers + CurrentLevel.Wanders;
        // The first Seekers iterations spawn seekers and the rest spawn wanderers. Enemies beyond
        // the number of spawn points go to random free tiles.
        for (int k = 0; k < max; k++)
        {
            int i = k < spawns.Length ? spawns[k] : GetFreePosition();

            // Get x and y position in level.
            int x = i % CurrentLevel.Width;
            int y = i / CurrentLevel.Width;

            // Spawn seeker or wanderer enemy.
            Enemy enemy = Instantiate(k < CurrentLevel.Seekers ? seekerPrefab : wandererPrefab, transform, false);
            enemy.name = k < CurrentLevel.Seekers ? "Enemy (Seeker)" : "Enemy (Wanderer)";

            // Set enemy position and spawn.
            enemy.transform.localPosition = GetLevelPosition(x, y);
            enemy.LevelPosition = i;
            enemy.GetComponent<EnemyAnimations>().SetLayers(enemies.Count);

            SetEnemyColour(enemy, (k < CurrentLevel.Seekers));
            enemies.Add(enemy);

            enemy.gameObject.SetActive(true);
            enemy.Spawn();

            if (UserDetails.ARCADEMODE)
            {
                // Arcade level 0 spawns only the first enemy, which is a seeker if the level has
                // any seekers.
                if (UserDetails.ArcadeLevel == 0)
                {
                    break;
                }
            }
        }

        // Re-enable prefab registration.
        seekerPrefab.gameObject.SetActive(true);
        wandererPrefab.gameObject.SetActive(true);

        // Trigger enemies spawned event.
        if (OnEnemiesSpawned != null)
        {
            OnEnemiesSpawned(enemies.ToArray());
        }
    }
    private void SpawnBits()
    {
        // Get bit spawn positions and limit by level settings.
        int[] spawns = CurrentLevel.BitSpawns;
        spawns.Shuffle();

        // The colour order is shuffled each level. bitPrefabs is indexed by the same slot, so it
        // needs at least as many entries as Bit.eColor has values.
        Bit.eColor[] colors = (Bit.eColor[])Enum.GetValues(typeof(Bit.eColor));
        colors.Shuffle();

        for (int j = 0; j < colors.Length; j++)
        {
            // Spawn bit.
            bitPrefabs[j].gameObject.SetActive(false);
            Bit bit = Instantiate(bitPrefabs[j], transform, false);
            bit.name = string.Format("Bit ({0})", colors[j]);
            // Set bit position and spawn.
            bit.Color = colors[j];
            // Every bit starts uncollectable and grey with 0.75 alpha. Only the bit at the head of
            // the list gets its real colour and becomes collectable, so bits must be taken in list
            // order.
            bit.SetCollectable(false);
            bit.GetIcon().GetComponent<Renderer>().material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 0.75f));
            PositionCollectable(bit, j < spawns.Length ? spawns[j] : GetFreePosition());
            // Raised half a unit once it stands on its cell.
            bit.transform.position = new Vector3(bit.transform.position.x,
                bit.transform.position.y + 0.5f, bit.transform.position.z);

            // Track bits.
            bits.Add(bit);
            collectables.Add(bit);

            bitPrefabs[j].gameObject.SetActive(true);
        }

        Color outcol;
        // The first bit is coloured here, and OnBitCollected then enables it.
        BitColoursInspector.TryGetValue(bits[0].Color, out outcol);
        bits[0].GetIcon().GetComponent<Renderer>().material.SetColor("_Color", outcol);
        // Passing null removes nothing and only runs the sequencing step. This makes the first bit
        // collectable and switches on the first two bits.
        OnBitCollected(null);


        // Trigger bits spawned event.
        if (OnBitsSpawned != null)
        {
            OnBitsSpawned(bits.ToArray());
        }
    }
    private void SpawnCoins()
    {
        // Get coin spawn positions and limit by level settings.
        int[] spawns = new int[0];

        int amount;

        amount = CurrentLevel.Coins;

        if (gameManager.SessionStats.isBonusLevel)
        {
            // A bonus level fills three quarters of the free pool, less one tile, truncated. 41
            // free tiles give (40 * 0.75) = 30 coins.
            amount = (int)((((float)availableTiles.Count - 1)) * 0.75f);
        }

        // Spawn coins.
        coinPrefab.gameObject.SetActive(false);

        for (int i = 0; i < amount; i++)
        {
            // Get random free tile position or one specified.
            int position = i < spawns.Length ? spawns[i] : GetFreePosition();

            // Limit coin spawn.
            if (position < 0)
            {
                continue;
            }

            // Spawn coin.
            Coin coin = Instantiate(coinPrefab, transform, false);
            coin.name = "Coin";

            // Set coin position and spawn.
            PositionCollectable(coin, position);
            coins.Add(coin);
            collectables.Add(coin);

            coin.gameObject.SetActive(true);
            coin.Spawn();
        }

        coinPrefab.gameObject.SetActive(true);

        // Trigger coins spawned event.
        if (OnCoinsSpawned != null)
        {
            OnCoinsSpawned(coins.ToArray());
        }
    }
    private void SpawnFruits()
    {
        // Get fruit spawn positions and limit by level settings.
        int[] spawns = new int[0];
        // One fruit is made for each Fruit.eFruitType value. With the empty spawn array, each one
        // waits unplaced with position -1.
        Fruit.eFruitType[] types = (Fruit.eFruitType[])Enum.GetValues(typeof(Fruit.eFruitType));

        // Spawn fruits.
        fruitPrefab.gameObject.SetActive(false);

        for (int i = 0; i < types.Length; i++)
        {
            // Spawn fruit.
            Fruit fruit = Instantiate(fruitPrefab, transform, false);
            fruit.name = string.Format("Fruit ({0})", types[i]);

            // Set fruit position and spawn.
            fruit.FruitType = types[i];

            if (i < spawns.Length)
            {
                PositionCollectable(fruit, spawns[i]);
            }

            else
            {
                fruit.LevelPosition = -1;
            }

            // Track fruits.
            fruits.Add(fruit);
            collectables.Add(fruit);
        }

        fruitPrefab.gameObject.SetActive(true);
        // Calling with null places and shows the first fruit. After that, each collection reveals
        // the next fruit at a random free tile, so only one fruit is out at a time.
        OnFruitCollected(null);
        // Trigger fruits spawned event.
        if (OnFruitsSpawned != null)
        {
            OnFruitsSpawned(fruits.ToArray());
        }
    }
    private void SpawnLetters()
    {
        // Get letter spawn positions and limit by level settings.
        int[] spawns = new int[0];
        string word = CurrentWord;

        // Spawn letters.
        letterPrefab.gameObject.SetActive(false);

        if (word == null)
        {
            return;
        }

        for (int i = 0; i < word.Length; i++)
        {
            // Spawn letter.
            Letter.eCharacter character = (Letter.eCharacter)(word[i] - 'A');

            Letter letter = Instantiate(letterPrefab, transform, false);
            letter.name = string.Format("Letter ({0})", character);

            // Set letter position and spawn.
            letter.Character = character;

            if (i < spawns.Length)
            {
                PositionCollectable(letter, spawns[i]);
            }

            else
            {
                letter.LevelPosition = -1;
            }

            // Track letters.
            letters.Add(letter);
            collectables.Add(letter);
        }
        letterPrefab.gameObject.SetActive(true);
        // As with fruits, passing null reveals only the first letter, and the letters are then
        // revealed one at a time in word order.
        OnLetterCollected(null);
        // Trigger letters spawned event.
        if (OnLettersSpawned != null)
        {
            OnLettersSpawned(letters.ToArray());
        }
    }

    public void SpawnPowerups()
    {
        // Get powerup spawn positions and limit by level settings.
        int[] spawns = new int[0];

        // Spawn powerups.
        if (CurrentLevel)
        {
            Powerup.ePowerupType powerup = Powerup.ePowerupType.Score;

            // Random.Range with int bounds excludes the upper bound. This picks 0 to 2 when the
            // level has enemies and 0 to 1 otherwise, so Destroy is only rolled when there are
            // enemies.
            switch (UnityEngine.Random.Range(0, CurrentLevel.Wanders + CurrentLevel.Seekers > 0 ? 3 : 2))
            {
                case 0:
                    powerup = Powerup.ePowerupType.Score;
                    break;
                case 1:
                    powerup = Powerup.ePowerupType.Timer;
                    break;
                case 2:
                    powerup = Powerup.ePowerupType.Destroy;
                    break;
            }

            powerupPrefab.gameObject.SetActive(false);

            // Spawn powerup.
            Powerup instance = Instantiate(powerupPrefab, transform, false);
            instance.name = string.Format("Powerup ({0})", powerup);

            // Set powerup position and spawn.
            instance.PowerupType = powerup;

            if (0 < spawns.Length)
            {
                PositionCollectable(instance, spawns[0]);
            }

            else
            {
                instance.LevelPosition = -1;
            }

            // Track powerups.
            powerups.Add(instance);
            collectables.Add(instance);

            powerupPrefab.gameObject.SetActive(true);
            // Passing null places the new powerup on a random free tile and shows it.
            OnPowerupCollected(null);
            // Trigger powerups spawned event.
            if (OnPowerupsSpawned != null)
            {
                OnPowerupsSpawned(powerups.ToArray());
            }
        }
    }

    /// <summary>
    /// Appends "-&lt;x&gt;x&lt;y&gt;" to the name, moves the object to the cell and takes that cell
    /// out of the free pool.
    /// </summary>
    private void PositionCollectable(Collectable collectable, int position)
    {
        // Get x and y position in level.
        int x = position % CurrentLevel.Width;
        int y = position / CurrentLevel.Width;
        collectable.name += string.Format("-{0}x{1}", x, y);

        // Set collectable position and spawn.
        collectable.transform.localPosition = GetLevelPosition(x, y);
        collectable.LevelPosition = position;
        availableTiles.Remove(position);
    }

    private void OnCollectableDespawn(Collectable collectable)
    {
        // Remove from powerup list.
        if (collectable.GetType() == typeof(Powerup))
        {
            powerups.Remove(collectable as Powerup);
        }

        // The tile is returned to the pool only when the collectable was still tracked. A second
        // despawn of the same object adds nothing.
        if (collectables.Remove(collectable))
        {
            // Release position to available tiles.
            availableTiles.Add(collectable.LevelPosition);
        }
    }

    // Called on enemy killed.
    private void OnEnemyKilled(Enemy enemy)
    {
        // Schedule enemy respawn if in story mode.
        if (GameManager.Instance.sessionStats.level >= 0 || UserDetails.ARCADEMODE)
        {
            // The level is taken now, so a respawn due after the level changed is dropped.
            int level = GameManager.Instance.CurrentLevel;
            Timer.In(5f, () =>
            {
                RespawnEnemiesMidGame(enemy, level);
            });
        }

        // Remove from tracking if in challenge mode.
        else
        {
            enemies.Remove(enemy);
        }

        // Only trigger event when all enemies are dead.
        if (enemies.Count > 0)
        {
            return;
        }

        // Trigger all enemies killed event.
        if (OnAllEnemiesKilled != null)
        {
            OnAllEnemiesKilled();
        }
    }

    // Called on bit collected.
    private void OnBitCollected(Bit bit)
    {
        // Remove from tracking.
        bits.Remove(bit);

        // At most the current bit and the one after it are switched on. The next one appears as
        // each bit is collected.
        if (bits.Count > 0)
        {
            // Enabling the Collectable to be spawned for this object if not already
            Bit nextItem = bits[0];
            nextItem.SetCollectable(true);

            // Colour the icon of the next bit to collect.
            Color outcol;

            // A colour missing from BitColoursInspector leaves outcol at its default value.
            BitColoursInspector.TryGetValue(bits[0].Color, out outcol);
            bits[0].GetIcon().GetComponent<Renderer>().material.SetColor("_Color", outcol);

            if (!nextItem.gameObject.activeSelf)
            {
                nextItem.gameObject.SetActive(true);
                nextItem.Spawn();
            }

            Bit afterNextItem = bits.Count > 1 ? bits[1] : null;
            if (afterNextItem != null && !afterNextItem.gameObject.activeSelf)
            {
                afterNextItem.gameObject.SetActive(true);
                afterNextItem.Spawn();
            }


        }

        // Trigger all bits collected event.
        else if (OnAllBitsCollected != null)
        {

            OnAllBitsCollected();


        }
    }

    // Called on coin collected.
    private void OnCoinCollected(Coin coin)
    {

        // Remove from tracking.
        coins.Remove(coin);

        // Only trigger event when all coins are collected.
        if (coins.Count > 0)
        {
            return;
        }

        // Trigger all coins collected event.
        if (OnAllCoinsCollected != null)
        {
            OnAllCoinsCollected();
        }

        // Collecting the last coin spawns a fresh batch straight away, so coins keep coming for as
        // long as coins are collected.
        SpawnCoins();
    }

    // Called on fruit collected.
    private void OnFruitCollected(Fruit fruit)
    {
        // Remove from tracking.
        fruits.Remove(fruit);


        // Only trigger event when all fruits are collected.
        if (fruits.Count > 0)
        {
            Fruit fruitItem = fruits[0];

            // A fruit with a negative position has not been placed yet. It gets a free tile only
            // when it comes to the front of the list.
            if (fruitItem.LevelPosition < 0)
            {
                this.PositionCollectable(fruitItem, GetFreePosition());
            }


            if (!fruitItem.gameObject.activeSelf)
            {
                fruitItem.gameObject.SetActive(true);
                fruitItem.Spawn();
            }


            return;
        }

        // Trigger all fruits collected event.
        else if (OnAllFruitsCollected != null)
        {


            OnAllFruitsCollected();


        }
    }

    // Called on letter collected.
    private void OnLetterCollected(Letter letter)
    {
        // Remove from tracking.
        letters.Remove(letter);

        // Only trigger event when all letters are collected.
        if (letters.Count > 0)
        {
            Letter letterItem = letters[0];

            if (letterItem.LevelPosition < 0)
            {
                this.PositionCollectable(letterItem, GetFreePosition());
            }


            if (!letterItem.gameObject.activeSelf)
            {
                letterItem.gameObject.SetActive(true);
                letterItem.Spawn();
            }


            return;
        }

        // Trigger all letters collected event.
        else if (OnAllLettersCollected != null)
        {
            OnAllLettersCollected();

        }
    }

    // Called on powerup collected.
    private void OnPowerupCollected(Powerup powerup)
    {
        // Remove from tracking.
        powerups.Remove(powerup);

        // Only trigger event when all powerups are collected.
        if (powerups.Count > 0)
        {
            Powerup powerupItem = powerups[0];

            if (powerupItem.LevelPosition < 0)
            {
                this.PositionCollectable(powerupItem, GetFreePosition());
            }


            if (!powerupItem.gameObject.activeSelf)
            {
                powerupItem.gameObject.SetActive(true);
                powerupItem.Spawn();
            }


        }

        // Trigger all powerups collected event.
        else
        {
            if (OnAllPowerupsCollected != null)
            {
                OnAllPowerupsCollected();
            }

            if (this.PowerUpSpawning != null)
            {
                StopCoroutine(this.PowerUpSpawning);
            }

            this.PowerUpSpawning = StartCoroutine(DelayPowerUpSpawn(8f, GameManager.Instance.CurrentLevel));
        }
    }


    /// <summary>
    /// Replaces the stored handle with a new countdown using the given delay, measured in scaled
    /// seconds.
    /// </summary>
    public void StartDelayPowerUpSpawn(float inSeconds)
    {

        if (this.PowerUpSpawning != null)
        {
            StopCoroutine(this.PowerUpSpawning);
        }

        this.PowerUpSpawning = StartCoroutine(DelayPowerUpSpawn(inSeconds, GameManager.Instance.CurrentLevel));

    }

    private IEnumerator DelayPowerUpSpawn(float delay, int lvl)
    {
        // Scaled time is used here, so the countdown stops while the time scale is zero. The level
        // build waits use real time instead.
        yield return new WaitForSeconds(delay);

        // The spawn is dropped if the level changed, play is no longer active, or the player has
        // not moved. The handle is cleared either way.
        if (GameManager.Instance.CurrentLevel == lvl
            && MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.InGame_Active
            && UserDetails.PlayerMoved)
        {

            SpawnPowerups();

        }

        this.PowerUpSpawning = null;

        yield return null;
    }


    private void Awake()

    {
        // The instance is set here, so Instance does not need to search the scene once this object
        // has woken.
        instance = this;

        Screen.orientation = ScreenOrientation.Portrait;


        // Subscribe to collectable despawn event.
        Collectable.OnCollectableDespawn += OnCollectableDespawn;

        // Subscribe to events.
        Enemy.OnEnemyKilled += OnEnemyKilled;

        Bit.OnBitCollected += OnBitCollected;
        Coin.OnCoinCollected += OnCoinCollected;
        Fruit.OnFruitCollected += OnFruitCollected;
        Letter.OnLetterCollected += OnLetterCollected;
        Powerup.OnPowerupCollected += OnPowerupCollected;




        // Each bit colour gets a display colour used for the bit at the head of the list. A string
        // that fails to parse leaves that colour out, except for blue, which is always added.
        Color gettingColor = new Color();
        ColorUtility.TryParseHtmlString("#47BDFAFF", out gettingColor);
        BitColoursInspector.Add(Bit.eColor.Blue, gettingColor);

        if (ColorUtility.TryParseHtmlString("#6AFF35FF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Green, gettingColor);

        if (ColorUtility.TryParseHtmlString("#35FFAFFF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Turquoise, gettingColor);

        if (ColorUtility.TryParseHtmlString("#FC67E2FF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Pink, gettingColor);


        if (ColorUtility.TryParseHtmlString("#FF5034FF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Red, gettingColor);


        if (ColorUtility.TryParseHtmlString("#FFA70FFF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Orange, gettingColor);


        if (ColorUtility.TryParseHtmlString("#FDE228FF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Yellow, gettingColor);


        if (ColorUtility.TryParseHtmlString("#AA4AFBFF", out gettingColor))
            BitColoursInspector.Add(Bit.eColor.Purple, gettingColor);


    }

    private void OnDestroy()
    {
        // Unsubscribe from events.
        Collectable.OnCollectableDespawn -= OnCollectableDespawn;

        Enemy.OnEnemyKilled -= OnEnemyKilled;

        Bit.OnBitCollected -= OnBitCollected;
        Coin.OnCoinCollected -= OnCoinCollected;
        Fruit.OnFruitCollected -= OnFruitCollected;
        Letter.OnLetterCollected -= OnLetterCollected;
        Powerup.OnPowerupCollected -= OnPowerupCollected;

    }
}
