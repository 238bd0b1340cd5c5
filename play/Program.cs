// The start: runs the game from its title scene on typed commands, one a line, and prints what the screen shows after each.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

Scenes.Register();
SceneManager.LoadScene("TitleScene");
// The first Step only carries out the pending load: the title builder runs and Awake is sent,
// while Start and Update wait for the first command's frame.
SceneManager.Step();
Print();
string line;
while (!Application.hasQuit && (line = Console.ReadLine()) != null)
{
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float x = 0, y = 0;
    // point holds only for exactly three words whose last two parse, as in mouse 540 960; x and y
    // are used only then.
    bool point = w.Length == 3 && float.TryParse(w[1], out x) && float.TryParse(w[2], out y);
    int frames = 1;
    switch (w.FirstOrDefault())
    {
        case "wait" when w.Length == 2 && float.TryParse(w[1], out float seconds):
            // At 1/60 s a frame, wait 0.5 gives 30 frames; wait 0 gives none, so it only prints
            // the screen again.
            frames = (int)Math.Round(seconds / Time.deltaTime);
            break;
        // IsDefined turns away numbers such as key 9, which TryParse would accept as a KeyCode
        // value.
        case "key" when w.Length == 2 && Enum.TryParse(w[1], out KeyCode key) && Enum.IsDefined(key):
            Input.PressKey(key);
            break;
        case "mouse" when point:
            Input.mousePosition = new Vector3(x, y, 0);
            break;
        case "touch" when point || w.Length == 1:
            Input.SetTouch(point ? new Vector2(x, y) : null);
            break;
        case "click" when w.Length == 2 && Button.Find(w[1]) != null:
            Button.Find(w[1]).Click();
            break;
        default:
            Console.WriteLine("cannot do: " + line);
            // A refused command runs no frame and prints no screen.
            continue;
    }
    // Any accepted command runs at least one frame, in which Update sees the pressed key before
    // Step clears it.
    for (int i = 0; i < frames && !Application.hasQuit; i++)
    {
        SceneManager.Step();
    }
    Print();
}

static void Print()
{
    Console.WriteLine($"== {SceneManager.activeScene}" + (Application.hasQuit ? ": the game quit" : ""));
    foreach (TextMeshProUGUI t in Object.FindObjectsOfType<TextMeshProUGUI>())
    {
        Console.WriteLine($"text {t.gameObject.name}: \"{t.text}\"");
    }
    foreach (Image i in Object.FindObjectsOfType<Image>())
    {
        Console.WriteLine($"image: {i.sprite?.name}");
    }
    Console.WriteLine("buttons: " + string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name)));
    Camera cam = Object.FindObjectsOfType<Camera>().FirstOrDefault();
    if (cam != null)
    {
        Color c = cam.backgroundColor;
        // A camera is built only with the game scene, which also holds the Player-tagged object.
        Vector3 p = GameObject.FindGameObjectWithTag("Player").transform.position;
        // Channels scale to 0-255 and truncate, so r 0.5 prints 7F.
        Console.WriteLine($"background: #{(int)(c.r * 255):X2}{(int)(c.g * 255):X2}{(int)(c.b * 255):X2}, player: x {p.x:0.00} y {p.y:0.00}");
        // Only walls within orthographicSize of the camera's y are listed, which is the screen's
        // half-height.
        foreach (EnemyScript e in Object.FindObjectsOfType<EnemyScript>().Where(e => Mathf.Abs(e.transform.position.y - cam.transform.position.y) <= cam.orthographicSize))
        {
            Console.WriteLine($"wall: gap x {e.transform.position.x}, depth {-e.transform.position.y}");
        }
    }
}
