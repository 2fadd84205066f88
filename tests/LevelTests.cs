/*
 * Plays Level2 (island Jawa) and checks the queue of children, the monitor, the table menu with
 * nutrient totals, the round timer, a timeout rating, and a child's greeting and walking away. A
 * round with no AI server reachable shows how a failed AI request ends. A child's round ends with
 * a Continue button that removes the served food and that child, and after the third child
 * Continue loads Finish.
 */
using UnityEngine;
using Xunit;

public class LevelTests : EngineTest
{
    public LevelTests()
    {
        LevelManager.SetCurrentLevelInfo(2, "Level2", "Jawa");
        Load("Level2");
    }

    [Fact]
    public void LevelShowsIslandQueueAndFrontChildProfile()
    {
        Assert.Equal("PULAU Jawa", TextOf("IslandText"));
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(Engine.Find("QueuePoint" + i).transform.position, Engine.Find("Child" + (i + 1)).transform.position);
        }
        Assert.Contains("Nama: Budi", TextOf("MonitorText"));
        Assert.Contains("Alergi: Kacang tanah", TextOf("MonitorText"));
        Assert.Equal("WAKTU: 02:59", TextOf("TimerText"));
    }

    [Fact]
    public void FoodCarriedInTheTrayIsListedWithTotalsOnTheTable()
    {
        Interact("nasi_putih1");
        Host("aim Tray");
        Host("look -60 0");
        Host("press Interact");
        Engine.Step(2);
        Assert.Equal("Tray", Engine.Find("nasi_putih1").transform.parent.name);

        Interact("Tray");
        // While the tray is carried the table shows its placing prompt; the menu and totals appear
        // once the tray is set down on it.
        Assert.Contains("Silakan letakkan", TextOf("TableText"));
        Interact("Table");
        Engine.Step();

        string menu = TextOf("TableText");
        Assert.Contains("- Nasi Putih (195 kcal)", menu);
        Assert.Contains("- Kalori: 195 kcal", menu);
        Assert.Contains("- Karbohidrat: 42.3 g", menu);

        Interact("susu1");
        Interact("Tray");
        Engine.Step();
        // The milk adds 319 - 195 = 124 kcal to the total.
        Assert.Contains("- Kalori: 319 kcal", TextOf("TableText"));
    }

    [Fact]
    public void BellWithoutAnAiServerEndsInTheErrorTextAndRetry()
    {
        Serve("nasi_putih1", "ayam_goreng1", "susu1");
        // No step after the click: the camera swap and placeholder text happen at once, before the
        // request to the base class's closed port fails.
        Program.Command("click BellButton");

        Assert.True(Find<Camera>("StudentCamera").enabled);
        Assert.False(Find<Camera>("PlayerCamera").enabled);
        Assert.Equal("Sedang berpikir...", TextOf("Child1Speech"));
        Assert.True(Engine.Run(5f, () => Active("Retry"), paced: true));
        Assert.Contains("GAGAL TERHUBUNG AI", TextOf("Child1Speech"));
        Assert.Contains("(0/5)", TextOf("MonitorText"));
        Assert.Empty(GameResults.ratingHistory);
    }

    [Fact]
    public void TimeoutTurnsTheTimerRedThenLogsRatingOneAndContinueBringsTheNextChild()
    {
        Serve("pisang1");
        // The timer stays white through 149 game seconds and turns red within two more, when less
        // than a minute remains.
        Engine.Run(149f);
        Assert.Equal(Color.white, Find<TMPro.TMP_Text>("TimerText").color);
        Assert.True(Engine.Run(2f, () => Find<TMPro.TMP_Text>("TimerText").color.Equals(Color.red)));
        Assert.StartsWith("WAKTU: 00:", TextOf("TimerText"));
        Assert.False(Active("Continue"));

        // Thirty more seconds run the clock out; a timeout records rating 1 without any AI reply.
        Engine.Run(30f);
        Assert.True(Active("Continue"));
        Assert.Equal(1, Assert.Single(GameResults.ratingHistory).rating);
        Assert.Contains("(1/5)", TextOf("MonitorText"));

        Host("click Continue");
        Engine.Step();
        Assert.Null(Engine.Find("pisang1"));
        Assert.Null(Engine.Find("Child1"));
        Assert.Contains("Silakan letakkan", TextOf("TableText"));
        Assert.True(Find<Bell>("Bell").isLocked);
        Assert.True(Find<Camera>("PlayerCamera").enabled);
        Assert.Contains("Nama: Sari", TextOf("MonitorText"));
        Assert.Equal("WAKTU: 02:59", TextOf("TimerText"));
        Assert.Equal(Engine.Find("QueuePoint0").transform.position, Engine.Find("Child2").transform.position);
    }

    [Fact]
    public void ContinueAfterTheLastChildTimesOutLoadsFinish()
    {
        for (int i = 0; i < 3; i++)
        {
            // Each child times out within 181 game seconds of its round's start; Continue after
            // the third loads Finish.
            Assert.True(Engine.Run(181f, () => Active("Continue")));
            Host("click Continue");
        }
        Engine.Step();
        Assert.Equal("Finish", Engine.ActiveScene);
    }

    [Fact]
    public void SendReachesGreetingAndWalkingAway()
    {
        Host("send Child1 InteractWithNPC");
        Assert.Equal("Halo kak! Aku lapar banget habis main bola!", TextOf("Child1Speech"));

        Vector3 start = Engine.Find("Child1").transform.position;
        Host("send Child1 StartWalkingAway");
        // Walking away disables the collider at once; the child moves over 1.5 units in the first
        // second and is gone within 4.1 seconds.
        Assert.False(Find<Collider>("Child1").enabled);
        Assert.True(Find<Animator>("Model").GetBool("isWalking"));
        Engine.Run(1f);
        Assert.True(Vector3.Distance(start, Engine.Find("Child1").transform.position) > 1.5f);
        Engine.Run(3.1f);
        Assert.Null(Engine.Find("Child1"));
    }
}
