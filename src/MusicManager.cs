using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music, jingles and sound effects. Lives on the scene object named "MusicManager", whose
/// AudioSource plays the music. Sound effects honour UserDetails.AudioOn, music UserDetails.MusicOn.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public enum eUISound
    {
        Positive,
        Negative
    }

    static MusicManager instance;
    public static MusicManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MusicManager>();
            }
            return instance;
        }
    }

    [Header("Audio")]
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioClip positiveSound;
    [SerializeField] private AudioClip negativeSound;
    [SerializeField] private AudioClip highscoreJingle;
    [SerializeField] private AudioClip powerUpMusic;
    [SerializeField] private AudioClip victoryJingle;
    [SerializeField] private AudioClip failureJingle;
    [SerializeField] private AudioClip enemyExplosion;
    [SerializeField] private AudioClip matchLit;
    [SerializeField] private AudioClip scream;

    private AudioSource music;
    private AudioClip mainMusic;
    private bool powerUpPlaying;
    private readonly List<AudioSource> sfxSources = new List<AudioSource>();

    /// <summary>
    /// Set once the high-score jingle has played; PlayArcade clears it.
    /// </summary>
    public bool AlreadyReachedHighScore { get; set; }

    private void Awake()
    {
        instance = this;
        music = GetComponent<AudioSource>();
    }

    private void Start()
    {
        music.Play();
        GetSFXSources();
        UpdateAudioSettings();
    }

    /// <summary>
    /// Collects every AudioSource in the scene except the music one.
    /// </summary>
    public void GetSFXSources()
    {
        sfxSources.Clear();
        foreach (AudioSource source in FindObjectsOfType<AudioSource>())
        {
            if (source != music)
            {
                sfxSources.Add(source);
            }
        }
    }

    /// <summary>
    /// Mutes the sound-effect sources per AudioOn and pauses or resumes the music per MusicOn.
    /// </summary>
    public void UpdateAudioSettings()
    {
        foreach (AudioSource source in sfxSources)
        {
            if (source != null)
            {
                source.mute = !UserDetails.AudioOn;
            }
        }
        if (UserDetails.MusicOn)
        {
            music.UnPause();
        }
        else
        {
            music.Pause();
        }
    }

    public void PlayUISound(eUISound sound)
    {
        PlaySFX(sound == eUISound.Positive ? positiveSound : negativeSound);
    }

    public void PlayUISound(AudioClip clip)
    {
        PlaySFX(clip);
    }

    /// <summary>
    /// Plays once until AlreadyReachedHighScore is cleared.
    /// </summary>
    public void PlayHighscoresJingle()
    {
        if (AlreadyReachedHighScore)
        {
            return;
        }
        AlreadyReachedHighScore = true;
        PlaySFX(highscoreJingle);
    }

    /// <summary>
    /// Swaps the music for the power-up clip (or the default power-up music) until StopPowerUp.
    /// </summary>
    public void PlayPowerUp(AudioClip clip)
    {
        clip = clip != null ? clip : powerUpMusic;
        if (clip == null)
        {
            return;
        }
        if (!powerUpPlaying)
        {
            mainMusic = music.clip;
            powerUpPlaying = true;
        }
        SwapMusic(clip);
    }

    /// <summary>
    /// Goes back to the normal music; does nothing when no power-up music plays.
    /// </summary>
    public void StopPowerUp()
    {
        if (!powerUpPlaying)
        {
            return;
        }
        powerUpPlaying = false;
        SwapMusic(mainMusic);
    }

    public void PlayVictory()
    {
        PlaySFX(victoryJingle);
    }

    public void PlayFailure()
    {
        PlaySFX(failureJingle);
    }

    public void PlayEnemyExplosion()
    {
        PlaySFX(enemyExplosion);
    }

    public void PlayMatchLit()
    {
        PlaySFX(matchLit);
    }

    public void PlayScream()
    {
        PlaySFX(scream);
    }

    /// <summary>
    /// Starts the clip as music; it stays paused while music is off, so UnPause resumes it.
    /// </summary>
    private void SwapMusic(AudioClip clip)
    {
        music.clip = clip;
        music.Play();
        if (!UserDetails.MusicOn)
        {
            music.Pause();
        }
    }

    private void PlaySFX(AudioClip clip)
    {
        if (!UserDetails.AudioOn || clip == null)
        {
            return;
        }
        sfxSource.PlayOneShot(clip);
    }
}
