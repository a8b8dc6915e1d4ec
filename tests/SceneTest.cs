using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Loads a scene through the example's scene table and plays it with the example's host
/// commands, as a player would.
/// </summary>
public abstract class SceneTest : EngineTest
{
    protected readonly StringWriter Output = new StringWriter();
    protected readonly Host Host;

    protected SceneTest()
    {
        Host = new Host(Output);
        SceneTable.Register();
    }

    protected void Load(string scene, float seconds = 1f)
    {
        SceneManager.Build(scene);
        Wait(seconds);
    }

    protected void Do(params string[] commands)
    {
        foreach (string command in commands) Host.Execute(command);
        NoExceptions();
    }

    protected static void Wait(float seconds)
    {
        PlayerLoop.RunSeconds(seconds);
    }

    protected static void NoExceptions()
    {
        Assert.Empty(PlayerLoop.Exceptions);
    }

    protected static T Find<T>(string path) where T : Component
    {
        GameObject go = Host.Find(path);
        Assert.True(go != null, "no active object at " + path);
        return go.GetComponent<T>();
    }
}
