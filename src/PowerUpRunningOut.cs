/*
 * Shows a countdown bar of twenty coloured sections for the active power-up and hides it when time
 * runs out or the player has not moved. Start spaces the sections in a row; DisplayBar sets the
 * colour, icon and duration and re-enables the component. Update then counts down each frame,
 * switching off one section per step of decreaseValue seconds and, at zero, stopping the power-up
 * music, hiding everything and disabling itself. time, lastknowntime and sectionindex are the
 * state DisplayBar and Update share.
 */
using UnityEngine;

public class PowerUpRunningOut : MonoBehaviour
{
    public tk2dSlicedSprite sprite;
    public tk2dSprite iconsprite;
    public Renderer bar;
    public Renderer icon;

    public tk2dSlicedSprite[] barsections = new tk2dSlicedSprite[20];

    public float time = 5.0f;
    float lastknowntime = 5.0f;
    float decreaseValue = 0.25f;
    int sectionindex = 18;

    void Start()
    {
        // Places section i at x = 0.01 + 0.07 * i, so section 0 sits at 0.01 and section 19 at
        // 1.34.
        for (int i = 19; i >= 0; i--)
        {
            barsections[i].transform.localPosition = new Vector3(0.01f + (float)i * 0.07f, 0, -0.1f);
        }
    }

    public void ClearBar()
    {
        bar.enabled = false;
        icon.enabled = false;

        //Turn off the powerup music, if it's playing
        MusicManager.Instance.StopPowerUp();

        foreach (var section in barsections)
        {
            section.gameObject.SetActive(false);
        }

    }

    public void DisplayBar(Powerup.ePowerupType powerup)
    {
        if (powerup == Powerup.ePowerupType.None)
        {
            return;
        }
        
        time = 5.0f;
        decreaseValue = 0.25f;
        
        Powerup.SetPowerupSprite(iconsprite, powerup);
        switch (powerup)
        {
            case Powerup.ePowerupType.Destroy:
                foreach (var section in barsections)
                {
                    section.gameObject.SetActive(true);
                    section.color = new Color32(255, 80, 52, 255);
                }
                break;
            case Powerup.ePowerupType.Score:
                foreach (var section in barsections)
                {
                    section.gameObject.SetActive(true);
                    section.color = new Color32(199, 221, 232, 255);
                }
                break;
            case Powerup.ePowerupType.Timer:
                foreach (var section in barsections)
                {
                    section.gameObject.SetActive(true);
					section.color = new Color32(183, 229, 93, 255);
                }
                break;
            case Powerup.ePowerupType.Shield:
                foreach (var section in barsections)
                {
                    section.gameObject.SetActive(true);
					section.color = new Color32(0, 0, 200, 255);
                }
                // Shield gets a shorter run: 3 seconds with 0.15-second steps instead of 5 seconds
                // with 0.25-second steps.
                decreaseValue = 0.15f;
                time = 3.0f;
                break;
            default:
                break;
        }

        // The step threshold restarts from the new duration, so the first section goes out one
        // decreaseValue after the bar is shown.
        lastknowntime = time;
        sprite.dimensions = new Vector2(141, 8);

        bar.enabled = true;
        icon.enabled = true;
        sectionindex = 18;
        this.enabled = true;
    }

    void Update()
    {
        if (time > 0.0f)
        {
            time -= Time.deltaTime;
            if (time < 4.9f)
            {
                barsections[19].gameObject.SetActive(false);
            }
            // At most one section goes per frame. With 5 seconds and 0.25 steps, section 18 goes
            // at 4.75, 17 at 4.5 and section 0 at 0.25, while section 19 goes as soon as time
            // drops under 4.9.
            if (time < lastknowntime - decreaseValue)
            {
                lastknowntime -= decreaseValue;
                barsections[sectionindex].gameObject.SetActive(false);
                sectionindex--;
                // Wraps back to 19 after section 0 so the index never goes negative.
                if (sectionindex < 0)
                {
                    sectionindex = 19;
                }
                
            }
        }
        else
        {
            //Turn off the powerup music
            MusicManager.Instance.StopPowerUp();

            bar.enabled = false;
            icon.enabled = false;
            foreach (var section in barsections)
            {
                section.gameObject.SetActive(false);
            }
            this.enabled = false;
        }

        // Checked every frame, even mid-countdown; ClearBar does not disable the component, but
        // with time at zero the next Update takes the else branch and does.
        if (!UserDetails.PlayerMoved)
        {
            time = 0;
            ClearBar();
            
        }
    }
}
