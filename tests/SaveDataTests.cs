/*
 * Checks that saved game data can be read back: settings, a secure timestamp, level records and
 * product records. Each test writes through the static save methods and calls Restart before
 * reading where persistence is the point. It then asserts what the load methods return, including
 * the defaults given when nothing was stored.
 */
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
        // Only BGM and colour index 2 change, so after reloading, SFX must keep its default of
        // true.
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

        // With nothing stored, Load yields all three toggles on and four theme colours.
        Assert.True(loaded.BGM && loaded.SFX && loaded.DarkTheme);
        Assert.Equal(4, loaded.ThemeColours.Length);
    }

    [Fact]
    public void SecureTimestampExpiresAfterItsLifetimeAndIsGoneOnceDestroyed()
    {
        DateTime now = new DateTime(2026, 12, 14, 10, 0, 0, DateTimeKind.Utc);
        // Create takes a start time and a 90-minute lifetime and returns a serial naming the
        // stored entry. After Restart, the expiry read back must be the start plus 90 minutes.
        ulong serial = SecureTimestamp.Create(now, 90);

        Restart();
        Assert.Equal(now.AddMinutes(90), SecureTimestamp.GetExpiredAt(serial));

        SecureTimestamp.Destroy(serial);
        // Destroy must remove the PlayerPrefs key formed from the SecureTimeStamp. prefix and the
        // serial.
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
        // Level 3 was never saved, yet its record still comes back carrying the requested index 3,
        // neither unlocked nor completed.
        LevelManager.LevelSaveData never = LevelManager.LoadLevelSave(new LevelID(3, "Challenge"));

        Assert.True(loaded.Completed && loaded.Unlocked);
        Assert.Equal(3, loaded.Stars);
        Assert.Equal(1200, loaded.Score);
        Assert.False(never.Unlocked || never.Completed);
        Assert.Equal(3, never.LevelIndex);
    }

    [Fact]
    public void LevelProgressIsReportedByModeAndDeletedByLevelIndex()
    {
        LevelManager manager = new GameObject("Level Manager").AddComponent<LevelManager>();
        // Reset runs before every level asset is saved as unlocked and completed, with score 100
        // and one star.
        manager.Reset();
        foreach (LevelScriptableObject asset in manager.LevelAssets)
        {
            var record = new LevelManager.LevelSaveData(asset.level.Index, asset.level.GameMode);
            record.SetData(asset.level.Index, asset.level.GameMode, true, true, 100, 1, false);
            LevelManager.SaveLevel(record);
        }

        // Every level unlocked and completed: the latest of each is the last level.
        Assert.Equal(2, manager.GetLatestLevelUnlockIndex());
        Assert.Equal(2, manager.GetLatestLevelCompletedIndex());
        // Completed counts are kept per game mode: all three saved assets are Challenge levels, so
        // Endless reports zero.
        Assert.Equal(3, LevelManager.GetCompletedLevelCount("Challenge"));
        Assert.Equal(0, LevelManager.GetCompletedLevelCount("Endless"));

        // GetRange(2, 1) passes only the third asset, so only level 2's record is deleted and
        // level 0 stays completed.
        LevelManager.DeleteGivenSaveData(manager.LevelAssets.GetRange(2, 1));
        Assert.False(LevelManager.LoadLevelSave(new LevelID(2, "Challenge")).Completed);
        Assert.True(LevelManager.LoadLevelSave(new LevelID(0, "Challenge")).Completed);
    }

    [Fact]
    public void AnUnlockedProductIsReadBackBeforeTheManagerIsReset()
    {
        new GameObject("Product Manager").AddComponent<ProductManager>();
        var save = new ProductManager.ProductSaveData(2);
        save.SetData(2, true);
        ProductManager.SaveProduct(save);

        Restart();
        new GameObject("Product Manager").AddComponent<ProductManager>();

        // The product saved as unlocked is found again after Restart, once a new ProductManager
        // has been added.
        Assert.True(ProductManager.LoadProductSave(2).Unlocked);
    }
}
