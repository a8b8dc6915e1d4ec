/*
 * Drives the game from the logo scene through the language picker and the Update scene to Main. A
 * local ContentsServer listens on the port of the game's AppPreference address and serves either
 * the example contents or a temp copy whose update info has one string replaced. The constructor
 * and Dispose both clear the bundle objects held in ObjectHolder. Dispose also stops any server
 * before deleting the copy it served. Reach and BootToMain advance frames until a scene comes up,
 * and RunUpdator runs ContentsUpdator on its own and counts its callbacks.
 */
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// From the logo to Main as a new user would meet it: the logo, the language picker, the contents
/// update from the server stand-in on the example's contents folder (one more level than the game
/// ships), the start from the cache without a server, the binary update prompt and the server clock.
/// </summary>
public class BootTests : SceneTest
{
    static readonly string Contents = Path.Combine(AppContext.BaseDirectory, "contents");
    /// <summary>
    /// A separate temp folder for each test instance. Only StartServerWithUpdateInfo fills it, so
    /// Dispose deletes it only if it exists.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "boot-contents-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Null until a test starts a server. Dispose stops it before the folder it may serve is
    /// deleted.
    /// </summary>
    ContentsServer server;

    public BootTests()
    {
        ClearBundles();
    }

    public override void Dispose()
    {
        if (server != null) server.Stop();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
        ClearBundles();
        base.Dispose();
    }

    /// <summary>What a restart clears: the bundle objects the Update scene handed to Main.</summary>
    static void ClearBundles()
    {
        ObjectHolder holder = ObjectHolder.GetInstance();
        // The chained assignment nulls all three holders, so Main cannot reuse bundles from an
        // earlier boot and must load them again.
        holder.LevelAssetBundleObjects = holder.PrizeCollectionAssetBundleObjects = holder.JsonDataAssetBundleObjects = null;
    }

    void StartServer(string contents)
    {
        // Only the port of the game's configured address is used, so the game's own requests reach
        // this local server.
        int port = new Uri(Resources.Load<AppPreference>("AppPreference").ContentsServerAddress).Port;
        server = new ContentsServer(contents, port);
        server.Start();
    }

    /// <summary>Frames (the servers answering between them, as Host.Wait does) until the scene is up.</summary>
    static bool Reach(string scene, float seconds)
    {
        // Time.time moves only as frames run, so the deadline counts game time. On timeout this
        // returns false instead of throwing, leaving the caller's Assert.True to fail.
        float end = Time.time + seconds;
        while (SceneManager.CurrentScene != scene && Time.time < end) Host.Wait(PlayerLoop.FrameStep);
        return SceneManager.CurrentScene == scene;
    }

    /// <summary>The example's contents, served with one text of its update info changed.</summary>
    void StartServerWithUpdateInfo(string from, string to)
    {
        // Every file keeps its relative path under folder. Only updateinfo_essential_v2.txt has
        // each occurrence of from replaced by to, for example "1.0.0" in quotes becoming "1.1.0".
        foreach (string file in Directory.GetFiles(Contents, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(Contents, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.WriteAllText(copy, Path.GetFileName(file) == "updateinfo_essential_v2.txt" ? File.ReadAllText(file).Replace(from, to) : File.ReadAllText(file));
        }
        StartServer(folder);
    }

    /// <summary>The updater as a caller that sets no progress listener starts it: its completions and errors.</summary>
    static int[] RunUpdator()
    {
        // Slot 0 counts completions and slot 1 counts errors. The lambdas write into this array,
        // so the counts are still there when it is returned.
        int[] calls = new int[2];
        ContentsUpdator updator = new GameObject("Updator").AddComponent<ContentsUpdator>();
        updator.CurrentAppPreference = Resources.Load<AppPreference>("AppPreference");
        updator.Init(new[] { "updateinfo_essential_v2" }, () => calls[0]++, error => calls[1]++);
        // A fixed wait rather than a poll, so a second completion or a late error arriving within
        // those seconds is counted too.
        Host.Wait(5f);
        return calls;
    }

    static void BootToMain()
    {
        // With this flag stored, the logo scene goes straight to Update instead of waiting on the
        // language picker.
        Storage.Save("LanguageSelected", true);
        SceneManager.Build(SceneTable.LogoScene);
        // Ten seconds covers the logo, the update and loading Main. The extra second lets Main
        // finish starting before exceptions are checked.
        Assert.True(Reach(SceneTable.MainScene, 10f));
        Host.Wait(1f);
        NoExceptions();
    }

    static int LevelButtons()
    {
        // One child under Levels per level button, so this counts the levels the menu lists.
        return Host.Find("UI/Level Menu/Levels").transform.childCount;
    }

    [Fact]
    public void TheLogoPlaysAndHandsOnToLocale()
    {
        SceneManager.Build(SceneTable.LogoScene);
        Wait(3f);

        Assert.True(Find<AudioSource>("Logo").isPlaying);
        // After three seconds the logo image has reached a height of 150 and the logo text is
        // fully white.
        Assert.Equal(150f, Find<Image>("Logo/Logo").transform.localPosition.y);
        Assert.Equal(Color.white, Find<Image>("Logo/Logo Text").color);
        Assert.True(Reach("Locale", 1f));
        NoExceptions();
    }

    [Fact]
    public void WithNoLanguageStoredThePickerWaitsAndSavesTheChoice()
    {
        SceneManager.Build(SceneTable.LogoScene);
        Assert.True(Reach("Locale", 5f));
        Wait(2f);
        // Two seconds after the picker appears there is still no Loading object, so it is waiting
        // for a choice.
        Assert.Null(Host.Find("Locale/Loading"));

        Do("tap Locale/Locale View/Languages/English");
        Assert.True(Find<Image>("Locale/Locale View/Languages/English/Selected").enabled);
        Assert.False(Find<Image>("Locale/Locale View/Languages/Korean/Selected").enabled);
        Assert.Equal("Language", Find<Text>("Locale/Locale View/Title").text);
        Do("tap Locale/Locale View/OK");

        // OK stores the flag that later boots check, sets the chosen language and loads Update.
        Assert.True(Storage.Exist("LanguageSelected"));
        Assert.Equal(SystemLanguage.English, LocalisedText.GetInstance().SelectedLanguage);
        Assert.Equal("Update", SceneManager.CurrentScene);
    }

    [Fact]
    public void WithALanguageStoredItGoesOnToUpdate()
    {
        Storage.Save("LanguageSelected", true);
        SceneManager.Build(SceneTable.LogoScene);

        Assert.True(Reach("Update", 5f));
        NoExceptions();
    }

    [Fact]
    public void OnlineTheNewLevelIsDownloadedCachedAndListed()
    {
        StartServer(Contents);
        BootToMain();

        // The levels bundle is cached at version 1 as a single 1.bundle file, and the update info
        // is cached with contents version "1".
        var cache = (AssetBundleCacheInfo)Storage.Load("CACHE.Levels");
        Assert.Equal(1, cache.Version);
        Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Cache"), "1.bundle", SearchOption.AllDirectories));
        Assert.Equal("1", ((ContentsUpdator.UpdateInfo)Storage.Load("CACHE.UPDATEINFO.updateinfo_essential_v2")).ContentsVersion);
        Do("tap UI/Main Menu/Buttons/Play", "wait 1");
        Assert.Equal(4, LevelButtons());
        Do("tap UI/Level Menu/Back", "wait 1", "tap UI/Main Menu/Buttons/Settings", "wait 1");
        // The label joins the binary version 1.0.0 with the contents version as c1.
        Assert.Equal("Version 1.0.0 c1", Find<Text>("UI/Settings/Settings Panel/Version").text);
    }

    [Fact]
    public void OfflineTheCachedBundlesAreLoaded()
    {
        StartServer(Contents);
        BootToMain();
        // Restart reloads PlayerPrefs from their file, and ClearBundles drops the held objects.
        // The second boot therefore gets its four levels from the disk cache alone, with no server
        // to answer.
        server.Stop();
        Restart();
        ClearBundles();

        BootToMain();
        Do("tap UI/Main Menu/Buttons/Play", "wait 1");

        Assert.Equal(4, LevelButtons());
    }

    [Fact]
    public void AnUpdateForANewerBinaryPromptsAndSkipGoesToMain()
    {
        // The update info now names binary 1.1.0, newer than the game's 1.0.0, so Update shows the
        // store prompt instead of going on to Main.
        StartServerWithUpdateInfo("\"1.0.0\"", "\"1.1.0\"");
        Storage.Save("LanguageSelected", true);
        SceneManager.Build(SceneTable.LogoScene);
        Assert.True(Reach("Update", 5f));
        Host.Wait(2f);

        Assert.Equal("A new version is available on PlayStore. Please update the game.", Find<Text>("Update/Label").text);
        Do("tap Update/Buttons/Skip", "wait 0.1");
        Assert.Equal(SceneTable.MainScene, SceneManager.CurrentScene);
    }

    [Fact]
    public void TheServerClockSyncsAndPowerupStampsUseItsTime()
    {
        StartServer(Contents);
        // A fixed UTC time years away from the machine clock, so any stamp taken from local time
        // would fall far outside the ranges checked below.
        DateTime serverTime = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        server.ClockTime = serverTime;
        BootToMain();

        ServerClock clock = ServerClock.GetInstance();
        Assert.True(clock.IsSynced);
        // The synced clock may run at most three seconds past the server's time while the boot
        // completes.
        Assert.InRange((clock.Now.ToUniversalTime() - serverTime).TotalSeconds, 0, 3);
        Do("tap UI/Main Menu/Buttons/Play", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0",
            "wait 3", "tap UI/In Game Menu/Jokerball", "tap UI/In Game Menu/Launch", "wait 0.5");

        // The stored stamp holds an expiry. Subtracting the replenish minutes gives the moment the
        // powerup was used, which must lie within eight seconds of the server time.
        DateTime expiry = SecureTimestamp.GetExpiredAt((ulong)Storage.Load(Constants.StorageKeys.kJokerballPowerupTimestamp));
        DateTime created = expiry.AddMinutes(-JsonDataBase.GetInstance().ColorfillPreference.JokerballReplenishInMin);
        Assert.InRange((created.ToUniversalTime() - serverTime).TotalSeconds, 0, 8);
    }

    [Fact]
    public void AnUpdateForAShorterBinaryVersionIsDownloaded()
    {
        // "1.0.0" becomes "1.0". The shorter version string still lets the contents download, so
        // Main lists four levels.
        StartServerWithUpdateInfo("\"1.0.0\"", "\"1.0\"");
        BootToMain();
        Do("tap UI/Main Menu/Buttons/Play", "wait 1");

        Assert.Equal(4, LevelButtons());
    }

    [Fact]
    public void TheUpdaterCompletesOnceWithoutAProgressListener()
    {
        StartServer(Contents);

        // Started with no progress listener, the updater reports exactly one completion and no
        // error.
        Assert.Equal(new[] { 1, 0 }, RunUpdator());
        NoExceptions();
    }

    [Fact]
    public void AFailedLastDownloadIsReportedAsAnErrorOnly()
    {
        // The bundle list names "missing" instead of "levels", so the download fails. The updater
        // gives one error, no completion, and no cached update info.
        StartServerWithUpdateInfo("[\"levels\"]", "[\"missing\"]");

        Assert.Equal(new[] { 0, 1 }, RunUpdator());
        Assert.Null(Storage.Load("CACHE.UPDATEINFO.updateinfo_essential_v2"));
    }

    [Fact]
    public void APrizeSpanAcrossNewYearHoldsOnAJanuaryDay()
    {
        StartServer(Contents);
        // Server date 3 January 2031. A span from 20 December to 6 January with the end in the
        // next year must run from 20 December 2030 to 6 January 2031 to contain it.
        server.ClockTime = new DateTime(2031, 1, 3, 12, 0, 0, DateTimeKind.Utc);
        BootToMain();

        PrizesScriptableObject prizes = ScriptableObject.CreateInstance<PrizesScriptableObject>();
        prizes.dayStart = 20;
        prizes.monthStart = 12;
        prizes.dayEnd = 6;
        prizes.monthEnd = 1;
        prizes.endDateIsNextYear = true;
        DateTime now = ServerClock.GetInstance().Now;

        Assert.True(prizes.GetStartDateTime() < now && prizes.GetEndDateTime() > now);
    }

    [Fact]
    public void AStarRewardAddsItsStars()
    {
        Load(SceneTable.MainScene, 2f);
        PurchaseManager purchases = PotionaryGame.Get.ScoreManager.PurchaseManager;
        // Read before the reward so the check is relative to whatever star count Main loaded with.
        int stars = purchases.StarCount;

        StarCurrencyReward reward = new StarCurrencyReward();
        reward.Set(3);
        reward.ActivateReward(null);

        NoExceptions();
        Assert.Equal(stars + 3, purchases.StarCount);
        // Adding stars leaves product 3 locked.
        Assert.False(ProductManager.LoadProductSave(3).Unlocked);
    }

    [Fact]
    public void ALockedSelectedBallGivesWayToTheFirst()
    {
        Load(SceneTable.MainScene, 2f);
        ProductManager.ProductPageSettings options = ProductManager.GetProductPageOptions();
        // Index 2 is selected on purpose. After UpdateProductProgress the selection falls back to
        // index 0.
        options.selectedProductIndex = 2;

        ProductManager.UpdateProductProgress(PotionaryGame.Get.ProductAssets);

        NoExceptions();
        Assert.Equal(0, options.selectedProductIndex);
    }
}
