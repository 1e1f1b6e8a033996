// The start, doing Unity's part: builds the scenes in code, wired as the inspector had them, runs 60 frames a
// second, passes typed words in and prints a text view in place of the renderer.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Example
{
    /// <summary>
    /// Sets the parent before localPosition, so the given coordinates are relative to the parent.
    /// Every parent used here sits at the origin, so they also end up as world coordinates.
    /// </summary>
    static GameObject Make(string name, float x = 0, float y = 0, float z = 0, GameObject parent = null, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent?.transform;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// Gives the object a box collider of full size x by y by z, centred on it. Two boxes overlap
    /// when their centres are closer than half the sum of their sizes on every axis, so two unit
    /// boxes touch once their centres are within 1 unit.
    /// </summary>
    static GameObject Box(GameObject g, float x, float y, float z)
    {
        g.AddComponent<Collider>().size = new Vector3(x, y, z);
        return g;
    }

    /// <summary>Build index 0 MenuScene, 1 GameScene, then the scenes loaded by name.</summary>
    public static void Register()
    {
        // Clearing first lets each test call Register again without doubling the list. The order
        // fixes the indices, so LoadScene(0) in Main opens MenuScene.
        SceneManager.scenes.Clear();
        SceneManager.scenes.AddRange(new (string, Action)[] { ("MenuScene", Menu), ("GameScene", Game),
            ("CharacterScene", () => Make("Characters").AddComponent<HandleCharacterSwitch>()), ("ShopScene", () => { }), ("SettingsScene", () => { }) });
    }

    static void Menu()
    {
        var music = Make("Music").AddComponent<AudioSource>();
        music.Play();
        music.gameObject.AddComponent<MainMenuHandler>().audio = music;
    }

    static void Game()
    {
        var prefabs = Make("Prefabs");
        // An inactive root keeps these templates out of Engine.All, Start, Update and physics,
        // because activeInHierarchy checks the parents. Instantiate gives clones no parent, so
        // they come out active.
        prefabs.SetActive(false);
        // skins[0] (meth) becomes the fallback skin below.
        var skins = new[] { "meth", "Chicken_001", "Tiger_001" }.Select(n => Make(n, parent: prefabs)).ToList();
        skins.ForEach(s => { s.AddComponent<Animator>(); s.AddComponent<AnimControl>(); });
        // The player starts in the middle lane (z = 5), with a one-unit box half a unit up, so it
        // rests on the ground's top at y = 0.
        var player = Box(Make("Player", 0, 0.5f, 5, tag: "Player"), 1, 1, 1);
        player.AddComponent<Rigidbody>();
        player.AddComponent<RunningPlayer>();
        var skin = player.AddComponent<selectedSkin>();
        (skin.players, skin.FallBackSkin) = (skins, skins[0]);
        var cam = Make("Main Camera", -2, 2.5f, 5);
        cam.AddComponent<cammove>();

        // Child order matters: children[0] holds the coin count and children[1] the distance, as
        // the tests read them.
        var hud = Make("Canvas", tag: "canvas");
        Make("Coins", parent: hud).AddComponent<TMP_Text>();
        hud.AddComponent<updateDistance>().distanceText = Make("Distance", parent: hud).AddComponent<TMP_Text>();
        var over = Make("GameOver", tag: "gameovercanvas");
        over.AddComponent<GameOverHandler>();
        var controller = Make("GameController", tag: "GameController");
        Make("GameOverSound", parent: controller).AddComponent<AudioSource>();
        var flow = controller.AddComponent<gameflow>();
        (flow.canvas, flow.GameOverCanvas) = (hud.AddComponent<Canvas>(), over.AddComponent<Canvas>());
        // gameflow places tiles at z = 0, so a tile spans all three lanes.
        flow.tiles.Add(Box(Make("Tile", 0, -0.5f, 5, prefabs), 5, 1, 13));
        // Half a unit high, so a jump clears it.
        flow.objects.Add(Box(Make("Obstacle", 0, 0.25f, 5, prefabs, "obstacle"), 1, 0.5f, 1));
        // Added to the template, so every spawned obstacle carries its own copy.
        flow.objects[0].AddComponent<obstacleHitEvent>();
        var coinObject = Box(Make("Coin", 0, 0.5f, 5, prefabs), 1, 1, 1);
        coinObject.AddComponent<AudioSource>();
        var money = coinObject.AddComponent<coin>();
        // The particles and drugs are children of the coin, so Instantiate copies them with it and
        // points the copied coin's fields at those copies.
        var particles = Enumerable.Range(1, 4).Select(i => Make("Particle" + i, parent: coinObject).AddComponent<ParticleSystem>()).ToList();
        (money.particle1, money.particle2, money.particle3, money.particle4) = (particles[0], particles[1], particles[2], particles[3]);
        money.drugs = Make("drugs", parent: coinObject);
        money.drugs.AddComponent<Rigidbody>();
        flow.coin_obj = coinObject.transform;

        // The ground covers x 0 to 30 and z 3.5 to 6.5, which is all three lanes.
        Box(Make("Ground", 15, -0.5f, 5), 30, 1, 3);
        Box(Make("OptimizeBehind", -10, 0, 5), 1, 2, 3).AddComponent<optimizeBehind>();
        Make("WebSocket").AddComponent<WebSocketHandler>().playerObject = player.transform;
        Make("Windmill", 20, 5, 10).AddComponent<SpinningWindmill>();
        // The train starts 60 units ahead in lane 6 and carries the obstacle tag, like the spawned
        // obstacles.
        var train = Box(Make("Train", 60, 1, 6, tag: "obstacle"), 6, 2, 1);
        train.AddComponent<Rigidbody>();
        train.AddComponent<AudioSource>();
        train.AddComponent<trainmove>().cam = cam;
        train.AddComponent<obstacleHitEvent>();
    }

    /// <summary>A KeyCode name presses that key; any other word clicks the button of that name.</summary>
    public static void Handle(string word)
    {
        // Enum.IsDefined matches names case-sensitively, so "space" is treated as a button name,
        // not as the Space key.
        if (Enum.IsDefined(typeof(KeyCode), word))
        {
            Input.Press(Enum.Parse<KeyCode>(word));
            return;
        }
        // GetMethod(word) finds public methods only. The first active behaviour in creation order
        // that has one gets the call, with no arguments.
        var target = Engine.All<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(word) != null);
        if (target == null) Debug.Log("No button " + word);
        else Engine.Send(target, word);
    }

    static void View()
    {
        // Scenes without a player, such as the menu, print no view.
        var player = GameObject.FindWithTag("Player");
        if (!player) return;
        var (p, skin) = (player.transform.position, player.GetComponentInChildren<Animator>());
        var line = $"{SceneManager.activeScene} | Player {p} {skin?.name} {skin?.state}";
        foreach (var canvas in Engine.All<Canvas>().Where(c => c.enabled))
            line += $" | {canvas.name}: " + string.Join(", ", canvas.transform.children.Select(c => c.GetComponent<TMP_Text>()?.text));
        // Keeps colliders from just past the player up to 15 units ahead; z gives their lane.
        var ahead = Engine.All<Collider>().Select(c => (c.name, dx: c.transform.position.x - p.x, lane: c.transform.position.z)).Where(c => c.dx is > 0 and <= 15);
        Console.WriteLine(line + " | ahead: " + string.Join(", ", ahead.Select(c => $"{c.name} +{c.dx:F1} lane {c.lane}")));
    }

    static void Main()
    {
        Register();
        var typed = new ConcurrentQueue<string>();
        bool ended = false;
        // A background thread, so a ReadLine still waiting for input does not keep the process
        // alive after the loop ends.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) typed.Enqueue(line.Trim());
            ended = true;
        }) { IsBackground = true }.Start();
        SceneManager.LoadScene(0);
        string shown = null;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Runs until a script calls Application.Quit, or until standard input has closed and every
        // typed line has been handled.
        for (int frame = 1; !Application.quitRequested && !(ended && typed.IsEmpty); frame++)
        {
            // Handles at most one word per frame. Input.down is cleared at the end of each Step,
            // so a pressed key counts for exactly that frame.
            if (typed.TryDequeue(out var word) && word != "") Handle(word);
            Engine.Step();
            // Checked after Step, because a requested scene is built at the end of it.
            if (shown != SceneManager.activeScene) Console.WriteLine("Scene: " + (shown = SceneManager.activeScene));
            // Every 30 frames, which is twice a second at 60 frames a second.
            if (frame % 30 == 0) View();
            // Sleeps until the frame's due time, frame × 1000 / 60 ms after the start. At frame 60
            // with 990 ms elapsed it sleeps 10 ms. A late frame sleeps 0, so the loop catches up.
            Thread.Sleep(Math.Max(0, (int)(frame * 1000L / 60 - clock.ElapsedMilliseconds)));
        }
        // Sends OnApplicationQuit to each behaviour, then OnDestroy as every object is removed.
        Engine.Quit();
    }
}
