/*
 * Drives one maze enemy: its spawn and death animations, its path-following movement over level
 * tile indices, and its collisions with the player. Movement runs in Update only while CanMove is
 * true; when the current path is used up, UpdatePath asks Pathfinding for a new one, either toward
 * the player (seekers) or toward a random spawn or tile. A Destroy powerup makes the enemy
 * vulnerable for that powerup's duration, and a player shield ends it early. Static events report
 * spawn, kill and despawn to listeners, and the instance subscribes to game and powerup events in
 * Awake and unsubscribes in OnDestroy.
 */
using Newtonsoft.Json;
using UnityEngine;
using SA.Common.Pattern;
public class Enemy : MonoBehaviour,ILevelPosition
{
    public static System.Action<Enemy> OnEnemyDespawn;
    public static System.Action<Enemy> OnEnemySpawned;
    public static System.Action<Enemy> OnEnemyKilled;


    [SerializeField] public bool seeker;

    public bool CanMove {
        get;
        set;
    }

    public const float killGrowDuration = 0.4f;
    public const float killShrinkDuration = 0.2f;
    public const float spawnDuration = 0.5f;
    public const float spawnRandomDelay = 0.5f;
    public const float speedRandomOffset = 0.15f;
    /// <summary>
    /// Seekers re-plan at most every half second while chasing, rather than only when their path
    /// runs out.
    /// </summary>
    public const float seekingPathRefreshInterval = 0.5f;

    [SerializeField] private float movementSpeed;
    [SerializeField] private tk2dSprite sprite;
    [SerializeField] private tk2dSprite shadow;
    [SerializeField] private tk2dSprite eyes;
    [SerializeField] private AudioClip onKillAudioClip;
    [SerializeField] private AudioClip explosionAudioClip;
    [SerializeField] private ParticleSystem onKillParticleEffect;
    public AudioSource audiosource;

    /// <summary>
    /// Starts empty so the first moving Update finds pathIndex at the end of the path and requests
    /// a route.
    /// </summary>
    private int[] path = new int[0];
    private eDirection movingDirection;
    private int pathIndex = 0;
    /// <summary>
    /// Both timers count down every frame, even when the enemy cannot move, and go below zero; the
    /// state holds only while the value is above zero.
    /// </summary>
    private float vulnerableTimer = 0f;
    private float respawnTimer = 0f;
    private float pathRefreshTimer;

    public bool IsVulnerable {
        get {
            return vulnerableTimer > 0f;
        }
    }

    public bool IsRespawn {
        get {
            return respawnTimer > 0f;
        }
    }

    Color enemyColor = new Color();
    public EnemyAnimations enemyAnimations;
    public void SetColor(Color setColor) {
        enemyColor = setColor;
        enemyAnimations.SetColors(enemyColor);

    }

    public eDirection FacingDirection {
        get {
            return movingDirection;
        }
    }

    bool killed = false;

    public void Despawn() {
        if (OnEnemyDespawn != null) {
            OnEnemyDespawn(this);
        }
        Debug.Log("ENEMY DESPAWNED");
        Destroy(gameObject);
    }

    public void Spawn() {
        // The collider stays off while the enemy grows in, so it cannot touch the player until
        // OnSpawnComplete re-enables it.
        killed = false;
        Collider.enabled = false;
        sprite.transform.localScale = Vector3.zero;
        shadow.transform.localScale = Vector3.zero;
        eyes.transform.localScale = Vector3.zero;

        // One delay is shared by all three tweens so sprite, eyes and shadow grow in together;
        // only the shadow tween finishes the spawn.
        float delay = Random.Range(0f, spawnRandomDelay);
        Go.to(sprite.transform, spawnDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut).setDelay(delay));
        Go.to(eyes.transform, spawnDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut).setDelay(delay));
        Go.to(shadow.transform, spawnDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BackOut).setDelay(delay).onComplete(OnSpawnComplete));
    }

    void OnSpawnComplete(AbstractGoTween tween) {
        Collider.enabled = true;
        if (OnEnemySpawned != null) {
            OnEnemySpawned(this);
        }
    }

    public int LevelPosition {
        get;
        set;
    }

    public void Kill() {

        // Listeners are told before any state changes, while the enemy is still fully intact.
        if (OnEnemyKilled !=null) {
            OnEnemyKilled(this);
        }


        killed = true;
        if (onKillParticleEffect) {
            ParticleSystem particles = Instantiate(onKillParticleEffect, null, true);
            particles.GetComponent<ExplosionColours>().SetColors(enemyColor, enemyColor);
            particles.transform.position = transform.position;
        }
        if (UserDetails.AudioOn) {
            audiosource.PlayOneShot(onKillAudioClip);
        }
        // The explosion sound plays 0.35 s after the kill, during the 0.4 s grow tween, while the
        // kill clip plays at once.
        Timer.In(0.35f, Explosion, null);
        CanMove = false;
        Collider.enabled = false;
        Go.to(sprite.transform, killGrowDuration, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.BackIn));
        Go.to(eyes.transform, killGrowDuration, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.BackIn));
        // The sequence is chained on the shadow tween: grow to 1.5, then shake the screen and
        // shrink to 0, and only when the shadow's shrink ends is the enemy despawned and
        // destroyed.
        Go.to(shadow.transform, killGrowDuration, new GoTweenConfig().scale(1.5f).setEaseType(GoEaseType.BackIn).onComplete(
            (tween) => {
                ScreenShake.Shake(0.3f, 0.3f);
                Go.to(sprite.transform, killShrinkDuration, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BackIn));
                Go.to(eyes.transform, killGrowDuration, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BackIn));
                Go.to(shadow.transform, killShrinkDuration, new GoTweenConfig().scale(0f).setEaseType(GoEaseType.BackIn).onComplete(
                (_tween) => {
                    Despawn();
                }));
            }));
    }

   public void Explosion() {
        MusicManager.Instance.PlayEnemyExplosion();
    }

    Collider _collider;
    Collider Collider {
        get {
            // GetComponent runs once; later calls reuse the cached collider.
            return _collider != null ? _collider : (_collider = GetComponent<Collider>());
        }
    }

    private bool IsSeeking {
        get {
            // Vulnerable seekers stop chasing and wander like other enemies until the vulnerable
            // time runs out.
            return seeker && !IsVulnerable && LevelController.Instance.Player != null;
        }
    }

    void UpdatePath() {
        LevelController controller = LevelController.Instance;
        if (controller == null) {
            Debug.Log("No Controller");
            
        }


        if (controller.CurrentLevel == null)
        {
            Debug.Log("No Level");
        }

        // Without a controller or level no path can be built, so the current path is kept.
        if (controller == null || controller.CurrentLevel == null) {
            return;
        }

        int[] newPath;
        if (IsSeeking) {
            newPath = Pathfinding.Instance.PathToPosition(LevelPosition, controller.Player.LevelPosition);
        } else {
            int[] tiles = controller.CurrentLevel.EnemySpawns;
            // Wandering targets a random enemy spawn tile, or any tile in the level when it
            // defines no spawns.
            tiles = tiles.Length > 0 ? tiles : controller.CurrentLevel.Tiles;
            newPath = Pathfinding.Instance.PathToPosition(LevelPosition, tiles.Random());
        }

        // An empty result keeps the old path; if that path is used up, Update asks again next
        // frame.
        if (newPath.Length > 0) {
            path = newPath;
            pathIndex = 0;

            // When chasing, entry 1 is used as the first target whenever the path has more than
            // one entry, so the chase skips entry 0.
            if (IsSeeking && path.Length > 1) {
                pathIndex = 1;
            }

            movingDirection = Pathfinding.Instance.Direction(LevelPosition, path[pathIndex]);
        }
    }

    void OnRoundBegin() {
        CanMove = true;
    }

    void OnRoundEnd() {
        CanMove = false;
    }

    void OnPowerupCollected(Powerup powerup) {
        // Only the Destroy powerup affects enemies; a later pickup restarts the timer at the full
        // duration.
        if (powerup.PowerupType == Powerup.ePowerupType.Destroy) {
            vulnerableTimer = Powerup.GetPowerupDuration(powerup.PowerupType);
        }
    }

    void OnPowerupCancel() {
        vulnerableTimer = 0f;
    }

    void Awake() {
        // Enemies may move at once only when no GameManager exists; otherwise they wait for
        // OnRoundBegin.
        CanMove = GameManager.Instance == null;



        // If Arcade Mode is on , then increase movement speed according to arcade level
        if (UserDetails.ARCADEMODE)
        {
            // One speed step per 12 arcade levels, e.g. arcade level 30 gives 30 / 12 = 2 steps,
            // or +0.3 speed.
            int levelIncrement = UserDetails.ArcadeLevel / 12;
            movementSpeed = movementSpeed + (speedRandomOffset * levelIncrement);
        }
        else {
            // Campaign adds 0.1575 per 20 levels, capped at 4 steps, e.g. level index 59 gives
            // (59+1)/20 = 3, +0.4725; from index 79 on the bonus stays at +0.63. Without a
            // GameManager there is no level and no bonus.
            int probLevel = GameManager.Instance == null ? 0 : (GameManager.Instance.CurrentLevel + 1) / 20;
            if (probLevel > 4)
            {
                probLevel = 4;
            }
            movementSpeed = movementSpeed + (0.1575f * probLevel);
        }
        // Up to 0.15 is taken off at random so enemies of the same type do not move in lockstep.
        movementSpeed = movementSpeed - Random.Range(0f, speedRandomOffset);
        movingDirection = eDirection.None;

        // These events are static, so each handler added here must be removed in OnDestroy, or
        // destroyed enemies would keep receiving calls.
        GameManager.OnRoundBegin += OnRoundBegin;
        GameManager.OnRoundEnd += OnRoundEnd;
        Powerup.OnPowerupCollected += OnPowerupCollected;
        Player.OnShieldApplied += OnPowerupCancel;
    }

    void OnDestroy() {

        // Kills tweens still aimed at the child transforms before they are destroyed along with
        // this object.
        Go.killAllTweensWithTarget(sprite.transform);
        Go.killAllTweensWithTarget(shadow.transform);
        Go.killAllTweensWithTarget(eyes.transform);
        GameManager.OnRoundBegin -= OnRoundBegin;
        GameManager.OnRoundEnd -= OnRoundEnd;
        Powerup.OnPowerupCollected -= OnPowerupCollected;
        Player.OnShieldApplied -= OnPowerupCancel;
    }

    void OnTriggerEnter(Collider collider) {
        Player player = collider.GetComponent<Player>();
        if (player) {
            // A vulnerable enemy dies on contact; a respawning one is harmless; otherwise the
            // player dies.
            if (IsVulnerable) {
                Kill();
            }
            else if (!IsRespawn) {
                player.Kill(false);
            }
        }
    }

    void Update() {
        vulnerableTimer -= Time.deltaTime;
        respawnTimer -= Time.deltaTime;

        if (!CanMove) {
            return;
        }

        LevelController controller = LevelController.Instance;
        if (controller == null) {
            return;
        }

        if (IsSeeking) {
            // pathRefreshTimer starts at zero, so a seeker plans its first chase path on its first
            // moving frame.
            pathRefreshTimer -= Time.deltaTime;
            if (pathRefreshTimer < 0f) {
                pathRefreshTimer = seekingPathRefreshInterval;
                UpdatePath();
            }
        }

        if (pathIndex < path.Length) {
            float delta = movementSpeed * Time.deltaTime;
            Vector3 from = transform.localPosition;
            Vector3 to = controller.GetLevelPosition(path[pathIndex]);
            // The 0.001 floor avoids a division by zero in the Lerp when the enemy already stands
            // on its target.
            float distance = Mathf.Max(0.001f, Vector3.Distance(from, to));

            // Spends this frame's travel across waypoints, e.g. at speed 2 and 0.02 s, delta is
            // 0.04; with 0.03 left to the waypoint, 0.01 carries on toward the next one.
            while (distance <= delta) {
                delta -= distance;
                from = to;
                ++pathIndex;
                if (pathIndex < path.Length) {
                    to = controller.GetLevelPosition(path[pathIndex]);
                    distance = Vector3.Distance(from, to);
                    movingDirection = Pathfinding.Instance.Direction(LevelPosition, path[pathIndex]);
                }
                else {
                    // At the end of the path any leftover travel is dropped and the enemy stops on
                    // the last waypoint.
                    delta = 0f;
                    break;
                }
            }
            transform.localPosition = Vector3.Lerp(from, to, delta / distance);
        }
        else {
            UpdatePath();
        }
        // The tile index is taken from the new position after moving and feeds both pathfinding
        // and the player's collision rules.
        LevelPosition = controller.GetPosition(transform.localPosition);

        
    }

    public void SetRespawn() {
        CanMove = true;
        // For three seconds the enemy can move but cannot kill the player, and the animator shows
        // the flicker.
        respawnTimer = 3; // Set a timer for enemy revival
        enemyAnimations.BeginRespawn(respawnTimer);
    }

    GameObject ILevelPosition.gameObject {
        get {
            return gameObject;
        }
    }

   
}
