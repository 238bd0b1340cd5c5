// Stand-in for UnityEngine.SceneManagement and the engine's frame loop: Awake on load, then each frame
// Start, Update, 2D box triggers, destroys, and the scene load asked for. AddScene and Step are the host's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static string next;
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
    internal static bool loading;
    internal static readonly List<GameObject> live = new List<GameObject>();
    internal static readonly List<GameObject> destroyed = new List<GameObject>();

    public static string activeScene { get; private set; }

    // host: the builder makes what the scene holds
    public static void AddScene(string name, Action build) => scenes[name] = build;

    public static void LoadScene(string name) => next = scenes.ContainsKey(name) ? name : throw new ArgumentException("no scene " + name);

    // host: one frame
    public static void Step()
    {
        var scripts = Object.FindObjectsOfType<MonoBehaviour>();
        foreach (MonoBehaviour b in scripts.Where(b => !b.started))
        {
            b.started = true;
            Send(b, "Start");
        }
        foreach (MonoBehaviour b in scripts)
        {
            // An exception from Start or Update stops this whole Step here, where Unity logs it
            // and goes on.
            Send(b, "Update");
        }
        Triggers();
        foreach (GameObject g in destroyed.ToList())
        {
            g.transform.parent = null;
            live.RemoveAll(g.Tree().Contains);
        }
        destroyed.Clear();
        Input.down.Clear();
        if (next != null)
        {
            activeScene = next;
            next = null;
            live.Clear();
            touching.Clear();
            loading = true;
            scenes[activeScene]();
            loading = false;
            Awake(live);
        }
    }

    internal static void Awake(IEnumerable<GameObject> objects)
    {
        foreach (MonoBehaviour b in objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
        {
            Send(b, "Awake");
        }
    }

    // messages are found by name, private ones too
    static void Send(MonoBehaviour b, string message, params object[] args) =>
        b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

    // OnTriggerEnter2D when two boxes begin to overlap
    static void Triggers()
    {
        var colliders = Object.FindObjectsOfType<Collider2D>();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Length; i++)
        {
            for (int j = i + 1; j < colliders.Length; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                Vector3 p = a.transform.position, q = b.transform.position;
                // Boxes here ignore scale and rotation and need no Rigidbody2D, which Unity
                // requires on one of the pair; only entering is reported, never exit or stay.
                if (Mathf.Abs(p.x - q.x) * 2 < a.size.x + b.size.x && Mathf.Abs(p.y - q.y) * 2 < a.size.y + b.size.y
                    && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    Enter(a, b);
                    Enter(b, a);
                }
            }
        }
        touching = now;
    }

    static void Enter(Collider2D c, Collider2D other)
    {
        foreach (MonoBehaviour b in c.gameObject.components.OfType<MonoBehaviour>().ToList())
        {
            Send(b, "OnTriggerEnter2D", other);
        }
    }
}
