/*
 * Exercises menu, shop, social and settings behaviour end to end. Each test seeds PlayerPrefs with
 * StartWith and drives the scene with host commands such as tap, wait, swipe, credit, back, show
 * and quit. It then asserts on the player's Details, the menu state, PlayerPrefs, the scene's
 * objects and the text the host printed. Paid products are granted only after
 * UM_InAppPurchaseManager.TestMarkPaid, so those tests first tap while unpaid and check that
 * nothing changed. Tests that check persistence quit and start again on the same prefs folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Menu, shop, social and settings jobs (J15-J37), one test each, driven through the host's taps.
/// </summary>
public class MenuJobsTests : GameTest
{
    /// <summary>Plays bonus level 1 (needs HighestLevel 5): one swipe, then the 15 s timer ends on the result screen.</summary>
    void PlayBonusToResult()
    {
        // Wait 3 lets the level build before the swipe; wait 20 outlasts the 15 s timer, so the
        // result screen is up when the assert runs.
        Run("tap Map", "tap BonusLevel-1", "tap LevelPlay", "wait 3", "swipe north", "wait 20");
        Assert.Equal(MenuManager.MenuStateEnum.LevelComplete, MenuState);
    }

    /// <summary>
    /// Returns the first object with exactly this name among those FindObjectsOfType reports, or
    /// null; tests use Assert.Null(Find(...)) to show that an object is gone.
    /// </summary>
    static GameObject Find(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// The music player's AudioSource, whose isPlaying and mute the sound tests read; it is looked
    /// up again on each use, so it follows a restarted scene.
    /// </summary>
    static AudioSource Music => GameObject.Find("MusicManager").GetComponent<AudioSource>();

    /// <summary>
    /// A UTC time the given number of hours ahead, as DateTime.ToBinary text; J15 sets
    /// FreeGatchaTime five hours ahead and then expects a paid pull.
    /// </summary>
    static string Later(double hours) => DateTime.UtcNow.AddHours(hours).ToBinary().ToString();

    [Fact]
    public void J15_GachaPullPaysAndRedeemCreditsThePrize()
    {
        StartWith(("Currency", 1000), ("FreeGatchaTime", Later(5)));
        Run("tap GatchaOpenButton", "tap GatchaPullButton");
        Assert.Equal(MenuManager.MenuStateEnum.Gatcha, MenuState);
        // The pull costs 300: 1000 - 700.
        Assert.Equal(700, D.Currency);
        // Counts are taken before redeeming, so the check below can tell which of the three prize
        // kinds was credited.
        int unlocked = CharacterManager.Instance.characters.Count(c => c.Unlocked), shields = D.amountOfShields;
        // After 3 s the pull button reads REDEEM, and tapping it again redeems.
        Assert.Contains("GatchaRedeemText: REDEEM", Run("wait 3", "show"));
        Run("tap GatchaPullButton", "wait 3");
        // Any prize passes: coins above 700, more shields, or another unlocked character.
        Assert.True(D.Currency > 700 || D.amountOfShields > shields || CharacterManager.Instance.characters.Count(c => c.Unlocked) > unlocked);
        // The Currency pref must match the in-memory balance after the prize.
        Assert.Equal(D.Currency, PlayerPrefs.GetInt("Currency"));
        Assert.Contains("GatchaPayText: PAY", Run("show"));
    }

    [Fact]
    public void J16_DailyRewardPaysOnceThenCountsDown()
    {
        StartWith(("Currency", 100));
        // No daily-reward pref is seeded, so the reward starts out claimable.
        Assert.Contains("DailyRewardTimer: CLAIM!", Run("show"));
        Run("tap DailyRewardButton", "tap DailyBombButton", "wait 5");
        // Currency started at 100, so the gift is the increase; for a gift of 50, Currency is 150
        // and PiggyBankCoins is 50.
        int gift = D.Currency - 100;
        Assert.Contains(gift, new[] { 25, 50, 75, 100 });
        Assert.Equal(gift, D.PiggyBankCoins);
        // After Continue, the countdown's hours field must read 03 or 04.
        Assert.Matches(@"DailyRewardTimer: 0[34]:\d\d:\d\d", Run("tap DailyContinueButton", "show"));
        Assert.Null(Find("DailyReward"));
        // Tapping again during the countdown must not bring back the bomb choice or pay a second
        // gift.
        Run("tap DailyRewardButton");
        Assert.Null(Find("DailyBombButton"));
        Assert.Equal(100 + gift, D.Currency);
    }

    [Fact]
    public void J17_ClaimAchievedArcadeGoalPaysAndMovesOn()
    {
        // Seeds 100 coins and the NAME1 prefs, with its achieved flag given as the text True and
        // no claimed flag.
        StartWith(("Currency", 100), ("NAME1", 1), ("NAME1Achieved", "True"));
        Run("tap PlayButton", "wait 9");
        // The expected reward is read before the claim, which moves the active goal on to index 1.
        int reward = AchievementsManager.Instance.GetReward() * UserDetails.Instance.CoinMultiplier();
        Run("tap ClaimButton", "wait 2");
        Assert.Equal(100 + reward, D.Currency);
        Assert.True(AchievementsManager.AchievementsList[0].Claimed);
        Assert.Equal(1, AchievementsManager.Instance.ActiveAchievementIndex);
        Assert.Null(Find("ClaimButton"));

        // Claiming the last goal leaves every goal claimed; the goals go on without a claim.
        var names = AchievementsManager.AchievementsList.Select(a => a.Name).ToList();
        Run("quit");
        // Every goal is achieved and all but the last are claimed; with goals A, B and C, this
        // seeds A and B as claimed and C as unclaimed.
        StartWith(names.SelectMany(n => new (string, object)[] { (n + "Achieved", "True"), (n + "Claimed", n == names[^1] ? "False" : "True") }).ToArray());
        Run("tap PlayButton", "wait 9");
        int coins = D.Currency;
        // Claims the last goal, then plays on; any Exception in the printed text fails the test.
        string printed = Run("tap ClaimButton", "wait 2", "tap LevelPlay", "swipe north", "wait 2", "show");
        Assert.DoesNotContain("Exception", printed);
        // The last claim pays 150 coins times the multiplier, for example 300 with double coins.
        Assert.Equal(coins + 150 * UserDetails.Instance.CoinMultiplier(), D.Currency);
        Assert.Null(Find("ClaimButton"));
    }

    [Fact]
    public void J18_BuyShieldsWithCoins()
    {
        StartWith(("Currency", 150), ("Shields", 4));
        Run("tap BuyShieldsButton");
        // One purchase: 3 shields for 100 coins, so coins go from 150 to 50 and shields from 4 to
        // 7.
        Assert.Equal((50, 7), (D.Currency, D.amountOfShields));
        Run("tap BuyShieldsButton");
        // With only 50 coins left, a second tap buys nothing.
        Assert.Equal((50, 7), (D.Currency, D.amountOfShields));
    }

    [Fact]
    public void J19_WatchVideoOnResultScreenEarnsCoins()
    {
        StartWith(("HighestLevel", 5));
        PlayBonusToResult();
        int before = D.Currency;
        // The printed text names the rewarded-video placement.
        string printed = Run("tap DeathEarnButton", "wait 3");
        Assert.Contains("DefaultRewardedVideo", printed);
        // Each video pays 35 coins times the multiplier, and the game is back at normal speed
        // afterwards.
        Assert.Equal(before + 35 * UserDetails.Instance.CoinMultiplier(), D.Currency);
        Assert.Equal(1f, Time.timeScale);
        // The offer comes back three times; a fifth tap finds the panel slid off screen.
        Run("tap DeathEarnButton", "wait 3", "tap DeathEarnButton", "wait 3", "tap DeathEarnButton", "wait 3");
        // Four videos in all: 4 x 35 = 140 coins with a multiplier of 1.
        Assert.Equal(before + 4 * 35 * UserDetails.Instance.CoinMultiplier(), D.Currency);
        // The host prints this for a tap on a button that is off screen.
        Assert.Contains("tap DeathEarnButton: off screen", Run("tap DeathEarnButton"));
    }

    [Fact]
    public void J20_DoubleBonusCoinsByVideo()
    {
        StartWith(("HighestLevel", 5));
        PlayBonusToResult();
        // Read before doubling: the video adds the coins collected in the level once more.
        int before = D.Currency, collected = GameManager.Instance.SessionStats.coinsCollected;
        string printed = Run("tap BonusDoubleCoinsButton", "wait 4");
        Assert.Contains("Double_Coins", printed);
        Assert.Equal(before + collected, D.Currency);
        // The double-coins advert flag is cleared once paid, and the button gives way to a claimed
        // label.
        Assert.False(UserDetails.DoubleCoinsAdvert);
        Assert.Null(Find("BonusDoubleCoinsButton"));
        Assert.NotNull(Find("BonusClaimedLabel"));
    }

    [Fact]
    public void J21_OfferwallCreditAddsCoins()
    {
        StartWith(("Currency", 100));
        string printed = Run("tap CoinBoostButton", "tap CoinBoostOfferwallButton", "wait 1");
        Assert.Contains("Tapjoy: shows OfferWall", printed);
        // A time scale of 1 shows that opening the offerwall does not leave the game paused.
        Assert.Equal(1f, Time.timeScale);
        // credit 40 gives the game an offerwall credit of 40: 100 + 40 = 140, and TapjoyBalance
        // records 40.
        Run("credit 40", "wait 1");
        Assert.Equal(140, D.Currency);
        Assert.Equal(40, PlayerPrefs.GetInt("TapjoyBalance"));
    }

    [Fact]
    public void J22_FacebookConnectPaysOnlyTheFirstTime()
    {
        StartWith(("Currency", 100));
        Run("tap FacebookButton", "wait 2");
        // The first login pays 500: 100 to 600.
        Assert.Equal(600, D.Currency);
        Assert.Contains("FacebookLogoutText: LOG OUT", Run("show"));
        // The second tap logs out and the third logs back in; that second login pays nothing.
        Run("tap FacebookButton", "wait 2");
        Assert.Contains("FacebookLoginText: LOG IN", Run("show"));
        Run("tap FacebookButton", "wait 2");
        Assert.Equal(600, D.Currency);
    }

    [Fact]
    public void J23_DoubleCoinsPurchaseOnlyWhenPaid()
    {
        StartWith();
        // While unpaid, the tap grants nothing and the multiplier stays at 1.
        Run("tap CoinBoostButton", "tap CoinBoostDoubleCoinsButton");
        Assert.False(UserDetails.DoubleCoins);
        Assert.Equal(1, UserDetails.Instance.CoinMultiplier());
        // Marks the product as paid, so the next purchase tap succeeds.
        UM_InAppPurchaseManager.TestMarkPaid("DoubleCoins");
        Run("tap CoinBoostDoubleCoinsButton");
        Assert.True(UserDetails.DoubleCoins);
        // The purchase is kept in the DOUBLECOINS pref and raises the multiplier to 2.
        Assert.Equal(1, PlayerPrefs.GetInt("DOUBLECOINS"));
        Assert.Equal(2, UserDetails.Instance.CoinMultiplier());
        Assert.NotNull(Find("CoinBoostDoubleCoinsOwned"));
    }

    [Fact]
    public void J24_BuyThousandCoinsOnlyWhenPaid()
    {
        StartWith(("Currency", 100));
        Run("tap CoinBoostButton", "tap CoinBoostBuyCoinsButton");
        Assert.Equal(100, D.Currency);
        UM_InAppPurchaseManager.TestMarkPaid("OneThousandCoins");
        Run("tap CoinBoostBuyCoinsButton");
        // Once paid, the pack adds 1000: 100 to 1100.
        Assert.Equal(1100, D.Currency);
    }

    [Fact]
    public void J25_BoomBankOnlyWhenPaid()
    {
        StartWith(("Currency", 100), ("PiggyBank", 200));
        Run("tap BoomBankButton", "wait 3");
        Assert.Equal((100, 200), (D.Currency, D.PiggyBankCoins));
        UM_InAppPurchaseManager.TestMarkPaid("BoomBank");
        Run("tap BoomBankButton", "wait 4");
        // Once paid, the 200 bank coins move to Currency: 100 + 200 = 300, leaving the bank at 0.
        Assert.Equal((300, 0), (D.Currency, D.PiggyBankCoins));
    }

    [Fact]
    public void J26_RestoreGrantsDoubleCoinsOnlyWhenOwned()
    {
        StartWith();
        // With nothing paid, restore prints that it found nothing and grants no double coins.
        Assert.Contains("Billing: restore found nothing", Run("tap RestorePurchasesButton"));
        Assert.False(UserDetails.DoubleCoins);
        Assert.NotEqual(1, PlayerPrefs.GetInt("DOUBLECOINS"));
        UM_InAppPurchaseManager.TestMarkPaid("DoubleCoins");
        Run("tap RestorePurchasesButton");
        Assert.True(UserDetails.DoubleCoins);
    }

    [Fact]
    public void J27_LeaderboardsSubmitScoresAndShow()
    {
        StartWith(("ArcadeHighscore", 1234));
        string printed = Run("tap LeaderboardButton");
        // Submits the seeded arcade highscore to Arcade_Leaderboard and also mentions
        // Highscores_Leaderboard before the leaderboards open.
        Assert.Contains("GameServices: score 1234 on Arcade_Leaderboard", printed);
        Assert.Contains("Highscores_Leaderboard", printed);
        Assert.Contains("GameServices: shows leaderboards", printed);
    }

    [Fact]
    public void J28_AchievementsShow()
    {
        StartWith();
        Assert.Contains("GameServices: shows achievements", Run("tap AchievementsButton"));
    }

    [Fact]
    public void J29_ShareSendsTheScoreMessage()
    {
        StartWith();
        Run("tap ShareButton");
        // Exactly one message was shared, and it names the current character.
        string shared = Assert.Single(UM_ShareUtility.Shared);
        Assert.Contains(CharacterManager.Instance.CurrentCharacter.Name, shared);
        // The share is also logged as an analytics event.
        Assert.Contains("Used_Generic_Social_Share", UnityEngine.Analytics.Analytics.Events.Select(e => e.name));
    }

    [Fact]
    public void J30_MusicMuteStopsMusicAndSurvivesRestart()
    {
        StartWith();
        Assert.True(Music.isPlaying);
        // The 1.5 s wait lets the settings drawer open before its buttons are tapped.
        Run("tap SettingsCogButton", "wait 1.5", "tap MusicMuteButton", "wait 0.1");
        Assert.False(UserDetails.MusicOn);
        Assert.True(UserDetails.AudioOn);
        Assert.False(Music.isPlaying);
        Assert.Equal("Music_Off", Find("MusicMuteButton").GetComponent<tk2dSprite>().CurrentSprite.name);
        // Restarts on the same prefs; the music must still be off afterwards, which shows the
        // setting was saved.
        Run("quit");
        Start();
        Run("wait 5");
        Assert.False(UserDetails.MusicOn);
        Assert.False(Music.isPlaying);
        // Unmuting starts the music again.
        Run("tap SettingsCogButton", "wait 1.5", "tap MusicMuteButton", "wait 0.1");
        Assert.True(UserDetails.MusicOn);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void J31_SoundMuteMutesEffectsButNotMusic()
    {
        StartWith();
        // The music manager's effect sources, read from its sfxSources field.
        var sfx = (List<AudioSource>)SceneBuilder.Get(Game.Scene.Music, "sfxSources");
        Run("tap SettingsCogButton", "wait 1.5", "tap SoundMuteButton");
        Assert.False(UserDetails.AudioOn);
        Assert.True(UserDetails.MusicOn);
        Assert.Equal("Sound_Off", Find("SoundMuteButton").GetComponent<tk2dSprite>().CurrentSprite.name);
        // The list must be non-empty and must not hold the music source, so the All checks below
        // test real effect sources and leave the music alone.
        Assert.NotEmpty(sfx);
        Assert.DoesNotContain(Music, sfx);
        Assert.True(sfx.All(s => s.mute) && !Music.mute && Music.isPlaying);
        Run("tap SoundMuteButton");
        Assert.True(UserDetails.AudioOn);
        Assert.True(sfx.All(s => !s.mute));
    }

    [Fact]
    public void J32_SettingsDrawerOpensAndCloses()
    {
        StartWith();
        var cog = Find("SettingsCogButton").transform;
        var music = Find("MusicMuteButton").transform;
        // The button's position with the drawer closed, kept to compare against after opening and
        // closing.
        Vector3 closed = music.localPosition;
        Run("tap SettingsCogButton", "wait 1.5");
        Vector3 open = music.localPosition;
        Assert.NotEqual(closed, open);
        // When open, the cog is turned 180 degrees about z; precision 1 compares to one decimal
        // place.
        Assert.Equal(180f, cog.eulerAngles.z, 1);
        // Two quick taps followed by a wait still leave the drawer closed.
        Run("tap SettingsCogButton", "tap SettingsCogButton", "wait 1.5");
        Assert.Equal(closed, music.localPosition);
        Assert.Equal(0f, cog.eulerAngles.z, 1);
    }

    [Fact]
    public void J33_CreditsPagesToggle()
    {
        StartWith();
        Run("tap SettingsCogButton", "wait 1.5", "tap CreditsButton");
        Assert.Contains("CreditsPage1", Run("show"));
        // The page button swaps page 1 for page 2.
        string page2 = Run("tap CreditsPageButton", "show");
        Assert.Contains("CreditsPage2", page2);
        Assert.DoesNotContain("CreditsPage1", page2);
        // Closing and reopening the credits starts again at page 1.
        Assert.Contains("CreditsPage1", Run("tap CreditsCloseButton", "tap CreditsButton", "show"));
    }

    [Fact]
    public void J34_LegalLinksOpen()
    {
        StartWith();
        // The host prints each URL the game opens.
        Assert.Contains("OpenURL http://www.studio.example/termsofservice/", Run("tap SettingsCogButton", "wait 1.5", "tap TermsButton"));
        Assert.Contains("OpenURL http://www.studio.example/privacy-policy/", Run("tap PrivacyButton"));
    }

    [Fact]
    public void J35_FeedbackOpensTheSupportPage()
    {
        StartWith();
        Assert.Contains("OpenURL http://www.studio.example/support/post-a-ticket/", Run("tap SettingsCogButton", "wait 1.5", "tap FeedbackButton"));
    }

    [Fact]
    public void J36_RateMePromptOnResultScreen()
    {
        StartWith(("HighestLevel", 5));
        Run("tap Map", "tap BonusLevel-1", "tap LevelPlay", "wait 3", "swipe north");
        // Polls in 0.05 s steps, at most 500 times (25 s), until the rate-me panel appears.
        for (int i = 0; i < 500 && Find("RateMePopUpPanel") == null; i++) Run("wait 0.05");
        Assert.Equal(MenuManager.MenuStateEnum.LevelComplete, MenuState);
        Assert.Contains("RateMePopUpPanel", Run("show"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", Run("tap RateYesButton"));
        // The prompt was opened once: it does not come back after the answer.
        Assert.DoesNotContain("RateMePopUpPanel", Run("wait 2", "show"));
        // Answering saves RateMeDisabled as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("RateMeDisabled"));
    }

    [Fact]
    public void J37_QuitFromMainMenuAsksThenSaves()
    {
        StartWith(("Currency", 500));
        // Buys 3 shields for 100 coins before quitting.
        Run("tap BuyShieldsButton");
        // back on the main menu opens the quit prompt, and Cancel closes it.
        Assert.Contains("ConfirmQuitPopupPanel", Run("back", "show"));
        Assert.DoesNotContain("ConfirmQuitPopupPanel", Run("tap QuitCancelButton", "show"));
        // back reopens the prompt, and confirming requests the quit.
        Run("back");
        Run("tap QuitAppButton");
        Assert.True(Engine.QuitRequested);
        Start();
        // After the restart, 500 - 100 = 400 coins and 3 + 3 = 6 shields come back, so the
        // purchase was saved.
        Assert.Equal((400, 6), (D.Currency, D.amountOfShields));
    }
}
