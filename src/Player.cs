using System;
using UnityEngine;

/// <summary>
/// The bomb the player steers with swipes. It walks from tile centre to tile centre, paints the
/// tiles it touches, carries the power-up and shield state, and reports spawn, first input, death
/// and despawn.
/// </summary>
public class Player : MonoBehaviour, ILevelPosition {
    public static event Action<Player> OnPlayerSpawned;
    public static event Action<Player> OnPlayerReceivedInput;
    public static event Action<Player> OnPlayerKilled;
    public static event Action<Player> OnPlayerDespawn;
    public static event Action OnShieldApplied;

    public const float minSwipeDistance = 40f;
    public const float deathDuration = 0.4f;

    [SerializeField] private float movementSpeed = 4f;

    private tk2dSpriteAnimator animator;
    private int currentTile = -1;
    private int targetTile = -1;
    private eDirection queuedDirection;
    private bool pressed;
    private Vector3 pressPosition;
    private float powerupTimer;
    private float shieldTimer;
    private float deathTimer;
    private Vector3 aliveScale;
    private bool killed;
    private bool despawned;

    public int LevelPosition {
        get;
        set;
    }

    /// <summary>
    /// The current or last move direction; None before the first input.
    /// </summary>
    public eDirection FacingDirection { get; private set; }

    public bool WaitingForInput { get; set; }

    public bool CanMove { get; private set; }

    public bool IsMoving { get; private set; }

    public bool IsPoweredUp { get; private set; }

    /// <summary>
    /// True while a Destroy power-up runs.
    /// </summary>
    public bool IsCrazy { get; private set; }

    public bool IsShielded { get; private set; }

    /// <summary>
    /// Swipes count only during active play and while time runs.
    /// </summary>
    private bool InputAllowed {
        get {
            MenuManager menu = MenuManager.Instance;
            return menu != null && menu.MenuState == MenuManager.MenuStateEnum.InGame_Active && Time.timeScale > 0f;
        }
    }

    public void Spawn() {
        UserDetails.PlayerMoved = false;
        currentTile = LevelPosition;
        CharacterManager characters = CharacterManager.Instance;
        if (animator != null && characters != null && characters.CurrentCharacter != null) {
            animator.Library = characters.CurrentCharacter.Animations;
        }
        TouchTile();
        Raise(OnPlayerSpawned);
    }

    /// <summary>
    /// Safe to call repeatedly: only the first call reports and destroys.
    /// </summary>
    public void Despawn() {
        if (despawned) {
            return;
        }
        despawned = true;
        CanMove = false;
        IsMoving = false;
        // A player replaced by a continue must not clear the new player's state.
        LevelController controller = LevelController.Instance;
        if (controller == null || controller.Player == null || controller.Player == this) {
            UserDetails.PlayerMoved = false;
        }
        Raise(OnPlayerDespawn);
        Destroy(gameObject);
    }

    /// <summary>
    /// timedOut is true when the fuse burnt out; enemy contact (false) is ignored while shielded.
    /// Listeners hear of the death once, then the player shrinks away and despawns.
    /// </summary>
    public void Kill(bool timedOut) {
        if (killed || despawned || (!timedOut && IsShielded)) {
            return;
        }
        killed = true;
        CanMove = false;
        IsMoving = false;
        WaitingForInput = false;
        UserDetails.PlayerMoved = false;
        GetComponent<Collider>().enabled = false;
        aliveScale = transform.localScale;
        deathTimer = deathDuration;
        Raise(OnPlayerKilled);
    }

    public void ResetPowerup() {
        powerupTimer = 0f;
        IsPoweredUp = false;
        IsCrazy = false;
    }

    public void ApplyShieldPowerUp() {
        IsShielded = true;
        shieldTimer = Powerup.GetPowerupDuration(Powerup.ePowerupType.Shield);
        if (OnShieldApplied != null) {
            OnShieldApplied();
        }
    }

    private void Raise(Action<Player> handlers) {
        if (handlers != null) {
            handlers(this);
        }
    }

    private void TouchTile() {
        LevelController controller = LevelController.Instance;
        if (controller != null && controller.CurrentLevel != null && controller.Player == this) {
            controller.TouchTile(LevelPosition);
        }
    }

    void OnPowerupCollected(Powerup powerup) {
        if (powerup == null || killed || powerup.PowerupType == Powerup.ePowerupType.Shield) {
            return;
        }
        powerupTimer = Powerup.GetPowerupDuration(powerup.PowerupType);
        IsPoweredUp = powerupTimer > 0f;
        IsCrazy = IsPoweredUp && powerup.PowerupType == Powerup.ePowerupType.Destroy;
    }

    void OnRoundEnd() {
        CanMove = false;
        IsMoving = false;
        WaitingForInput = false;
    }

    void Awake() {
        animator = GetComponentInChildren<tk2dSpriteAnimator>();
        // These static events keep a reference to this player; OnDestroy removes every one.
        GameManager.OnRoundEnd += OnRoundEnd;
        Powerup.OnPowerupCollected += OnPowerupCollected;
    }

    void OnDestroy() {
        GameManager.OnRoundEnd -= OnRoundEnd;
        Powerup.OnPowerupCollected -= OnPowerupCollected;
    }

    /// <summary>
    /// A swipe is the held mouse moving at least minSwipeDistance pixels from where it was pressed
    /// (or from the last swipe). Its screen quadrant gives the direction: up-right North,
    /// down-right East, down-left South, up-left West.
    /// </summary>
    private eDirection ReadSwipe() {
        if (!Input.GetMouseButton(0)) {
            pressed = false;
            return eDirection.None;
        }
        Vector3 mouse = Input.mousePosition;
        Vector3 delta = mouse - pressPosition;
        if (!pressed || !InputAllowed) {
            pressed = true;
            pressPosition = mouse;
            return eDirection.None;
        }
        if (delta.magnitude < minSwipeDistance) {
            return eDirection.None;
        }
        pressPosition = mouse;
        if (delta.x >= 0f) {
            return delta.y >= 0f ? eDirection.North : eDirection.East;
        }
        return delta.y >= 0f ? eDirection.West : eDirection.South;
    }

    /// <summary>
    /// The first swipe starts the round. Later, an opposite swipe turns back at once and any other
    /// is kept for the next tile centre where that way is open.
    /// </summary>
    private void OnSwipe(eDirection direction) {
        if (WaitingForInput) {
            WaitingForInput = false;
            UserDetails.PlayerMoved = true;
            CanMove = true;
            FacingDirection = direction;
            queuedDirection = eDirection.None;
            Raise(OnPlayerReceivedInput);
        }
        else if (CanMove && IsMoving && targetTile >= 0 && direction.IsOpposite(FacingDirection)) {
            int tile = currentTile;
            currentTile = targetTile;
            targetTile = tile;
            FacingDirection = direction;
            queuedDirection = eDirection.None;
        }
        else if (CanMove) {
            queuedDirection = direction;
        }
    }

    /// <summary>
    /// At a tile centre: takes the queued direction when open, else keeps going straight, else stops.
    /// </summary>
    private void ChooseNextTile() {
        if (queuedDirection != eDirection.None) {
            int next = Pathfinding.Instance.PositionInDirection(currentTile, queuedDirection);
            if (next >= 0) {
                FacingDirection = queuedDirection;
                queuedDirection = eDirection.None;
                targetTile = next;
                return;
            }
        }
        targetTile = Pathfinding.Instance.PositionInDirection(currentTile, FacingDirection);
    }

    /// <summary>
    /// Spends the frame's movement across tile centres, so a low frame rate never stalls at a tile.
    /// </summary>
    private void Move(LevelController controller, float delta) {
        while (true) {
            if (targetTile < 0) {
                ChooseNextTile();
                if (targetTile < 0) {
                    IsMoving = false;
                    return;
                }
            }
            IsMoving = true;
            Vector3 to = controller.GetLevelPosition(targetTile);
            float distance = Vector3.Distance(transform.localPosition, to);
            if (distance > delta) {
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, to, delta);
                return;
            }
            transform.localPosition = to;
            delta -= distance;
            currentTile = targetTile;
            targetTile = -1;
        }
    }

    void Update() {
        if (killed) {
            deathTimer -= Time.unscaledDeltaTime;
            transform.localScale = aliveScale * Mathf.Max(0f, deathTimer / deathDuration);
            if (deathTimer <= 0f) {
                Despawn();
            }
            return;
        }

        if (powerupTimer > 0f) {
            powerupTimer -= Time.deltaTime;
            if (powerupTimer <= 0f) {
                ResetPowerup();
            }
        }
        if (shieldTimer > 0f) {
            shieldTimer -= Time.deltaTime;
            IsShielded = shieldTimer > 0f;
        }

        eDirection swipe = ReadSwipe();
        if (swipe != eDirection.None) {
            OnSwipe(swipe);
        }

        LevelController controller = LevelController.Instance;
        if (controller == null || controller.CurrentLevel == null) {
            return;
        }
        if (CanMove) {
            Move(controller, movementSpeed * Time.deltaTime);
        }
        int position = controller.GetPosition(transform.localPosition);
        if (position != LevelPosition) {
            LevelPosition = position;
            TouchTile();
        }
    }

    /// <summary>
    /// North and West show the back, West and South are mirrored; red while crazy, half alpha while
    /// shielded.
    /// </summary>
    void LateUpdate() {
        if (animator == null) {
            return;
        }
        eDirection direction = FacingDirection;
        animator.Sprite.FlipX = direction == eDirection.West || direction == eDirection.South;
        animator.Play(direction == eDirection.North || direction == eDirection.West ? "BackMove" : "FrontMove");
        Color colour = IsCrazy ? Color.red : Color.white;
        colour.a = IsShielded ? 0.5f : 1f;
        animator.Sprite.color = colour;
    }
}
