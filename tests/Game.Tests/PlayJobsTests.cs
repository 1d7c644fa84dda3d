/*
 * Plays the game end to end through the host's text commands (tap, swipe, wait, show, back, quit).
 * After each user journey it checks the menu state, the D and UserDetails values, PlayerPrefs and
 * the text that "show" prints. Each test begins with Start or StartWith from the GameTest base,
 * and most reach a level through PlayStory or the PLAY button. CollectBits then plays that level
 * by following shortest paths with swipes. WaitFor polls the menu state until a result screen
 * appears, so the asserts that follow read the finished state.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using State = MenuManager.MenuStateEnum;

/// <summary>One test per gameplay job J01-J14, driven through the host's scene and commands.</summary>
public class PlayJobsTests : GameTest
{
    /// <summary>
    /// Steers the player with swipes along the shortest path to the wanted fruit, else the head bit,
    /// until every bit is taken. Owned shields are used to get past enemies and a death is continued
    /// with a video. A swipe is given whenever the player is not heading along the path.
    /// </summary>
    void CollectBits(int fruits = 0)
    {
        var levels = Game.Scene.Levels;
        var bits = Bits;
        // The 3000-pass cap ends a level the path-follower cannot finish at the assert below
        // instead of looping forever. Nothing in the loop removes from bits, so the exit on Count
        // relies on it being the game's live list.
        for (int frame = 0; frame < 3000 && bits.Count > 0; frame++)
        {
            // A death parks the menu in the continue state, which the state check below would
            // treat as the end. Watching the video brings the player back first, at no coin cost.
            if (MenuState == State.InGame_Continue) Run("wait 1", "tap ContinueAdButton", "wait 1");
            Player player = levels.Player;
            // Any other state, such as the result screen, ends the loop. The assert then fails
            // only if bits remain.
            if (player == null || MenuState != State.InGame_Active) break;
            // A shield is used only while the player can move, is unshielded and owns one. Tests
            // pass ("Shields", 99) so this can repeat through the whole level.
            if (player.CanMove && !player.IsShielded && D.amountOfShields > 0) Run("tap ShieldButton");
            // A fruit is hunted only while fewer than `fruits` have been collected. With the
            // default of 0, the target is always the head bit, bits[0].
            var fruit = Game.Scene.Game.sessionStats.fruitsCollected < fruits ? UnityEngine.Object.FindObjectOfType<Fruit>() : null;
            // The path starts at the player's own cell, so path[1] is the next step.
            int[] path = Pathfinding.Instance.PathToPosition(player.LevelPosition, fruit != null ? fruit.LevelPosition : bits[0].LevelPosition);
            // A one-cell path (already there) or an empty one (unreachable) keeps the current
            // facing. A swipe then follows only if the player is stopped and waiting.
            eDirection way = path.Length > 1 ? Pathfinding.Instance.Direction(path[0], path[1]) : player.FacingDirection;
            // `&&` binds before `||`. A swipe goes out when the path turns, or when the player
            // stands still waiting for input, as at the start of a round.
            if (way != eDirection.None && (way != player.FacingDirection || !player.IsMoving && player.WaitingForInput))
                Run("swipe " + way.ToString().ToLowerInvariant());
            else
                Run("wait 0.01");
        }
        // On failure, the "show" dump is put in the message so the leftover bits and the scene can
        // be seen.
        Assert.True(bits.Count == 0, "bits left:\n" + Run("show"));
    }

    /// <summary>Runs the game in half seconds until the menu reaches the state (at most 60 s).</summary>
    void WaitFor(State state)
    {
        // 120 waits of 0.5 s give the 60 s limit. The method returns silently if the state never
        // comes, leaving the failure to the caller's next assert.
        for (int i = 0; i < 120 && MenuState != state; i++) Run("wait 0.5");
    }

    [Fact]
    public void J01_FirstStartShowsTutorial_ClickingThroughStartsArcadeLevel0()
    {
        // With seenTutorial false and no stored flag, the tutorial popup is up once the 5 s splash
        // is over.
        Start(seenTutorial: false);
        Run("wait 5");
        Assert.Equal(State.Tutorial, MenuState);
        Assert.Contains("TutorialPopUpPanel", Run("show"));
        // Five taps on Next step through every tutorial page and land on the arcade start panel at
        // level 0.
        for (int i = 0; i < 5; i++) Run("tap TutorialNextButton");
        Assert.Equal(State.PreGame_Display, MenuState);
        Assert.True(UserDetails.ARCADEMODE);
        Assert.Equal(0, UserDetails.ArcadeLevel);
        Assert.Contains("TitleText: ARCADE", Run("wait 1", "show"));
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialShown"));

        // The back key closes it the same way, and the next start skips it.
        Run("quit");
        // Deleting the flag makes the second start show the tutorial again, so the back key can be
        // tried on it.
        PlayerPrefs.DeleteKey("TutorialShown");
        PlayerPrefs.Save();
        Start(seenTutorial: false);
        Run("wait 5", "back");
        Assert.Equal(State.PreGame_Display, MenuState);
        Run("quit");
        // The third start does not delete the flag, so this checks that closing with back also
        // stored it: the game goes straight to the main menu.
        Start(seenTutorial: false);
        Run("wait 5");
        Assert.Equal(State.Menu_Main, MenuState);
    }

    [Fact]
    public void J02_PlayStartsArcade_CollectingAllBitsGoesToNextArcadeLevel()
    {
        // 99 shields let CollectBits shield past enemies for the whole arcade level.
        StartWith(("Shields", 99));
        Run("tap PlayButton", "wait 6");
        Assert.Equal(State.PreGame_Display, MenuState);
        Assert.Contains("TitleText: ARCADE", Run("show"));
        int level = UserDetails.ArcadeLevel;
        Run("tap LevelPlay");
        Assert.Equal(State.InGame_Active, MenuState);
        CollectBits();
        Run("wait 6");
        // Finishing an arcade level keeps the game running. ArcadeLevel goes up by one and a fresh
        // level with 8 bits is set up.
        Assert.Equal(level + 1, UserDetails.ArcadeLevel);
        Assert.Equal(State.InGame_Active, MenuState);
        Assert.True(UserDetails.ArcadeScore > 0);
        Assert.True(Game.Scene.Levels.Player != null);
        Assert.Equal(8, Bits.Count);
        // Giving up through the pause menu ends the arcade run and opens its result screen.
        string result = Run("tap PauseButton", "tap PauseQuitButton", "tap QuitYesButton", "wait 5", "show");
        Assert.Contains($"ResultArcadeScore: You Scored {UserDetails.ArcadeScore}", result);
        // One finished level, starting from arcade level 0, is reported as LEVEL 2.
        Assert.Contains("ResultArcadeLevel: You Reached LEVEL 2", result);
        Assert.Contains($"ResultArcadeHighScore: HIGHSCORE {D.ArcadeHighscore}", result);
    }

    [Fact]
    public void J03_MapOpensWithLevel1OpenAndTheRestLocked()
    {
        StartWith();
        string shown = Run("tap Map", "show");
        Assert.Equal(State.Overworld, MenuState);
        // With a fresh save, only the first story level is open and it is marked as the current
        // one.
        Assert.Contains("map: Level-1 open (current), Level-2 locked, Level-3 locked, Level-4 locked, Level-5 locked", shown);
        Assert.Contains("bonus: BonusLevel-1 locked, BonusLevel-2 locked", shown);
        // A greyed slot past the data levels is locked and leaves the map working.
        Run("tap Level-6");
        // sfxSource is private, so it is read through SceneBuilder.Get. The clip name of its last
        // one-shot shows which sound played.
        Assert.Equal("negativeSound", ((AudioSource)SceneBuilder.Get(Game.Scene.Music, "sfxSource")).lastOneShot?.name);
        // The map still takes taps after the refused one.
        Run("tap Level-1");
        Assert.Equal(State.PreGame_Display, MenuState);
    }

    [Fact]
    public void J04_StoryLevel_SwipesCollectBitsInOrder_ResultHasStarsAndRaisesHighestLevel()
    {
        StartWith();
        Run("tap Map", "tap Level-1", "wait 3");
        Assert.Equal(State.PreGame_Display, MenuState);
        Assert.Contains("Level 1", Run("show"));
        Run("tap LevelPlay");
        Assert.Equal(State.InGame_Active, MenuState);
        // fruits: 1 makes the path-follower take one fruit before the remaining bits.
        CollectBits(fruits: 1);
        WaitFor(State.LevelComplete);
        string shown = Run("show");
        Assert.Contains("PASSED", shown);
        Assert.Contains($"ResultScore: SCORE {GameManager.Instance.SessionStats.score}", shown);
        Assert.Contains($"ResultHighScore: HIGH SCORE {UserDetails.GetLevelScore(0)}", shown);
        // Passing level index 0 raises HighestLevel to 1, both in D and in PlayerPrefs.
        Assert.Equal(1, D.HighestLevel);
        Assert.NotEqual(0, D.levelStars[0]);
        Assert.True(D.totalStars > 0);
        Assert.Equal(1, PlayerPrefs.GetInt("HighestLevel"));

        // The finished puzzle slides off whole: its pieces stay on their end spots.
        Run("wait 3");
        // After 3 more seconds, each of the 8 puzzle pieces must sit within 0.01 of its end
        // transform. The lists are private fields read through SceneBuilder.Get.
        var puzzle = UnityEngine.Object.FindObjectOfType<PuzzleAnimation>();
        var pieces = (List<Transform>)SceneBuilder.Get(puzzle, "PuzzlePieces");
        var ends = (List<Transform>)SceneBuilder.Get(puzzle, "PuzzlePiecesEnd");
        for (int i = 0; i < 8; i++) Assert.True(Vector3.Distance(ends[i].localPosition, pieces[i].localPosition) < 0.01f, "piece " + i);
    }

    [Fact]
    public void J05_BonusLevel_CoinsCollected_BonusCompleteAndCooldownStamped()
    {
        // HighestLevel 5 is what opens BonusLevel-1 on the map.
        StartWith(("HighestLevel", 5));
        Assert.Contains("BonusLevel-1 open", Run("tap Map", "show"));
        Run("tap BonusLevel-1");
        Assert.Equal(State.PreGame_Display, MenuState);
        Assert.Contains("BONUS", Run("show"));
        // Four swipes in a square, one second apart, must pick up at least one coin.
        Run("tap LevelPlay", "wait 3", "swipe north", "wait 1", "swipe east", "wait 1", "swipe south", "wait 1", "swipe west", "wait 1");
        Assert.True(D.Currency > 0);
        // After 20 s the bonus round is over and its result screen shows the coin total.
        string shown = Run("wait 20", "show");
        Assert.Equal(State.LevelComplete, MenuState);
        Assert.Contains("GameOverText: BONUS", shown);
        Assert.Contains("BonusCoinsText: " + D.Currency, shown);
        // Finishing the bonus level stamps its next opening more than 23 hours ahead, so the map
        // shows it as waiting.
        Assert.True(D.bonusLevelTimes[0] > DateTime.UtcNow.AddHours(23));
        Assert.Contains("BonusLevel-1 waiting", Run("tap BonusBackButton", "show"));
    }

    [Fact]
    public void J06_DeathOffersContinue_PayCoinsOrWatchVideoBringsPlayerBack()
    {
        // 50 coins are exactly what the paid continue costs here, because Currency reads 0
        // afterwards.
        StartWith(("Currency", 50));
        PlayStory();
        // The test relies on a north swipe from the start of this level leading to a death.
        Run("swipe north");
        WaitFor(State.InGame_Continue);
        Assert.Contains("ContinueOverlay", Run("wait 1", "show"));
        // While the continue overlay is up, the player object is gone. Paying or watching a video
        // makes a new one.
        Assert.True(Game.Scene.Levels.Player == null);
        Run("tap ContinuePayButton", "wait 0.5");
        Assert.Equal(State.InGame_Active, MenuState);
        Assert.Equal(0, D.Currency);
        Assert.True(Game.Scene.Levels.Player != null);

        Run("swipe north");
        WaitFor(State.InGame_Continue);
        // The second death is continued by video, and Currency stays at 0.
        Run("wait 1", "tap ContinueAdButton", "wait 1");
        Assert.Equal(State.InGame_Active, MenuState);
        Assert.Equal(0, D.Currency);
        Assert.True(Game.Scene.Levels.Player != null);
    }

    [Fact]
    public void J07_ShieldButtonUsesOneShieldAndShieldsPlayer()
    {
        StartWith(("Shields", 2), ("FirstPlay", 0));
        PlayStory();
        Run("swipe north", "tap ShieldButton");
        // Each tap on the shield button spends one shield. The count on screen follows
        // D.amountOfShields.
        Assert.Equal(1, D.amountOfShields);
        Assert.True(Game.Scene.Levels.Player.IsShielded);
        Assert.Contains("ShieldCount: 1", Run("show"));
    }

    [Fact]
    public void J08_PauseStopsTimeAndShowsPauseMenu_ResumeRestartsIt()
    {
        StartWith();
        PlayStory();
        string shown = Run("tap PauseButton", "pause", "resume", "show"); // the app's background trip keeps the pause
        // timeScale 0 is what stops the game while the pause menu is open, even after the app's
        // pause/resume pair.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("PauseDisplay", shown);
        Assert.Contains("PausedText: PAUSED", shown);
        Run("tap ResumeButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("PauseDisplay", Run("show"));
        Assert.Equal(State.InGame_Active, MenuState);
    }

    [Fact]
    public void J09_GiveUpFromPauseMenuEndsInFailedResult()
    {
        StartWith();
        PlayStory();
        Run("swipe north", "tap PauseButton", "tap PauseQuitButton");
        Assert.Contains("Give up this level?", Run("show"));
        Run("tap QuitYesButton", "wait 5");
        // Giving up puts timeScale back to 1 after the pause menu had set it to 0.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(State.LevelComplete, MenuState);
        Assert.Contains("Failed", Run("show"));
        // A failed level leaves HighestLevel unchanged at 0.
        Assert.Equal(0, D.HighestLevel);
    }

    [Fact]
    public void J10_ReplayRestartsTheArcadeRunFromLevel0()
    {
        StartWith(("Shields", 99));
        Run("tap PlayButton", "wait 6", "tap LevelPlay");
        CollectBits();
        Run("wait 6", "tap PauseButton", "tap PauseQuitButton", "tap QuitYesButton", "wait 5");
        Assert.Equal(State.LevelComplete, MenuState);
        Assert.Equal(1, UserDetails.ArcadeLevel);
        Assert.True(UserDetails.ArcadeScore > 0);
        Run("tap ArcadeReplayButton", "wait 2");
        Assert.Equal(State.PreGame_Display, MenuState);
        // Replay resets both the arcade level and the arcade score to 0 before the start panel
        // shows.
        Assert.Equal(0, UserDetails.ArcadeLevel);
        Assert.Equal(0, UserDetails.ArcadeScore);
        Assert.Contains("TitleText: ARCADE", Run("show"));
        Run("wait 5", "tap LevelPlay");
        Assert.True(Game.Scene.Levels.Player != null);
        Assert.Equal(8, Bits.Count);
    }

    [Fact]
    public void J11_NextGoesFromPassedLevel1ToLevel2()
    {
        // Level 5 needs the star character, so passing level 4 with another one greys NEXT out;
        // passing level 1 afterwards offers level 2 again.
        StartWith(("HighestLevel", 3), ("Shields", 99));
        // PlayStory takes the 1-based level number, and HighestLevel 3 is what lets level 4 be
        // opened.
        PlayStory(4);
        CollectBits(fruits: 1);
        WaitFor(State.LevelComplete);
        // The host answers a tap on a disabled button with this message instead of pressing it.
        Assert.Contains("tap NextButton: button is disabled", Run("wait 1", "tap NextButton"));
        Run("tap CompleteBackButton", "wait 1");
        PlayStory();
        CollectBits(fruits: 1);
        WaitFor(State.LevelComplete);
        Run("wait 1", "tap NextButton", "wait 2");
        Assert.Equal(State.PreGame_Display, MenuState);
        // CurrentLevel is 0-based, so 1 is the level shown as "Level 2".
        Assert.Equal(1, GameManager.Instance.CurrentLevel);
        Assert.Contains("Level 2", Run("show"));

        // NEXT after the last story level goes to the main menu.
        Run("quit");
        // Level 5 needs the star character, so it is unlocked and selected in the save before the
        // start.
        StartWith(("HighestLevel", 4), ("Shields", 99), ("CharacterUnlocked-starbomb", 1), ("SelectedCharacter", "starbomb"));
        PlayStory(5);
        CollectBits(fruits: 1);
        WaitFor(State.LevelComplete);
        Run("wait 1", "tap NextButton");
        Assert.Equal(State.Menu_Main, MenuState);
    }

    [Fact]
    public void J12_StartPanelAndResultScreenLeaveToMapOrHome()
    {
        StartWith(("HighestLevel", 5));
        Run("tap Map", "tap BonusLevel-1", "tap LevelBack");
        Assert.Equal(State.Overworld, MenuState);
        Run("tap Level-1", "tap LevelBack");
        Assert.Equal(State.Overworld, MenuState);
        Run("tap Level-1", "tap LevelMenu");
        Assert.Equal(State.Menu_Main, MenuState);
        Assert.Contains("PlayText: PLAY", Run("show"));
        PlayStory();
        Run("tap PauseButton", "tap PauseQuitButton", "tap QuitYesButton", "wait 5", "tap FailedBackButton");
        Assert.Equal(State.Overworld, MenuState);
        Assert.True(Game.Scene.Levels.Player == null);
    }

    [Fact]
    public void J13_CarouselSelectsAnotherUnlockedCharacter()
    {
        StartWith(("CharacterUnlocked-coinbomb", 1), ("SelectedCharacter", "classicbomb"));
        Run("tap Characters", "wait 1");
        Assert.Equal(State.Menu_CharacterSelection, MenuState);
        Assert.Contains("CharacterNameText: Classic Bomb", Run("show"));
        // Dragging 150 to the left turns the carousel on to the next character.
        Run("drag -150 0", "wait 1");
        Assert.Contains("CharacterNameText: Coin Bomb", Run("show"));
        Run("tap CharacterPlayButton");
        Assert.Equal("coinbomb", CharacterManager.Instance.CurrentCharacter.CharacterID);
        // Selecting coinbomb turns on the character bonus that doubles coins.
        Assert.True(UserDetails.CharacterBonus);
        Assert.Equal(State.Menu_Main, MenuState);
        Assert.Equal("coinbomb", PlayerPrefs.GetString("SelectedCharacter"));
    }

    [Fact]
    public void J14_BuyUnlocksCharacterWithCoins_OnlyWhenTheyCoverThePrice()
    {
        StartWith(("Currency", 499));
        Run("tap Characters", "wait 1", "drag -150 0", "wait 1");
        string shown = Run("show");
        Assert.Contains("CharacterNameText: Coin Bomb", shown);
        Assert.Contains("CharacterPriceText: 500", shown);
        var coinbomb = CharacterManager.Instance.ReturnCharacterById("coinbomb");
        // 499 coins are one short of the 500 price, so the first buy leaves coins and lock
        // unchanged.
        Run("tap CharacterBuyButton", "wait 2");
        Assert.Equal(499, D.Currency);
        Assert.False(coinbomb.Unlocked);
        // With 600 coins the buy goes through and leaves 100. It also selects the character and
        // stores the unlock in PlayerPrefs.
        D.Currency = 600;
        Run("tap CharacterBuyButton", "wait 2");
        Assert.Equal(100, D.Currency);
        Assert.True(coinbomb.Unlocked);
        Assert.Equal("coinbomb", CharacterManager.Instance.CurrentCharacter.CharacterID);
        Assert.Equal(1, PlayerPrefs.GetInt("CharacterUnlocked-coinbomb"));
        Run("tap CharacterPlayButton");
        Assert.Equal(State.Menu_Main, MenuState);
    }
}
