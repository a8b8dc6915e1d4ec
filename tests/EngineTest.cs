using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with an empty scene, time at zero, no listeners and its own data folder, so
/// PlayerPrefs (and everything the game stores through them) starts empty.
/// </summary>
public abstract class EngineTest : IDisposable
{
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Application.SetPersistentDataPath(dataPath);
        PlayerLoop.Reset();
        Messenger.ClearEventMessenger();
        // A new run of the app has shown no advert yet; the wrapper keeps that in statics.
        ForgetTheLastVideo();
        typeof(AdvertisementWrapper).GetProperty("InterstitialCount").SetValue(null, 0);
    }

    /// <summary>As if the last rewarded video were long past: the wrapper times them by the real clock.</summary>
    protected static void ForgetTheLastVideo()
    {
        typeof(AdvertisementWrapper).GetField("lastRewardVideoPlayedTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, DateTime.MinValue);
    }

    /// <summary>What a restart does to saved data: PlayerPrefs are read again from their file.</summary>
    protected static void Restart()
    {
        PlayerLoop.Reset();
        PlayerPrefs.Reload();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
