/*
 * Plays Level1 against a local AiServer and checks what reaches the child's speech bubble, the
 * monitor and GameResults, and which route and key each request used. server.Requests records one
 * entry per request as the route followed by the key, so its order shows the fallback path: in
 * these tests the gsk_ key takes the groq route and the AIza keys the gemini route. The server's
 * Quota, Block, Think and RefusedKeys settings choose the failure a test provokes; tests set them,
 * and the config's keys, before Play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AiTests : EngineTest
{
    private readonly AiServer server = new AiServer { Port = FreePort() };
    private readonly GeminiConfig config;

    public AiTests()
    {
        // The base constructor has already pointed web requests at a closed port; this replaces it
        // with the server's port so requests in these tests reach the server.
        Environment.SetEnvironmentVariable("UNITY_WEBREQUEST_REDIRECT", "http://127.0.0.1:" + server.Port);
        config = Resources.Load<GeminiConfig>("GeminiConfig");
        // Primary key for most tests; a test that needs the groq route or a backup key changes
        // config after this and before Play.
        config.apiKey = "AIzaUtama";
    }

    public override void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    private void Play()
    {
        server.Start();
        Load("Level1");
    }

    /// <summary>
    /// Puts the foods on the tray, rings the bell and runs up to five paced game seconds until the
    /// AI round ends in Continue or Retry; reaching neither fails the test.
    /// </summary>
    private static void RingAndWait(params string[] foods)
    {
        Serve(foods);
        Host("click BellButton");
        Assert.True(Engine.Run(5f, () => Active("Continue") || Active("Retry"), paced: true));
    }

    [Fact]
    public void GeminiKeyRatingReachesSpeechMonitorResultsAndContinue()
    {
        Play();
        RingAndWait("nasi_putih1", "ayam_goreng1", "susu1");

        Assert.StartsWith("[RATING: 5/5] Wahhh ada Ayam Goreng", TextOf("Child1Speech"));
        Assert.Contains("(5/5)\nUlasan: \"Wahhh ada Ayam Goreng", TextOf("MonitorText"));
        GameResults.ChildRating entry = Assert.Single(GameResults.ratingHistory);
        Assert.Equal("Budi", entry.name);
        Assert.Equal(5, entry.rating);
        Assert.True(Active("Continue"));
        Assert.Equal(new[] { "gemini AIzaUtama" }, server.Requests);
    }

    [Fact]
    public void GroqKeyTakesTheGroqRouteAndAnAllergenGivesOne()
    {
        config.apiKey = "gsk_kunci";
        Play();
        RingAndWait("kacang_tanah1", "nasi_putih1", "susu1");

        Assert.StartsWith("[RATING: 1/5]", TextOf("Child1Speech"));
        Assert.Contains("Kacang Tanah Goreng", TextOf("Child1Speech"));
        Assert.Equal(1, Assert.Single(GameResults.ratingHistory).rating);
        Assert.Equal(new[] { "groq gsk_kunci" }, server.Requests);
    }

    [Fact]
    public void KeyPastItsQuotaIsBlacklistedAndTheBackupKeyAnswers()
    {
        // With a quota of one, the primary key answers the question below and then fails on the
        // rating request, which the backup key answers; hence the three requests checked at the
        // end.
        server.Quota = 1;
        config.backupApiKeys = new List<string> { "AIzaCadangan" };
        Play();
        Host("send Child1 AskQuestion Kamu suka main bola?");
        Assert.True(Engine.Run(5f, () => TextOf("Child1Speech").Contains("bola"), paced: true));

        RingAndWait("ayam_goreng1");

        Assert.True(Logged("ditandai LIMIT/ERROR"));
        Assert.StartsWith("[RATING: 2/5]", TextOf("Child1Speech"));
        Assert.Equal(new[] { "gemini AIzaUtama", "gemini AIzaUtama", "gemini AIzaCadangan" }, server.Requests);
    }

    [Fact]
    public void WhenEveryKeyFailsEachIsAskedOnceAndRetryIsShown()
    {
        // Quota zero makes each key fail on its first request.
        server.Quota = 0;
        config.backupApiKeys = new List<string> { "AIzaCadangan" };
        Play();
        RingAndWait("nasi_putih1", "susu1");

        Assert.True(Active("Retry"));
        Assert.Equal(new[] { "gemini AIzaUtama", "gemini AIzaCadangan" }, server.Requests);

        // Error selain limit (key ditolak) juga berhenti setelah satu putaran pool
        server.Quota = -1;
        server.RefusedKeys.UnionWith(new[] { "AIzaUtama", "AIzaCadangan" });
        // Cleared so the count below holds only the retry's requests: two, one per key in the
        // pool.
        server.Requests.Clear();
        Host("click Retry");
        Assert.True(Engine.Run(5f, () => Active("Retry"), paced: true));
        Assert.Equal(2, server.Requests.Count);
        Assert.Empty(GameResults.ratingHistory);
    }

    [Fact]
    public void ReplyWithoutTextFromGeminiAndGroqEndsInRetryNotARating()
    {
        // Block makes the server reply without text; the gsk_ backup key shows that a textless
        // gemini reply moves on to the groq route before Retry.
        server.Block = true;
        config.backupApiKeys = new List<string> { "gsk_kunci" };
        Play();
        RingAndWait("nasi_putih1", "ayam_goreng1", "susu1");

        Assert.True(Active("Retry"));
        Assert.Empty(GameResults.ratingHistory);
        Assert.Equal(new[] { "gemini AIzaUtama", "groq gsk_kunci" }, server.Requests);
    }

    [Fact]
    public void ReplyWithoutTextToTheOnlyGeminiKeyEndsInRetry()
    {
        server.Block = true;
        Play();
        RingAndWait("nasi_putih1", "ayam_goreng1", "susu1");

        Assert.True(Active("Retry"));
        Assert.Empty(GameResults.ratingHistory);
    }

    [Fact]
    public void RefusedOnlyKeyEndsInRetryAndRetryAsksAgain()
    {
        server.RefusedKeys.Add("AIzaUtama");
        Play();
        RingAndWait("nasi_putih1", "susu1");

        Assert.True(Active("Retry"));
        Assert.Contains("GAGAL TERHUBUNG AI", TextOf("Child1Speech"));
        Assert.Empty(GameResults.ratingHistory);

        server.RefusedKeys.Clear();
        Host("click Retry");
        Assert.True(Engine.Run(5f, () => Active("Continue"), paced: true));
        Assert.StartsWith("[RATING: 3/5]", TextOf("Child1Speech"));
        Assert.False(Active("Retry"));
    }

    [Fact]
    public void ThinkBlockIsNotShown()
    {
        server.Think = true;
        Play();
        RingAndWait("nasi_putih1", "ayam_goreng1", "air_mineral1");

        Assert.StartsWith("[RATING: 5/5]", TextOf("Child1Speech"));
        Assert.DoesNotContain("think", TextOf("Child1Speech"));
    }

    [Fact]
    public void AskQuestionAnswerShowsInTheSpeechText()
    {
        Play();
        Program.Command("send Child1 AskQuestion Apa kamu suka sekolah?");
        // Program.Command runs without a frame step, so the placeholder is already shown before
        // any reply arrives.
        Assert.Equal("Sedang berpikir...", TextOf("Child1Speech"));
        Assert.True(Engine.Run(5f, () => TextOf("Child1Speech").Contains("Apa kamu suka sekolah"), paced: true));
    }
}
