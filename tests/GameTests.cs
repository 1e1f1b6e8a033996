using System;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static UnityEngine.GameObject;

// One class: the engine is static, so the tests must not run in parallel.
public class GameTests
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console;

    public GameTests()
    {
        Example.Register();
        PlayerPrefs.path = Path.GetTempFileName();
        Time.timeScale = 1;
        Application.quitRequested = false;
        gameflow.totalMoney = 0;
        Console.SetOut(console = TextWriter.Synchronized(log));
    }

    string Log()
    {
        lock (console) return log.ToString();
    }

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Step();
    }

    static GameObject Game(string skin)
    {
        if (skin != null) PlayerPrefs.SetString("SelectedSkin", skin);
        Load("GameScene");
        Engine.Step();
        return FindWithTag("Player");
    }

    static T Find<T>() where T : Component => Engine.All<T>().First();
    static TMP_Text Hud(int i) => FindWithTag("canvas").transform.children[i].GetComponent<TMP_Text>();

    static void Until(Func<bool> done)
    {
        for (var end = DateTime.Now.AddSeconds(10); !done(); Thread.Sleep(10))
        {
            Assert.True(DateTime.Now < end);
            Engine.Step();
        }
    }

    [Fact]
    public void PlayLevelFadesTheMusicOutAndLoadsTheRunAfterOneSecond()
    {
        Load("MenuScene");
        var music = Find<AudioSource>();
        Example.Handle("PlayLevel");
        Run(0.35f);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Run(0.5f);
        Assert.Equal((0f, false, "MenuScene"), (music.volume, music.isPlaying, SceneManager.activeScene));
        Run(0.2f);
        Assert.Equal("GameScene", SceneManager.activeScene);
    }

    [Fact]
    public void MenuButtonsLoadTheirScenesAndQuitEndsTheProgram()
    {
        foreach (var button in new[] { "Character", "Shop", "Settings" })
        {
            Load("MenuScene");
            Example.Handle(button);
            Engine.Step();
            Assert.Equal(button + "Scene", SceneManager.activeScene);
        }
        Load("MenuScene");
        Example.Handle("Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void CharacterChoicesAreSavedToThePrefsFileAndGoBackReturnsToTheMenu()
    {
        Load("CharacterScene");
        foreach (var (button, skin) in new[] { ("Meth", "meth"), ("Chicken", "Chicken_001"), ("Tiger", "Tiger_001") })
        {
            Example.Handle(button);
            PlayerPrefs.path = PlayerPrefs.path;
            Assert.Equal(skin, PlayerPrefs.GetString("SelectedSkin"));
        }
        Example.Handle("GoBack");
        Engine.Step();
        Assert.Equal("MenuScene", SceneManager.activeScene);
    }
}
