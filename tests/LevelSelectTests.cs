/*
 * Opens the level map with levels 1 and 2 unlocked and a best of 3.5 on level 1, then checks the
 * pins, their lock icons and ratings, and the buttons that leave the map.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelSelectTests : EngineTest
{
    public LevelSelectTests()
    {
        LevelManager.UnlockNextLevel(1);
        LevelManager.SaveLevelRating(1, 3.5f);
        Load("LevelSelect");
    }

    [Fact]
    public void PinsFollowProgressAndShowBestRatings()
    {
        Assert.True(Find<Button>("PinSumatra").interactable);
        Assert.True(Find<Button>("PinJawa").interactable);
        Assert.False(Find<Button>("PinKalimantan").interactable);
        Assert.False(Active("LockJawa"));
        Assert.True(Active("LockKalimantan"));
        Assert.Contains("3.5", TextOf("RatingSumatra"));
        Assert.Equal("", TextOf("RatingJawa"));

        Host("click ResetProgress");
        Assert.False(Find<Button>("PinJawa").interactable);
        Assert.Equal("", TextOf("RatingSumatra"));
    }

    [Fact]
    public void LockedPinDoesNothing()
    {
        // Invoking onClick directly skips any interactable check, so the map's own handler has to
        // refuse the locked level; the host click below tries the usual route too.
        Find<Button>("PinKalimantan").onClick.Invoke();
        Host("click PinKalimantan");
        Engine.Run(2f);
        Assert.Equal("LevelSelect", Engine.ActiveScene);
        Assert.Equal(1, LevelManager.GetCurrentLevelIndex());
    }

    [Fact]
    public void OpenPinSavesTheLevelAndLoadsItAfterTheLoadingScreen()
    {
        // The level choice is saved at once, while the scene change waits behind the loading
        // panel, within two game seconds.
        Host("click PinJawa");

        Assert.Equal(2, LevelManager.GetCurrentLevelIndex());
        Assert.Equal("Level2", LevelManager.GetCurrentLevelSceneName());
        Assert.Equal("Jawa", LevelManager.GetCurrentLevelIslandName());
        Assert.True(Active("LoadingPanel"));
        Assert.True(Engine.Run(2f, () => Engine.ActiveScene == "Level2"));
    }

    [Fact]
    public void PlayLatestOpensTheHighestUnlockedLevelAndBackReturnsToTheMenu()
    {
        // PlayLatest picks the highest unlocked level, here 2 (Jawa).
        Host("click PlayLatest");
        Assert.Equal("Jawa", LevelManager.GetCurrentLevelIslandName());
        Assert.True(Engine.Run(2f, () => Engine.ActiveScene == "Level2"));

        Load("LevelSelect");
        Host("click Back");
        Assert.True(Engine.Run(2f, () => Engine.ActiveScene == "Welcome"));
    }
}
