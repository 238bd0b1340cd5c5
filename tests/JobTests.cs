/*
 * Plays the game end to end through the stubs, driving it only with frames, keys, touches, mouse
 * positions and button clicks, then reading scene objects, PlayerPrefs and the captured console.
 * Engine state is static, so the constructor resets it before each test and the assembly runs
 * tests one at a time. The action helpers end in at least one SceneManager.Step, because scripts
 * see input, and loads take effect, only inside a frame. The steering helpers turn a wall's world
 * x into a screen x through the camera stub's mapping.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh run at the title scene that play/ builds, and plays it as a player would.
public class JobTests
{
    readonly StringWriter screen = new StringWriter();

    /// <summary>
    /// The stubs' statics outlive each test, so stored scores, a held touch, the mouse, a set ad
    /// result and the quit flag are reset before the title loads.
    /// </summary>
    public JobTests()
    {
        Scenes.Register();
        PlayerPrefs.DeleteAll();
        Input.mousePosition = new Vector3();
        Input.SetTouch(null);
        Monetization.result = ShowResult.Finished;
        Application.hasQuit = false;
        // Captured so that tests can look for the ad stub's ad played lines.
        System.Console.SetOut(screen);
        Load("TitleScene");
    }

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // The first Step builds the scene and sends Awake; the second runs Start and a first
        // Update.
        SceneManager.Step();
        SceneManager.Step();
    }

    static void Wait(float seconds)
    {
        // Steps seconds × 60 frames, and a fraction rounds up to one more frame.
        for (int i = 0; i < seconds * 60; i++)
        {
            SceneManager.Step();
        }
    }

    static void Press(KeyCode key)
    {
        // The key is down for this one Step only, since Step clears Input at its end.
        Input.PressKey(key);
        SceneManager.Step();
    }

    static void Click(string button)
    {
        // The handler runs outside a frame; the Step that follows carries out any load or destroy
        // it asked for.
        Button.Find(button).Click();
        SceneManager.Step();
    }

    static T Find<T>() where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault();

    static Transform Player => GameObject.FindGameObjectWithTag("Player").transform;

    static int Bursts => Object.FindObjectsOfType<ParticleSystem>().Length;

    static bool Showing(string button) => Button.Find(button) != null;

    static Falling Game()
    {
        // Space leaves the title, Play asks for the game scene, and two more frames give the
        // game's scripts Start and a first Update.
        Press(KeyCode.Space);
        Click("Play");
        SceneManager.Step();
        SceneManager.Step();
        return Find<Falling>();
    }

    // the nearest wall that the player has not cleared
    static Vector3 Next() => Object.FindObjectsOfType<EnemyScript>().Select(e => e.transform.position).Where(p => p.y < Player.position.y + 1).OrderBy(p => -p.y).First();

    /// <summary>
    /// The wall first built at y -16; GetComponentsInChildren skips inactive parts, so [0] is
    /// whichever side part is shown.
    /// </summary>
    static Color WallColour() => Object.FindObjectsOfType<EnemyScript>().First(e => e.transform.position.y == -16).GetComponentsInChildren<SpriteRenderer>()[0].color;

    /// <summary>
    /// y 960 is the middle of the stub's 1920-pixel-high screen.
    /// </summary>
    static void Mouse(float x) => Input.mousePosition = new Vector3(x, 960, 0);

    static void SteerTo(Falling f, int score)
    {
        // Allows a second of frames per point plus five more seconds, and stops as soon as the
        // score is reached.
        for (int i = 0; i < 60 * score + 300 && f.getScore() < score; i++)
        {
            // For a camera at x 0 with size 8, the stub maps screen x p to (p / 1080 − 0.5) × 9,
            // so a gap at 3.375 asks for (0.375 + 0.5) × 1080 = 945.
            Mouse((Next().x / 9 + 0.5f) * 1080);
            SceneManager.Step();
        }
        Assert.Equal(score, f.getScore());
    }

    static void Die()
    {
        for (int i = 0; i < 600 && !Showing("ExitGame"); i++)
        {
            // Aims for the outer lane on the side away from the next gap, x 3.375 or −3.375 by the
            // same mapping, so the player never lines up with that gap.
            Mouse(Next().x < 0 ? 945 : 135);
            SceneManager.Step();
        }
        Assert.False(Globals.playing);
    }

    [Fact]
    public void TitleGivesWayToTheMenuAfterFiveSeconds()
    {
        // 4.9 s keeps the title; the next 0.2 s crosses the five-second mark.
        Wait(4.9f);
        Assert.Equal("TitleScene", SceneManager.activeScene);
        Wait(0.2f);
        Assert.Equal("MainMenuScene", SceneManager.activeScene);
    }

    [Fact]
    public void AKeyOrATouchOpensTheMenuAtOnce()
    {
        Press(KeyCode.Return);
        Assert.Equal("MainMenuScene", SceneManager.activeScene);
        Load("TitleScene");
        // The touch stays held until it is lifted; the next test's constructor lifts it.
        Input.SetTouch(new Vector2(500, 500));
        SceneManager.Step();
        Assert.Equal("MainMenuScene", SceneManager.activeScene);
    }

    [Fact]
    public void MenuShowsTopScoreAndAvatarAndEscapeQuits()
    {
        PlayerPrefs.SetInt("HighScore", 12);
        PlayerPrefs.SetInt("SelectedIndex", 1);
        Press(KeyCode.Space);
        // One more frame, so the menu's Start and Update have run before its text is read.
        SceneManager.Step();
        Assert.Equal("Top: 12", Find<TextMeshProUGUI>().text);
        Assert.Equal("avatar1", Find<Image>().sprite.name);
        Press(KeyCode.Escape);
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void ChosenAvatarIsSavedAndPlayed()
    {
        PlayerPrefs.SetInt("HighScore", 10);
        Press(KeyCode.Space);
        Click("SwipeRight");
        Assert.Equal("avatar1", Find<Image>().sprite.name);
        Assert.Equal(1, PlayerPrefs.GetInt("SelectedIndex", 0));
        Assert.True(Showing("SwipeLeft"));
        Assert.False(Showing("SwipeRight")); // avatar2 needs 25
        Click("Play");
        SceneManager.Step();
        Assert.Equal("avatar1", Player.GetComponentsInChildren<SpriteRenderer>().Single().sprite.name);
        Assert.Equal("avatar1", Find<Falling>().particles.sprites.Last().name);
    }

    [Fact]
    public void LockedAndLastAvatarsCannotBeChosen()
    {
        Press(KeyCode.Space);
        SceneManager.Step();
        Assert.Equal("", Find<TextMeshProUGUI>().text); // no top score before a game
        Assert.False(Showing("SwipeLeft"));
        Assert.False(Showing("SwipeRight"));
        Find<MainMenuScript>().SwipeRight();
        Find<MainMenuScript>().SwipeLeft();
        Assert.Equal("avatar0", Find<Image>().sprite.name);
        PlayerPrefs.SetInt("HighScore", 25);
        Load("MainMenuScene");
        Click("SwipeRight");
        Click("SwipeRight");
        Assert.False(Showing("SwipeRight"));
        Find<MainMenuScript>().SwipeRight();
        Assert.Equal("avatar2", Find<Image>().sprite.name);
        Click("SwipeLeft");
        Assert.Equal("avatar1", Find<Image>().sprite.name);
    }

    [Fact]
    public void PlayerFallsAfterThreeSecondsAndSteers()
    {
        Falling f = Game();
        // 945 on screen is world x 3.375, the rightmost lane centre.
        Mouse(945);
        Wait(2.9f);
        Assert.Equal(new Vector3(), Player.position);
        Wait(0.2f);
        float y = Player.position.y;
        Wait(0.2f);
        // 0.2 s at speed 10 is 2 units down, within 0.01.
        Assert.Equal(-2, Player.position.y - y, 0.01); // speed 10
        Assert.Equal(Player.position.y, f.cam.transform.position.y);
        Assert.True(Player.position.x > 3.5f);
        float spin = f.avatar.eulerAngles.z;
        // A touch also moves the mouse; 135 is world x −3.375.
        Input.SetTouch(new Vector2(135, 100));
        Wait(0.3f);
        Assert.True(Player.position.x < -3.3f);
        Assert.NotEqual(spin, f.avatar.eulerAngles.z);
    }

    [Fact]
    public void WallsComeAheadAndGoBehind()
    {
        Game();
        var walls = Object.FindObjectsOfType<EnemyScript>();
        // The first four walls stand 8 units apart below the start.
        Assert.Equal(new[] { -8f, -16, -24, -32 }, walls.Select(e => e.transform.position.y));
        foreach (EnemyScript e in walls)
        {
            float x = e.transform.position.x;
            // The four lane centres are 2.25 apart across the 9-unit-wide screen; a side part is
            // off when its wall's gap is in the outer lane on that side.
            Assert.Contains(x, new[] { -3.375f, -1.125f, 1.125f, 3.375f });
            Assert.Equal(x > -2.5f, e.left.activeSelf);
            Assert.Equal(x < 2.5f, e.right.activeSelf);
            AudioSource sound = e.GetComponent<AudioSource>();
            Assert.True(sound.isPlaying);
            Assert.StartsWith("enemy", sound.clip.name);
        }
        SteerTo(Find<Falling>(), 3);
        walls = Object.FindObjectsOfType<EnemyScript>();
        Assert.Contains(walls, e => e.transform.position.y == -40);
        Assert.All(walls, e => Assert.True(e.transform.position.y - Player.position.y <= 12));
    }

    [Fact]
    public void PassingAGapScoresAndRecolours()
    {
        Falling f = Game();
        Color background = f.cam.backgroundColor, wall = WallColour();
        SteerTo(f, 1);
        SceneManager.Step();
        Assert.Equal("1", f.text.text);
        Assert.True(Player.localScale.x > 1.5f);
        Assert.NotEqual(background, f.cam.backgroundColor);
        Assert.NotEqual(wall, WallColour());
        Assert.NotEqual(WallColour(), f.avatar.GetComponent<SpriteRenderer>().color);
        Assert.True(f.text.transform.localScale.x > 1);
    }

    [Fact]
    public void SpeedBurstsAndSpinFollowTheScore()
    {
        Falling f = Game();
        SteerTo(f, 3);
        SceneManager.Step();
        Assert.Equal(10, f.speed);
        SteerTo(f, 4);
        SceneManager.Step();
        Assert.Equal(10.1f, f.speed);
        SteerTo(f, 9);
        Assert.Equal(0, Bursts);
        // The spin angle divided by game time gives an average rate to compare before and after
        // ten points.
        float spin = f.avatar.eulerAngles.z / Globals.time;
        SteerTo(f, 10);
        SceneManager.Step();
        Assert.Equal(1, Bursts);
        // The rates must differ at two decimal places.
        Assert.NotEqual(spin, f.avatar.eulerAngles.z / Globals.time, 2);
    }

    [Fact]
    public void HighScoresBringMoreBurstsAndAlwaysAnAd()
    {
        Falling f = Game();
        // SteerTo allows 60 frames a point plus 300, so reaching 200 may take up to 12,300 frames.
        SteerTo(f, 200);
        int bursts = Bursts;
        SteerTo(f, 201);
        Assert.Equal(bursts + 1, Bursts);
        SteerTo(f, 300);
        bursts = Bursts;
        SteerTo(f, 301);
        Assert.Equal(bursts + 3, Bursts);
        SteerTo(f, 500);
        bursts = Bursts;
        SteerTo(f, 501);
        Assert.Equal(bursts + 6, Bursts);
        Die();
        Click("RetryGame");
        // The ad stub prints the placement id, which here must be video.
        Assert.Contains("ad played: video", screen.ToString());
    }

    [Fact]
    public void DeathEndsTheGameAndSavesTheHighScore()
    {
        Falling f = Game();
        SteerTo(f, 1);
        Die();
        Assert.True(Showing("tryRespawn"));
        Assert.Empty(Player.GetComponentsInChildren<SpriteRenderer>());
        Assert.Equal(3, Bursts);
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore", 0));
        Vector3 at = Player.position;
        Press(KeyCode.Escape); // no pause once dead
        Wait(1);
        Assert.Equal(at, Player.position);
        Assert.False(f.PauseMenu.activeSelf);
        Assert.False(Globals.playing);
    }

    [Fact]
    public void ALowerScoreKeepsTheHighScore()
    {
        PlayerPrefs.SetInt("HighScore", 5);
        SteerTo(Game(), 1);
        Die();
        Assert.Equal(5, PlayerPrefs.GetInt("HighScore", 0));
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Game();
        Wait(3.2f);
        Press(KeyCode.Escape);
        Assert.True(Showing("GoToMainMenu"));
        float time = Globals.time, y = Player.position.y;
        Wait(1);
        Assert.Equal(time, Globals.time);
        Assert.Equal(y, Player.position.y);
        Press(KeyCode.Escape);
        // A few frames after the second Escape let the fall resume.
        Wait(0.1f);
        Assert.False(Showing("GoToMainMenu"));
        Assert.True(Player.position.y < y);
    }

    [Fact]
    public void RewardedAdRespawnsOnce()
    {
        Falling f = Game();
        Die();
        float y = Player.position.y;
        Click("tryRespawn");
        Assert.Contains("ad played: rewardedVideo", screen.ToString());
        Assert.Equal(y + 5, Player.position.y);
        Assert.Single(Player.GetComponentsInChildren<SpriteRenderer>());
        Assert.False(f.endMenu.activeSelf);
        Assert.True(Globals.playing);
        Die();
        Assert.True(Showing("ExitGame"));
        Assert.False(Showing("tryRespawn"));
    }

    [Fact]
    public void SkippedAdBringsNoRespawn()
    {
        Game();
        Die();
        // Set after the death, so only the respawn ad is skipped; the constructor restores
        // Finished for the next test.
        Monetization.result = ShowResult.Skipped;
        float y = Player.position.y;
        Click("tryRespawn");
        Wait(1);
        Assert.Equal(y, Player.position.y);
        Assert.True(Showing("tryRespawn"));
    }

    [Fact]
    public void RetryMainMenuAndExit()
    {
        Falling f = Game();
        Die();
        Click("RetryGame");
        // An extra frame for the new game's Start before it is checked.
        SceneManager.Step();
        // Retry reloads the scene, so a new Falling is found.
        Assert.NotSame(f, Find<Falling>());
        Assert.True(Globals.playing);
        Die();
        Click("GoToMainMenu");
        Assert.Equal("MainMenuScene", SceneManager.activeScene);
        Assert.DoesNotContain("ad played", screen.ToString()); // none under 50 points
        Game();
        Die();
        Click("ExitGame");
        Assert.True(Application.hasQuit);
    }
}
