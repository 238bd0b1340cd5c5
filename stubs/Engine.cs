// Stand-in for the Unity engine's core (UnityEngine): objects, components and transforms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// rotation is ignored in this stub, while Unity gives the copy that rotation.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Copy(original, null, position);

    public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, null);

    // copies the whole tree into the live scene; references inside it point at the copies, as Unity does
    static T Copy<T>(T original, Transform parent, Vector3? position) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = CopyTree(original as GameObject ?? (original as Component).gameObject, parent, map);
        copy.transform.position = position ?? copy.transform.position;
        foreach (Component c in map.Values.OfType<Component>())
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object to))
                    {
                        f.SetValue(c, to);
                    }
                }
            }
        }
        SceneManager.live.AddRange(copy.Tree());
        SceneManager.Awake(copy.Tree());
        return (T)map[original];
    }

    static GameObject CopyTree(GameObject o, Transform parent, Dictionary<Object, Object> map)
    {
        var c = new GameObject(o.name) { tag = o.tag };
        c.SetActive(o.activeSelf);
        map[o] = c;
        map[o.transform] = c.transform;
        c.transform.parent = parent;
        c.transform.localPosition = o.transform.localPosition;
        c.transform.localScale = o.transform.localScale;
        c.transform.eulerAngles = o.transform.eulerAngles;
        foreach (Component k in o.components.Where(k => k is not Transform))
        {
            // MemberwiseClone leaves lists and arrays shared between original and copy in this
            // stub, where Unity gives the copy its own.
            Component n = k.Clone();
            n.gameObject = c;
            c.components.Add(n);
            map[k] = n;
        }
        foreach (Transform child in o.transform.children)
        {
            CopyTree(child.gameObject, c.transform, map);
        }
        return c;
    }

    // at the end of the frame
    public static void Destroy(GameObject obj) => SceneManager.destroyed.Add(obj);

    public static T[] FindObjectsOfType<T>() where T : Component =>
        SceneManager.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();

    // live when made by a scene's builder
    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        if (SceneManager.loading)
        {
            SceneManager.live.Add(this);
        }
    }

    public bool activeSelf { get; private set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public bool active => activeInHierarchy;
    public void SetActive(bool value) => activeSelf = value;

    /// <summary>
    /// No Awake is sent here, unlike Unity, which sends Awake at once when a script is added to an
    /// active object.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject FindGameObjectWithTag(string tag) => SceneManager.live.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

    internal List<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this).ToList();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    public bool CompareTag(string tag) => gameObject.tag == tag;
    internal Component Clone() => (Component)MemberwiseClone();
}

public class MonoBehaviour : Component
{
    internal bool started;
}

public class Transform : Component
{
    Transform parentTransform;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition, localScale = new Vector3(1, 1, 1), eulerAngles;

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position
    {
        // Only offsets add up in this stub, and parent scale and rotation are ignored, while Unity
        // applies them.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }
}
