using System;
using System.Collections.Generic;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: starts the host's scene on a fresh PlayerPrefs folder and drives it with the
/// host's own commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly StringWriter Output = new StringWriter();
    protected GameHost Game;

    /// <summary>Starts (or restarts) the game with seeded random draws; with seenTutorial the first run skips the tutorial.</summary>
    protected GameHost Start(bool seenTutorial = true)
    {
        if (seenTutorial && !File.Exists(Path.Combine(Prefs, "PlayerPrefs.txt"))) {
            PlayerPrefs.SetFolder(Prefs);
            PlayerPrefs.SetInt("TutorialShown", 1);
            PlayerPrefs.Save();
        }
        // The same draws every run, so a test's level layout does not change between runs.
        UnityEngine.Random.InitState(1);
        return Game = GameHost.Start(Prefs, Output);
    }

    /// <summary>Saves the given PlayerPrefs (tutorial seen), starts the game and waits past the splash.</summary>
    protected void StartWith(params (string key, object value)[] prefs)
    {
        PlayerPrefs.SetFolder(Prefs);
        PlayerPrefs.SetInt("TutorialShown", 1);
        foreach (var (key, value) in prefs) {
            if (value is string text) {
                PlayerPrefs.SetString(key, text);
            } else {
                PlayerPrefs.SetInt(key, (int)value);
            }
        }
        PlayerPrefs.Save();
        Start();
        Run("wait 5");
    }

    protected static Details D => UserDetails.playerdetails;

    protected static MenuManager.MenuStateEnum MenuState => MenuManager.Instance.MenuState;

    /// <summary>The level's bits still to collect, the next one first.</summary>
    protected List<Bit> Bits => (List<Bit>)SceneBuilder.Get(Game.Scene.Levels, "bits");

    /// <summary>Map, tap story level n (1-based), PLAY on its start panel once the level is built.</summary>
    protected void PlayStory(int level = 1) => Run("tap Map", "tap Level-" + level, "wait 3", "tap LevelPlay");

    /// <summary>Runs the commands in order and returns what they printed.</summary>
    protected string Run(params string[] commands)
    {
        string printed = "";
        foreach (string command in commands) {
            printed += Game.Run(command);
        }
        return printed;
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(Prefs)) {
            Directory.Delete(Prefs, true);
        }
    }
}
