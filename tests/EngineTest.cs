using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Fresh engine state and a temporary PlayerPrefs file for every test; web requests go to a closed
/// port on this machine unless a test points them elsewhere.
/// </summary>
public abstract class EngineTest : IDisposable
{
    private readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", prefsFile);
        Environment.SetEnvironmentVariable("UNITY_WEBREQUEST_REDIRECT", "http://127.0.0.1:" + FreePort());
        Engine.Reset();
        GameResults.Reset();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        File.Delete(prefsFile);
    }

    protected static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected static void BuildScene(Action build)
    {
        Engine.AddScene("Test", build);
        Load("Test");
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Step(2);
    }

    /// <summary>One typed command of the host, then one frame.</summary>
    protected static void Host(string command)
    {
        Program.Command(command);
        Engine.Step();
    }

    protected static void Interact(string target)
    {
        Host("aim " + target);
        Host("press Interact");
    }

    /// <summary>Carries the empty tray to the table, then puts the foods in it.</summary>
    protected static void Serve(params string[] foods)
    {
        Interact("Tray");
        Interact("Table");
        foreach (string food in foods)
        {
            Interact(food);
            Interact("Tray");
        }
        Engine.Step(2);
    }

    protected static T Find<T>(string name)
    {
        return Engine.Find(name).GetComponent<T>();
    }

    protected static string TextOf(string name)
    {
        return Find<TMPro.TMP_Text>(name).text;
    }

    protected static bool Active(string name)
    {
        GameObject go = Engine.Find(name);
        return go != null && go.activeInHierarchy;
    }

    protected static bool Logged(string text)
    {
        return Engine.Log.Exists(line => line.Contains(text));
    }
}
