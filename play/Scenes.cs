// The host's part: builds in code what the Unity scenes and prefabs would hold, with blank placeholder art,
// and registers the three scenes under the names that the scripts load.
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// a UI button: its OnClick calls the method of its own name on the target script
public class Button : Component
{
    public MonoBehaviour target;

    /// <summary>
    /// The button's GameObject name must equal a public method of the target that takes no
    /// arguments; otherwise GetMethod gives null and the click throws.
    /// </summary>
    public void Click() => target.GetType().GetMethod(gameObject.name).Invoke(target, null);

    // the button of that name that shows, or null
    public static Button Find(string name) => Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
}

public static class Scenes
{
    /// <summary>
    /// Three sprites, avatar0 to avatar2; a sprite's index is its avatar's index.
    /// </summary>
    static readonly Sprite[] sprites = Enumerable.Range(0, 3).Select(i => new Sprite { name = "avatar" + i }).ToArray();
    /// <summary>
    /// Static initializers run in text order, so sprites exists before avatars reads it.
    /// </summary>
    static readonly GameObject[] avatars = sprites.Select(Avatar).ToArray();
    static readonly ParticleSystem burst = Make("burst").AddComponent<ParticleSystem>();
    static readonly GameObject wall = Wall();

    static Scenes()
    {
        // the prefabs above are made before any scene loads, so they are not live
    }

    public static void Register()
    {
        // Each builder runs on every load of its scene, so Globals is made anew each time while
        // the sprite and avatar arrays are shared across loads.
        SceneManager.AddScene("TitleScene", () => { AddGlobals(); Make("title").AddComponent<TitleSceneScript>(); });
        SceneManager.AddScene("MainMenuScene", MainMenu);
        SceneManager.AddScene("SampleScene", Game);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        g.transform.parent = parent;
        // x is relative to the parent when one is given.
        g.transform.localPosition = new Vector3(x, 0, 0);
        return g;
    }

    static GameObject Avatar(Sprite sprite)
    {
        GameObject a = Make(sprite.name);
        a.AddComponent<SpriteRenderer>().sprite = sprite;
        return a;
    }

    static GameObject Wall()
    {
        GameObject w = Make("wall");
        EnemyScript e = w.AddComponent<EnemyScript>();
        EnemySoundController sound = w.AddComponent<EnemySoundController>();
        Serialize(sound, "source", w.AddComponent<AudioSource>());
        Serialize(sound, "clips", Enumerable.Range(0, 7).Select(i => new AudioClip { name = "enemy" + i }).ToArray());
        // Parts 9 wide centred at ±5.625 end at ±1.125, leaving the 2.25 gap between them.
        e.left = Part("left", w, -5.625f);
        e.right = Part("right", w, 5.625f);
        Box(Make("score", w.transform, 0, "ScoreFied"), 2.25f); // the gap, one lane wide
        return w;
    }

    static GameObject Part(string name, GameObject w, float x)
    {
        GameObject p = Make(name, w.transform, x, "Enemy");
        p.AddComponent<SpriteRenderer>();
        Box(p, 9);
        return p;
    }

    /// <summary>
    /// Every box is 0.5 high; only the width varies.
    /// </summary>
    static void Box(GameObject g, float width) => g.AddComponent<Collider2D>().size = new Vector2(width, 0.5f);

    // a [SerializeField] private field, set as a scene load sets it
    static void Serialize(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    static void AddGlobals()
    {
        Globals g = Make("Globals").AddComponent<Globals>();
        g.avatarSpritesL = sprites;
        g.avatarGameObjectsL = avatars;
    }

    static GameObject AddButton(string handler, MonoBehaviour target, Transform parent = null)
    {
        GameObject b = Make(handler, parent);
        b.AddComponent<Button>().target = target;
        return b;
    }

    static TextMeshProUGUI AddText(string name, string text)
    {
        TextMeshProUGUI t = Make(name).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static void MainMenu()
    {
        AddGlobals();
        MainMenuScript m = Make("menu").AddComponent<MainMenuScript>();
        m.image = Make("image").AddComponent<Image>();
        m.text = AddText("top", "");
        m.leftButton = AddButton("SwipeLeft", m);
        m.rightButton = AddButton("SwipeRight", m);
        AddButton("Play", m);
    }

    static void Game()
    {
        AddGlobals();
        Camera cam = Make("camera").AddComponent<Camera>();
        // The camera's width is 8 × 1080 / 960 = 9 units, so x runs from −4.5 to 4.5.
        cam.orthographicSize = 8; // the four lanes, 9 wide, fill the screen's width
        GameObject player = Make("player", tag: "Player");
        // Default size, 1 by 1.
        player.AddComponent<Collider2D>();
        Falling f = player.AddComponent<Falling>();
        EnemySpawner spawner = Make("spawner").AddComponent<EnemySpawner>();
        spawner.player = player.transform;
        spawner.enemy = wall;
        Make("ads").AddComponent<AdManager>();
        f.cam = cam;
        f.text = AddText("score", "0");
        f.particles = burst;
        f.PauseMenu = Menu("pause", f);
        f.endMenu = Menu("end", f);
        // A child of the end menu, so it shows only while that menu is active.
        f.respawnButton = AddButton("tryRespawn", f, f.endMenu.transform);
    }

    static GameObject Menu(string name, Falling f)
    {
        GameObject m = Make(name);
        // Built inactive, so its buttons are neither found nor shown until the menu is activated.
        m.SetActive(false);
        foreach (string handler in new[] { "RetryGame", "GoToMainMenu", "ExitGame" })
        {
            AddButton(handler, f, m.transform);
        }
        return m;
    }
}
