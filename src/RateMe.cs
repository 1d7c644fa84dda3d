using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the rating prompt after a completed level and re-arms it on a two-day timer.
/// </summary>
public class RateMe : MonoBehaviour
{
    public PopUpPanel RateMePopUp;
    public PopUpPanel FeedbackPopup;

    public bool Disabled;

    public bool Triggered = true;

    /// <summary>
    /// 2 * 24 * 60 * 60 = 172800.
    /// </summary>
    public const float ReshowTime = 172800; // amount of seconds in two days

    public System.DateTime PopUpTime = System.DateTime.UtcNow;

    public int SecondsUntilNextPopUp;

    void Awake()
    {
        if(PlayerPrefs.HasKey("RateMeDisabled"))
        {
            if(PlayerPrefs.GetInt("RateMeDisabled") == 1)
            {
                Disabled = true;
            }
            else
            {
                Disabled = false;
            }
        }

        if(PlayerPrefs.HasKey("RateMeTimer"))
        {
            // Stored as DateTime.ToBinary text; a missing key leaves Triggered true, so a first
            // install can prompt at once.
            PopUpTime = System.DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("RateMeTimer")));
            Triggered = false;
        }
        else
        {
            Triggered = true;
        }
    }

    void OnApplicationPause(bool loseFocus)
    {
        // Saved on every pause as well as quit, because mobile apps are often killed without a
        // quit call.
        PlayerPrefs.SetString("RateMeTimer", PopUpTime.ToBinary().ToString());
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetString("RateMeTimer", PopUpTime.ToBinary().ToString());
    }

    private Timer.Handle popUpTimer;

    void Update()
    {
        // This runs every frame while the condition holds; only one open is queued at a time, and
        // the panel setting PopUpActivated stops further ones.
        if(!MenuManager.Instance.PopUpActivated && UserDetails.playerdetails.HighestLevel >= 5 && !Disabled && Triggered && !MenuManager.Instance.PopUpActivated && MenuManager.Instance.MenuState == MenuManager.MenuStateEnum.LevelComplete && (popUpTimer == null || popUpTimer.IsDone))
        {
            popUpTimer = Timer.In(1, RateMePopUp.OpenPanelPressed); // give it a little bit of time to breath so it doesn't feel so spammy
        }

        if(!Triggered && !Disabled)
        {
            // we disable the warning if the player has already rated or given feedback
            SecondsUntilNextPopUp = Mathf.CeilToInt((float)(PopUpTime - System.DateTime.UtcNow).TotalSeconds);
            if(SecondsUntilNextPopUp <= 0)
            {
                Triggered = true;
                // The next deadline is set as soon as the prompt becomes due, two days on.
                PopUpTime = System.DateTime.UtcNow.AddSeconds(ReshowTime); // push the next one further on
            }
        }
    }

    void Yes() // Rate me
    {
        Disabled = true;
        // Disabled is saved permanently, so the prompt never shows again on this device.
        PlayerPrefs.SetInt("RateMeDisabled", 1); //we don't need to check this, if we do the next thing
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.rentalia.shortfused"); // open the review site
        RateMePopUp.ClosePanelPressed(); // close out of this popup
        AnalyticsHelper.Instance.Event("Rating_Pop_Up", new Dictionary<string, object>{ {"Response", "Yes"} });
    }

    void Maybe() // Maybe later
    {
        // Clearing Triggered stops the Update check until the new deadline passes.
        Triggered = false; // wait a while and try again, maybe play some more games will help their opinion
        PopUpTime = System.DateTime.UtcNow.AddSeconds(ReshowTime); // how many seconds until they see a pop up
        RateMePopUp.ClosePanelPressed(); // close out of this popup
        AnalyticsHelper.Instance.Event("Rating_Pop_Up", new Dictionary<string, object>{ {"Response", "Maybe"} });
    }

    /// <summary>
    /// Hands over to the feedback panel without disabling future prompts.
    /// </summary>
    void No() // No, I have a complaint
    {
        RateMePopUp.ClosePanelPressed();
        FeedbackPopup.OpenPanelPressed(); // open their feedback form
    }

    void OpenFeedback() // Send feedback
    {
        RateMePopUp.ClosePanelPressed();
        FeedbackPopup.ClosePanelPressed();
        MenuManager.Instance.FeedbackButton();
    }

    void Close() // No thanks
    {
        FeedbackPopup.ClosePanelPressed();
        Disabled = true; // we don't bother them anymore since they don't want our help!
        PlayerPrefs.SetInt("RateMeDisabled", 1); //we don't need to check this, if we do the next thing
        AnalyticsHelper.Instance.Event("Rating_Pop_Up", new Dictionary<string, object> { { "Response", "No" } });
    }
}
