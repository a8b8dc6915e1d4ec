/*
 * Plays the Main scene's store and ad flows end to end through host commands. Helpers buy an item
 * with the billing answer set to paid, start a level, shoot balls into funnels to win or lose, and
 * retry from the result screen. Tests then check message text, panel visibility, the stored
 * interstitial counter, the interstitial count and star totals. Dispose resets the store answer
 * and stops any contents server LoadOnline started, so neither carries into the next test.
 */
using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using States;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The store and the ads in the Main scene, on the billing and ad stand-ins: the store answers
/// "not paid" unless a test itself makes it answer paid; an ad is watched a frame after it shows.
/// </summary>
public class StoreTests : SceneTest
{
    const string Store = "UI/IAP Store/";
    const string Yes = "tap UI/Message Panel/Window/Buttons/Yes";
    const string Ok = "tap UI/Message Panel/Window/Buttons/Ok";
    /// <summary>
    /// Slot 0 is the level index and slot 1 the button state. Level 2 active gives "UI/Level
    /// Menu/Levels/Button Root i2 level 2/Level Button Active(Clone) 2 level 2".
    /// </summary>
    const string Level = "UI/Level Menu/Levels/Button Root i{0} level {0}/Level Button {1}(Clone) {0} level {0}";

    ContentsServer server;

    static PotionaryGame Game { get { return PotionaryGame.Get; } }

    /// <summary>
    /// Reads the current state of the UI object's StateMachine, which tells success, fail, in-game
    /// and level-select screens apart.
    /// </summary>
    static StateID UIState { get { return Host.Find("UI").GetComponent<StateMachine>().CurrentStateID; } }

    static bool Showing(UIPanelManager.UIPanels panel)
    {
        // A panel counts as showing when any of its objects is active in the hierarchy.
        return Object.FindObjectOfType<UIPanelManager>().GetPanel(panel).Any(o => o.activeInHierarchy);
    }

    static string Message { get { return Find<Text>("UI/Message Panel/Window/Contents").text; } }

    static GameObject Banner { get { return com.fennenix.components.ads.OfflineAdsModule.GetInstance().BannerObject; } }

    static GameObject HouseInterstitial { get { return com.fennenix.components.ads.OfflineAdsModule.GetInstance().InterstitialAdvertObject; } }

    static int Stars { get { return Game.ScoreManager.PurchaseManager.StarCount; } }

    static int AdCount { get { return (int)Storage.Load(Constants.StorageKeys.kInterstitialAdvertCount); } }

    public override void Dispose()
    {
        StandInStore.ResetForTests();
        if (server != null) server.Stop();
        base.Dispose();
    }

    /// <summary>A (re)start online: the servers answer the Update scene's check, then Main starts and syncs its clock.</summary>
    void LoadOnline(DateTime? clock = null)
    {
        // The server is created once per test and reused when LoadOnline runs again after Restart.
        // Each call sets ClockTime, so a later call can move the served time forward.
        server = server ?? new ContentsServer(Path.Combine(Path.GetTempPath(), "store-tests-no-contents"));
        server.ClockTime = clock;
        server.Start();
        // The connectivity check starts before Main is built, with empty callbacks, and gets 0.1 s
        // to finish.
        CheckInternetConnectivity.GetInstance().BeginCheck(Resources.Load<AppPreference>("AppPreference").CICRESLink, () => { }, () => { });
        Host.Wait(0.1f);
        SceneManager.Build("Main");
        Host.Wait(1f);
        // Fails early unless the clock synced, since the double-star expiry test depends on server
        // time.
        Assert.True(ServerClock.GetInstance().IsSynced);
    }

    void Buy(string item)
    {
        // Turns on paid answers for this purchase; Dispose resets them through ResetForTests.
        StandInStore.AnswerPaidForTests(true);
        Do("tap UI/Main Menu/Buttons/Store", "wait 1", "tap " + Store + item, "wait 1", Yes, "wait 1");
        // The title must show the success text before the panel and store are closed.
        Assert.Equal("Thank you for your purchase!", Find<Text>("UI/Message Panel/Window/Title").text);
        Do(Ok, "wait 1", "tap " + Store + "Close", "wait 1");
    }

    void Play(int level, string state = "Active")
    {
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap " + string.Format(Level, level, state), "wait 3");
    }

    /// <summary>A launch whose ball the physics engine takes into a funnel of its colour (hit) or of another.</summary>
    void Shoot(bool hit)
    {
        // The colour is taken from the ball the launcher holds, read before the launch changes its
        // state.
        int colour = Object.FindObjectsOfType<Ball>().First(b => b == Game.Launcher.Ball).ColourType;
        // A hit picks a funnel of the same colour that still needs targets. A miss picks any
        // funnel of another colour.
        Funnel target = Object.FindObjectsOfType<Funnel>().First(f => hit ? f.ColourType == colour && f.GetCurrentTargetCount() > 0 : f.ColourType != colour);
        Do("tap UI/In Game Menu/Launch");
        Collider2D ball = Object.FindObjectsOfType<Ball>().Single(b => b.StateMachine.IsInState(StateID.kBallStateDefaultLaunched)).GetComponent<Collider2D>();
        // Physics is driven by hand. The launched ball first triggers the funnel entrance, then
        // collides with the funnel core, and 0.6 s are allowed for the result.
        PhysicsHost.Trigger(ball, target.Physics.GetComponentInChildren<FunnelEntrance>().GetComponent<Collider2D>(), true);
        PhysicsHost.Collide(ball, target.FunnelCore.FunnelCorePhysics.GetComponent<Collider2D>());
        Wait(0.6f);
    }

    /// <summary>
    /// Shoots hits until no target remains, then allows 2 s for the success screen.
    /// </summary>
    void Win()
    {
        while (Game.RemainingTargetCount > 0) Shoot(true);
        Wait(2f);
    }

    /// <summary>
    /// Misses until the pool is empty, declines more balls and asserts the fail screen.
    /// </summary>
    void Lose()
    {
        while (!Game.Launcher.IsPoolEmpty) Shoot(false);
        Do("wait 0.5", "tap UI/More Balls Menu/No Thanks", "wait 1");
        Assert.Equal(StateID.kGameMenuFail, UIState);
    }

    /// <summary>After a while on the result screen, turns down a prompt over it, if one is up, and plays the level again.</summary>
    void Retry()
    {
        Wait(2f);
        // A message panel may cover the result screen, so No is tapped first to reach Retry.
        if (Showing(UIPanelManager.UIPanels.kMessagePanel)) Do("tap UI/Message Panel/Window/Buttons/No", "wait 1");
        // Retry is looked up under the Success or Fail menu, whichever state the UI is in.
        Do("tap UI/" + (UIState == StateID.kGameMenuSuccess ? "Success" : "Fail") + " Menu/Buttons/Retry", "wait 3");
    }

    [Fact]
    public void TheStoreListsTheCatalogueAndANotPaidPurchaseGrantsNothing()
    {
        Load("Main", 2f);
        Do("tap UI/Main Menu/Buttons/Store", "wait 1");
        // Name and price are paired per entry, in catalogue order: the promotion first, then items
        // 0 to 2.
        Assert.Equal(new[] { "Holiday Pack $3.99", "Remove Ads $1.99", "Unlock Levels $2.99", "Double Stars $0.99" },
            new[] { "Promotion", "Item 0", "Item 1", "Item 2" }.Select(e => Find<Text>(Store + e + "/DisplayName").text + " " + Find<Text>(Store + e + "/DisplayPrice").text));

        Do("tap " + Store + "Item 0", "wait 1");
        Assert.Equal("Remove all ads from the game.", Message);
        // Tapped directly rather than through Do, so the loading panel can be checked before any
        // time passes.
        EventSystem.Tap(Host.Find("UI/Message Panel/Window/Buttons/Yes"));
        Assert.True(Showing(UIPanelManager.UIPanels.kLoading));
        Do("wait 1");

        Assert.Equal("The purchase did not go through.", Message);
        Assert.False(Showing(UIPanelManager.UIPanels.kLoading));
        Assert.True(Banner.activeInHierarchy);
        // A not-paid answer leaves the banner up and stores no ads-removed key.
        Assert.False(Storage.Exist(Constants.StorageKeys.KAdsRemoved));
    }

    [Fact]
    public void PaidRemoveAdsHidesTheBannerAndStopsInterstitials()
    {
        Load("Main", 2f);
        Buy("Item 0");
        Assert.False(Banner.activeInHierarchy);

        // The next level's first launch brings the count of levels before an interstitial to zero.
        Storage.Save(Constants.StorageKeys.kInterstitialAdvertCount, 1);
        // The interstitial count is taken before play. With ads removed it must not grow, even
        // though the stored counter reaches zero.
        int interstitials = AdvertisementWrapper.InterstitialCount;
        Play(0);
        Win();
        Wait(2f);
        Assert.Equal(0, AdCount);
        Assert.Equal(interstitials, AdvertisementWrapper.InterstitialCount);
        Assert.Equal("", Find<Text>("UI/Success Menu/Ad Plays").text);
    }

    [Fact]
    public void PaidUnlockLevelsUnlocksTheLevels()
    {
        Load("Main", 2f);
        Buy("Item 1");
        Do("tap UI/Main Menu/Buttons/Play", "wait 1");
        Assert.NotNull(Host.Find(string.Format(Level, 2, "Active")));
    }

    [Fact]
    public void PaidDoubleStarsDoubleTheStarGainUntilTheirStampExpires()
    {
        LoadOnline();
        Buy("Item 2");
        Play(0);
        Win();
        Assert.Equal(2 * Game.ScoreManager.CurrentLevelStarCount, Stars);

        int before = Stars;
        // Restart keeps the double-star timestamp in storage. The server clock is then set one
        // minute past its lifetime, so the next win adds only the level's own stars.
        Restart();
        Assert.True(Storage.Exist(Constants.StorageKeys.kDoubleStarTimestamp));
        LoadOnline(DateTime.UtcNow.AddMinutes(Constants.DoubleStar.kLifetimeInMin + 1));
        Play(1);
        Win();
        Assert.Equal(before + Game.ScoreManager.CurrentLevelStarCount, Stars);
    }

    [Fact]
    public void RestoreReportsThatTheStoreHasNothingToRestore()
    {
        Load("Main", 2f);
        Do("tap UI/Main Menu/Buttons/Store", "wait 1", "tap " + Store + "Restore", "wait 1");

        // With nothing owned, restore still reports success yet changes nothing: the banner stays
        // and level 1 stays locked.
        Assert.Equal("Your purchases have been restored.", Message);
        Assert.True(Banner.activeInHierarchy);
        Do(Ok, "wait 1", "tap " + Store + "Close", "wait 1", "tap UI/Main Menu/Buttons/Play", "wait 1");
        Assert.NotNull(Host.Find(string.Format(Level, 1, "Locked")));
    }

    [Fact]
    public void InterstitialsCountDownTheFirstIsTheHouseAdAndTheOfferFollowsTheSecond()
    {
        // A fresh start of the app: its count of interstitials starts at zero.
        AdvertisementWrapper.OptOutPromotingRemoveAds = false;
        Load("Main", 2f);
        Play(0);
        Win();
        // After the first win the counter shows 4 levels left. Four more wins bring it to zero and
        // show the house interstitial, counted as the first.
        Assert.Equal(4, AdCount);
        for (int i = 1; i < 5; i++) { Retry(); Win(); }
        Wait(2f);
        Assert.True(HouseInterstitial.activeInHierarchy);
        Assert.Equal(1, AdvertisementWrapper.InterstitialCount);

        // Closing the house ad starts a new cycle. Four wins, then a loss on the fifth level,
        // bring the second interstitial, which is not the house one.
        Do("tap HouseAds/Interstitial/Close");
        for (int i = 0; i < 4; i++) { Retry(); Win(); }
        Retry();
        Lose();
        Wait(2f);
        Assert.Equal(2, AdvertisementWrapper.InterstitialCount);
        Assert.False(HouseInterstitial.activeInHierarchy);

        // Five more wins bring the remove-ads offer, which is possible because
        // OptOutPromotingRemoveAds was cleared at the start.
        for (int i = 0; i < 5; i++) { Retry(); Win(); }
        Assert.Equal("Remove all ads for $1.99?", Message);
    }

    [Fact]
    public void TheExtraBallRunsItsAdThenAddsBalls()
    {
        Load("Main", 2f);
        Play(0);
        while (!Game.Launcher.IsPoolEmpty) Shoot(false);
        // Extra Ball is chosen once the pool is empty. The loading panel stays up while its ad
        // runs.
        Do("wait 0.5", "tap UI/More Balls Menu/Extra Ball", "wait 1");
        Assert.True(Showing(UIPanelManager.UIPanels.kLoading));
        Do("wait 2");
        Assert.Equal("Power-up activated!", Message);
        Do(Ok, "wait 1");
        Assert.Equal(StateID.kGameMenuInGame, UIState);
        // The ad's reward refills the emptied pool with three balls, and play returns to the
        // in-game state.
        Assert.Equal(3, Game.Launcher.BallPoolSize);
        Win();
        Assert.Equal(StateID.kGameMenuSuccess, UIState);
    }

    [Fact]
    public void FiveFailsOfferASkipThatRunsItsAdThenOpensTheNextLevel()
    {
        Load("Main", 2f);
        Play(0);
        Lose();
        // After five losses in a row on level 0, the skip offer appears. Accepting it runs the ad
        // and opens level index 1.
        for (int i = 1; i < 5; i++) { Retry(); Lose(); }
        Wait(2f);
        Assert.Equal("Stuck? Watch a video to skip this level.", Message);
        Do(Yes, "wait 2");
        Assert.Equal("Level unlocked!", Message);
        Do(Ok, "wait 3");
        Assert.Equal(1, Game.Level.Index);
    }

    [Fact]
    public void ALockedLevelUnlocksAfterItsAd()
    {
        Load("Main", 2f);
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap " + string.Format(Level, 1, "Locked"), "wait 1");
        Assert.Equal("Watch a video to unlock this level?", Message);
        Do(Yes, "wait 2");
        Assert.Equal("Level unlocked!", Message);
        Assert.True(LevelManager.LoadLevelSave(new LevelID(1, "Challenge")).Unlocked);

        // A second video within two seconds fails; the game goes on with the level still locked.
        Do(Ok, "wait 1", "tap " + string.Format(Level, 2, "Locked"), "wait 1", Yes, "wait 1");
        Assert.False(LevelManager.LoadLevelSave(new LevelID(2, "Challenge")).Unlocked);
        // After the failed second video, the UI is back on level select rather than in a level.
        Assert.Equal(StateID.kGameMenuLevelSelect, UIState);
    }

    [Fact]
    public void BonusStarsRunTheirAdThenAddStars()
    {
        Load("Main", 2f);
        Play(0);
        Win();
        int before = Stars;
        Do("tap UI/Success Menu/More Stars", "wait 3", Ok, "wait 1");
        // The gain must equal StarRewardCount, read after the reward is applied.
        Assert.Equal(before + Game.ScoreManager.PurchaseManager.StarRewardCount, Stars);
    }

    [Fact]
    public void AVideoRequestedWithinTwoSecondsOfTheLastFails()
    {
        Load("Main", 2f);
        Play(0);
        Win();
        EventSystem.Tap(Host.Find("UI/Success Menu/More Stars"));
        // Two taps in the same frame: the second request fails, the player sees the could-not-play
        // message, and LastErrorMessage stays null.
        EventSystem.Tap(Host.Find("UI/Success Menu/More Stars"));
        Do("wait 0.5");
        Assert.Null(AdvertisementWrapper.LastErrorMessage);
        Assert.Equal("The video could not be played.", Message);
    }

    [Fact]
    public void TheHouseBannerShowsAndOpensItsLink()
    {
        Load("Main", 2f);
        Assert.True(Banner.activeInHierarchy);
        Do("tap HouseAds/Banner");
        // Tapping the banner must open its ConnectedUrl, checked as the latest entry of
        // Application.OpenedURLs.
        Assert.Equal(Banner.GetComponent<UIBannerAD>().ConnectedUrl, Application.OpenedURLs.Last());
    }
}
