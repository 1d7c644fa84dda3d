/*
 * Runs the daily-reward claim screen. DisplayClaimScreen resets the bomb, the play button and the
 * reward text. ClaimReward starts a coroutine that explodes the bomb, picks a random coin amount,
 * pays it out in small steps and finally shows the play button. While the screen is enabled it is
 * registered as a back-button handler, and claimCoroutine links the animation to OnBackButton so
 * the screen cannot be closed mid-claim.
 */
using System.Collections;
using UnityEngine;

public class DailyReward : MonoBehaviour, IBackButtonHandler
{
    [SerializeField]
    private ParticleSystem              ExplosionParticle;
    [SerializeField]
    private ParticleSystem              CoinParticle;
    [SerializeField]
    private ParticleSystem              CoinParticle2;
    [SerializeField]
    private GameObject                  BombObject;
    [SerializeField]
    private tk2dTextMesh                RewardText;
    [SerializeField]
    private AudioSource                 audiosource;
    [SerializeField]
    private AudioSource                 SecondaryAudioSource;
    [SerializeField]
    private GameObject                  PlayButton;
    [SerializeField]
    private BonusScorePulse             ScorePulse;
    [SerializeField]
    private CoinParticleAttractor       coinParticleAttractor;
    [SerializeField]
    private CoinParticleAttractor       coinParticleAttractor2;

    /// <summary>
    /// Set by ClaimReward and cleared only when the animation finishes, so it is non-null exactly
    /// while a claim is playing.
    /// </summary>
    private Coroutine claimCoroutine = null;

    public void DisplayClaimScreen()
    {     
        gameObject.SetActive(true);
        BombObject.SetActive(true);
        PlayButton.SetActive(false);
        // Stops any text tween left from a previous claim, so it cannot carry the text back up
        // after it is reset to (0, -4) at unit scale.
        Go.killAllTweensWithTarget(RewardText.transform);
        RewardText.text = string.Empty;
        Vector3 pos = RewardText.transform.localPosition;
        pos.x = 0;
        pos.y = -4;
        RewardText.transform.localPosition = pos;
        RewardText.transform.localScale = Vector3.one;
    }

    public void HideClaimScreen()
    {
        gameObject.SetActive(false);
    }

    public void ClaimReward()
    {
        claimCoroutine = StartCoroutine(ClaimRewardAnimation());
    }

    public IEnumerator ClaimRewardAnimation()
    {
        ScreenShake.Shake(1.0f, 0.75f);

        Instantiate(ExplosionParticle, transform.position - new Vector3(0,4,0), Quaternion.Euler(new Vector3(210, 0, 0)));
        
        BombObject.SetActive(false);

        // WaitForSecondsRealtime ignores Time.timeScale, so the sequence keeps its pacing even
        // while game time is slowed or stopped.
        yield return new WaitForSecondsRealtime(0.4f);

        if (UserDetails.AudioOn)
        {
            SecondaryAudioSource.Play();
        }
        
        ParticleSystem coinParticles = Instantiate(CoinParticle, transform.position - new Vector3(0, 4, 0), Quaternion.Euler(new Vector3(270, 0, 0)));
        ParticleSystem coinParticles2 = Instantiate(CoinParticle2, transform.position - new Vector3(0, 4, 0), Quaternion.Euler(new Vector3(270, 0, 0)));

        yield return new WaitForSecondsRealtime(0.75f);
        // The integer overload excludes the upper bound, so randomint is 0 to 10: 25 coins for 5
        // of the 11 values, 50 for 3, 75 for 2 and 100 for 1.
        int randomint = Random.Range(0, 11);
        int count     = 0;
        if (randomint <= 4)
        {
            count = 25;
        }
        else if (randomint <= 7)
        {
            count = 50;
        }
        else if (randomint <= 9)
        {
            count = 75;
        }
        else
        {
            count = 100;
        }
        RewardText.text = string.Format("+{0} Coins!", count);
        Vector3 pos = RewardText.transform.localPosition;
        pos.y = 1;
        // Only y changes, so the text rises from -4 to 1 over three seconds and keeps its x of 0.
        Go.to(RewardText.transform, 3, new GoTweenConfig().localPosition(pos, useLocalSpace: false).setEaseType(GoEaseType.QuadInOut));

        yield return new WaitForSecondsRealtime(0.375f);
        ScorePulse.DoPulseEffect();
        coinParticleAttractor.Attract(coinParticles);
        coinParticleAttractor2.Attract(coinParticles2);
        UserDetails.Instance.ClaimReward();
        int audiocounter = 0;
        // Every amount is a multiple of 5, so the loop ends at exactly zero. For example, 100
        // coins takes 20 steps of 0.125 s, which is 2.5 s, and the sound plays on every fifth
        // step, which is once per 25 coins.
        while ( count > 0)
        {
            count -= 5;
            UserDetails.playerdetails.Currency+= 5;
            UserDetails.playerdetails.PiggyBankCoins += 5;
            audiocounter++;
            if (audiocounter>= 5)
            {
                audiocounter = 0;
                if (UserDetails.AudioOn)
                {
                    audiosource.Play();
                }
            }
            yield return new WaitForSecondsRealtime(0.125f);
        }
        claimCoroutine = null;

        PlayButton.SetActive(true);
    }

    public bool OnBackButton()
    {
        // During a claim the press does nothing visible, but the method still returns true in both
        // cases.
        if (claimCoroutine == null)
        {
            HideClaimScreen();
        }

        return true;
    }

    private void OnDisable()
    {
        BackButtonController.RemoveHandler(this);
    }

    private void OnEnable()
    {
        BackButtonController.AddHandler(this);
    }
}
