using UnityEngine;

/// <summary>
/// The material version of ColourCycle: blends the Renderer's material colour through
/// ColourstoCycle during a burst, or holds a colour set by hand.
/// </summary>
public class MaterialColourCycle : MonoBehaviour
{
    public Color[] ColourstoCycle = new Color[6];
    private Color colour = Color.white;
    private bool cycling;
    private bool endless;
    private float burstTime;
    private float timeToChange = 1f;
    private float speed = 1f;
    private float time;
    private int index;

    /// <summary>
    /// Stops any burst and sets the colour.
    /// </summary>
    public void SetColourManually(Color colour)
    {
        cycling = false;
        ApplyColour(colour);
    }

    /// <summary>
    /// Cycles for duration seconds (endless when duration is zero or less), moving to the next
    /// colour every timeToChange seconds and blending toward it at speed.
    /// </summary>
    public void ColourCycleBurst(float duration, float timeToChange, float speed)
    {
        cycling = true;
        endless = duration <= 0;
        burstTime = duration;
        this.timeToChange = timeToChange;
        this.speed = speed;
        time = 0;
    }

    private void Update()
    {
        if (!cycling || ColourstoCycle.Length == 0)
        {
            return;
        }
        burstTime -= Time.deltaTime;
        if (!endless && burstTime <= 0)
        {
            cycling = false;
            return;
        }
        time += Time.deltaTime;
        if (time > timeToChange)
        {
            time = 0;
            index = (index + 1) % ColourstoCycle.Length;
        }
        ApplyColour(Color.Lerp(colour, ColourstoCycle[index], Time.deltaTime * speed));
    }

    private void ApplyColour(Color newColour)
    {
        colour = newColour;
        GetComponent<Renderer>().material.SetColor("_Color", colour);
    }
}
