using UnityEngine;

/// <summary>
/// Shakes the main camera around its rest position in unscaled time, so it also runs while the
/// game is paused. A hidden persistent runner, made on first use, moves the camera.
/// </summary>
public static class ScreenShake
{
    private static Runner runner;

    /// <summary>
    /// Random offsets of up to magnitude, fading out over duration seconds.
    /// </summary>
    public static void Shake(float duration, float magnitude)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("ScreenShake");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.Begin(duration, magnitude);
    }

    /// <summary>
    /// Stops any shake at once and puts the camera back.
    /// </summary>
    public static void KillShake()
    {
        if (runner != null)
        {
            runner.Stop();
        }
    }

    private sealed class Runner : MonoBehaviour
    {
        private Transform target;
        private Vector3 rest;
        private float duration;
        private float timeLeft;
        private float magnitude;

        public void Begin(float duration, float magnitude)
        {
            if (target == null)
            {
                // The camera whose background follows the theme is the game camera.
                BackgroundController background = FindObjectOfType<BackgroundController>();
                Camera camera = background != null ? background.GetComponent<Camera>() : FindObjectOfType<Camera>();
                if (camera == null)
                {
                    return;
                }
                target = camera.transform;
                rest = target.position;
            }
            this.duration = duration;
            this.magnitude = magnitude;
            timeLeft = duration;
        }

        public void Stop()
        {
            if (target != null)
            {
                target.position = rest;
            }
            target = null;
        }

        private void LateUpdate()
        {
            if (target == null)
            {
                return;
            }
            timeLeft -= Time.unscaledDeltaTime;
            if (timeLeft <= 0)
            {
                Stop();
                return;
            }
            float strength = magnitude * timeLeft / duration;
            target.position = rest + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0);
        }
    }
}
