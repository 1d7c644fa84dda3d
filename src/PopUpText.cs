/*
 * Shows a line of text that drifts one unit upward over 1.5 seconds and then destroys its own
 * object, so each instance is used once.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class PopUpText : MonoBehaviour
{
    public tk2dTextMesh thisText;

    public void SetText(string text)
    {
        thisText.text = text;
        Go.to(transform, 1.5f, new GoTweenConfig().localPosition(transform.localPosition + new Vector3(0, 1, 0)).setEaseType(GoEaseType.QuadInOut).onComplete(KillText));
    }

    public void KillText(AbstractGoTween tween)
    {
        // Any tweens still targeting the transform are killed before the object is destroyed.
        Go.killAllTweensWithTarget(transform);
        Destroy(gameObject);
    }
}
