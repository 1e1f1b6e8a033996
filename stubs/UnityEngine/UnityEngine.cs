// Stand-in for the Unity engine: only the members the game's scripts call, plus the host's side (Engine.Step,
// Engine.Quit, Input.Press, PlayerPrefs.path). It is not Unity: nothing is drawn, and physics moves boxes by velocity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static float Distance(Vector3 a, Vector3 b) { var d = a - b; return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion { public Vector3 eulerAngles; }

public class SerializeField : Attribute { }

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }
    public static implicit operator bool(Object o) => o != null && !o.destroyed;
    /// <summary>
    /// Only GameObjects can be destroyed in this stub: a component makes the cast throw, while
    /// Unity's Destroy also removes a single component.
    /// </summary>
    public static void Destroy(Object o) => Engine.doomed.Add((GameObject)o);

    public static Transform Instantiate(Transform original, Vector3 position, Quaternion rotation) =>
        Instantiate(original.gameObject, position, rotation).transform;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = Instantiate(original, (Transform)null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    /// <summary>Copies the hierarchy, then points each field that referred into the original at its copy.</summary>
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var map = new Dictionary<object, object>();
        var copy = Copy(original, parent, map);
        copy.name += "(Clone)";
        foreach (var c in map.Values.OfType<Component>())
            for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var inside)) f.SetValue(c, inside);
        return copy;
    }

    static GameObject Copy(GameObject g, Transform parent, Dictionary<object, object> map)
    {
        var c = new GameObject(g.name) { tag = g.tag, active = g.active };
        c.transform.parent = parent;
        c.transform.localPosition = g.transform.localPosition;
        c.transform.rotation = g.transform.rotation;
        map[g] = c;
        map[g.transform] = c.transform;
        foreach (var k in g.components.Skip(1)) c.components.Add((Component)(map[k] = k.Clone()));
        foreach (var child in g.transform.children) Copy(child.gameObject, c.transform, map);
        return c;
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    internal bool active = true;
    public string tag = "Untagged";
    public Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => active = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : Component => !active ? null
        : GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    /// <summary>
    /// An undefined tag gives an empty result here, where Unity throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
    internal Component Clone() => (Component)MemberwiseClone();
}

public class Transform : Component
{
    Transform parentTransform;
    public readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion rotation;

    public Transform parent
    {
        get => parentTransform;
        set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
    }

    public Vector3 position
    {
        // The world position is the parent's position plus localPosition, ignoring the parent's
        // rotation and scale, which Unity's Transform applies.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void Rotate(float x, float y, float z) => rotation.eulerAngles += new Vector3(x, y, z);
}

public class Behaviour : Component { public bool enabled = true; }
public class Canvas : Behaviour { }
/// <summary>
/// No gravity acts on bodies in this stub, unlike Unity, where a Rigidbody falls under gravity by
/// default.
/// </summary>
public class Rigidbody : Component { public Vector3 velocity, angularVelocity; }

public class Collider : Component
{
    public Vector3 size = new Vector3(1, 1, 1);

    internal bool Overlaps(Collider o)
    {
        Vector3 a = transform.position, b = o.transform.position;
        return Math.Abs(a.x - b.x) * 2 < size.x + o.size.x && Math.Abs(a.y - b.y) * 2 < size.y + o.size.y
            && Math.Abs(a.z - b.z) * 2 < size.z + o.size.z;
    }
}

public class Animator : Behaviour
{
    public string state;
    public void Play(string stateName) => state = stateName;
}

public class AudioSource : Behaviour
{
    public float volume = 1;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// Play only sets a flag, which stays true until Stop; Unity's isPlaying turns false when the
    /// clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class ParticleSystem : Component
{
    double playedAt = double.NegativeInfinity;
    public void Play() => playedAt = Time.now;
    /// <summary>
    /// Alive for exactly one second of scaled time after Play, whatever the particles do; Unity's
    /// IsAlive depends on living particles.
    /// </summary>
    public bool IsAlive() => Time.now - playedAt < 1;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

    IEnumerator Repeat(string methodName, float time, float repeatRate)
    {
        yield return new WaitForSeconds(time);
        while (true)
        {
            Engine.Send(this, methodName);
            yield return new WaitForSeconds(repeatRate);
        }
    }
}

public class WaitForSeconds
{
    public readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Time
{
    internal static double now;
    public static float deltaTime, timeScale = 1;
    public static float time => (float)now;
}

public enum KeyCode { A, D, LeftArrow, RightArrow, Space, UpArrow }

public static class Input
{
    internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
    /// <summary>The host presses a key: GetKeyDown gives true for it during the next frame.</summary>
    public static void Press(KeyCode key) => down.Add(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
public static class Mathf { public static int RoundToInt(float f) => (int)Math.Round(f); }

public static class Random
{
    static readonly System.Random random = new System.Random();
    /// <summary>[min, max) when min &lt; max, (max, min] when min &gt; max.</summary>
    public static int Range(int min, int max) => min < max ? random.Next(min, max) : min > max ? max + 1 + random.Next(min - max) : min;
}

public static class Application
{
    public static bool quitRequested;
    public static void Quit() => quitRequested = true;
}

public static class PlayerPrefs
{
    static Dictionary<string, string> prefs;
    static string file;
    static PlayerPrefs() => path = Path.Combine(Path.GetTempPath(), "LaneRunner.prefs");

    /// <summary>The file the prefs live in; setting it loads them from there.</summary>
    public static string path
    {
        get => file;
        set => prefs = File.Exists(file = value) ? File.ReadLines(value).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new();
    }

    public static void SetString(string key, string value) => prefs[key] = value;
    public static string GetString(string key) => prefs.GetValueOrDefault(key, "");
    /// <summary>
    /// Prefs reach the file only through Save here; Unity also writes them when the application
    /// quits.
    /// </summary>
    public static void Save() => File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
}

/// <summary>The host's side: the frame loop.</summary>
public static class Engine
{
    class Routine { public MonoBehaviour owner; public IEnumerator steps; public int frame; public double until; }

    static readonly List<Routine> routines = new List<Routine>();
    static HashSet<(Collider, Collider)> touching = new();
    internal static readonly List<GameObject> doomed = new List<GameObject>();
    static int frame;

    public static List<T> All<T>() where T : Component => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

    /// <summary>Calls a message by name, private ones too; a script's exception is printed.</summary>
    public static void Send(MonoBehaviour b, string message, params object[] args)
    {
        try { b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args); }
        catch (TargetInvocationException e) { Report(e.InnerException); }
    }

    static void Report(Exception e) => Debug.Log(e.GetType().Name + ": " + e.Message);

    internal static void Run(MonoBehaviour owner, IEnumerator steps)
    {
        routines.Add(new Routine { owner = owner, steps = steps });
        Advance(routines[^1]);
    }

    static void Advance(Routine r)
    {
        try
        {
            if (!r.steps.MoveNext()) { routines.Remove(r); return; }
            r.frame = frame;
            r.until = Time.now + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
        }
        catch (Exception e) { routines.Remove(r); Report(e); }
    }

    static List<MonoBehaviour> Behaviours(bool started) => All<MonoBehaviour>().Where(b => b.enabled && b.started == started).ToList();

    /// <summary>One frame: Start, physics, Update, coroutines, LateUpdate, destroys (OnDestroy), scene load.</summary>
    public static void Step(float seconds = 1f / 60)
    {
        frame++;
        Time.deltaTime = seconds * Time.timeScale;
        Time.now += Time.deltaTime;
        for (var fresh = Behaviours(false); fresh.Count > 0; fresh = Behaviours(false))
            foreach (var b in fresh) { b.started = true; Send(b, "Start"); }
        Physics();
        Behaviours(true).ForEach(b => Send(b, "Update"));
        // Coroutines here stop only when their owner is destroyed; Unity also stops them when the
        // owner's GameObject is deactivated.
        foreach (var r in routines.ToList())
            if (!r.owner) routines.Remove(r);
            else if (frame > r.frame && Time.now >= r.until) Advance(r);
        Behaviours(true).ForEach(b => Send(b, "LateUpdate"));
        doomed.Where(g => !g.destroyed).ToList().ForEach(g => { g.transform.parent = null; Remove(g); });
        doomed.Clear();
        Input.down.Clear();
        if (SceneManagement.SceneManager.next is not int next) return;
        RemoveAll();
        routines.Clear();
        touching.Clear();
        SceneManagement.SceneManager.next = null;
        (SceneManagement.SceneManager.activeScene, var build) = SceneManagement.SceneManager.scenes[next];
        build();
    }

    /// <summary>The end of the program: OnApplicationQuit to every behaviour, then every object goes.</summary>
    public static void Quit()
    {
        All<MonoBehaviour>().ForEach(b => Send(b, "OnApplicationQuit"));
        RemoveAll();
    }

    /// <summary>Removes each root object, and with it its children, so each is removed once.</summary>
    static void RemoveAll() => GameObject.all.Where(g => g.transform.parent == null).ToList().ForEach(Remove);

    static void Remove(GameObject g)
    {
        g.components.OfType<MonoBehaviour>().Where(b => b.started).ToList().ForEach(b => Send(b, "OnDestroy"));
        g.destroyed = true;
        g.components.ForEach(c => c.destroyed = true);
        GameObject.all.Remove(g);
        g.transform.children.ForEach(c => Remove(c.gameObject));
    }

    /// <summary>Moves by velocity, turns by angularVelocity, and sends OnTriggerEnter to both sides of each new overlap.</summary>
    static void Physics()
    {
        foreach (var rb in All<Rigidbody>())
        {
            rb.transform.position += rb.velocity * Time.deltaTime;
            rb.transform.rotation.eulerAngles += rb.angularVelocity * (Time.deltaTime * 180 / MathF.PI);
        }
        var colliders = All<Collider>();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
            foreach (var other in colliders.Skip(i + 1))
                if (colliders[i].Overlaps(other) && now.Add((colliders[i], other)) && !touching.Contains((colliders[i], other)))
                {
                    Trigger(colliders[i], other);
                    Trigger(other, colliders[i]);
                }
        touching = now;
    }

    /// <summary>
    /// Any two overlapping colliders trigger here; Unity needs one of them to be a trigger and one
    /// to have a Rigidbody.
    /// </summary>
    static void Trigger(Collider self, Collider other) =>
        self.gameObject.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList().ForEach(b => Send(b, "OnTriggerEnter", other));
}
