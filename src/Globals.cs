using UnityEngine;

public class Globals : MonoBehaviour
{
    public static float deltaTime;
    public static bool playing;
    /// <summary>
    /// Indexed in step with the avatar arrays; SwipeRight reads index + 1, so it needs at least as
    /// many entries as avatarSprites.
    /// </summary>
    public static int[] requiredScoreToGet = new int[] { 0, 10, 25, 50, 100, 250, 500 }; //when creating new avatars create and add to array to check when do you wanna get this avatar
    public static float time = 0;
    public static Sprite[] avatarSprites = null;
    public static GameObject[] avatarGameObjects = null;
    public static string highScoreKey = "HighScore";
    public static string selectedAvatarKey = "SelectedIndex";
    public static int selectedIndex;

    public Sprite[] avatarSpritesL;
    public GameObject[] avatarGameObjectsL;



    // Start is called before the first frame update
    void Start()
    {
        // The statics are filled only once, so the first Globals to start supplies the avatars for
        // every later scene.
        if (avatarGameObjects == null)
        {
            avatarGameObjects = avatarGameObjectsL;//check if avatars are picked
        }
        if (avatarSprites == null)
        {
            avatarSprites = avatarSpritesL;//check if avatars are picked
        }
        playing = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (playing)//if game is not paused
        {
            deltaTime = Time.deltaTime;
        }
        else
        {
            // While paused, the shared clock stops and all movement driven by deltaTime freezes.
            deltaTime = 0;
        }
        // Accumulates across scene loads and is never reset.
        time += deltaTime;
    }

    public static void updateIndex() //reload selected avatar index from saved prefs
    {
        selectedIndex = PlayerPrefs.GetInt(selectedAvatarKey, 0);
    }
}
