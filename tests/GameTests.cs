/*
 * xUnit tests that drive the game the way the console host does. Each test loads scenes by name,
 * steps frames with Engine.Step (1/60 s unless given), sends words through Example.Handle and
 * checks positions, HUD texts, the prefs file and printed output. Engine, SceneManager, Time and
 * the scores are static and shared, so the constructor resets them before every test. The tests
 * sit in one class so that they never run at the same time.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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

    /// <summary>
    /// Each test gets a fresh temp prefs file. Speed is set back to normal because a game over sets
    /// timeScale to 0. The static coin total is zeroed, and console output is captured in a
    /// synchronized writer, since WebSocket callbacks write from other threads.
    /// </summary>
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
        // Returns everything printed so far, read under the writer's lock.
        lock (console) return log.ToString();
    }

    static void Load(string scene)
    {
        // One step is enough to build the scene, because LoadScene takes effect at the end of
        // Step; the new scene's Start methods run on the following step.
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    static void Run(float seconds)
    {
        // Steps seconds × 60 frames, e.g. Run(0.35f) steps 21 frames of 1/60 s.
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Step();
    }

    static GameObject Game(string skin)
    {
        if (skin != null) PlayerPrefs.SetString("SelectedSkin", skin);
        Load("GameScene");
        // This second step runs the Start methods of the scene just built, so selectedSkin has
        // already copied the skin under the player.
        Engine.Step();
        return FindWithTag("Player");
    }

    static T Find<T>() where T : Component => Engine.All<T>().First();
    static TMP_Text Hud(int i) => FindWithTag("canvas").transform.children[i].GetComponent<TMP_Text>();

    static void Until(Func<bool> done)
    {
        // Steps in real time, 10 ms apart, until done returns true, failing after 10 s; used where
        // a WebSocket task must finish.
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
        // After 0.35 s the volume is part way down; after 0.85 s it is 0 and stopped, but the
        // scene has not changed yet; by 1.05 s it has.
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
        // Quit takes effect at once, without a frame.
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void CharacterChoicesAreSavedToThePrefsFileAndGoBackReturnsToTheMenu()
    {
        Load("CharacterScene");
        foreach (var (button, skin) in new[] { ("Meth", "meth"), ("Chicken", "Chicken_001"), ("Tiger", "Tiger_001") })
        {
            Example.Handle(button);
            // Reassigning the path reloads the prefs from the file, so the check sees what was
            // saved to disk, not only what is held in memory.
            PlayerPrefs.path = PlayerPrefs.path;
            Assert.Equal(skin, PlayerPrefs.GetString("SelectedSkin"));
        }
        Example.Handle("GoBack");
        Engine.Step();
        Assert.Equal("MenuScene", SceneManager.activeScene);
    }

    [Fact]
    public void SelectedSkinCopiesTheChoiceOrTheFallbackWhenNoneIsSavedOrKnown()
    {
        // The fresh prefs file has no SelectedSkin, so GetString gives an empty string; that case
        // and the unknown name Dragon both give the fallback, meth.
        Assert.Equal("meth(Clone)", Game(null).transform.children.Single().name);
        Assert.Equal("Tiger_001(Clone)", Game("Tiger_001").transform.children.Single().name);
        Assert.Equal("meth(Clone)", Game("Dragon").transform.children.Single().name);
    }

    [Fact]
    public void PlayerRunsOnXWithTheCameraAndTheDistanceFollowing()
    {
        var player = Game("meth");
        Run(2);
        var x = player.transform.position.x;
        // The player starts at x 0. The camera started 2 units behind it, at height 2.5 in lane 5,
        // and stays that way.
        Assert.Equal(6.05, x, 3);
        Assert.Equal(new Vector3(x - 2, 2.5f, 5), Find<cammove>().transform.position);
        Assert.Equal("6 m", Hud(1).text);
    }

    [Fact]
    public void LaneKeysMoveOneLaneAPressBetweenFourAndSix()
    {
        var player = Game("meth");
        // A and LeftArrow move toward z = 6, D and RightArrow toward z = 4; a press at either end
        // leaves the lane unchanged.
        foreach (var (key, lane) in new[] { ("A", 6f), ("LeftArrow", 6f), ("D", 5f), ("RightArrow", 4f), ("D", 4f) })
        {
            Example.Handle(key);
            Run(0.2f);
            Assert.Equal(lane, player.transform.position.z);
        }
        Assert.Equal("Run", player.GetComponentInChildren<Animator>().state);
    }

    [Fact]
    public void JumpRisesFallsLevelsOffAndRefusesANewJumpUntilItEnds()
    {
        var player = Game("meth");
        var body = player.GetComponent<Rigidbody>();
        var skin = player.GetComponentInChildren<Animator>();
        Example.Handle("Space");
        Engine.Step();
        Assert.Equal(("Jump", 2f), (skin.state, body.velocity.y));
        Run(1);
        // Rising at 2 for the first second, falling at -2 after it; by 1.75 s the player is level
        // at y = 0.5.
        Assert.Equal(("Jump", -2f), (skin.state, body.velocity.y));
        Run(0.75f);
        Assert.Equal(0, body.velocity.y);
        Assert.Equal(0.5, player.transform.position.y, 3);
        // A jump is still refused after landing, until the animator is back in Run.
        Example.Handle("UpArrow");
        Engine.Step();
        Assert.Equal(0, body.velocity.y);
        Run(0.5f);
        Assert.Equal("Run", skin.state);
        Example.Handle("UpArrow");
        Engine.Step();
        Assert.Equal(("Jump", 2f), (skin.state, body.velocity.y));
    }

    [Fact]
    public void GameflowSpawnsTilesObstaclesAndCoinsAheadInTheLanes()
    {
        var player = Game("meth");
        Assert.Equal("0", Hud(0).text);
        Assert.False(FindWithTag("gameovercanvas").GetComponent<Canvas>().enabled);
        // The player is held at x 0 while 600 steps of 0.1 s (60 simulated seconds) spawn terrain;
        // the tiles expected are at x 30, 35, … 325, one obstacle on each.
        player.GetComponent<Rigidbody>().velocity = default;
        for (int i = 0; i < 600; i++) Engine.Step(0.1f);
        Vector3[] Spawned(string name) => Engine.All<Collider>().Where(c => c.name == name + "(Clone)").Select(c => c.transform.position).ToArray();
        var tiles = Enumerable.Range(0, 60).Select(i => 30f + 5 * i);
        Assert.Equal(tiles, Spawned("Tile").Select(p => p.x).OrderBy(x => x));
        var obstacles = Spawned("Obstacle");
        Assert.Equal(tiles, obstacles.Select(p => p.x).OrderBy(x => x));
        Assert.All(obstacles, p => Assert.Equal(0.25f, p.y));
        Assert.Equal(new[] { 4f, 5f, 6f }, obstacles.Select(p => p.z).Distinct().OrderBy(z => z));
        var coins = Spawned("Coin");
        Assert.NotEmpty(coins);
        Assert.All(coins, p => Assert.True((p.x - 30) % 5 == 0 && p.z is 4 or 5 or 6 && p.y == 0.5f));
    }

    [Fact]
    public void CoinPickupCountsPlaysAndHidesThenGoesWhenParticlesEnd()
    {
        Game("meth");
        // A coin is put 1.5 units ahead in the player's lane, so the running player reaches it
        // within 0.3 s.
        var money = Object.Instantiate(Find<gameflow>().coin_obj, new Vector3(1.5f, 0.5f, 5), default).GetComponent<coin>();
        Run(0.3f);
        Assert.Equal((1, "1"), (gameflow.totalMoney, Hud(0).text));
        Assert.True(money.GetComponent<AudioSource>().isPlaying);
        Assert.All(new[] { money.particle1, money.particle2, money.particle3, money.particle4 }, p => Assert.True(p.IsAlive()));
        Assert.False(money.drugs.activeSelf);
        Run(1);
        // Once the particles stop being alive, the coin object is destroyed, which the implicit
        // bool reports as false.
        Assert.False(money);
    }

    [Fact]
    public void HittingAnObstacleEndsTheRun()
    {
        var player = Game("meth");
        gameflow.totalMoney = 3;
        // The obstacle is placed 1.5 units ahead in the player's lane, so the player hits it
        // within half a second.
        Object.Instantiate(Find<gameflow>().objects[0], new Vector3(1.5f, 0.25f, 5), default);
        Run(0.5f);
        Assert.True(FindWithTag("GameController").GetComponentInChildren<AudioSource>().isPlaying);
        // The hit resets the coins and sets timeScale to 0, so deltaTime is 0 and nothing moves or
        // spawns in the following 3 s.
        Assert.Equal((0, 0f), (gameflow.totalMoney, Time.timeScale));
        Assert.False(FindWithTag("canvas").GetComponent<Canvas>().enabled);
        Assert.True(FindWithTag("gameovercanvas").GetComponent<Canvas>().enabled);
        var (x, objects) = (player.transform.position.x, Engine.All<Collider>().Count);
        Run(3);
        Assert.Equal((x, objects), (player.transform.position.x, Engine.All<Collider>().Count));
    }

    [Fact]
    public void GameOverButtonsRestartOrExitAtNormalSpeed()
    {
        var player = Game("meth");
        // Sets timeScale to 0, as a game over would, to check that each button restores it to 1.
        Time.timeScale = 0;
        Example.Handle("RestartLevel");
        Engine.Step();
        Assert.Equal(("GameScene", 1f), (SceneManager.activeScene, Time.timeScale));
        Assert.False(player);
        Assert.True(FindWithTag("Player"));
        Time.timeScale = 0;
        Example.Handle("ExitLevel");
        Engine.Step();
        Assert.Equal(("MenuScene", 1f), (SceneManager.activeScene, Time.timeScale));
    }

    [Fact]
    public void OptimizeBehindTrailsTenUnitsAndRemovesWhatItTouches()
    {
        var player = Game("meth");
        // An obstacle 6 units behind the start in lane 4; the optimizer trails 10 units behind the
        // player, so it reaches this obstacle while the player is still safe.
        var passed = Object.Instantiate(Find<gameflow>().objects[0], new Vector3(-6, 0.25f, 4), default);
        Run(1.5f);
        Assert.Equal(new Vector3(player.transform.position.x - 10, 0, 5), Find<optimizeBehind>().transform.position);
        Assert.False(passed);
        Assert.Contains("OPTIMIZE: Obstacle(Clone)", Log());
        Assert.True(player);
    }

    [Fact]
    public void TrainComesTowardThePlayerAndTheWindmillTurns()
    {
        Game("meth");
        var (train, windmill) = (Find<trainmove>().transform, Find<SpinningWindmill>().transform);
        var (x, angle) = (train.position.x, windmill.rotation.eulerAngles.z);
        Run(1);
        // In 1 s the train moves 2 units toward the player and the windmill turns 48 degrees.
        Assert.Equal(x - 2, train.position.x, 3);
        Assert.Equal(angle + 48, windmill.rotation.eulerAngles.z, 3);
    }

    [Fact]
    public async Task LaneServerMessagesMoveThePlayerAndTheGameRunsWithoutIt()
    {
        Game("meth");
        // With no server running, the game's connection fails and closes while frames keep
        // running.
        Until(() => Log().Contains("Connection closed!"));
        var server = LaneServer.Start();
        try
        {
            var player = Game("meth");
            Until(() => LaneServer.Clients.Count > 0);
            foreach (var lane in new[] { 4f, 6f })
            {
                // The server sends 400000 and 600000 as text, and the player moves to lane 4 and
                // then lane 6.
                await LaneServer.Send((lane * 100000).ToString());
                Until(() => player.transform.position.z == lane);
            }
        }
        finally { server.Stop(); }
    }
}
