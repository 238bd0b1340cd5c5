/*
 * Runs the main menu: it shows the stored high score and lets the player page through avatars,
 * stepping right only onto avatars whose required score in Globals.requiredScoreToGet the high
 * score reaches. Each change is saved to PlayerPrefs and reloaded into Globals.selectedIndex,
 * which the game scene reads to choose its avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class MainMenuScript : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI text;
    private int index;
    private int hs;

    public GameObject rightButton;
    public GameObject leftButton;

    void Awake()
    {
        index = PlayerPrefs.GetInt(Globals.selectedAvatarKey, 0);//get selected avatar index
        hs = PlayerPrefs.GetInt(Globals.highScoreKey, 0);//check highscore
        if (hs > 0)
        {
            text.text = "Top: " + hs.ToString();
        }
        showButtons();
    }

    private bool firstFrame = true;
    // Update is called once per frame
    void Update()
    {
        // Showing the avatar waits for the first Update, after every Start in the scene has run.
        if (firstFrame)//show the selected avatar on the first frame
        {
            ShowImage();
            firstFrame = false;
        }
        checkForEscape();
    }

    private void checkForEscape()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void SwipeRight()
    {
        if (index < Globals.avatarSprites.Length - 1)
        {
            // With a high score of 30, the right step stops at index 2, whose requirement is 25.
            if (Globals.requiredScoreToGet[index + 1] <= hs)// if requirements are met
            {
                index++;
                ShowImage();
                showButtons();
            }
        }
    }

    public void SwipeLeft()
    {
        if (index > 0)
        {
            index--;
            ShowImage();
            showButtons();
        }
    }

    private void ShowImage()
    {
        image.sprite = Globals.avatarSprites[index];
        PlayerPrefs.SetInt(Globals.selectedAvatarKey, index);//save current avatar index
        Globals.updateIndex();
    }

    private void showButtons()
    {
        // Both buttons are shown first, then hidden at either end of the list or in front of a
        // locked avatar.
        leftButton.SetActive(true);
        rightButton.SetActive(true);

        if(index == Globals.avatarSprites.Length - 1)
        {
            rightButton.SetActive(false);
        }
        else if(hs < Globals.requiredScoreToGet[index+1])//hide right button when next avatar is locked
        {
            rightButton.SetActive(false);
        }

        if (index == 0)
        {
            leftButton.SetActive(false);
        }
    }

    public void Play()
    {
        SceneManager.LoadScene("SampleScene");
    }

    private void exitGame()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }


}
