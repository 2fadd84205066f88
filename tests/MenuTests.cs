/*
 * Starts in the Welcome scene and checks its buttons: Play with its loading panel, an unknown
 * target scene, the Tutorial and its Close, Home and Back buttons, Reset with its timed notice,
 * and Quit.
 */
using UnityEngine;
using Xunit;

public class MenuTests : EngineTest
{
    public MenuTests()
    {
        Load("Welcome");
    }

    [Fact]
    public void PlayShowsTheAnimatedLoadingPanelForTheMinimumTimeThenOpensTheMap()
    {
        Assert.False(Active("LoadingPanel"));
        Host("click Play");
        Assert.True(Active("LoadingPanel"));
        // After 1.3 game seconds the scene is still Welcome while the car and text animate, and
        // the map opens within 0.5 more, so the minimum loading time lies between 1.3 and 1.8
        // seconds.
        Engine.Run(1.3f);

        Assert.Equal("Welcome", Engine.ActiveScene);
        Assert.True(Find<RectTransform>("LoadingCar").anchoredPosition.x > -1000f);
        Assert.StartsWith("Loading", TextOf("LoadingText"));
        Assert.True(Engine.Run(0.5f, () => Engine.ActiveScene == "LevelSelect"));
    }

    [Fact]
    public void UnknownSceneIsLoggedAndTheLoadingPanelHidesAgain()
    {
        // Pointing the menu at a scene that is not registered makes the load fail; the error is
        // logged and the panel closes without a scene change.
        Find<MainMenu>("MainMenu").levelSelectSceneName = "PetaLama";
        Host("click Play");
        Engine.Step();

        Assert.True(Logged("Scene 'PetaLama' tidak ditemukan"));
        Assert.False(Active("LoadingPanel"));
        Assert.Equal("Welcome", Engine.ActiveScene);
    }

    [Fact]
    public void TutorialCloseBackAndHomeButtons()
    {
        Host("click Tutorial");
        Assert.True(Engine.Run(2f, () => Engine.ActiveScene == "Tutorial"));
        Engine.Step();
        Host("click Close");
        Assert.False(Active("HelpPanel"));

        Host("click Home");
        Assert.Equal("Welcome", Engine.ActiveScene);
        Host("click Tutorial");
        Engine.Run(2f);
        Host("click Back");
        Assert.Equal("Welcome", Engine.ActiveScene);
    }

    [Fact]
    public void ResetClearsProgressAndResultsAndShowsTheNoticeForTwoAndAHalfSeconds()
    {
        LevelManager.UnlockNextLevel(2);
        LevelManager.SaveLevelRating(1, 4f);
        GameResults.ratingHistory.Add(new GameResults.ChildRating { name = "Budi", rating = 4 });

        Host("click Reset");

        Assert.Equal(1, LevelManager.GetUnlockedLevel());
        Assert.Equal(0f, LevelManager.GetLevelRating(1));
        Assert.Empty(GameResults.ratingHistory);
        Assert.True(Active("ResetPanel"));
        Assert.Contains("[BERHASIL]", TextOf("ResetText"));
        // The notice is still up at 2.4 seconds and gone by 2.6.
        Engine.Run(2.4f);
        Assert.True(Active("ResetPanel"));
        Engine.Run(0.2f);
        Assert.False(Active("ResetPanel"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Host("click Quit");
        Assert.True(Engine.QuitRequested);
    }
}
