using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleSceneScript : MonoBehaviour
{
    float waitTime;
    // Start is called before the first frame update
    void Start()
    {
        // Counts on Globals.time, which advances only while a Globals updates with playing true.
        waitTime = Globals.time + 5f;
    }

    // Update is called once per frame
    void Update()
    {
        // Any touch or key skips the wait.
        if(waitTime <= Globals.time || Input.touchCount > 0 || Input.anyKeyDown)
        {
            SceneManager.LoadScene("MainMenuScene");
        }
    }
}
