/*
 * Loops a transform's scale between its start scale plus and minus scaleScale, each leg lasting
 * pulseTime: the up tween's completion starts the down tween and the down tween's completion
 * starts the up tween. Start records the resting scale and, with AutoPlay, begins the loop at
 * either end depending on startReversed. PauseScale breaks the loop and eases back to the recorded
 * scale.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PulseScale : MonoBehaviour
{
    public float scaleScale = 0.1f;
    public float pulseTime = 0.5f;

    public bool startReversed;

    public Vector3 MinimumScale = Vector3.zero;

    public bool pulseX = true; // use these to pulse only in certain directions e.g. horizontally for a stretching effect
    public bool pulseY = true;
    public bool pulseZ = true;

    private Vector3 startScale;

    public bool AutoPlay;

    public void Start()
    {
        startScale = transform.localScale;
        if(AutoPlay)
        {
            if(startReversed)
            {
                TweenDown(null);
            }
            else
            {
                TweenUp(null);
            }
        }
    }

    public void StartScale()
    {
        TweenUp(null);
    }

    void TweenUp(AbstractGoTween tween)
    {
        // Axes that are not pulsed take MinimumScale's value rather than keeping the start scale;
        // with pulseY off and MinimumScale at zero, the Y scale tweens to 0.
        Vector3 targetScale = MinimumScale;
        
        if(pulseX)
        {
            // Example: a start scale of 1 with scaleScale 0.1 peaks at 1.1 here and bottoms out at
            // 0.9 in TweenDown.
            targetScale.x = startScale.x + scaleScale;
        }
        if(pulseY)
        {
            targetScale.y = startScale.y + scaleScale;
        }
        if(pulseZ)
        {
            targetScale.z = startScale.z + scaleScale;
        }

        // The completion callback hands over to TweenDown, which hands back here, so the loop runs
        // until the tweens are killed.
        Go.to(transform, pulseTime, new GoTweenConfig().scale(targetScale).setEaseType(GoEaseType.BackIn).onComplete(TweenDown));
    }

    void TweenDown(AbstractGoTween tween)
    {
        Vector3 targetScale = MinimumScale;

        if(pulseX)
        {
            targetScale.x = startScale.x - scaleScale;
        }
        if(pulseY)
        {
            targetScale.y = startScale.y - scaleScale;
        }
        if(pulseZ)
        {
            targetScale.z = startScale.z - scaleScale;
        }

        Go.to(transform, pulseTime, new GoTweenConfig().scale(targetScale).setEaseType(GoEaseType.BackIn).onComplete(TweenUp));
    }

    public void PauseScale()
    {
        // Killing first stops the completion chain; otherwise the loop would start again after the
        // return tween.
        Go.killAllTweensWithTarget(transform);
        Go.to(transform, pulseTime, new GoTweenConfig().scale(startScale).setEaseType(GoEaseType.BackIn));
    }
}
