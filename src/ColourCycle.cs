/*
 * Cycles the colour of a text mesh, a sprite and a sliced sprite, whichever are assigned, through
 * ColourstoCycle. The index moves on once TimeToChange has been exceeded; GradualPulse eases
 * toward the next colour, and otherwise the colour jumps. CycleForTime counts down a time set
 * through ResetCycleForTime and turns the targets black when it runs out, while PauseEnabled adds
 * a step driven by frame count. SetColourManually sets every target at once, and the next step of
 * an enabled cycle overwrites it.
 */
using UnityEngine;

public class ColourCycle : MonoBehaviour
{

    public Color[] ColourstoCycle = new Color[6];
    public float TimeToChange = 1f;
    public tk2dTextMesh Text;
    public tk2dSprite sprite;
    public tk2dSlicedSprite slicedsprite;
    private float time;
    private int index = default;
    public bool CycleForTime;
    private float CycleTime;
    public bool GradualPulse;
    public bool PauseEnabled;

    private Color targetColour = default;

    void Start()
    {
        // Needs at least one colour in the array.
        targetColour = ColourstoCycle[0];
    }

    // Update is called once per frame
    void Update()
    {
        if (PauseEnabled)
        {
            // Counts frames, not seconds: with TimeToChange 1 the colour steps about every 100
            // frames, whatever the frame rate or time scale.
            time += 0.01f;
            if (time > TimeToChange)
            {
                time = 0;
                index += 1;
                // Wraps the index, so with 6 colours it runs 0 to 5 and back to 0.
                if (index > ColourstoCycle.Length - 1)
                {
                    index = 0;
                }

                if (Text != null)
                {
                    Text.color = ColourstoCycle[index];
                }
                if (sprite != null)
                {
                    sprite.color = ColourstoCycle[index];
                }
                if (slicedsprite != null)
                {
                    slicedsprite.color = ColourstoCycle[index];
                }
            }
        }
        if (CycleForTime == true)
        {
            CycleTime -= Time.deltaTime;
            // When the countdown runs out the targets turn black and the rest of Update is skipped
            // each frame until ResetCycleForTime gives more time; CycleTime starts at 0, so
            // enabling CycleForTime without a reset turns them black on the first frame.
            if (CycleTime <= 0)
            {
                if (Text != null)
                {
                    Text.color = Color.black;
                }
                if (sprite != null)
                {
                    sprite.color = Color.black;
                }
                if (slicedsprite != null)
                {
                    slicedsprite.color = Color.black;
                }
                return;
            }
        }

        if (GradualPulse)
        {
            time += Time.deltaTime;
            if (time > TimeToChange)
            {
                time = 0;
                index += 1;
                if (index > ColourstoCycle.Length - 1)
                {
                    index = 0;
                }
                // Only the target changes here; the lerps below move each colour a fraction of 3 *
                // deltaTime toward it every frame.
                targetColour = ColourstoCycle[index];
            }
            if (Text != null)
            {
                Color TempColour = Color.Lerp(Text.color, targetColour, Time.deltaTime * 3); //Not smooth across frame rates
                Text.color = TempColour;
            }
            if (sprite != null)
            {
                Color TempColour = Color.Lerp(sprite.color, targetColour, Time.deltaTime * 3); //Not smooth across frame rates
                sprite.color = TempColour;
            }
            if (slicedsprite != null)
            {
                Color TempColour = Color.Lerp(slicedsprite.color, targetColour, Time.deltaTime * 3); //Not smooth across frame rates
                slicedsprite.color = TempColour;
            }
        }
        else
        {
            time += Time.deltaTime;
            if (time > TimeToChange)
            {
                time = 0;
                index += 1;
                if (index > ColourstoCycle.Length - 1)
                {
                    index = 0;
                }

                if (Text != null)
                {
                    Text.color = ColourstoCycle[index];
                }
                if (sprite != null)
                {
                    sprite.color = ColourstoCycle[index];
                }
                if (slicedsprite != null)
                {
                    slicedsprite.color = ColourstoCycle[index];
                }
            }
        }
    }

    public void ResetCycleForTime(float thistime)
    {
        CycleTime = thistime;
    }

    public void SetColourManually(Color colour)
    {
        if (Text != null)
        {
            Text.color = colour;
        }
        if (sprite != null)
        {
            sprite.color = colour;
        }
        if (slicedsprite != null)
        {
            slicedsprite.color = colour;
        }

    }


}
