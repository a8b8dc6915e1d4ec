/*
 * Walks the menus of the Main scene through the test host and checks what each one shows, saves,
 * opens or logs. Network features run against a contents server rooted in a temp folder unique to
 * the test instance. Online starts that server and waits for the connectivity check, LoadOnline
 * restarts and loads Main with it, and Answer lets pending requests finish. Log messages received
 * during a test are kept in log, which the analytics, leaderboard and daily prize tests search.
 * Dispose unhooks the log handler, stops the server if one was started and deletes the temp
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using States;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The menus around the game in the Main scene: ball shop, daily prize, settings, power-ups,
/// rate-us, announcements, share, leaderboard, error report, double stars and analytics.
/// </summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Host command for the message panel's Ok button, used after purchases, prizes and notices.
    /// </summary>
    const string Ok = "tap UI/Message Panel/Window/Buttons/Ok";

    /// <summary>
    /// Temp folder unique to each test instance and used as the contents server's root; Dispose
    /// deletes it if it was created.
    /// </summary>
    readonly string contents = Path.Combine(Path.GetTempPath(), "menu-contents-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Log conditions in arrival order since the constructor; tests search it for analytics and
    /// social lines.
    /// </summary>
    readonly List<string> log = new List<string>();
    /// <summary>
    /// Stays null until Online first starts it, then is reused for the rest of the test.
    /// </summary>
    GameServerStandIn.ContentsServer server;

    public MenuTests()
    {
        // Hooked in the constructor so the messages from the first Load are captured as well.
        Application.logMessageReceived += Record;
    }

    /// <summary>
    /// Undoes the constructor's hook before the base cleanup. The server is stopped only if a test
    /// went online, and the folder is removed only if something created it.
    /// </summary>
    public override void Dispose()
    {
        Application.logMessageReceived -= Record;
        if (server != null) server.Stop();
        if (Directory.Exists(contents)) Directory.Delete(contents, true);
        base.Dispose();
    }

    /// <summary>
    /// Keeps only the message text and drops the stack trace and log type.
    /// </summary>
    void Record(string condition, string stackTrace, LogType type) { log.Add(condition); }

    /// <summary>
    /// The game's servers are up and the connectivity check (the Update scene's) has resolved their
    /// address, so the server clock that Main starts can sync.
    /// </summary>
    void Online()
    {
        // A second call reuses the running server, so a test can go online again after a restart.
        if (server == null)
        {
            server = new GameServerStandIn.ContentsServer(contents);
            server.Start();
        }
        // Both callbacks set answered, so the wait ends on success or failure, with Answer
        // repeated until one of them has run.
        bool answered = false;
        // The address checked comes from the AppPreference resource.
        CheckInternetConnectivity.GetInstance().BeginCheck(Resources.Load<AppPreference>("AppPreference").CICRESLink, () => answered = true, () => answered = true);
        while (!answered) Answer();
    }

    /// <summary>A (re)start online: Main loads with the servers up and its clock synced.</summary>
    void LoadOnline()
    {
        // The restart comes before the check so the fresh state sees the servers up. Answer after
        // Load lets the clock that Main starts finish syncing.
        Relaunch();
        Online();
        Load("Main");
        Answer();
    }

    /// <summary>The servers answer the requests made so far, and the game reads the answers.</summary>
    static void Answer()
    {
        // Waits on pending web requests with 5000 as WaitForPending's limit, then half a second
        // more for the game to handle the replies.
        WWW.WaitForPending(5000);
        Wait(0.5f);
    }

    static PotionaryGame Game { get { return PotionaryGame.Get; } }

    static StateID UIState { get { return Host.Find("UI").GetComponent<StateMachine>().CurrentStateID; } }

    /// <summary>The shop's button of a ball (a button re-made for a new state has a shorter name).</summary>
    static UIProductButton Ball(int index)
    {
        // Finds the button root by position and asset index, then whichever UIProductButton sits
        // under it, whatever its current name.
        return Host.Find("UI/Shop/Products/Button Root i" + index + " asset " + index).GetComponentInChildren<UIProductButton>();
    }

    /// <summary>
    /// The tap command is built from the button's current path, because a re-made button has a
    /// different name.
    /// </summary>
    static string TapBall(int index) { return "tap " + Host.PathOf(Ball(index).transform); }

    /// <summary>
    /// The button's type, read as a product save state.
    /// </summary>
    static Constants.ProductSaveState BallState(int index) { return (Constants.ProductSaveState)Ball(index).ButtonType; }

    static string Text(string path) { return Find<Text>(path).text; }

    /// <summary>Stars as the player earned them.</summary>
    static void GiveStars(int stars) { Game.ScoreManager.PurchaseManager.starCurrency.AddAmount(stars); }

    /// <summary>A restart: nothing stays in memory, the saved data is read again and Main is loaded anew.</summary>
    void RestartToMain()
    {
        // The restart comes before Load, so Main starts over from the saved data.
        Relaunch();
        Load("Main");
    }

    static void Relaunch()
    {
        Restart();
        Messenger.ClearEventMessenger();
    }

    [Fact]
    public void ABallBoughtWithStarsIsOwnedSelectedAndKeptAfterARestart()
    {
        // Without stars, tapping ball 1 shows the not-enough-stars message; after 12 stars are
        // given, a tap and Ok buy it.
        Load("Main");
        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        Do(TapBall(1), "wait 1");
        Assert.Equal("You need more stars to unlock this ball.", Text("UI/Message Panel/Window/Contents").Trim());
        Do(Ok, "wait 1");

        GiveStars(12);
        Do(TapBall(1), "wait 1", Ok, "wait 1");

        Assert.Equal(StateID.kGameMenuShop, UIState);
        // 12 stars given and 7 left after the purchase, so ball 1 costs 5 here.
        Assert.Equal(7, Game.ScoreManager.PurchaseManager.StarCount);
        Assert.Equal(Constants.ProductSaveState.kSelected, BallState(1));
        // An owned ball's price is drawn dimmed, even with stars enough for it.
        Assert.Equal(0.8f, Ball(1).GetComponent<Image>().color.a, 3);
        // The shop is closed before the restart.
        Do("tap UI/Shop/Close", "wait 1");

        // After the restart ball 1 is still selected and the total still reads 7, so both the
        // purchase and the spending were saved.
        RestartToMain();
        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        Assert.Equal(Constants.ProductSaveState.kSelected, BallState(1));
        Assert.Equal("7", Text("UI/Shop/Stars/Total"));
    }

    /// <summary>Plays level 1 to its win: each ball enters a funnel of its colour.</summary>
    void WinFirstLevel()
    {
        // Opens level 0 through the menus, then repeats one hit per remaining target: launch, find
        // the one default-launched ball, pick a matching funnel that still wants a ball, deliver
        // the entrance trigger and then the core collision. Only default launches are searched, so
        // a joker chosen beforehand would make Single throw.
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0", "wait 3");
        while (Game.RemainingTargetCount > 0)
        {
            Do("tap UI/In Game Menu/Launch");
            Ball ball = Object.FindObjectsOfType<Ball>().Single(b => b.StateMachine.IsInState(StateID.kBallStateDefaultLaunched));
            Funnel funnel = Object.FindObjectsOfType<Funnel>().First(f => f.ColourType == ball.ColourType && f.GetCurrentTargetCount() > 0);
            PhysicsHost.Trigger(ball.GetComponent<Collider2D>(), funnel.Physics.GetComponentInChildren<FunnelEntrance>().GetComponent<Collider2D>(), true);
            PhysicsHost.Collide(ball.GetComponent<Collider2D>(), funnel.FunnelCore.FunnelCorePhysics.GetComponent<Collider2D>());
            Wait(0.6f);
        }
        // Two seconds for the success screen after the last hit.
        Wait(2f);
        NoExceptions();
    }

    [Fact]
    public void ABallWhoseConditionAWinMeetsUnlocksFlashesAsNewAndIsSelected()
    {
        Load("Main");
        WinFirstLevel();

        // Winning level 1 unlocks product 2.
        Assert.True(ProductManager.LoadProductSave(2).Unlocked);
        Do("tap UI/Success Menu/Buttons/Home", "wait 3");
        // Back on the main menu, the shop button flashes; inside the shop, ball 2 is selected and
        // its own Flash image is on.
        Assert.True(Find<Image>("UI/Main Menu/Buttons/Shop/Flash").enabled);
        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        Assert.Equal(Constants.ProductSaveState.kSelected, BallState(2));
        Assert.True(Ball(2).transform.Find("Flash").GetComponent<Image>().enabled);

        // Kept without the shop being closed: after a restart the launcher has that ball.
        RestartToMain();
        // After the restart, level 0's button is the Completed one, and the launcher's sprite name
        // shows ball 2 in use.
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Completed(Clone) 0 level 0", "wait 3");
        Assert.Equal("ball_02", Game.Launcher.Ball.SprRenderer.sprite.name);
    }

    [Fact]
    public void ChoosingAnOwnedBallIsKeptWhenTheShopClosesAndGivesTheLauncherItsLook()
    {
        Load("Main");
        // Ball 1 is saved as owned before the shop opens, so a tap selects it without buying.
        var owned = new ProductManager.ProductSaveData(1);
        owned.SetData(1, true);
        ProductManager.SaveProduct(owned);

        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        Do(TapBall(1), "wait 0.5");
        Assert.Equal(Constants.ProductSaveState.kSelected, BallState(1));
        // Selecting ball 1 drops ball 0 back to merely unlocked.
        Assert.Equal(Constants.ProductSaveState.kUnlocked, BallState(0));
        Do("tap UI/Shop/Close", "wait 1");

        RestartToMain();
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0", "wait 3");
        // After a restart and the start of level 0, both the ball's sprite and its launch clip are
        // ball 1's.
        Assert.Equal("ball_01", Game.Launcher.Ball.SprRenderer.sprite.name);
        Assert.Equal("ball_launch_01", Game.Launcher.Ball.AudioClipLaunch.name);
    }

    [Fact]
    public void TheDailyPrizeSpinsOnTheSyncedClockPaysItsSegmentAndWaitsItsCoolDown()
    {
        Load("Main");
        // Offline first, the daily prize panel shows the cannot-reach message.
        Do("tap UI/Main Menu/Buttons/Daily Prize", "wait 1");
        Assert.Equal("Cannot reach the server. Please try again later.", Text("UI/Daily Prize/Message"));
        Do("tap UI/Daily Prize/Back", "wait 1");

        LoadOnline();
        Assert.True(ServerClock.GetInstance().IsSynced);
        int stars = Game.ScoreManager.PurchaseManager.StarCount;
        Do("tap UI/Main Menu/Buttons/Daily Prize", "wait 1");
        // The labels of the eight wheel segments are read before the spin, so a star prize can be
        // parsed from the won segment's text.
        string[] prizes = Enumerable.Range(0, 8).Select(i => Text("UI/Daily Prize/Wheel/Segment " + i)).ToArray();
        // Spin, six seconds for the wheel, then Ok on the result.
        Do("tap UI/Daily Prize/Spin", "wait 6", Ok, "wait 1");

        // Segment 0 is the mystery prize: the ball linked to the wheel; the others pay their stars.
        int won = int.Parse(log.Last(l => l.StartsWith("Analytics.CustomEvent: DailyPrizeWon")).Split("result").Last().TrimEnd('}'));
        if (won == 0)
            Assert.True(ProductManager.LoadProductSave(3).Unlocked);
        else
            Assert.Equal(stars + int.Parse(prizes[won]), Game.ScoreManager.PurchaseManager.StarCount);

        // The server clock is moved one minute ahead. After a fresh online load the spin is on
        // cool-down, and its timer starts with 23hours 59mins.
        server.ClockTime = DateTime.UtcNow.AddMinutes(1);
        LoadOnline();
        Do("tap UI/Main Menu/Buttons/Daily Prize", "wait 1");
        Assert.Equal("Next spin in", Text("UI/Daily Prize/Message"));
        Assert.StartsWith("23hours 59mins", Text("UI/Daily Prize/Timer/Label").Trim());
    }

    /// <summary>
    /// The volume of every AudioSource under the path, children included.
    /// </summary>
    static float[] Volumes(string path) { return Host.Find(path).GetComponentsInChildren<AudioSource>().Select(a => a.volume).ToArray(); }

    [Fact]
    public void SettingsTurnTheMusicAndSoundOffChangeTheBackgroundAndKeepThemAfterARestart()
    {
        Load("Main");
        Do("tap UI/Main Menu/Buttons/Settings", "wait 1");
        Assert.Equal("Version 1.0.0", Text("UI/Settings/Settings Panel/Version"));
        // BGM, SFX and Light are toggled once each, and Contact opens a mail link, checked through
        // the last opened URL.
        Do("tap UI/Settings/Settings Panel/BGM", "tap UI/Settings/Settings Panel/SFX", "tap UI/Settings/Settings Panel/Light",
            "tap UI/Settings/Settings Panel/Contact");

        // The music has one source and the SFX player three, all muted.
        Assert.Equal(new[] { 0f }, Volumes("Services/Music"));
        Assert.Equal(new[] { 0f, 0f, 0f }, Volumes("Services/SFX Player"));
        // Background colour expected for the light theme.
        Color light = new Color(0.92f, 0.92f, 0.9f, 1f);
        Assert.Equal(light, Camera.main.backgroundColor);
        Assert.Equal("mailto:support@example.com", Application.OpenedURLs.Last());

        // After a restart the settings hold: the sources are still muted and the background still
        // light.
        RestartToMain();
        Assert.Equal(new[] { 0f }, Volumes("Services/Music"));
        Assert.Equal(new[] { 0f, 0f, 0f }, Volumes("Services/SFX Player"));
        Assert.Equal(light, Camera.main.backgroundColor);
        // Tapping SFX again sets all three sources back to volume 1, while BGM still shows Off.
        Do("tap UI/Main Menu/Buttons/Settings", "wait 1", "tap UI/Settings/Settings Panel/SFX");
        Assert.Equal("Off", Text("UI/Settings/Settings Panel/BGM/Off"));
        Assert.Equal(new[] { 1f, 1f, 1f }, Volumes("Services/SFX Player"));

        // Language switches to the Locale scene.
        Do("tap UI/Settings/Settings Panel/Language", "wait 0.1");
        Assert.Equal("Locale", UnityEngine.SceneManagement.SceneManager.CurrentScene);
    }

    [Fact]
    public void ThePowerUpsPanelShowsTheRechargeRefillsByAdAndItsBackKeyReturns()
    {
        LoadOnline();
        // Uses the joker in a level and goes home, so only the joker's recharge starts.
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0", "wait 3",
            "tap UI/In Game Menu/Jokerball", "tap UI/In Game Menu/Launch", "wait 1", "tap UI/In Game Menu/Pause", "wait 0.5", "tap UI/Pause Menu/Home", "wait 3");

        Do("tap UI/Main Menu/Buttons/Power-ups", "wait 1");
        // Rollback reads Ready, while the joker's timer reads a value beginning with 29mins.
        Assert.Equal("Ready", Text("UI/Power-ups/Rollback/Timer/Label"));
        Assert.StartsWith("29mins", Text("UI/Power-ups/Jokerball/Timer/Label").Trim());
        // Refill plays an ad, and three seconds later the joker reads Ready.
        Do("tap UI/Power-ups/Jokerball/Timer/Refill", "wait 3");
        Assert.Equal("Ready", Text("UI/Power-ups/Jokerball/Timer/Label"));

        // The back key leaves the power-ups panel for the main menu, and the panel can be opened
        // again afterwards.
        Do("back", "wait 1");
        Assert.Equal(StateID.kGameMenuMain, UIState);
        Do("tap UI/Main Menu/Buttons/Power-ups", "wait 1");
        Assert.Equal(StateID.kGameMenuPowerup, UIState);
    }

    [Fact]
    public void TheServersAnnouncementsShowOnceEachOverTheMainMenuAndAStarGiftPays()
    {
        // The gift's data is the '[encoded]' prefix plus Base64 of UTF-8 text made of a title and
        // a content-add of 5 stars.
        string gift = "[encoded]" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("A gift:runtime_content_add:star:5"));
        Directory.CreateDirectory(Path.Combine(contents, "Android"));
        // Written under the Android folder before LoadOnline starts the server, so the first
        // online load fetches both announcements.
        File.WriteAllText(Path.Combine(contents, "Android", "announcements.json"),
            "[{\"ID\": \"news\", \"Title\": \"New levels\", \"Contents\": \"Three new levels.\", \"Data\": \"\"},"
            + " {\"ID\": \"gift\", \"Title\": \"\", \"Contents\": \"\", \"Data\": \"" + gift + "\"}]");
        LoadOnline();

        // The plain announcement shows first. Closing it shows the gift, whose title is the text
        // before the first colon and which pays 5 stars.
        UIAnnouncementView view = Object.FindObjectOfType<UIAnnouncementView>();
        Assert.True(view.IsShown);
        Assert.Equal("New levels", Text("UI/Announcement/Window/Title"));
        Do("tap UI/Announcement/Window/Close", "wait 1");
        Assert.Equal("A gift", Text("UI/Announcement/Window/Title"));
        Assert.Equal(5, Game.ScoreManager.PurchaseManager.StarCount);
        Do("tap UI/Announcement/Window/Close", "wait 1");
        Assert.False(view.IsShown);

        // A second online load shows neither announcement again and pays no more stars.
        LoadOnline();
        Assert.False(Object.FindObjectOfType<UIAnnouncementView>().IsShown);
        Assert.Equal(5, Game.ScoreManager.PurchaseManager.StarCount);
    }

    [Fact]
    public void RateUsAsksOnTheMainMenuAndYesSavesTheFlagAndOpensTheStore()
    {
        Load("Main");
        // After 60 seconds on the main menu the rate-us question appears, and Yes opens the store
        // link.
        Wait(60f);
        Assert.Equal("Enjoying the game? Please rate us!", Text("UI/Message Panel/Window/Contents"));
        Do("tap UI/Message Panel/Window/Buttons/Yes", "wait 1");
        Assert.Equal("https://apps.example.com/android/funnels", Application.OpenedURLs.Last());

        // After a restart and another minute no panel appears, so the Yes was saved.
        RestartToMain();
        Wait(60f);
        Assert.Null(Host.Find("UI/Message Panel"));
    }

    [Fact]
    public void ShareHandsTheTextTheLinkAndTheWrittenIconToTheShareSheet()
    {
        Load("Main");
        Do("tap UI/Main Menu/Buttons/Share");

        // Reads the last share recorded on the NativeShare instance: body text, link, and an icon
        // file that must exist on disk.
        NativeShare share = NativeShare.GetInstance();
        Assert.Equal("Play with me! ", share.LastBody);
        Assert.Equal("https://apps.example.com/android/funnels", share.LastUrl);
        Assert.True(File.Exists(share.LastImagePath));
    }

    [Fact]
    public void TheHelpsShopPageOpensTheShop()
    {
        Load("Main");
        // Two Next taps reach the help's third page, whose Demo button opens the shop here.
        Do("tap UI/Main Menu/Buttons/Help", "wait 1", "tap UI/Help/Window/Next", "tap UI/Help/Window/Next", "tap UI/Help/Window/Demo", "wait 1");
        Assert.Equal(StateID.kGameMenuShop, UIState);
    }

    [Fact]
    public void TheLeaderboardShowsTheScoresThatTheSignedInPlayersWinReported()
    {
        Load("Main");
        WinFirstLevel();
        // The score saved for level 0 after the win; the leaderboard log line must report it with
        // one level completed.
        int score = LevelManager.LoadLevelSave(new LevelID(0, "Challenge")).Score;
        Do("tap UI/Success Menu/Buttons/Home", "wait 3", "tap UI/Main Menu/Buttons/Leaderboard", "wait 1");
        // Matches a whole log line: each leaderboard id with its value, the two joined by ', '.
        Assert.Contains("Social.ShowLeaderboardUI: " + GPGSIds.leaderboard_challenge_score_leaderboard + "=" + score
            + ", " + GPGSIds.leaderboard_total_levels_completed + "=1", log);
    }

    [Fact]
    public void TheBackKeyOnTheMainMenuAsksAndYesQuits()
    {
        Load("Main");
        Do("back", "wait 1");
        Assert.Equal("Quit the game?", Text("UI/Message Panel/Window/Contents").Trim());
        // Execute returns false for the Yes tap, which the test takes as the game quitting.
        Assert.False(Host.Execute("tap UI/Message Panel/Window/Buttons/Yes"));
    }

    [Fact]
    public void AnErrorThatSentTheGameBackToMainIsReportedOnce()
    {
        // Set before Main loads, so the error report opens at full scale with the body naming
        // error 0010.
        ObjectHolder.GetInstance().LastExceptionObject = new DuplicatedSortTargetException();
        Load("Main");
        Assert.Equal(Vector3.one, Host.Find("UI/Error Report").transform.localScale);
        Assert.Equal("Something went wrong (error 0010). Please let us know.", Text("UI/Error Report/Body"));
        // Continue opens the support mail and hides the report by scaling it to zero. After a
        // restart it stays hidden, so it is reported only once.
        Do("tap UI/Error Report/Continue");
        Assert.Equal("mailto:support@example.com", Application.OpenedURLs.Last());
        Assert.Equal(Vector3.zero, Host.Find("UI/Error Report").transform.localScale);

        RestartToMain();
        Assert.Equal(Vector3.zero, Host.Find("UI/Error Report").transform.localScale);
    }

    [Fact]
    public void TheMainMenuCountsDownTheDoubleStars()
    {
        // As a double-star purchase stamps it.
        Storage.Save(Constants.StorageKeys.kDoubleStarTimestamp, SecureTimestamp.Create(DateTime.Now, Constants.DoubleStar.kLifetimeInMin));

        // The stamp uses the double-star lifetime. Right after loading, the main menu timer starts
        // with 3hours 59mins and the progress bar is filled at most 0.01.
        LoadOnline();
        Assert.StartsWith("3hours 59mins", Text("UI/Main Menu/Double Star/Timer/Label").Trim());
        Assert.InRange(Find<Image>("UI/Main Menu/Double Star/Progress").fillAmount, 0f, 0.01f);
    }

    [Fact]
    public void AWinAndASkipAreReportedToAnalytics()
    {
        Load("Main");
        WinFirstLevel();
        // Winning fires the completed-level event and the generic gameplay event with the unlocked
        // level, the progress and the owned ball.
        Assert.Contains("Analytics.CustomEvent: ChallengeLevelCompleted {level=level1}", log);
        Assert.Contains("Analytics.CustomEvent: GamePlayGeneric {levelUnlocked=level1, levelProgress=level1, ballOwned=ball2}", log);
        // The success screen comes back after a message panel; the win is still reported once.
        Do("tap UI/Success Menu/More Stars", "wait 3", Ok, "wait 1");
        Assert.Single(log, l => l.StartsWith("Analytics.CustomEvent: GamePlayGeneric"));
        ForgetTheLastVideo();

        // Tapping locked level 2 offers a skip, and Yes skips the level and reports
        // ChallengeLevelSkipped.
        Do("tap UI/Success Menu/Buttons/Home", "wait 3", "tap UI/Main Menu/Buttons/Play", "wait 1",
            "tap UI/Level Menu/Levels/Button Root i2 level 2/Level Button Locked(Clone) 2 level 2", "wait 1",
            "tap UI/Message Panel/Window/Buttons/Yes", "wait 2");
        Assert.Contains("Analytics.CustomEvent: ChallengeLevelSkipped {level=level2}", log);
    }

    [Fact]
    public void JokerballCheckedAfterRollbackLeavesTheLaunchButtonAndMessagesShowAtTheLabelsSize()
    {
        Load("Main");
        // Choosing Jokerball after Rollback removes the Trigger Powerup button and brings Launch
        // back.
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0", "wait 3",
            "tap UI/In Game Menu/Rollback", "tap UI/In Game Menu/Jokerball");
        Assert.NotNull(Host.Find("UI/In Game Menu/Launch"));
        Assert.Null(Host.Find("UI/In Game Menu/Trigger Powerup"));
        Do("tap UI/In Game Menu/Launch", "wait 0.1");
        // Launching then gives exactly one joker-launched ball.
        Assert.Single(Object.FindObjectsOfType<Ball>(), b => b.StateMachine.IsInState(StateID.kBallStateJokerLaunched));

        // A game-info message goes to the in-game Messages. Exactly one UIText has non-empty text,
        // and its maximum resize size must be 60.
        MessageManager.Get.DisplayMessage2("Go", Constants.UIMessageBehaviours.kGameInfo);
        Wait(0.1f);
        UIText shown = Host.Find("UI/In Game Menu/Messages").GetComponentsInChildren<UIText>().Single(t => t.GetComponent<Text>().text != "");
        Assert.Equal(60, shown.ResizeTextMaxSize);
    }

    [Fact]
    public void AMessageSetOverAnAutoHidingOneStaysAndTheShopOpensAgainAfterAMenuCancel()
    {
        Load("Main");
        bool hidden = false;
        // The first message hides itself after one second and sets hidden; half a second in, a
        // second message is set on the same panel.
        var first = UIMessagePanelView.CreateNotifyMessageView("", "First");
        first.AutoHideAfterSeconds = 1f;
        first.AutoHideAction = args => hidden = true;
        Messenger.SendEvent(Events.kShowMessagePanel, new EventData(first));
        Wait(0.5f);
        Object.FindObjectOfType<UIMessagePanelView>().SetViewInfo(UIMessagePanelView.CreateNotifyMessageView("", "Second"));
        // Well past the first message's deadline, its auto-hide has not run and the panel shows
        // the second message.
        Wait(2f);
        Assert.False(hidden);
        Assert.Equal("Second", Text("UI/Message Panel/Window/Contents"));
        Do(Ok, "wait 1");

        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        // A menu cancel sent while the shop is open must not stop the shop from opening again, and
        // Close still returns to the main menu.
        Messenger.SendEvent(Events.kMenuCancel);
        Do("wait 1", "tap UI/Main Menu/Buttons/Shop", "wait 1");
        Assert.Equal(StateID.kGameMenuShop, UIState);
        Do("tap UI/Shop/Close", "wait 1");
        Assert.Equal(StateID.kGameMenuMain, UIState);
    }

    [Fact]
    public void ThePowerUpRefilledByAnAdIsReadyEvenWhenItsTimerRunsOutOrThePanelIsLeftDuringTheWait()
    {
        LoadOnline();
        // Taking the second argument as minutes, 2.0 / 60 gives the joker a two-second recharge
        // that runs out during the refill's wait, and the rollback gets ten minutes.
        Storage.Save(Constants.StorageKeys.kJokerballPowerupTimestamp, SecureTimestamp.Create(ServerClock.GetInstance().Now, 2.0 / 60));
        Storage.Save(Constants.StorageKeys.kRollbackPowerupTimestamp, SecureTimestamp.Create(ServerClock.GetInstance().Now, 10.0));
        Do("tap UI/Main Menu/Buttons/Power-ups", "wait 0.5", "tap UI/Power-ups/Jokerball/Timer/Refill", "wait 3");

        // After the refill no loading panel is left, audio is unpaused and the joker's timestamp
        // is gone.
        Assert.Null(Host.Find("UI/Loading"));
        Assert.False(AudioListener.pause);
        Assert.False(Storage.Exist(Constants.StorageKeys.kJokerballPowerupTimestamp));

        ForgetTheLastVideo();
        // Backing out of the panel during the rollback's refill wait still completes the refill.
        Do("tap UI/Power-ups/Rollback/Timer/Refill", "wait 0.5", "back", "wait 3");
        Assert.Null(Host.Find("UI/Loading"));
        Assert.False(AudioListener.pause);
        Assert.False(Storage.Exist(Constants.StorageKeys.kRollbackPowerupTimestamp));
    }

    [Fact]
    public void APowerUpUsedBeforeTheClockSyncsStartsItsRechargeOnceItDoes()
    {
        Load("Main");
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0", "wait 3",
            "tap UI/In Game Menu/Jokerball", "tap UI/In Game Menu/Launch", "wait 1");
        // With no synced clock, using the joker writes no recharge timestamp.
        Assert.False(Storage.Exist(Constants.StorageKeys.kJokerballPowerupTimestamp));

        // Going online and retrying the sync then writes the pending timestamp.
        Online();
        ServerClock.GetInstance().RetrySync();
        Answer();
        Wait(1f);
        Assert.True(Storage.Exist(Constants.StorageKeys.kJokerballPowerupTimestamp));
    }

    [Fact]
    public void TheMysterySegmentOfASeasonalWheelUnlocksTheLinkedBall()
    {
        // A prize set forced active from the 1st of month 1 to the same day the next year, with a
        // mystery prize of weight 1 and an empty linked-product list.
        var seasonal = ScriptableObject.CreateInstance<PrizesScriptableObject>();
        seasonal.forceUseDuringGivenTimeSpan = true;
        seasonal.dayStart = seasonal.monthStart = seasonal.dayEnd = seasonal.monthEnd = 1;
        seasonal.endDateIsNextYear = true;
        seasonal.mysteryPrize = new PrizesScriptableObject.Prize { weight = 1 };
        seasonal.linkedPrizeProductIndices = new int[0];
        // Installed as the only prize collection before loading; the finally block clears it so
        // later tests don't see it.
        ObjectHolder.GetInstance().PrizeCollectionAssetBundleObjects = new Object[] { seasonal };
        try
        {
            LoadOnline();
            Do("tap UI/Main Menu/Buttons/Daily Prize", "wait 1", "tap UI/Daily Prize/Spin", "wait 6", Ok, "wait 1");
            // The spin must unlock product 3.
            Assert.True(ProductManager.LoadProductSave(3).Unlocked);
        }
        finally
        {
            ObjectHolder.GetInstance().PrizeCollectionAssetBundleObjects = null;
        }
    }

    [Fact]
    public void TheShopFillsWithAShortSortOrderAndAProductThatHasNoSave()
    {
        Load("Main");
        ProductSelectionFiller filler = Host.Find("UI").GetComponentInChildren<ProductSelectionFiller>(true);
        // Replaces the filler's private sort order with just two categories: star cost, then none.
        typeof(ProductSelectionFiller).GetField("productSortOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(filler, new List<ProductSelectionFiller.ProductUnlockCategory> { ProductSelectionFiller.ProductUnlockCategory.kStarCost, ProductSelectionFiller.ProductUnlockCategory.kNone });
        GiveStars(12);
        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        // With 12 stars, ball 1's button is drawn at full alpha.
        Assert.Equal(1f, Host.Find("UI/Shop/Products").GetComponentsInChildren<UIProductButton>().Single(b => b.MyAsset.index == 1).GetComponent<Image>().color.a);

        // A product with index -1 has no save. It is added before the restart and again after it,
        // and the shop must still open.
        var noSave = ScriptableObject.CreateInstance<ProductScriptableObject>();
        noSave.index = -1;
        Game.ProductAssets.Add(noSave);
        RestartToMain();
        Game.ProductAssets.Add(noSave);
        Do("tap UI/Main Menu/Buttons/Shop", "wait 1");
        Assert.Equal(StateID.kGameMenuShop, UIState);
    }

    [Fact]
    public void TheMenuTransitionInShowsItsPanelFromBlack()
    {
        Load("Main");
        StateMachine ui = Host.Find("UI").GetComponent<StateMachine>();
        // The SimpleGraphic added to the UI object is the overlay the transition sets.
        SimpleGraphic overlay = ui.gameObject.AddComponent<SimpleGraphic>();
        // The transition state is fetched, given its final state and panels, then entered. On
        // entry the overlay is fully opaque and the settings panel exists.
        ui.SetNextState(StateID.kGameMenuTransitionIn);
        var transition = (GameStateMenuTransitionIn)ui.GetNextState();
        transition.SetFinalState(StateID.kGameMenuSettings);
        transition.SetPanels(UIPanelManager.UIPanels.kMainMenu, UIPanelManager.UIPanels.kSettings);
        ui.ChangeState(transition);
        Assert.Equal(1f, overlay.color.a);
        Assert.NotNull(Host.Find("UI/Settings"));
    }

    [Fact]
    public void PartsNoSceneReachesAnswerPlainInput()
    {
        // A track asked about before the audio source has a clip is not playing.
        AudioController audio = new GameObject("Audio").AddComponent<AudioController>();
        // A fresh AudioController with no clip on its source reports the music track as not
        // playing.
        Wait(0.1f);
        Assert.False(audio.IsPlayingTrack(Resources.Load<AudioClip>("Audio/music")));

        // A timer whose destination has passed fires its expiry once.
        GameObject timerObject = new GameObject("Timer");
        // Kept inactive until the labels and a destination three seconds in the past are set, then
        // activated.
        timerObject.SetActive(false);
        TimerPanel timer = timerObject.AddComponent<TimerPanel>();
        timer.Components = new TimerPanel.ComponentGroups { Label = new GameObject("Label").AddComponent<Text>(), NotReady = new GameObject("Not Ready").AddComponent<Image>() };
        timer.DestinationTime = DateTime.Now.AddSeconds(-3);
        int expired = 0;
        timer.WhenTimerExpiredAction = () => expired++;
        timerObject.SetActive(true);
        // Three seconds of updates must fire the expiry exactly once.
        Wait(3f);
        Assert.Equal(1, expired);

        // A prefab-only panel loads its object.
        UIPanelManager manager = new GameObject("Panels").AddComponent<UIPanelManager>();
        // A panel with only a prefab path and an empty object array loads index 0 from the prefab.
        UIPanel panel = new UIPanel(UIPanelManager.UIPanels.kLoading, manager);
        typeof(UIPanel).GetField("prefabPaths", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(panel, new List<string> { "Prefabs/UI/Panels/Loading" });
        typeof(UIPanel).GetField("panelObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(panel, new GameObject[0]);
        Assert.NotNull(panel.GetPanelObject(0, manager));

        // A message behaviour whose asset is missing is asked for twice.
        GameObject messagesObject = new GameObject("Messages");
        // The manager starts inactive so its path map, with one key mapped to a path expected to
        // hold no asset, is in place before activation.
        messagesObject.SetActive(false);
        MessageManager messages = messagesObject.AddComponent<MessageManager>();
        typeof(MessageManager).GetField("messageBehaviourPaths", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(messages, JsonUtility.FromJson<UIMessageBehaviourPathDictionary>("{\"_Keys\": [1], \"_Values\": [\"Data/Messages/None\"]}"));
        messagesObject.SetActive(true);
        // Both lookups return null; the second call must not fail after the first found nothing.
        Assert.Null(MessageManager.GetBehaviour(Constants.UIMessageBehaviours.kGameInfo));
        Assert.Null(MessageManager.GetBehaviour(Constants.UIMessageBehaviours.kGameInfo));
    }
}
