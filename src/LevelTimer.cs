/*
 * Runs a countdown shown as a row of fuse sprites, a flame sprite sitting on the next section to
 * burn, and a text readout. Reset and SetTimer set the full duration, show every section again and
 * split the duration into 48 equal notches. Update then drains GameTimer only after the player has
 * moved and while it is not paused, hiding one section each time a notch elapses. Below about six
 * seconds the fuse turns red and the text pulses through a ScaleDown/ScaleUp tween loop that also
 * plays countdown audio, until ResetScale kills it. When the last section is hidden, the object
 * disables itself and kills the player.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LevelTimer : MonoBehaviour
{
    [SerializeField]
    private GameManager gameManager;
    public AudioSource TimerSrc;
    public AudioClip CountdownClip;
    public AudioClip FinalCountdownClip;
    /// <summary>
    /// Start reverses this list once, so index 0 is the section the flame starts on and sections
    /// are hidden from index 0 upward.
    /// </summary>
    public List<tk2dSprite> FuseSections = new List<tk2dSprite>();
    public tk2dTextMesh TimerDisplayText;
    public Transform TimerDisplayTextTransform;
    public tk2dSprite Flame;
    public Transform Fuse;
    /// <summary>
    /// GameTimer value at which the last section was hidden; the next one goes once GameTimer drops
    /// below this minus NotchTime.
    /// </summary>
    private float LastNotchTime;
    public float GameTimer = 30.1f;
    public float ResetTimer = 30.1f;
    /// <summary>
    /// Seconds per notch, e.g. a 30 second run gives 30 / 48 = 0.625.
    /// </summary>
    private float NotchTime;
    private int NotchIndex;
    public bool Stable = true;
    private bool Pause = false;
    /// <summary>
    /// Set while the pulse tween loop runs, so later notches don't start a second loop.
    /// </summary>
    private bool PulsingTimer = false;

    public void PauseTimer()
    {
        this.Pause = true;
        this.ResetScale();
        // Freezes the countdown for five seconds, then UnpauseTimer clears Pause; the pulse is
        // stopped so the text doesn't keep growing while frozen.
        this.timerPaused = Timer.In(5.0f, new Timer.Callback(UnpauseTimer), this.timerPaused);
    }

    void CancelTimerEarly()
    {
        foreach (tk2dSprite sprite in FuseSections)
        {
            sprite.color = Color.white;
        }
        TimerDisplayText.color = Color.black;
        // Drops the pending five second unpause so it can't fire after this early cancel.
        if (timerPaused != null) timerPaused.Cancel();
        timerPaused = null;
        this.Pause = false;

    }

    private void UnpauseTimer()
    {
        this.Pause = false;
        timerPaused = null;
    }

    private Timer.Handle timerPaused;

    /// <summary>
    /// Copy of GameTimer taken only while the menu is in the active in-game state; SetTimer adds
    /// its bonus to this copy.
    /// </summary>
    float remainingseconds = 0;
    

    public void Reset()
    {
        // Bonus levels get 15 seconds, arcade mode 20, everything else 30.
        if (gameManager.SessionStats.isBonusLevel)
        {
            ResetTimer = 15.0f;
        }
        else
        {
            if (UserDetails.ARCADEMODE)
            {
                ResetTimer = 20.0f;
            }
            else
            {
                ResetTimer = 30.0f;
            }
        }
        foreach (tk2dSprite sprite in FuseSections)
        {
            sprite.gameObject.SetActive(true);
            sprite.color = Color.white;
        }
        PulsingTimer = false;
        TimerDisplayText.color = Color.black;
        this.ResetScale();
        this.Flame.transform.parent = FuseSections[0].transform;
        // Fixed offset that places the flame on the tip of its section.
        this.Flame.transform.localPosition = new Vector3(0.15f, 0.15f, -0.1f);
        GameTimer = ResetTimer;
        LastNotchTime = ResetTimer;
        NotchTime = ResetTimer / 48f;
        NotchIndex = 0;
        // A coroutine can't be started on an inactive object, so the fade is skipped then.
        if (gameObject.activeInHierarchy)
            StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        float alpha = 0;
        while (alpha < 1)
        {
            // Unscaled time, so at 1.5 per second the fade takes about 0.67 real seconds even if
            // the game's time scale is zero.
            alpha += 1.5f * Time.unscaledDeltaTime;
            foreach (tk2dSprite sprite in FuseSections)
            {
                sprite.color = new Color(1, 1, 1, alpha);
            }
            this.Flame.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSecondsRealtime(0.005f);
        }
        yield return null;
    }

    // Use this for initialization
    void Start()
    {
        if (gameManager.SessionStats.isBonusLevel)
        {
            ResetTimer = 15.0f;
        }
        else
        {
            if (UserDetails.ARCADEMODE)
            {
                ResetTimer = 20.0f;
            }
            else
            {
                ResetTimer = 30.0f;
            }
        }
        // Removed again in OnDestroy so the event doesn't call into a destroyed timer.
        Player.OnShieldApplied += CancelTimerEarly;
        LastNotchTime = ResetTimer;
        NotchTime = ResetTimer / 48f;
        FuseSections.Reverse();
        // OnEnable has already run Reset before Start; this second call puts the flame on the
        // first section of the reversed list.
        Reset();
    }

    void OnEnable()
    {
        Reset();
    }

    void OnRoundBegin()
    {

    }

    void OnRoundEnd()
    {

    }

    void Awake()
    {
        GameManager.OnRoundBegin += OnRoundBegin;
        GameManager.OnRoundEnd += OnRoundEnd;

    }

    void OnDestroy()
    {
        GameManager.OnRoundBegin -= OnRoundBegin;
        GameManager.OnRoundEnd -= OnRoundEnd;
        Player.OnShieldApplied -= CancelTimerEarly;
    }

    // Update is called once per frame
    void Update()
    {
        if (MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.InGame_Active)
        {
            remainingseconds = GameTimer;
        }


        // Until the player moves, the timer stays silent, black and unscaled.
        if (!UserDetails.PlayerMoved)
        {
            TimerSrc.Stop();
            TimerDisplayText.color = Color.black;
            this.ResetScale();

        }

        if (!Pause && UserDetails.PlayerMoved)
        {
            GameTimer -= Time.deltaTime;
        }

        // While no time has been spent, the full duration is shown, e.g. "30".
        if (GameTimer >= ResetTimer)
        {
            TimerDisplayText.text = ((int)ResetTimer).ToString();
            TimerDisplayText.color = Color.black;
            this.ResetScale();
        }
        else
        {
            // The cast truncates, so 29.9 seconds shows as 29.
            TimerDisplayText.text = ((int)GameTimer).ToString();
        }
        // At most one section is hidden per frame; with 30 seconds the first goes once GameTimer
        // falls below 29.375.
        if (GameTimer < ResetTimer && UserDetails.PlayerMoved && (GameTimer < (LastNotchTime - NotchTime)))
        {
            LastNotchTime = LastNotchTime - NotchTime;
            #region Flame
            FuseSections[NotchIndex].gameObject.SetActive(false);
            NotchIndex++;
            if (NotchIndex >= FuseSections.Count)
            {//!!!! out of time // MUST SET THIS BEFORE FUNCTION EXECUTION ORDER!
                // Clearing PlayerMoved stops the countdown and keeps the red branch below from
                // starting a pulse loop on this frame.
                UserDetails.PlayerMoved = false;
                TimerDisplayText.text = ((int)ResetTimer).ToString();
                TimerDisplayText.color = Color.black;
                this.ResetScale();
                // Disabling the object stops Update; re-enabling it runs Reset through OnEnable.
                gameObject.SetActive(false);
                Player player = GameObject.FindObjectOfType<Player>();
                if (player)
                {
                    player.Kill(true);
                }
            }
            else
            {
                this.Flame.transform.parent = FuseSections[NotchIndex].transform;
                this.Flame.transform.localPosition = new Vector3(0.15f, 0.15f, -0.1f);
            }

            // In roughly the last six seconds the fuse and text turn red and the text starts
            // pulsing; PulsingTimer stops a second pulse loop from starting on later notches, and
            // none starts once time is up.
            if (GameTimer <= 5.9f)
            {
                // Colours are only re-checked here when a notch fires, not every frame.
                Stable = false;
                foreach (tk2dSprite sprite in FuseSections)
                {
                    sprite.color = new Color(0xff / 255f, 0x2d / 255f, 0x2d / 255f);
                }
                TimerDisplayText.color = new Color(0xff / 255f, 0x2d / 255f, 0x2d / 255f);
                if (!PulsingTimer && UserDetails.PlayerMoved)
                    PulseScale();
                // unstabelize
            }
            else
            {
                // Reached when time is above the threshold again, e.g. after SetTimer added
                // seconds.
                foreach (tk2dSprite sprite in FuseSections)
                {
                    sprite.color = Color.white;
                }
                TimerDisplayText.color = Color.black;
            }
            #endregion // FUSE SEGMENT
        }
        // Repainted green every frame while paused, overriding the notch colours; CancelTimerEarly
        // or UnpauseTimer lets the normal colours return.
        if (Pause)
        {
            foreach (tk2dSprite sprite in FuseSections)
            {
                sprite.color = new Color(0x8c / 255f, 0xe0 / 255f, 0x48 / 255f);
            }
            TimerDisplayText.color = new Color(0x8c / 255f, 0xe0 / 255f, 0x48 / 255f);

        }
    }

    /// <summary>
    /// Returns the timer to its calm look: audio and pulse stopped, fuse and flame white.
    /// </summary>
    public void Stablise()
    {//!!STABILSED
        Stable = true;
        TimerSrc.Stop();
        TimerDisplayText.color = Color.black;
        this.ResetScale();
        foreach (tk2dSprite sprite in FuseSections)
        {
            sprite.color = new Color(0xFF / 255f, 0xFF / 255f, 0xFF / 255f);
        }
        this.Flame.color = new Color(0xFF / 255f, 0xFF / 255f, 0xFF / 255f);
    }

    /// <summary>
    /// Starts the loop: grow to 1.5x over 0.5s, then ScaleDown shrinks back and ScaleUp grows
    /// again, a one second cycle that runs until ResetScale kills the tweens on this transform.
    /// </summary>
    private void PulseScale()
    {
        PulsingTimer = true;
        Go.to(TimerDisplayTextTransform,
            0.5f,
            new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f), false).setEaseType(GoEaseType.QuadInOut).onComplete(ScaleDown));
    }

    public void ScaleUp(AbstractGoTween tween)
    {
        Go.to(TimerDisplayTextTransform,
           0.5f,
           new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f), false).setEaseType(GoEaseType.QuadInOut).onComplete(ScaleDown));
    }

    public void ScaleDown(AbstractGoTween tween)
    {
        Go.to(TimerDisplayTextTransform,
          0.5f,
          new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.QuadInOut).onComplete(ScaleUp));
        // The shrink tween is already started, so the loop keeps running with audio off.
        if (UserDetails.AudioOn == false)
        { return; }
        // The last second plays the final clip instead of the regular tick.
        if (GameTimer <= 1.0f)
        {
            TimerSrc.clip = FinalCountdownClip;
            if (UserDetails.AudioOn)
                TimerSrc.Play();
        }
        else
        {
            TimerSrc.clip = CountdownClip;
            if (UserDetails.AudioOn)
                TimerSrc.Play();
        }
    }

    public void ResetScale()
    {
        PulsingTimer = false;
        Go.killAllTweensWithTarget(TimerDisplayTextTransform);
        TimerDisplayTextTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Sets only GameTimer and the text; ResetTimer, notches and fuse sections keep their state.
    /// </summary>
    public void SetTime(int newtime)
    {
        this.ResetScale();
        TimerDisplayText.color = Color.black;
        GameTimer = newtime;
        TimerDisplayText.text = ((int)GameTimer).ToString();
    }
    /// GAMEPLAY EVENT - PLAYER ADDED TIME
    public void SetTimer()
    {///// set timer back to timere left +10 seconds && set LAst to be the tothe previous end last
        // Adds 10 seconds to the last in-game reading and caps it at the mode's full duration,
        // e.g. 8.4 becomes 18.4, while 25 becomes 35 and is capped to 30 in normal mode. Arcade
        // mode is checked first here, so an arcade bonus level caps at 20.
        float newtime = remainingseconds + 10.0f;
        if (UserDetails.ARCADEMODE)
        {
            if (newtime > 20.0f)
            {
                newtime = 20.0f;
            }

        }
        else
        {
            if (GameManager.Instance.IsBonusLevel)
            {
                if (newtime > 15.0f)
                {
                    newtime = 15.0f;
                }
            }
            else
            {
                if (newtime > 30.0f)
                {
                    newtime = 30.0f;
                }
            }
        }
        // The refilled fuse spans the new time, so each notch is newtime / 48 seconds long.
        ResetTimer = newtime;
        foreach (tk2dSprite sprite in FuseSections)
        {
            sprite.gameObject.SetActive(true);
            sprite.color = Color.white;
        }
        PulsingTimer = false;
        TimerDisplayText.color = Color.black;
        this.ResetScale();
        this.Flame.transform.parent = FuseSections[0].transform;
        this.Flame.transform.localPosition = new Vector3(0.15f, 0.15f, -0.1f);
        GameTimer = ResetTimer;
        LastNotchTime = ResetTimer;
        NotchTime = ResetTimer / 48f;
        NotchIndex = 0;
        if (gameObject.activeInHierarchy)
            StartCoroutine(FadeIn());



    }
}
