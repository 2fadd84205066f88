using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Fresh engine state and a temporary PlayerPrefs file for every test.</summary>
public abstract class EngineTest : IDisposable
{
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", prefsFile);
        Engine.Reset();
        GameResults.Reset();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        File.Delete(prefsFile);
    }

    protected static void BuildScene(Action build)
    {
        Engine.AddScene("Test", build);
        SceneManager.LoadScene("Test");
        Engine.Step();
    }

    protected static bool Logged(string text)
    {
        return Engine.Log.Exists(line => line.Contains(text));
    }
}
