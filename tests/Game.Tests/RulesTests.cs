/*
 * Checks single game rules on the host's scene, mostly without the UI. Touch sends OnTriggerEnter
 * by message with the player's collider, as physics would, and frames advance through Engine.Frame
 * or Run("wait ..."). Boot starts from a fresh save and requires the main menu. BootIntoStory also
 * sets HighestLevel so that PlayStory can open the wanted level, and returns the live bit list.
 * Private fields are read and set through SceneBuilder.Get and Set. Results are read back from D,
 * UserDetails and PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the jobs rest on, run on the host's scene: grid and paths, bit order and combos, result
/// screen stars, coin multiplier, saving, reward timers, gacha draw, unlocks, back button, enemies, jingle.
/// </summary>
public class RulesTests : GameTest
{
    SceneBuilder Scene => Game.Scene;

    /// <summary>Starts the game and waits out the splash until the main menu takes input.</summary>
    void Boot()
    {
        StartWith();
        Assert.Equal(MenuManager.MenuStateEnum.Menu_Main, MenuState);
    }

    /// <summary>Boots, opens story level n (0-based) from the map and presses PLAY; returns the bits in collection order.</summary>
    List<Bit> BootIntoStory(int level)
    {
        Boot();
        // HighestLevel is set to the 0-based level so the map lets it open. PlayStory is given the
        // 1-based number.
        D.HighestLevel = level;
        PlayStory(level + 1);
        Assert.Equal(MenuManager.MenuStateEnum.InGame_Active, MenuState);
        return Bits;
    }

    /// <summary>The player's trigger touches the item, as Physics sends it.</summary>
    void Touch(Component item) => item.gameObject.SendMessage("OnTriggerEnter", Scene.Levels.Player.GetComponent<Collider>());

    /// <summary>
    /// Looks a character up by its id string, such as "coinbomb".
    /// </summary>
    CharacterManager.Character Character(string id) => CharacterManager.Instance.ReturnCharacterById(id);

    [Fact]
    public void Pathfinding_ShortestPathFromStart_NoRowWrap_GridPositionsRoundTrip()
    {
        BootIntoStory(3); // Story-3: 5 x 7, walls at 6, 8, 16, 18, 26, 28
        var pf = Pathfinding.Instance;
        Assert.Equal("Story-3", Scene.Levels.CurrentLevel.name);

        // The path holds both ends. From 0 (row 0, col 0) to 34 (row 6, col 4) is 6 + 4 = 10
        // steps, so 11 cells.
        int[] path = pf.PathToPosition(0, 34);
        Assert.Equal(11, path.Length); // Manhattan distance 10: no detour
        Assert.Equal(0, path[0]);
        Assert.Equal(34, path[^1]);
        // Each cell after the first must be one of the four neighbours of the cell before it.
        for (int i = 1; i < path.Length; i++)
            Assert.Contains(path[i], new[] { eDirection.North, eDirection.East, eDirection.South, eDirection.West }.Select(d => pf.PositionInDirection(path[i - 1], d)));
        Assert.Equal(5, pf.PathToPosition(15, 17).Length); // around the wall at 16
        // A path whose start equals its goal is just that one cell.
        Assert.Equal(new[] { 12 }, pf.PathToPosition(12, 12));
        Assert.Empty(pf.PathToPosition(0, 6)); // a wall
        Assert.Empty(pf.PathToPosition(0, 35)); // off the grid

        // Cells are numbered row * 5 + col. So 12 is row 2, col 2, and its neighbours are 12 - 5,
        // 12 + 1, 12 + 5 and 12 - 1.
        Assert.Equal((7, 13, 17, 11), (pf.PositionInDirection(12, eDirection.North), pf.PositionInDirection(12, eDirection.East),
            pf.PositionInDirection(12, eDirection.South), pf.PositionInDirection(12, eDirection.West)));
        // Moves that leave the grid give -1, including across a row end where index ± 1 would land
        // on the next or previous row.
        Assert.Equal(-1, pf.PositionInDirection(5, eDirection.West)); // not 4 at the end of the row above
        Assert.Equal(-1, pf.PositionInDirection(4, eDirection.East)); // not 5 at the start of the row below
        Assert.Equal(-1, pf.PositionInDirection(2, eDirection.North));
        Assert.Equal(-1, pf.PositionInDirection(32, eDirection.South));
        Assert.Equal(-1, pf.PositionInDirection(7, eDirection.West)); // wall
        Assert.Equal(-1, pf.PositionInDirection(12, eDirection.None));

        var lc = Scene.Levels;
        for (int i = 0; i < 35; i++)
        {
            // GetLevelPosition(col, row) with col = i % 5 and row = i / 5 must match the
            // single-index form. A point nudged by 0.3 on x and -0.3 on z must still map back to
            // cell i.
            Assert.Equal(lc.GetLevelPosition(i % 5, i / 5), lc.GetLevelPosition(i));
            Assert.Equal(i, lc.GetPosition(lc.GetLevelPosition(i) + new Vector3(0.3f, 0f, -0.3f)));
        }
        // The player starts on cell 17, row 3, col 2.
        Assert.Equal(17, lc.GetPosition(lc.Player.transform.localPosition));
    }

    [Fact]
    public void Bits_OnlyHeadCollectable_ComboScores50PerStep_EighthAddsNoSecond()
    {
        var bits = BootIntoStory(0);
        var stats = Scene.Game.sessionStats;
        var timer = Scene.Game.levelTimer;
        // Eight bits. At step k the combo adds 50 * k, so the scores run 50, 100, ... 400 for 1800
        // in all.
        for (int k = 1; k <= 8; k++)
        {
            int score = stats.score;
            float time = timer.GameTimer;
            // Touching any bit but the head changes neither the score nor the list.
            if (bits.Count > 1)
            {
                Bit next = bits[1];
                Touch(next); // shown but grey: nothing happens
                Assert.Equal((score, 9 - k), (stats.score, bits.Count));
                Assert.Contains(next, bits);
            }
            Touch(bits[0]);
            Assert.Equal(score + 50 * k, stats.score);
            // Each bit but the eighth adds one second to the timer, compared to 3 decimals.
            Assert.Equal(time + (k < 8 ? 1f : 0f), timer.GameTimer, 3);
            Assert.Equal(8 - k, bits.Count);
            // One frame passes between touches so the next bit becomes the collectable head.
            Engine.Frame();
        }
        Assert.Contains("CompleteText: PUZZLE COMPLETE!", Run("wait 0.2", "show"));
    }

    [Theory]
    [InlineData(6.5f, false, "PASSED")]
    [InlineData(5.9f, false, "Failed")]
    [InlineData(30f, true, "Failed")]
    public void ResultScreen_TimeStarNeedsOver5sAndNoContinue_CompletedWithoutStarFails(float timeLeft, bool continueTaken, string result)
    {
        var bits = BootIntoStory(1); // Story-1 objectives: Time, Word, Fruits; no word or fruit is taken here
        Scene.Game.sessionStats.ContinueTaken = continueTaken;
        while (bits.Count > 1) { Touch(bits[0]); Engine.Frame(); }
        // The timer is set just before the last bit, so the time star is judged on this value.
        Scene.Game.levelTimer.GameTimer = timeLeft;
        Touch(bits[0]);
        string shown = Run("wait 8", "show");
        Assert.Equal(MenuManager.MenuStateEnum.LevelComplete, MenuState);
        Assert.Contains("ResultCompleteText: " + result, shown);
        bool passed = result == "PASSED";
        // A pass gives one total star, one star on level 1 and HighestLevel 2. A failure keeps the
        // 1 that BootIntoStory set.
        Assert.Equal(passed ? (1, 1, 2) : (0, 0, 1), (D.totalStars, D.levelStars[1], D.HighestLevel));
        // A failed run's score is stored in bonuslevelScores[1], while a pass leaves it at 0.
        Assert.Equal(passed ? 0 : Scene.Game.sessionStats.score, D.bonuslevelScores[1]);
        Assert.True(Scene.Game.sessionStats.score > 0);
    }

    [Fact]
    public void CoinMultiplier_DoubleCoinsAndDoubleCoinsCharacterStack()
    {
        Boot();
        // With the default character and no purchase, the multiplier is 1.
        Assert.Equal(1, UserDetails.Instance.CoinMultiplier());
        Character("coinbomb").Unlocked = true;
        CharacterManager.Instance.SelectCharacter(Character("coinbomb"));
        Assert.Equal(2, UserDetails.Instance.CoinMultiplier());
        // The double-coins purchase stacks with the coinbomb bonus: 2 * 2 gives the x4 on the
        // bonus start panel.
        UserDetails.Instance.PurchasedDoubleCoins();
        D.HighestLevel = 5;
        Assert.Contains("CoinMultiplier: x4", Run("tap Map", "tap BonusLevel-1", "show"));
        Run("tap LevelPlay", "wait 2.5");
        Assert.True(Scene.Game.sessionStats.isBonusLevel);
        var coins = UnityEngine.Object.FindObjectsOfType<Coin>();
        Touch(coins[0]);
        // One coin adds 4 to both the wallet and the session count.
        Assert.Equal((4, 4), (D.Currency, Scene.Game.sessionStats.coinsCollected));
        // After switching to classicbomb, the next coin adds 2 (6 - 4). So the multiplier is read
        // at each pickup, not fixed when the level starts.
        CharacterManager.Instance.SelectCharacter(Character("classicbomb"));
        Touch(coins[1]);
        Assert.Equal((6, 6), (D.Currency, Scene.Game.sessionStats.coinsCollected));
    }

    [Fact]
    public void SaveThenRestart_KeepsCoinsStarsLevelsScoresAndCharacters()
    {
        Boot();
        D.Currency = 1234; D.totalStars = 4; D.HighestLevel = 3; D.levelStars[2] = 5; D.levelScores[0] = 100; D.amountOfShields = 7;
        Character("coinbomb").Unlocked = true;
        CharacterManager.Instance.SelectCharacter(Character("coinbomb"));
        UserDetails.Instance.SaveGameProgress();
        // Boot restarts from the saved progress, so this change after SaveGameProgress must not
        // survive.
        D.Currency = 1; // changed after the save: lost on restart
        Boot();
        // Highscore is read back as 100, the score saved for level index 0.
        Assert.Equal((1234, 4, 3, 5, 7, 100), (D.Currency, D.totalStars, D.HighestLevel, D.levelStars[2], D.amountOfShields, D.Highscore));
        Assert.Equal("coinbomb", CharacterManager.Instance.CurrentCharacter.CharacterID);
        Assert.True(Character("coinbomb").Unlocked);
        Assert.False(Character("starbomb").Unlocked);
        // The saved coinbomb selection brings its doubled coins back after the restart.
        Assert.Equal(2, UserDetails.Instance.CoinMultiplier());
        Assert.Contains("coins 1234, shields 7, stars 4, highscore 100", Run("show"));
    }

    [Fact]
    public void RewardTimers_DailyGachaAndBonusAvailableOnlyOnceTheirTimeIsReached()
    {
        Boot();
        var user = UserDetails.Instance;
        var daily = ((Component)SceneBuilder.Get(Scene.Menu, "Dailyreward")).gameObject;
        Assert.Contains("DailyRewardTimer: CLAIM!", Run("show"));
        Assert.True(user.ClaimReward());
        // A second claim at once is refused, and the next claim is set about 4 hours ahead.
        Assert.False(user.ClaimReward());
        Assert.InRange((D.energyRefillTime - DateTime.UtcNow).TotalHours, 3.99, 4.0);
        // The menu timer counts down from 03:59 while the claim is locked.
        Assert.Matches(@"DailyRewardTimer: 03:59:\d\d", Run("wait 0.1", "show"));
        Run("tap DailyRewardButton");
        // Tapping the reward button before the time leaves the reward panel inactive.
        Assert.False(daily.activeSelf);
        // Moving the refill time one second into the past reopens the claim without waiting.
        D.energyRefillTime = DateTime.UtcNow.AddSeconds(-1);
        Run("wait 0.1", "tap DailyRewardButton");
        Assert.True(daily.activeSelf);
        Assert.True(user.ClaimReward());

        Assert.True(user.ClaimFreeGatcha());
        Assert.False(user.ClaimFreeGatcha());
        // The free gacha works the same way, with a 12 hour wait.
        Assert.InRange((D.freeGatchaTime - DateTime.UtcNow).TotalHours, 11.99, 12.0);
        D.freeGatchaTime = DateTime.UtcNow.AddSeconds(-1);
        Assert.True(user.ClaimFreeGatcha());

        // The press goes back to the main menu so the map can be opened fresh.
        Scene.Menu.MenuButtonPressed();
        D.HighestLevel = 5;
        // A bonus time one hour ahead shows the level as waiting, and tapping it leaves the map
        // open.
        D.bonusLevelTimes[0] = DateTime.UtcNow.AddHours(1);
        Assert.Contains("bonus: BonusLevel-1 waiting, BonusLevel-2 locked", Run("wait 1", "tap Map", "show"));
        Run("tap BonusLevel-1");
        Assert.Equal(MenuManager.MenuStateEnum.Overworld, MenuState);
        Scene.Menu.MenuButtonPressed();
        D.bonusLevelTimes[0] = DateTime.UtcNow.AddSeconds(-1);
        Assert.Contains("bonus: BonusLevel-1 open", Run("wait 1", "tap Map", "show"));
        Run("tap BonusLevel-1");
        Assert.Equal(MenuManager.MenuStateEnum.PreGame_Display, MenuState);
        Assert.True(Scene.Game.sessionStats.isBonusLevel);
    }

    [Fact]
    public void Gacha_DrawsEachPrizeByItsWeight()
    {
        Boot();
        var helper = ((GameObject)SceneBuilder.Get(Scene.Menu, "gatchaScreen")).GetComponent<GatchaHelper>();
        // The weights 1, 0, 3, 6 sum to 10, so the expected shares are 0.1, 0, 0.3 and 0.6. Each
        // prize has its own amount, so the amount identifies the prize drawn.
        SceneBuilder.Set(helper, "prizes", new[] {
            new GatchaHelper.Prize { type = GatchaHelper.ePrizeType.Coin, amount = 1, weight = 1 },
            new GatchaHelper.Prize { type = GatchaHelper.ePrizeType.Shield, amount = 2, weight = 0 },
            new GatchaHelper.Prize { type = GatchaHelper.ePrizeType.Coin, amount = 3, weight = 3 },
            new GatchaHelper.Prize { type = GatchaHelper.ePrizeType.Character, amount = 4, weight = 6 } });
        // A fixed seed makes the 20000 draws the same on every run.
        UnityEngine.Random.InitState(7);
        var counts = Enumerable.Range(0, 20000).Select(_ => helper.GetPrize().amount).GroupBy(a => a).ToDictionary(g => g.Key, g => g.Count() / 20000.0);
        Assert.False(counts.ContainsKey(2));
        Assert.InRange(counts[1], 0.08, 0.12);
        Assert.InRange(counts[3], 0.27, 0.33);
        Assert.InRange(counts[4], 0.57, 0.63);
    }

    [Fact]
    public void CharacterUnlock_StarsAThresholdNotSpent_GachaOnlyOpensGacha()
    {
        Boot();
        var menu = Scene.Menu;
        D.Currency = 100;
        // With 3 stars the star character is reachable, yet asking for coinbomb must open the
        // carousel on coinbomb.
        D.totalStars = 3; // the star character could be unlocked, yet the carousel opens at the one asked for
        menu.CharacterSelectButtonPressedForSpecificCharacter(Character("coinbomb"));
        Assert.Contains("CharacterNameText: Coin Bomb", Run("wait 0.5", "show"));
        Run("tap CharacterHomeButton");
        // Two stars are one below the threshold, so the buy is refused.
        D.totalStars = 2;
        menu.CharacterSelectButtonPressedForSpecificCharacter(Character("starbomb"));
        Run("wait 0.5", "tap CharacterBuyButton");
        Assert.False(Character("starbomb").Unlocked);
        D.totalStars = 3;
        Run("tap CharacterBuyButton");
        Assert.True(Character("starbomb").Unlocked);
        // Unlocking at 3 stars spends neither stars nor coins.
        Assert.Equal((3, 100), (D.totalStars, D.Currency));

        Run("tap CharacterHomeButton");
        D.Currency = 5000;
        // The buy button for luckybomb only opens the gacha screen. It neither unlocks the
        // character nor charges the 5000 coins.
        menu.CharacterSelectButtonPressedForSpecificCharacter(Character("luckybomb"));
        Run("wait 0.5", "tap CharacterBuyButton");
        Assert.Equal(MenuManager.MenuStateEnum.Gatcha, menu.MenuState);
        Assert.False(Character("luckybomb").Unlocked);
        Assert.Equal(5000, D.Currency);
    }

    /// <summary>
    /// Records its name in the shared log on each press and returns its fixed answer, so the test
    /// can read the order in which handlers were asked.
    /// </summary>
    sealed class Handler : IBackButtonHandler
    {
        readonly string name; readonly bool takes; readonly List<string> log;
        public Handler(string name, bool takes, List<string> log) { this.name = name; this.takes = takes; this.log = log; }
        public bool OnBackButton() { log.Add(name); return takes; }
    }

    [Fact]
    public void BackButton_NewestHandlerFirst_FirstTrueConsumesThePress()
    {
        Boot();
        var log = new List<string>();
        var a = new Handler("A", true, log);
        BackButtonController.AddHandler(a);
        BackButtonController.AddHandler(new Handler("B", false, log));
        var c = new Handler("C", false, log);
        // Adding C a second time still logs it once per press, so a handler already added is not
        // added again.
        BackButtonController.AddHandler(c);
        BackButtonController.AddHandler(c);
        Assert.DoesNotContain("ConfirmQuitPopupPanel", Run("back", "show"));
        // The newest handler is asked first. A is the first to return true, so the press stops
        // there and the menu's quit popup stays closed.
        Assert.Equal(new[] { "C", "B", "A" }, log);

        log.Clear();
        BackButtonController.RemoveHandler(a);
        // With A removed, both left return false. The press falls through to the menu's own
        // handler, which opens the quit popup.
        Assert.Contains("ConfirmQuitPopupPanel", Run("back", "show")); // reaches the menu's own handler
        Assert.Equal(new[] { "C", "B" }, log);
    }

    [Fact]
    public void DestroyPowerup_EnemyDiesForKillScore_RespawnsAfter5sHarmlessAtFirst_ElseEnemyKillsPlayer()
    {
        BootIntoStory(0); // Story-0: one wanderer
        var lc = Scene.Levels;
        var enemies = (List<Enemy>)SceneBuilder.Get(lc, "enemies");
        var stats = Scene.Game.sessionStats;
        lc.Player.GetComponent<Collider>().enabled = false; // only the test's touches count
        Run("swipe north"); // the round has begun, so the killed enemy comes back
        Enemy enemy = enemies[0];
        var powerup = UnityEngine.Object.FindObjectOfType<Powerup>();
        // Forcing the type makes the power-up a Destroy whatever the level placed.
        powerup.PowerupType = Powerup.ePowerupType.Destroy;
        Touch(powerup);
        // Destroy makes the player crazy and the enemy vulnerable, so touching it kills the enemy.
        Assert.True(lc.Player.IsCrazy && enemy.IsVulnerable);
        int score = stats.score;
        Touch(enemy);
        Assert.Equal(score + GameManager.scorePerEnemy, stats.score);
        // 0.35 s after the kill the sprite has grown past 1.1. By 0.75 s it has shrunk and the
        // enemy object is destroyed.
        Run("wait 0.35");
        Assert.True(((tk2dSprite)SceneBuilder.Get(enemy, "sprite")).transform.localScale.x > 1.1f); // grows
        Run("wait 0.4");
        Assert.True(enemy == null); // shrank and despawned
        Assert.Equal(0, enemies.Count(e => e != null));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Enemy>());

        // The kill was 4.75 s ago with no enemy back. At 5.25 s exactly one has respawned.
        Run("wait 4");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Enemy>());
        Run("wait 0.5");
        Enemy next = Assert.Single(UnityEngine.Object.FindObjectsOfType<Enemy>());
        Assert.True(next.IsRespawn && !next.IsVulnerable);
        // In the respawn window, touching neither kills the player nor the enemy.
        Touch(next); // respawn window: neither dies
        Assert.Equal(MenuManager.MenuStateEnum.InGame_Active, MenuState);
        Assert.True(next != null && lc.Player != null);
        // After 3.1 s more the window is over. The same touch now kills the player and opens the
        // continue state without adding a kill score.
        Run("wait 3.1");
        Touch(next); // no power-up: the enemy kills the player
        Assert.True(next != null);
        Assert.Equal(MenuManager.MenuStateEnum.InGame_Continue, MenuState);
        Assert.Equal(score + GameManager.scorePerEnemy, stats.score);
    }

    [Fact]
    public void RoundStart_FirstSwipeStartsTimerAndEnemies_PlayerStopsAtGridEdge()
    {
        BootIntoStory(0);
        var lc = Scene.Levels;
        var player = lc.Player;
        var timer = Scene.Game.levelTimer;
        Enemy enemy = ((List<Enemy>)SceneBuilder.Get(lc, "enemies"))[0];
        player.GetComponent<Collider>().enabled = false; // the wandering enemy cannot end the round
        float time = timer.GameTimer;
        Vector3 enemyAt = enemy.transform.localPosition;
        // Before the first swipe, two seconds pass with the timer, the enemy and the player all
        // unchanged.
        Run("wait 2");
        Assert.False(UserDetails.PlayerMoved);
        Assert.Equal(time, timer.GameTimer);
        Assert.Equal(enemyAt, enemy.transform.localPosition);
        Assert.Equal((17, false), (player.LevelPosition, player.IsMoving));

        Run("swipe north");
        Assert.True(UserDetails.PlayerMoved);
        Assert.True(player.IsMoving);
        Run("wait 2");
        // After the swipe, two seconds of play take 1.8 to 2.3 seconds off the timer.
        Assert.InRange(timer.GameTimer, time - 2.3f, time - 1.8f);
        Assert.NotEqual(enemyAt, enemy.transform.localPosition);
        Assert.False(player.IsMoving); // 17 -> 12 -> 7 -> 2, then the top edge
        Assert.Equal(2, player.LevelPosition);
        Assert.Equal(lc.GetLevelPosition(2), player.transform.localPosition);
    }

    [Fact]
    public void Music_HighscoreJingleOncePerArcadeRun()
    {
        StartWith(("ArcadeHighscore", 100));
        var jingle = (AudioSource)SceneBuilder.Get(Scene.Music, "sfxSource");
        Run("tap PlayButton", "wait 6", "tap LevelPlay"); // PLAY runs PlayArcade
        for (int round = 0; round < 3; round++)
        {
            var bits = Bits;
            int highscore = D.ArcadeHighscore; // 100, then 300 and 750 from the runs before
            jingle.lastOneShot = null;
            // Head bits are taken until the arcade score passes the stored high score. The jingle
            // must not play before that.
            while (UserDetails.ArcadeScore <= highscore) { Assert.Null(jingle.lastOneShot); Touch(bits[0]); Engine.Frame(); }
            Assert.Equal("highscoreJingle", jingle.lastOneShot?.name);
            jingle.lastOneShot = null;
            // Passing the high score again in the same run plays nothing, since
            // AlreadyReachedHighScore is now set.
            Touch(bits[0]); // passes the high score again: no second jingle
            Assert.Null(jingle.lastOneShot);
            Assert.True(Scene.Music.AlreadyReachedHighScore);
            // The first two runs are ended through the pause menu so their scores become the next
            // run's high score.
            if (round < 2) Run("tap PauseButton", "tap PauseQuitButton", "tap QuitYesButton", "wait 5");
            if (round == 0) Run("tap ArcadeHomeButton", "wait 2", "tap PlayButton", "wait 6", "tap LevelPlay"); // PLAY runs PlayArcade
            if (round == 1) Run("tap ArcadeReplayButton", "wait 7", "tap LevelPlay"); // Replay runs ResetArcade
        }
        // The third run's score is stored as the final arcade high score.
        Assert.Equal(750, D.ArcadeHighscore);
    }
}
