using System;
using UnityEngine;
using Xunit;

public class SaveDataTests : EngineTest
{
    [Fact]
    public void GameSettingsAreReadBackAfterARestart()
    {
        GameSettings settings = GameSettings.CreateNew();
        settings.BGM = false;
        settings.ThemeColours[2] = 0.5f;
        GameSettings.Save(settings);

        Restart();
        GameSettings loaded = GameSettings.Load();

        Assert.False(loaded.BGM);
        Assert.True(loaded.SFX);
        Assert.Equal(0.5f, loaded.ThemeColours[2]);
    }

    [Fact]
    public void GameSettingsDefaultWhenNothingIsStored()
    {
        GameSettings loaded = GameSettings.Load();

        Assert.True(loaded.BGM && loaded.SFX && loaded.DarkTheme);
        Assert.Equal(4, loaded.ThemeColours.Length);
    }

    [Fact]
    public void SecureTimestampExpiresAfterItsLifetimeAndIsGoneOnceDestroyed()
    {
        DateTime now = new DateTime(2026, 12, 14, 10, 0, 0, DateTimeKind.Utc);
        ulong serial = SecureTimestamp.Create(now, 90);

        Restart();
        Assert.Equal(now.AddMinutes(90), SecureTimestamp.GetExpiredAt(serial));

        SecureTimestamp.Destroy(serial);
        Assert.False(PlayerPrefs.HasKey("SecureTimeStamp." + serial));
    }

    [Fact]
    public void LevelRecordIsSavedAndLoadedBack()
    {
        new GameObject("Level Manager").AddComponent<LevelManager>();
        var record = new LevelManager.LevelSaveData(2, "Challenge");
        record.SetData(2, "Challenge", true, true, 1200, 3, false);
        LevelManager.SaveLevel(record);

        Restart();
        new GameObject("Level Manager").AddComponent<LevelManager>();
        LevelManager.LevelSaveData loaded = LevelManager.LoadLevelSave(new LevelID(2, "Challenge"));
        LevelManager.LevelSaveData never = LevelManager.LoadLevelSave(new LevelID(3, "Challenge"));

        Assert.True(loaded.Completed && loaded.Unlocked);
        Assert.Equal(3, loaded.Stars);
        Assert.Equal(1200, loaded.Score);
        Assert.False(never.Unlocked || never.Completed);
        Assert.Equal(3, never.LevelIndex);
    }
}
