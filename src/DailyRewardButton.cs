/*
 * Drives the daily-reward button every frame from UserDetails.playerdetails.energyRefillTime. Once
 * that UTC time has passed, the button reads CLAIM!, the bomb animates, and OnButtonPress calls
 * MenuManager.Instance.ClaimDailyReward. Before then it shows the time remaining and burns down a
 * five-segment fuse. isAvailable, written only by Update, decides whether a press claims or just
 * plays the negative sound.
 */
using System;
using UnityEngine;

public class DailyRewardButton : MonoBehaviour 
{
    public MeshRenderer[]           Fuse = new MeshRenderer[4];
    public MeshRenderer[]           Flame = new MeshRenderer[4];
    public tk2dSpriteAnimator       BombIcon;
    public tk2dTextMesh             TimerText;

    private bool                    isAvailable = false;

    public void OnButtonPress()
    {
        if (isAvailable)
        {
            MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
            MenuManager.Instance.ClaimDailyReward();
        }
        else
        {
            MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
        }
    }
    
    private void Update()
    {       
        DateTime expireTime   = UserDetails.playerdetails.energyRefillTime;
        DateTime now          = DateTime.UtcNow;

        // Both times are UTC, so the comparison is not affected by the device's time zone.
        if (expireTime < now)
        {
            TimerText.text = "CLAIM!";

            BombIcon.Play();
            isAvailable = true;

            // Hides every segment, then lights only the last fuse and flame as the ready state.
            for (int i = 0; i < 5; i++)
            {
                Fuse[i].enabled  = false;
                Flame[i].enabled = false;
            }
            Fuse[4].enabled = true;
            Flame[4].enabled = true;
        }
        else
        {
            // Starts from all fuses on and all flames off, and the branch chosen below then turns
            // leading fuses off and lights one flame.
            for (int i = 0; i < 5; i++)
            {
                Fuse[i].enabled  = true;
                Flame[i].enabled = false;
            }
            BombIcon.Stop();
            BombIcon.Sprite.SetSprite("DailyReward");
            isAvailable = false;

            TimeSpan expireSpan = expireTime - now;
            // Each field is padded to two digits; for example, 1 h 5 min 9 s displays as 01:05:09.
            TimerText.text = string.Format("{0:00}:{1:00}:{2:00}", expireSpan.Hours, expireSpan.Minutes, expireSpan.Seconds);
           
            // This is the fraction left of a 14400-second (four-hour) window. For example, 9000 s
            // left gives 0.625, which falls in the > 0.6 band: the first fuse is turned off and
            // the second flame is lit.
            float percentagefilled = ((float)expireSpan.TotalSeconds / 14400f);

            // More time left means fewer burned segments. Each lower band turns off one more
            // leading fuse and moves the lit flame one step along.
            if (percentagefilled > 0.8f)
            {
                Flame[0].enabled = true;
            }
            else if (percentagefilled > 0.6f)
            {
                Fuse[0].enabled = false;
                Flame[1].enabled = true;                
            }
            else if (percentagefilled > 0.4f)
            {
                Fuse[0].enabled = false;
                Fuse[1].enabled = false;
                Flame[2].enabled = true;
            }
            else if (percentagefilled > 0.2f)
            {
                Fuse[0].enabled = false;
                Fuse[1].enabled = false;
                Fuse[2].enabled = false;
                Flame[3].enabled = true;
            }
            else if (percentagefilled > 0f)
            {
                Fuse[0].enabled = false;
                Fuse[1].enabled = false;
                Fuse[2].enabled = false;
                Fuse[3].enabled = false;
                Flame[4].enabled = true;
            }
            
        }
    }
}
