/*
 * Scales a child transform rather than the score text itself, using Go tweens chained through
 * completion callbacks. OnEnable records the resting scale, which every return tween, ResetScale
 * and OnDisable restore. ScaleUp, ScaleDown and RepeatedScaleUp form a loop that continues while
 * AutoPulse is set, and ScaleUpPause adds a half-second hold at full size. PulseOut and PulseIn
 * are single one-way steps driven by ScoreDisplay, and they also switch an optional ColourCycle on
 * and off.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class ScorePulse : MonoBehaviour
{
    public Transform ScoreToScale; // can't scale the score directly cause the text component will get confused, scale a child object

    private Vector3 Scale;

    public Vector3 ScaleToSize = new Vector3(2,2,2);

    public float Speed = 0.05f;

    bool Pulsing;

    public bool AutoPulse;

    public ColourCycle colourCycle;

    void OnEnable()
    {
        // Whatever scale the child has at enable becomes the rest scale; OnDisable restores it
        // first, so normally this is the true resting size.
        Scale = ScoreToScale.localScale;
        if(AutoPulse)
        {
            ScaleUp();
        }
    }

    public void StartScale()
    {
        // Pulsing is cleared only in OnDisable, so StartScale runs its tween once per enable.
        if(!Pulsing)
        {
            Pulsing = true;
            Go.to(ScoreToScale, .75f, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoIn));
        }
    }

    public void PulseScale(bool PauseScale = false)
    {
        // Passing true runs the plain up-then-down pulse; passing false goes through ScaleUpPause,
        // which holds at full size before scaling down.
        if(PauseScale)
        {
            ScaleUp();
        }
        else
        {
            ScaleUpPause();
        }
    }

    public void ScaleUp() //first it scales up
    {
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoIn).onComplete(ScaleDown));
    }

    public void ScaleUpPause() //first it scales up
    {
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoIn).onComplete(PauseScale));
    }

    public void PauseScale(AbstractGoTween tween)
    {
        // The target equals the size just reached, so this tween only holds for 0.5 seconds before
        // ScaleDown.
        Go.to(ScoreToScale, .5f, new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoIn).onComplete(ScaleDown));
    }

    public void ScaleDown(AbstractGoTween tween) //then it scales down
    {
        // AutoPulse is read when each leg completes, so clearing it ends the loop after the
        // current leg.
        Go.to(ScoreToScale, Speed, AutoPulse? new GoTweenConfig().scale(Scale).setEaseType(GoEaseType.ExpoIn).onComplete(RepeatedScaleUp) : new GoTweenConfig().scale(Scale).setEaseType(GoEaseType.ExpoIn));
    }

    public void RepeatedScaleUp(AbstractGoTween tween)
    {
        // With AutoPulse cleared the loop ends at the rest scale instead of scaling up again.
        Go.to(ScoreToScale, Speed, AutoPulse ? new GoTweenConfig().scale(ScaleToSize).setEaseType(GoEaseType.ExpoIn).onComplete(ScaleDown) : new GoTweenConfig().scale(Scale).setEaseType(GoEaseType.ExpoIn));
    }

    public void PulseOut(float pulsescale = 1.3f)
    {
        if(colourCycle)
        {
            colourCycle.enabled = true;
        }
        // The float overload scales all three axes to the same value, so 1.3 gives (1.3, 1.3, 1.3)
        // whatever the rest scale is.
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(pulsescale).setEaseType(GoEaseType.ExpoIn));
    }

    public void PulseOutAndReturn(float pulsescale = 1.3f)
    {
        if(colourCycle)
        {
            colourCycle.enabled = true;
        }
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(pulsescale).setEaseType(GoEaseType.ExpoIn).onComplete(ScaleDown));
    }

    public void PulseIn()
    {
        // Returns to the rest scale and stops the colour cycle, fixing the text colour at black.
        Go.to(ScoreToScale, Speed, new GoTweenConfig().scale(Scale).setEaseType(GoEaseType.ExpoIn));

        if(colourCycle)
        {
            colourCycle.enabled = false;
            colourCycle.SetColourManually(Color.black);
        }
    }

    public void ResetScale()
    {
        // Tweens are killed before the scale is set so that a running tween cannot overwrite it on
        // the next frame.
        Go.killAllTweensWithTarget(ScoreToScale);
        ScoreToScale.localScale = Scale;
    }

    void OnDisable()
    {
        Pulsing = false;
        // Same reset as ResetScale, plus clearing Pulsing so StartScale can run again after the
        // next enable.
        Go.killAllTweensWithTarget(ScoreToScale);
        ScoreToScale.localScale = Scale;
    }
}
