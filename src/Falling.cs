/*
 * Runs one round of the endless fall. Each frame the runner and camera move down at a speed that
 * grows with score, while pointer or touch input eases the runner toward one of four lanes.
 * Triggers either end the run on an enemy or add a point on a score field, and each point shifts
 * the hue, recolors every sprite and drives particle bursts and scale animations. Globals.time and
 * Globals.deltaTime, which stop while paused, time every animation and delay. Menu buttons and the
 * rewarded-ad callback only set status, and Update acts on it in the next frame through
 * onStatusChange, which loads a scene or respawns the runner at most once per run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Monetization;

public class Falling : MonoBehaviour
{
    /// <summary>
    /// A request waiting for the next Update; play means nothing is pending.
    /// </summary>
    private enum nextGameState { doRespawn, goToMenu, retry, play};

    public float speed;
    public Camera cam;
    public TextMeshProUGUI text;
    public Transform avatar;
    public GameObject avatarGO;
    public ParticleSystem particles;

    private int record;
    private int score;
    private float hue;
    private float rotation;

    public GameObject PauseMenu;
    public GameObject endMenu;

    public GameObject respawnButton;

    private nextGameState status = nextGameState.play;

    /// <summary>
    /// Set only when a rewarded ad finishes; onStatusChange respawns only while it is set, and
    /// respawnPlayer clears it.
    /// </summary>
    public static bool canRespawn;

    /// <summary>
    /// Height two units below the runner at its latest score; the starting 5000 keeps
    /// animateOnScore at normal scale until the first score, as long as the runner is below that
    /// height.
    /// </summary>
    private Vector3 endAnimation = new Vector3(0, 5000, 0);
    private bool rightAfterRespawn;
    private float timeToPass;
    private bool firstFrame = true;
    /// <summary>
    /// Allows one ad-based respawn per run: Start sets it and respawnPlayer clears it.
    /// </summary>
    private bool hasAnotherChance;

    // Start is called before the first frame update
    float justStartedCounter;
    /// <summary>
    /// Creates the selected avatar under this object and adds its sprite to the particle sheet so
    /// bursts show it; the run itself waits until 3 units of Globals.time have passed.
    /// </summary>
    void Start()
    {
        justStartedCounter = Globals.time + 3f;

        avatarGO = Instantiate(Globals.avatarGameObjects[Globals.selectedIndex], transform);
        avatar = avatarGO.GetComponent<Transform>();
        particles.textureSheetAnimation.AddSprite(Globals.avatarSprites[Globals.selectedIndex]);
       
        record = PlayerPrefs.GetInt(Globals.highScoreKey, 0);
        speed = 10;
        setRotation();
        hasAnotherChance = true;
    }

    void Update()
    {
        // Escape and pending requests are handled before any early return, so they still work
        // while paused, frozen or waiting.
        checkForEscape();
        onStatusChange();

        // After a respawn the runner holds still for 0.5 of Globals.time before it moves again.
        if (rightAfterRespawn)
        {
            if(Globals.time > timeToPass)
            {
                rightAfterRespawn = false;
            }
            return;
        }

        // Recoloring waits for the first Update so that Start has already created the avatar whose
        // sprites it colors.
        if (firstFrame)
        {
            firstFrame = false;
            recolorAll();
        }

        if (!Globals.playing)
            return;

        if (waitAtStart())
            return;

        // Scaled by Globals.deltaTime, which is zero while paused, so the fall stops then.
        Vector3 offset = new Vector3(0, -speed, 0) * Globals.deltaTime;

        //the players runs down and the camera follows him
        transform.position += offset;
        cam.GetComponent<Transform>().position += offset;

        //sideways movement by controlling player + animations
        mouseControls();
        // Mouse input is applied first, and then a touch, if any, adds a second step toward its
        // own lane in the same frame.
        touchControls();
        animateOnScore();
        animateRotation();
        animateOnRecord();

        // Runs after movement, so a new speed takes effect from the next frame.
        speedUpdate();
    }

    private bool waitAtStart()
    {
        if(justStartedCounter >= Globals.time)
        {
            return true;
        }
        return false;
    }

    private void onStatusChange()
    {
        // Each request is handled once because status returns to play every frame; a doRespawn
        // without a finished ad is dropped.
        switch (status)
        {
            case nextGameState.doRespawn:
                if (canRespawn)
                {
                    respawnPlayer();
                    rightAfterRespawn = true;
                    timeToPass = Globals.time + 0.5f;
                }
                break;
            case nextGameState.goToMenu:
                SceneManager.LoadScene("MainMenuScene");
                break;
            case nextGameState.retry:
                SceneManager.LoadScene("SampleScene");
                break;
                
        }
        status = nextGameState.play;
    }

    #region Controls

    private void touchControls()
    {
        if(Input.touchCount < 1)
        {
            return;
        }
        Vector2 pos = Input.GetTouch(0).position;
        moveSideways(pos);
    }

    private void mouseControls()
    {
        Vector2 mousePos = new Vector2();
        mousePos.x = Input.mousePosition.x;
        mousePos.y = Input.mousePosition.y;

        moveSideways(mousePos);
    }

    /// <summary>
    /// Converts the screen point to world space, snaps its x to a lane, then moves a fraction of
    /// the remaining gap each frame: at speed 10 and deltaTime 0.02 it closes 20 percent, so the
    /// motion eases in and stops within 0.1 of the lane.
    /// </summary>
    private void moveSideways(Vector2 mousePos)
    {
        Vector3 worldPoint = cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, cam.nearClipPlane));

        Vector3 goal = new Vector3(closePosition(worldPoint.x), transform.position.y, 0);

        if (Vector3.Distance(transform.position, goal) > 0.1f)
        {
            float step = (goal.x - transform.position.x) * Globals.deltaTime * speed;
            transform.position += new Vector3(step, 0, 0);
        }
    }

    /// <summary>
    /// Splits world x into four bands at -2.25, 0 and 2.25; for example, an x of -1 maps to the
    /// lane at -1.125.
    /// </summary>
    private float closePosition(float input)
    {
        if (input < -2.25)
        {
            return -3.75f;
        }
        if (input < 0)
        {
            return -1.125f;
        }
        if (input < 2.25)
        {
            return 1.125f;
        }
        return 3.75f;
    }

    #endregion

    //when player dies it shows menu and saves the score
    //when player passes ScoreField, it plays animations, recolors and spawns new particles
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // An enemy hit sets off three bursts in the current hue, removes the avatar, stores a
        // higher score and freezes play under the end menu.
        if (collision.CompareTag("Enemy"))
        {
            particles.startColor = hsl(hue, 0.8f, 0.5f);
            Instantiate(particles, transform.position, Quaternion.identity);
            Instantiate(particles, transform.position, Quaternion.identity);
            Instantiate(particles, transform.position, Quaternion.identity);

            Destroy(avatarGO);
            // Only the stored value rises; the record field keeps its Start value, so
            // animateOnRecord keeps comparing against the previous best.
            if(score > record)
            {
                PlayerPrefs.SetInt(Globals.highScoreKey, score);
            }
            endMenu.SetActive(true);
            Globals.playing = false;
        }
        else if(collision.CompareTag("ScoreFied"))
        {
            // A score field adds a point, starts the scale pop two units below, moves the hue 7
            // degrees and recolors.
            score++;
            text.text = score.ToString();
            endAnimation = transform.position - new Vector3(0, 2, 0);
            hue += 7;
            recolorAll();
            spawnOnScores();
        }
    }

    private void speedUpdate()
    {
        // Integer division raises speed every 4 points: a score of 9 gives 9/4 = 2, so the speed
        // is 10.2.
        speed = 10 + (score / 4) * 0.1f;
    }

    #region animations

    //plays visual animation of score acceptance bu jumping player
    private void animateOnScore()
    {
        if (transform.position.y > endAnimation.y)
        {
            // At the moment of scoring the gap is 2, which gives t = 1 and scale 2; the scale
            // falls back to 1 as the runner drops those 2 units.
            transform.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(2, 2, 1),(transform.position.y-endAnimation.y)/2);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
    }

    //pulses the score text while the record is beaten
    private void animateOnRecord()
    {
        if (score > record)
        {
            // The pulse follows height rather than time, so it freezes while paused; at |sin| = 1
            // the text reaches 1.5 times its size.
            text.transform.localScale = Vector3.Lerp(new Vector3(1, 1, 1), new Vector3(1.5f, 1.5f, 2), Mathf.Abs(Mathf.Sin(transform.position.y/1.5f)));
        }
    }

    private void animateRotation()
    {
        // The angle comes from the total game time rather than being summed, so a new rate from
        // setRotation changes the angle at once.
        avatar.eulerAngles = new Vector3(0, 0, rotation * Globals.time) ;       
    }

    private void setRotation()
    {
        rotation = UnityEngine.Random.Range(-180f, 180f);
        // Moves the rate away from zero by 100, giving a magnitude of 100 to 280 degrees per time
        // unit: 30 becomes 130 and -50 becomes -150.
        rotation += Mathf.Sign(rotation) * 100;
    }

    #endregion

    //spawns new particle in acceptable position
    private void spawnOnScores()
    {
        // The thresholds add up: at 350 there is one depth-3 burst and two depth-4 bursts, and
        // above 500 there are six.
        if(score > 200)
        {
            quickSpawn(3);
        }
        if(score > 300)
        {
            quickSpawn(4);
            quickSpawn(4);
        }
        if(score > 500)
        {
            quickSpawn(5);
            quickSpawn(5);
            quickSpawn(5);
        }
    }

    private void quickSpawn(float depth)
    {
        // Places the burst at a random screen edge, between depth and depth plus 2 below the
        // runner.
        Vector3 pos = new Vector3((UnityEngine.Random.value > 0.5f ? -4.5f : 4.5f), transform.position.y - UnityEngine.Random.value*2 - depth, 0);
        Color newColor = hsl(hue, 0.8f, 0.5f);
        newColor.a = 0.5f;
        // This writes the shared particles template, so the half-transparent color stays on it
        // until the next assignment.
        particles.startColor = newColor;
        Instantiate(particles, pos, Quaternion.identity);
    }

    //recolors all sprites that are visible at the moment
    private void recolorAll()
    {
        // A single subtraction is enough because hue grows by only 7 at a time.
        if (hue > 360)
        {
            hue -= 360;
        }
        cam.backgroundColor = hsl(hue, 0.9f, 0.3f);
        Color obstacleColor = hsl(hue, 0.5f, 0.6f);
        // Every tenth point also picks a new spin rate and adds a burst at the runner.
        if (score%10 == 0 && score > 0)
        {
            setRotation();
            particles.startColor = hsl(hue, 0.8f, 0.5f);
            Instantiate(particles, transform.position, Quaternion.identity);
        }
        foreach (var item in FindObjectsOfType<SpriteRenderer>())
        {
            item.color = obstacleColor;
        }
        // This runs after the loop over all sprites, so the avatar ends up with the lighter color
        // instead of the obstacle color.
        foreach (var item in avatar.GetComponentsInChildren<SpriteRenderer>())
        {
            item.color = hsl(hue, 0.8f, 0.8f);
        }
    }

    #region colors
    //hsl to rgb
    private Color hsl(float hue, float saturation, float lum)
    {
        Color col = new Color();
        hue /= 360;
        // Standard HSL to RGB conversion: for hue 0, saturation 0.8 and lum 0.5 the bounds are 0.9
        // and 0.1, and the channels at 0.333, 0 and 0.667 give red 0.9, green 0.1 and blue 0.1.
        float upperBound = lum < 0.5 ? (lum * (1 + saturation)) : (lum + saturation - lum * saturation);
        float lowerBound = 2 * lum - upperBound;
        float[] rgb = new float[3] { hue + 0.333f, hue, hue - 0.333f};

        col.r = hueToRgb(ref rgb[0], upperBound, lowerBound);
        col.g = hueToRgb(ref rgb[1], upperBound, lowerBound);
        col.b = hueToRgb(ref rgb[2], upperBound, lowerBound);
        col.a = 1;

        return col;
    }

    private float hueToRgb(ref float channel, float upperBound, float lowerBound)
    {
        // Wraps a channel that is shifted by a third back into 0 to 1; a single step is enough for
        // those shifts.
        if (channel > 1)
        {
            channel -= 1;
        }
        else if (channel < 0)
        {
            channel += 1;
        }
        // The pieces cover the rising ramp below 1/6, the plateau below 1/2, the falling ramp
        // below 2/3 and the floor above that.
        if (6 * channel < 1)
        {
            return lowerBound + (upperBound - lowerBound) * 6 * channel;
        }
        if (2 * channel < 1)
        {
            return upperBound;
        }
        if (3 * channel < 2)
        {
            return lowerBound + (upperBound - lowerBound) * (0.666f - channel) * 6;
        }
        return lowerBound;
    }
    #endregion

    #region helper functions
    /// <summary>
    /// Clamps a into the range from -b to b; for example, bound(5, 3) gives 3 and bound(-5, 3)
    /// gives -3.
    /// </summary>
    private float bound(float a, float b)
    {
        if (a < -b)
        {
            return -b;
        }
        if (a > b)
        {
            return b;
        }
        return a;
    }
    #endregion

    /// <summary>
    /// Only the first loss in a run can request a rewarded ad; the callback runs when the ad ends.
    /// </summary>
    public void tryRespawn()
    {
        if (hasAnotherChance)
        {
            AdManager.instance.PlayRewardedAd(new ShowAdFinishCallback(anotherChance));
        }
    }

    public void anotherChance(ShowResult result)
    {
        // The respawn request is always queued, but onStatusChange acts on it only if the ad
        // finished.
        status = nextGameState.doRespawn;
        switch (result)
        {
            case ShowResult.Finished:
                canRespawn = true;
                break;
        }
    }

    public void respawnPlayer()
    {
        avatarGO = Instantiate(Globals.avatarGameObjects[Globals.selectedIndex], transform);
        avatar = avatarGO.GetComponent<Transform>();
        hasAnotherChance = false;
        // Subtracting a downward vector moves the runner 5 units up, and the camera below gets the
        // same shift so their distance stays the same.
        transform.position -= new Vector3(0, -5, 0);
        respawnButton.SetActive(false);
        endMenu.SetActive(false);
        cam.GetComponent<Transform>().position -= new Vector3(0, -5, 0);
        Globals.playing = true;
        canRespawn = false;
    }

    private void checkForEscape()
    {
        // Once the end menu is showing, pausing is turned off so that play cannot resume without a
        // respawn.
        if (endMenu.active)//disable escape if lost
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The pause menu and Globals.playing flip together, so the second press undoes the
            // first.
            PauseMenu.SetActive(!PauseMenu.activeSelf);
            Globals.playing = !Globals.playing;
        }
    }

    public void GoToMainMenu()
    {
        // The scene loads in the next Update through onStatusChange, whether or not an ad is
        // shown.
        status = nextGameState.goToMenu;
        // Ad chances by score: at 300 or more every time, from 175 to 299 about 70 percent, from
        // 50 to 174 about 34 percent, and below 50 never.
        if(score >= 300)
        {
            AdManager.instance.PlaySimpleAd(new ShowAdFinishCallback(callbackLoadMenu));
        }
        else if(score >= 175)
        {
            if (UnityEngine.Random.value > 0.3f)
            {
                AdManager.instance.PlaySimpleAd(new ShowAdFinishCallback(callbackLoadMenu));
            }
        }
        else if(score >= 50)
        {
            if (UnityEngine.Random.value > 0.66f)
            {
                AdManager.instance.PlaySimpleAd(new ShowAdFinishCallback(callbackLoadMenu));
            }
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void RetryGame()
    {
        status = nextGameState.retry;
        
        if (score >= 300)
        {
            AdManager.instance.PlaySimpleAd(new ShowAdFinishCallback(callbackLoadGame));
        }
        else if (score >= 175)
        {
            if (UnityEngine.Random.value > 0.3f)
            {
                AdManager.instance.PlaySimpleAd(new ShowAdFinishCallback(callbackLoadGame));
            }
        }
        else if (score >= 50)
        {
            if (UnityEngine.Random.value > 0.66f)
            {
                AdManager.instance.PlaySimpleAd(new ShowAdFinishCallback(callbackLoadGame));
            }
        }
    }
    /// <summary>
    /// The ad callbacks do nothing; the scene change comes only from status.
    /// </summary>
    public void callbackLoadGame(ShowResult result)
    {
    }
    public void callbackLoadMenu(ShowResult result)
    {
    }

    public int getScore()
    {
        return score;
    }
}
