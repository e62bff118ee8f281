// One test for each of the game's jobs, run through the scenes that the example builds, then tests of the
// rules that the jobs rest on, grouped with their job.
using System;
using System.IO;
using System.Linq;
using Levels;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share static state such as PlayerPrefs, Screen sizes, Advertisement.answer and
/// Analytics.events, and the assembly attribute above runs them one at a time.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with the random seed at 1 and
    /// a new Program.Start().
    /// </summary>
    public GameTests()
    {
        Random.InitState(1);
        Program.Start();
    }

    static LevelManager Levels => LevelManager.Instance;

    /// <summary>
    /// Commands run in the given order, and only the line printed by the last one is returned; with
    /// no commands the result is null.
    /// </summary>
    static string Run(params string[] commands)
    {
        string line = null;
        foreach (string command in commands) line = Program.Run(command);
        return line;
    }

    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// This uses activeSelf, so it reports the child's own flag even while a parent is inactive.
    /// </summary>
    static bool Active(string name, int child) => GameObject.Find(name).transform.GetChild(child).gameObject.activeSelf;

    /// <summary>
    /// The 0.02 second wait after loading lets the new scene run once before the test reads it.
    /// </summary>
    static void Reload(string scene)
    {
        SceneManager.LoadScene(scene);
        Run("wait 0.02");
    }

    /// <summary>The Game Board after its first row is made.</summary>
    static void Board() => Assert.StartsWith("Game Board", Run("wait 0.5", "click", "wait 0.1"));

    /// <summary>
    /// The health is read once before the loop, so a bumper with health 3 gets exactly three "hit"
    /// touches from the object named Ball.
    /// </summary>
    static void Break(Bumper bumper)
    {
        for (int health = bumper.Health; health > 0; health--) Program.Touch("hit", GameObject.Find("Ball"), bumper.gameObject);
    }

    /// <summary>An unbroken bumper of exactly that type, waiting for rows until one comes.</summary>
    static T Wait<T>() where T : Bumper
    {
        // The loop polls at most 60 one-second waits; if no matching bumper has come by then, the
        // result is null.
        for (int i = 0; i < 60 && Unbroken<T>() == null; i++) Run("wait 1");
        return Unbroken<T>();
    }

    /// <summary>
    /// An exact type match keeps Wait&lt;Bumper&gt;() from returning a BumperStar, and an enabled
    /// CircleCollider2D is what marks a bumper as not yet broken.
    /// </summary>
    static T Unbroken<T>() where T : Bumper =>
        Object.FindObjectsOfType<T>().FirstOrDefault(b => b.GetType() == typeof(T) && b.GetComponent<CircleCollider2D>().enabled);

    /// <summary>Breaks a star and waits for the next row, made with more than one ball in play.</summary>
    static int KickUp(out DirectionalPaddle paddle)
    {
        Board();
        Break(Wait<BumperStar>());
        paddle = Get<DirectionalPaddle>("Middle");
        // The loop waits up to 100 steps of 0.1 seconds, ten seconds in all, for the paddle to
        // turn invincible.
        for (int i = 0; i < 100 && !paddle.invincible; i++) Run("wait 0.1");
        return GameObject.FindGameObjectsWithTag("Ball").Length;
    }

    // Main menu
    [Fact]
    public void MainMenuShowsScoresAndOpensScenesAfterHalfASecond()
    {
        PlayerPrefs.SetInt("Last", 12);
        PlayerPrefs.SetInt("Best", 30);
        Reload("Main Menu");
        // A click at 0.45 seconds still leaves the menu in place, and the Last text is padded with
        // five spaces before the number.
        Assert.StartsWith("Main Menu | Best=30 | Last=Last     12", Run("wait 0.45", "click"));
        // Level Up is clicked after a further half second, and the scene is still the menu.
        Assert.StartsWith("Main Menu", Run("wait 0.5", "click Level Up"));
        Assert.StartsWith("Prestige", Run("click Prestige"));
        Assert.StartsWith("Game Board", Run("click", "wait 0.5", "click"));
    }

    [Fact]
    public void ExclamationShowsAtLevelTenUntilSlotsOneToNineAreUnlocked()
    {
        Title title = Object.FindObjectsOfType<Title>()[0];
        Assert.False(title.exclamation.activeSelf);
        // 4500 xp is the amount the other tests use to reach level 10.
        Levels.AddXp(4500);
        Reload("Main Menu");
        Assert.True(Object.FindObjectsOfType<Title>()[0].exclamation.activeSelf);
        // Once slots 1 to 9 each have a stored string, the reloaded menu hides the exclamation
        // again.
        for (int i = 1; i <= 9; i++) PlayerPrefs.SetString(i.ToString(), "");
        Reload("Main Menu");
        Assert.False(Object.FindObjectsOfType<Title>()[0].exclamation.activeSelf);
    }

    // Level up for a rewarded ad
    [Fact]
    public void FinishedAdGrantsTheMissingXpAndSaysLvlUp()
    {
        // Advertisement.answer is still Failed here, so Level Up leaves the level at 1.
        Assert.Contains("Tap=Tap to start", Run("click Level Up"));
        Assert.Equal(1, Levels.currentLevel);

        Advertisement.answer = ShowResult.Finished;
        // With 30 xp and a finished ad, the level becomes 2 and currentXp becomes 100, so the ad
        // adds the missing 70 and level 2 begins at 100.
        Levels.AddXp(30);
        string line = Run("click Level Up");
        Assert.Equal(2, Levels.currentLevel);
        Assert.Equal(100, Levels.currentXp);
        Assert.Contains("Level=Lvl 2 | Tap=Lvl Up!", line);
    }

    // Experience and levels
    [Fact]
    public void XpRaisesLevelsAtCumulativeThresholdsUpToTenAndIsSaved()
    {
        // A Guid file name gives each run its own prefs file, and the finally block clears the
        // variable and deletes the file even if an assert fails.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Environment.SetEnvironmentVariable("PLAYERPREFS", file);
        try
        {
            Program.Start();
            Levels.AddXp(150);
            // The second Start must read the saved xp back from the file, or the status would show
            // level 1.
            Program.Start();
            Assert.Contains("Level=Lvl 2", Program.Status());
            Assert.Equal(0.25f, Get<RectTransform>("Experience").localScale.x, 3);

            Levels.AddXp(450);
            Assert.Equal(4, Levels.currentLevel);
            Assert.Equal(1000, Levels.xpToNextLevel);

            // Even 100000 extra xp stops at level 10 with a full bar.
            Levels.AddXp(100000);
            Reload("Main Menu");
            Assert.Equal(10, Levels.currentLevel);
            Assert.Equal(1f, Get<RectTransform>("Experience").localScale.x, 3);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS", null);
            File.Delete(file);
        }
    }

    // Prestige
    [Fact]
    public void PrestigeAtLevelTenUnlocksAndSelectsASlotAndResetsTheLevel()
    {
        Levels.AddXp(4500);
        Run("wait 0.5", "click Prestige");
        // At level 10, clicking slot 2 sends the level back to 1; the checks below read that
        // slot's children by index.
        Assert.Contains("Level=Lvl 1", Run("click 2"));
        Assert.False(Active("2", 0));
        Assert.True(Active("2", 1));
        Assert.False(Active("1", 1));
        Assert.True(Active("2", 3));
        Assert.Equal(Color.red, Get<Text>("LevelDown").color);
        Assert.Equal("2", PlayerPrefs.GetString("Selected"));
        Assert.False(Active("2", 2));
        // Child 2 of slot 2 is still hidden straight after the click and shows only after another
        // 0.3 seconds.
        Run("wait 0.3");
        Assert.True(Active("2", 2));

        Run("click", "wait 0.5", "click");
        Assert.True(Active("Skins", 1));
        Assert.False(Active("Skins", 0));
    }

    [Fact]
    public void PrestigeBelowLevelTenSelectsOnlyUnlockedSlots()
    {
        // Slot 3 is unlocked in advance, so a click on the locked slot 2 below level 10 leaves the
        // selection at "1".
        PlayerPrefs.SetString("3", "");
        Run("wait 0.5", "click Prestige", "click 2");
        Assert.True(Active("2", 0));
        Assert.Equal("1", PlayerPrefs.GetString("Selected"));
        Assert.True(Active("3", 2));

        // After slot 3 is picked and Prestige is reopened, child 1 is active on slot 3 and no
        // longer on slot 1.
        Run("click 3", "click", "wait 0.5", "click Prestige");
        Assert.True(Active("3", 1));
        Assert.False(Active("1", 1));
    }

    // Rows
    [Fact]
    public void RowsAreMadeSinkAndGoWhenNoBumperIsLeft()
    {
        Board();
        GameObject row = GameObject.FindGameObjectsWithTag("GridRow").Single();
        Assert.InRange(row.transform.position.y, 1690, 1700);
        DirectionalPaddle paddle = Get<DirectionalPaddle>("Middle");
        Assert.Equal(7.2f, paddle.speed, 3);

        int frames = 0;
        // Steps of 0.02 seconds, up to 600 of them (12 seconds), count the frames until a second
        // row exists; 440 to 455 frames is about 8.8 to 9.1 seconds.
        for (; frames < 600 && GameObject.FindGameObjectsWithTag("GridRow").Length < 2; frames++) Run("wait 0.02");
        Assert.InRange(frames, 440, 455);
        // The first row has sunk from about 1695 to 1550 by then, and the paddle speed has risen
        // from 7.2 to 7.4.
        Assert.Equal(1550, row.transform.position.y, 1);
        Assert.Equal(7.4f, paddle.speed, 3);

        foreach (Bumper bumper in row.GetComponentsInChildren<Bumper>()) Break(bumper);
        Run("wait 0.6");
        // A destroyed Unity object compares equal to null through the engine's ==, while the
        // reference itself remains, so == is used here rather than Assert.Null.
        Assert.True(row == null);
    }

    // Ball and paddle
    [Fact]
    public void BallLaunchesBouncesOffPaddleAndWallsAndBumpersKillThePaddle()
    {
        Board();
        GameObject ball = GameObject.Find("Ball"), middle = GameObject.Find("Middle");
        Rigidbody2D body = ball.GetComponent<Rigidbody2D>();
        DirectionalPaddle paddle = middle.GetComponent<DirectionalPaddle>();
        // At 0.15 seconds after the click the ball is still a child of the paddle; by 0.2 seconds
        // it is free and moving at (speed - 2, speed - 2).
        Run("click", "wait 0.15");
        Assert.Same(middle.transform, ball.transform.parent);
        Run("wait 0.05");
        Assert.Null(ball.transform.parent);
        Assert.Equal(Vector2.one * (paddle.speed - 2), body.velocity);

        GameObject fastForward = GameObject.Find("Score Tab").transform.GetChild(4).gameObject;
        fastForward.SetActive(true);
        // A velocity of (3, 4) has length 5, so after the top wall it must point along (0.6, 0.8),
        // scaled to the paddle speed.
        body.velocity = new Vector2(3, 4);
        Program.Touch("hit", ball, GameObject.Find("TopCollider"));
        Assert.Equal(0.6f * paddle.speed, body.velocity.x, 3);
        Assert.Equal(0.8f * paddle.speed, body.velocity.y, 3);
        Assert.True(fastForward.activeSelf);

        // Hitting the paddle sets equal x and y components with a length equal to the paddle
        // speed, which is 45 degrees, and it hides the fast-forward child.
        ball.transform.position = new Vector3(640, 300, 0);
        Program.Touch("enter", ball, middle);
        Assert.Equal(body.velocity.x, body.velocity.y, 3);
        Assert.Equal(paddle.speed, body.velocity.magnitude, 3);
        Assert.False(fastForward.activeSelf);

        Program.Touch("enter", middle, GameObject.Find("LeftCollider"));
        Assert.True(paddle.leftHit);
        Program.Touch("exit", middle, GameObject.Find("LeftCollider"));
        Assert.False(paddle.leftHit);

        // A bumper touching the paddle returns the Main Menu line.
        Assert.StartsWith("Main Menu", Program.Touch("enter", middle, Object.FindObjectsOfType<Bumper>()[0].gameObject));
    }

    // Bumpers and score
    [Fact]
    public void HitsBreakABumperOnceAndScoreFollowsTheBallsInPlay()
    {
        Board();
        BumperStar star = Wait<BumperStar>();
        Break(star);
        Assert.False(star.transform.GetChild(3).gameObject.activeSelf);
        int balls = GameObject.FindGameObjectsWithTag("Ball").Length;
        // Breaking a star leaves two or three objects tagged Ball.
        Assert.InRange(balls, 2, 3);

        Bumper bumper = Wait<Bumper>();
        Break(bumper);
        Assert.False(bumper.GetComponent<SpriteRenderer>().enabled);
        Assert.False(bumper.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(bumper.transform.GetChild(2).gameObject.activeSelf);
        // One broken bumper scores 1 per ball, so with 2 balls the line must read Score=3 |
        // Best=3.
        string score = "Score=" + (1 + balls) + " | Best=" + (1 + balls);
        Assert.Contains(score, Run("wait 0.02"));
        // Touching the broken bumper again prints "No contact", and half a second later the bumper
        // is gone.
        Assert.StartsWith("No contact", Program.Touch("hit", GameObject.Find("Ball"), bumper.gameObject));
        Run("wait 0.5");
        Assert.True(bumper == null);
    }

    [Fact]
    public void ColourFollowsHealthAndCyclesEveryEight()
    {
        Board();
        Bumper bumper = Object.FindObjectsOfType<Bumper>()[0];
        Color[] colours = { Color.magenta, new Color(0.5f, 0, 0.85f), Color.blue, Color.cyan, Color.green, Color.yellow, new Color(1, 0.75f, 0), Color.red, Color.magenta };
        for (int health = 1; health <= 9; health++)
        {
            // Health is set one above the target so that a single hit brings it down to exactly
            // health; health 8 gives red and health 9 wraps back to magenta.
            bumper.Health = health + 1;
            Program.Touch("hit", GameObject.Find("Ball"), bumper.gameObject);
            Assert.Equal(colours[health - 1], bumper.GetComponent<SpriteRenderer>().color);
            Assert.Equal(health.ToString(), bumper.GetComponentInChildren<TextMesh>().text);
        }
    }

    // Kicked-up mode
    [Fact]
    public void KickedUpModeLastsOneRowPerBallThenThePaddleIsBack()
    {
        int balls = KickUp(out DirectionalPaddle paddle);
        Assert.True(paddle.invincible);
        // In kicked-up mode the paddle is 1.25 wide and its child 2 is active.
        Assert.Equal(1.25f, paddle.transform.localScale.x, 3);
        Assert.True(Active("Middle", 2));

        Run("wait 0.6");
        Bumper bumper = Wait<Bumper>();
        int health = bumper.Health;
        // A Laser touch takes one point of health from the bumper.
        Program.Touch("hit", GameObject.FindGameObjectsWithTag("Laser")[0], bumper.gameObject);
        Assert.Equal(health - 1, bumper.Health);

        // The wait of balls - 1.1 seconds and the next 1 second land on either side of the end of
        // the mode.
        Run(FormattableString.Invariant($"wait {balls - 1.1f}"));
        Assert.True(paddle.invincible);
        Assert.Equal(1.25f, paddle.transform.localScale.x, 3);
        Run("wait 1");
        Assert.False(paddle.invincible);
        Assert.Equal(1f, paddle.transform.localScale.x, 3);
        Assert.False(Active("Middle", 2));
        Assert.False(paddle.GetComponent<FireLasers>().enabled);
        // Turning off FireLasers leaves the lasers already fired, and they are gone within 2 more
        // seconds.
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Laser"));
        Run("wait 2");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Laser"));
    }

    [Fact]
    public void KickedUpModeRestartedWithinTheSecondKeepsInvincibility()
    {
        int balls = KickUp(out DirectionalPaddle paddle);
        Run(FormattableString.Invariant($"wait {balls - 0.7f}"));
        // Every row is pushed into the KillZone before the mode's time runs out.
        foreach (GameObject row in GameObject.FindGameObjectsWithTag("GridRow")) Program.Touch("enter", row, GameObject.Find("KillZone"));
        Run("wait 1");
        Assert.True(paddle.invincible);
        Assert.True(Active("Middle", 2));
        Assert.True(paddle.GetComponent<FireLasers>().enabled);
        Assert.Equal(1.25f, paddle.transform.localScale.x, 3);
    }

    // Game over
    [Fact]
    public void LastBallInTheKillZoneSavesTheScoreAddsXpAndEndsTheGame()
    {
        Board();
        Break(Wait<Bumper>());
        // The 3 second wait gives the game a length to check; the Time value must lie between 3
        // and 3.5 seconds.
        Run("wait 3");
        Program.Touch("enter", GameObject.Find("Ball"), GameObject.Find("KillZone"));
        Assert.StartsWith("Main Menu | Best=1 | Last=Last     1", Run("wait 0.02"));
        var gameOver = Analytics.events.Single();
        Assert.Equal("gameOver", gameOver.Key);
        Assert.Equal(1, gameOver.Value["score"]);
        float time = (float)gameOver.Value["Time"];
        Assert.InRange(time, 3, 3.5f);
        // The xp is the game time doubled plus 1, then truncated, so a Time of 3.2 gives (int)7.4
        // = 7.
        Assert.Equal((int)(time * 2 + 1), Levels.currentXp);
    }

    [Fact]
    public void GameOverKeepsAHigherBestAndAddsNoXpAtLevelTen()
    {
        PlayerPrefs.SetInt("Best", 5);
        Levels.AddXp(4500);
        Board();
        Break(Wait<Bumper>());
        Program.Touch("enter", GameObject.Find("Ball"), GameObject.Find("KillZone"));
        Assert.StartsWith("Main Menu | Best=5 | Last=Last     1", Run("wait 0.02"));
        // At level 10 the saved currentXp stays at 4500 after the game.
        Assert.Equal(4500, PlayerPrefs.GetInt("currentXp"));
    }

    // Camera aspect
    [Fact]
    public void CameraPillarboxesAWiderScreenAndLetterboxesATallerOne()
    {
        Screen.width = 1440;
        Reload("Main Menu");
        Rect rect = Camera.main.rect;
        // A width of 0.75 offset by 0.125 is a centred viewport with equal bars on the left and
        // right.
        Assert.Equal(0.125f, rect.x, 4);
        Assert.Equal(0.75f, rect.width, 4);
        Assert.Equal((0f, 1f), (rect.y, rect.height));

        Screen.width = 1080;
        Screen.height = 2400;
        Reload("Main Menu");
        rect = Camera.main.rect;
        // A screen of 1080 by 2400 has an aspect of 0.45; a height of 0.8 gives 0.45 / 0.8 =
        // 0.5625, which is 9:16, with bars of 0.1 above and below.
        Assert.Equal(0.1f, rect.y, 4);
        Assert.Equal(0.8f, rect.height, 4);
        Assert.Equal((0f, 1f), (rect.x, rect.width));
    }
}
