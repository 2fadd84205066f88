/*
 * Fills GameResults with ratings for level 1, opens the Finish scene and checks the summary,
 * grade, saved best rating, unlocked level and the buttons that leave the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FinishTests : EngineTest
{
    /// <summary>
    /// Sets the current level to 1 before loading, since the rating and unlock asserts read level
    /// 1; each rating r is stored under the child name Anak plus r.
    /// </summary>
    private static void Finish(params int[] ratings)
    {
        LevelManager.SetCurrentLevelInfo(1, "Level1", "Sumatra");
        foreach (int r in ratings)
        {
            GameResults.ratingHistory.Add(new GameResults.ChildRating { name = "Anak" + r, rating = r });
        }
        Load("Finish");
    }

    [Fact]
    public void PassingAverageShowsStarsGradeAndUnlocksTheNextLevel()
    {
        // Average (4 + 4 + 3) / 3 = 3.67, shown rounded as 3.7 and saved unrounded as 11/3; it
        // meets the 3.0 target, so level 2 is unlocked.
        Finish(4, 4, 3);

        string results = TextOf("ResultsText");
        Assert.Contains("<b>Anak3</b>: ", results);
        Assert.Contains("(3/5)", results);
        Assert.Contains("RATA-RATA RATING: 3.7 / 5.0", results);
        Assert.Equal("grade4", Find<Image>("GradeImage").sprite.name);
        Assert.True(Find<Image>("GradeImage").enabled);
        Assert.Contains("GREAT", TextOf("GradeLabel"));
        Assert.Contains("LULUS", TextOf("LevelStatus"));
        Assert.True(Active("Next"));
        Assert.False(Active("Retry"));
        Assert.Equal(11f / 3f, LevelManager.GetLevelRating(1), 3);
        Assert.Equal(2, LevelManager.GetUnlockedLevel());

        Host("click Next");
        Assert.Equal("Level2", Engine.ActiveScene);
        Assert.Equal(2, LevelManager.GetCurrentLevelIndex());
        Assert.Empty(GameResults.ratingHistory);
    }

    [Fact]
    public void FailingAverageOffersRetryAndKeepsTheLockAndTheHigherBest()
    {
        // This prior best of 2 stays, as the new average (1 + 2) / 2 = 1.5 is lower and under the
        // 3.0 target.
        LevelManager.SaveLevelRating(1, 2f);
        Finish(1, 2);

        Assert.Contains("GAGAL (Target Min. 3.0 Bintang)", TextOf("LevelStatus"));
        Assert.Contains("POOR", TextOf("GradeLabel"));
        Assert.False(Active("Next"));
        Assert.Equal(1, LevelManager.GetUnlockedLevel());
        Assert.Equal(2f, LevelManager.GetLevelRating(1));

        Host("click Retry");
        Assert.Equal("Level1", Engine.ActiveScene);
        Assert.Empty(GameResults.ratingHistory);
    }

    [Fact]
    public void NoResultsHideTheGradeAndMapAndHomeLeave()
    {
        // With no ratings the level's saved rating still reads 0.
        Finish();

        Assert.Equal("Belum ada data penilaian yang tersimpan.", TextOf("ResultsText"));
        Assert.False(Find<Image>("GradeImage").enabled);
        Assert.Equal(0f, LevelManager.GetLevelRating(1));

        Host("click Map");
        Assert.Equal("LevelSelect", Engine.ActiveScene);
        Load("Finish");
        Host("click Home");
        Assert.Equal("Welcome", Engine.ActiveScene);
    }
}
