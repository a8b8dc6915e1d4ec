/*
 * Drives whole levels of the Main scene through the test host and checks the outcome. A level
 * starts either by tapping through the menus or by sending the game-start event. The ready ball is
 * launched by tapping Launch, and a hit is simulated by handing PhysicsHost a trigger on a
 * funnel's entrance and then a collision with its core. The static properties look up live state
 * on every read: the UI and Game state machines, the scene's funnels and the launcher's ball.
 * Assertions made after each Wait therefore see what the scene holds at that moment. The helpers
 * build on one another: Shoot needs the ball launched before it looks it up, and HitAll repeats
 * Shoot until no targets remain.
 */
using System.Linq;
using System.Reflection;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// The game core, played in the Main scene: the player taps through the host, and the tests play
/// the physics engine by delivering the contacts of a shot.
/// </summary>
public class GameplayTests : SceneTest
{
    /// <summary>
    /// Host command that taps the in-game Launch button; Shoot uses it, and so do tests that launch
    /// without delivering a hit.
    /// </summary>
    const string Launch = "tap UI/In Game Menu/Launch";

    static PotionaryGame Game { get { return PotionaryGame.Get; } }

    /// <summary>
    /// Looked up through Host.Find on every read, so after a reload it reports the new scene's UI
    /// state machine rather than a stale one.
    /// </summary>
    static StateID UIState { get { return Host.Find("UI").GetComponent<StateMachine>().CurrentStateID; } }

    static StateID GameState { get { return Host.Find("Game").GetComponent<StateMachine>().CurrentStateID; } }

    /// <summary>
    /// Every Funnel present at the moment of the call; its length is how the tests count the
    /// funnels a level has built.
    /// </summary>
    static Funnel[] Funnels { get { return Object.FindObjectsOfType<Funnel>(); } }

    /// <summary>
    /// Skips the menus: it loads Main and sends the game-start event for the level at this index in
    /// the Challenge set. It then gives the level three seconds to build before checking that
    /// nothing threw.
    /// </summary>
    void StartLevel(int index)
    {
        Load("Main");
        Messenger.SendEvent(Events.kGameStart, new EventData(new LevelID(index, "Challenge")));
        Wait(3f);
        NoExceptions();
    }

    static Ball ReadyBall()
    {
        // First throws if the launcher's ball is not among the scene's balls, so a missing ball
        // fails the test instead of returning null.
        return Object.FindObjectsOfType<Ball>().First(b => b == Game.Launcher.Ball);
    }

    static Ball InFlight()
    {
        // Single throws unless exactly one ball is in a launched state, default or joker, so a
        // call made before the launch or with two balls flying fails.
        return Object.FindObjectsOfType<Ball>().Single(b => b.StateMachine.IsInState(StateID.kBallStateDefaultLaunched)
            || b.StateMachine.IsInState(StateID.kBallStateJokerLaunched));
    }

    /// <summary>Launches, then the ball passes the funnel's entrance and reaches its core.</summary>
    void Shoot(Funnel target, float settle = 0.6f)
    {
        // The launch must come first, because InFlight only finds the ball once it is in a
        // launched state.
        Do(Launch);
        Collider2D ball = InFlight().GetComponent<Collider2D>();
        // The entrance trigger is delivered before the core collision, the order in which a ball
        // entering the funnel would meet them.
        PhysicsHost.Trigger(ball, target.Physics.GetComponentInChildren<FunnelEntrance>().GetComponent<Collider2D>(), true);
        PhysicsHost.Collide(ball, target.FunnelCore.FunnelCorePhysics.GetComponent<Collider2D>());
        // Gives the hit's effects time to play out: 0.6 seconds by default, longer where a fill
        // animation must finish, shorter where a test acts while the score is still counting.
        Wait(settle);
        NoExceptions();
    }

    /// <summary>
    /// A funnel of this colour that still wants a ball; First throws if every funnel of the colour
    /// is already full.
    /// </summary>
    Funnel FunnelFor(int colour) { return Funnels.First(f => f.ColourType == colour && f.GetCurrentTargetCount() > 0); }

    /// <summary>
    /// Any funnel of a different colour, used to force a miss; it throws if all funnels share the
    /// colour.
    /// </summary>
    Funnel FunnelNotFor(int colour) { return Funnels.First(f => f.ColourType != colour); }

    /// <summary>
    /// Each pass aims the ready ball at a funnel of its own colour, so every shot is a hit, and the
    /// loop stops once RemainingTargetCount reaches zero.
    /// </summary>
    void HitAll()
    {
        while (Game.RemainingTargetCount > 0) Shoot(FunnelFor(ReadyBall().ColourType));
    }

    [Fact]
    public void BootReachesTheMainMenu()
    {
        // Two seconds after loading, the UI must be on the main menu and the game idle.
        Load("Main", 2f);

        Assert.Equal(StateID.kGameMenuMain, UIState);
        Assert.Equal(StateID.kIdle, GameState);
        NoExceptions();
    }

    [Fact]
    public void LevelSelectShowsEachLevelsState()
    {
        Load("Main");
        // Level 0 is saved as completed and level 1 as unlocked before the menu opens, so the
        // three buttons show completed, active and locked.
        var done = new LevelManager.LevelSaveData(0, "Challenge");
        done.SetData(0, "Challenge", true, true, 20, 2, false);
        LevelManager.SaveLevel(done);
        var open = new LevelManager.LevelSaveData(1, "Challenge");
        open.SetData(1, "Challenge", false, true, 0, 0, false);
        LevelManager.SaveLevel(open);

        Do("tap UI/Main Menu/Buttons/Play", "wait 1");

        Assert.Equal(StateID.kGameMenuLevelSelect, UIState);
        // Button names carry the root index and the level index, and the Clone part names the
        // prefab the button was made from.
        const string completed = "UI/Level Menu/Levels/Button Root i0 level 0/Level Button Completed(Clone) 0 level 0";
        // The completed level's star image must be filled to 2/3, checked to three decimals.
        Assert.Equal(2f / 3f, Find<UnityEngine.UI.Image>(completed + "/Stars").fillAmount, 3);
        Assert.NotNull(Host.Find("UI/Level Menu/Levels/Button Root i1 level 1/Level Button Active(Clone) 1 level 1"));
        Assert.NotNull(Host.Find("UI/Level Menu/Levels/Button Root i2 level 2/Level Button Locked(Clone) 2 level 2"));
        // Show returns lines of the form 'text path: value'. Displayed level numbers are the index
        // plus one, and completion reads one of three levels.
        string shown = Show();
        Assert.Contains("text UI/Level Menu/Completion: 1/3", shown);
        Assert.Contains("text " + completed + "/Number: 1", shown);
        Assert.Contains("text UI/Level Menu/Levels/Button Root i1 level 1/Level Button Active(Clone) 1 level 1/Number: 2", shown);
    }

    string Show()
    {
        // Runs the host's show command and returns Output's text as it stands afterwards.
        Host.Execute("show");
        return Output.ToString();
    }

    [Fact]
    public void TappingALevelBuildsItsCoresAndAsksForATap()
    {
        Load("Main");
        // Goes through the menus instead of StartLevel: Play, then the level 0 button, then three
        // seconds for the level to build.
        Do("tap UI/Main Menu/Buttons/Play", "wait 1", "tap UI/Level Menu/Levels/Button Root i0 level 0/Level Button Active(Clone) 0 level 0", "wait 3");

        Assert.Equal(StateID.kPlay, GameState);
        Assert.Equal(StateID.kGameMenuInGame, UIState);
        // Level 0 builds two funnels and starts with two remaining targets.
        Assert.Equal(2, Funnels.Length);
        Assert.Equal(2, Game.RemainingTargetCount);
        Assert.Contains("TAP TO START", Show());
    }

    [Fact]
    public void ALaunchSendsTheBallTowardTheWheel()
    {
        StartLevel(0);
        // Pool size before the launch; the launch must take exactly one ball from it.
        int balls = Game.Launcher.BallPoolSize;

        Do(Launch);

        // Direction from the launcher to the core factory, used as the wheel's centre; the flying
        // ball's velocity must lie within one degree of it.
        Vector2 toWheel = (Vector2)(Game.CoreFactory.transform.position - Game.Launcher.transform.position);
        Vector2 velocity = InFlight().RigidBody.velocity;
        Assert.True(Vector2.Angle(toWheel, velocity) < 1f);
        Assert.Equal(balls - 1, Game.Launcher.BallPoolSize);
    }

    [Fact]
    public void AHitOfItsColourScoresFillsTheFunnelAndReadiesTheNextBall()
    {
        StartLevel(0);
        Funnel target = FunnelFor(ReadyBall().ColourType);

        Shoot(target);

        // A hit of the right colour empties that funnel's count and leaves one target in the
        // level.
        Assert.Equal(0, target.GetCurrentTargetCount());
        Assert.Equal(1, Game.RemainingTargetCount);
        Assert.True(Game.ScoreManager.CurrentScore > 0);
        // After the hit, the launcher's next ball must be back in the default ready state.
        Assert.True(ReadyBall().StateMachine.IsInState(StateID.kBallStateDefaultReady));
    }

    [Fact]
    public void AWrongColourIsAMissThatReturnsTheColourToTheQueue()
    {
        StartLevel(0);
        // Remembered so the test can check that the missed colour returns later.
        int colour = ReadyBall().ColourType;

        Shoot(FunnelNotFor(colour));
        // A miss leaves both targets in place.
        Assert.Equal(2, Game.RemainingTargetCount);
        // This second shot uses whatever colour is ready now and is a hit, so only the queue order
        // decides which ball comes next.
        Shoot(FunnelFor(ReadyBall().ColourType));

        // The missed colour went back to the queue, behind the other one, and is played again.
        Assert.Equal(colour, ReadyBall().ColourType);
    }

    [Fact]
    public void ABlockerPassesOnlyItsColourAndGoesOnceItsTargetIsMet()
    {
        // Level 1 has blockers. Matching shots are fired until the ready ball's colour has a
        // blocker, so the queue advances to a ball that can pass one.
        StartLevel(1);
        Blocker[] blockers = Object.FindObjectsOfType<Blocker>();
        int colour = ReadyBall().ColourType;
        Blocker open = blockers.FirstOrDefault(b => b.ColourType == colour);
        while (open == null)
        {
            Shoot(FunnelFor(colour));
            colour = ReadyBall().ColourType;
            open = blockers.FirstOrDefault(b => b.ColourType == colour);
        }

        // Once launched, the blocker of the ball's colour must have a trigger wall the ball can
        // pass, while every other blocker's wall stays solid.
        Do(Launch);

        Assert.True(open.Physics.Wall.isTrigger);
        Assert.All(blockers.Where(b => b.ColourType != colour), b => Assert.False(b.Physics.Wall.isTrigger));
        // The ball passes through the open wall. After 0.1 seconds, at least one of the blocker
        // and its physics object must be inactive.
        PhysicsHost.Trigger(InFlight().GetComponent<Collider2D>(), open.Physics.Wall, true);
        Wait(0.1f);
        Assert.False(open.gameObject.activeInHierarchy && open.Physics.gameObject.activeInHierarchy);
        NoExceptions();
    }

    [Fact]
    public void WinningShowsSuccessPaysStarsSavesAndUnlocksTheNextLevel()
    {
        StartLevel(0);

        HitAll();
        Wait(2f);

        // Two seconds after the last hit, the success menu is up.
        Assert.Equal(StateID.kGameMenuSuccess, UIState);
        Assert.True(Game.ScoreManager.CurrentLevelStarCount > 0);
        // The stored star total must equal this level's stars, which requires the total to have
        // been zero before the win.
        Assert.Equal(Game.ScoreManager.CurrentLevelStarCount, Game.ScoreManager.PurchaseManager.StarCount);
        // The win is saved: read back through LevelManager, level 0 is completed and level 1
        // unlocked.
        Assert.True(LevelManager.LoadLevelSave(new LevelID(0, "Challenge")).Completed);
        Assert.True(LevelManager.LoadLevelSave(new LevelID(1, "Challenge")).Unlocked);
        NoExceptions();
    }

    [Fact]
    public void RunningOutOfBallsAsksForMoreThenFails()
    {
        StartLevel(0);

        while (!Game.Launcher.IsPoolEmpty) Shoot(FunnelNotFor(ReadyBall().ColourType));
        // Every shot misses, so the pool runs dry with targets left; half a second later the UI
        // asks whether to get more balls.
        Wait(0.5f);
        Assert.Equal(StateID.kGameMenuQuery, UIState);

        // Declining more balls leads to the fail menu.
        Do("tap UI/More Balls Menu/No Thanks", "wait 1");
        Assert.Equal(StateID.kGameMenuFail, UIState);
    }

    [Fact]
    public void RetryNextAndHomeTearTheLevelDownAndGoWhereTheySay()
    {
        StartLevel(0);
        // One hit first gives the level a score and a spent target, so the retry's reset of both
        // can be seen.
        Shoot(FunnelFor(ReadyBall().ColourType));
        while (!Game.Launcher.IsPoolEmpty) Shoot(FunnelNotFor(ReadyBall().ColourType));

        // Retry rebuilds level 0: the game is playing again with both targets and both funnels
        // back and the score at zero.
        Do("wait 0.5", "tap UI/More Balls Menu/No Thanks", "wait 1", "tap UI/Fail Menu/Buttons/Retry", "wait 3");
        Assert.Equal(StateID.kPlay, GameState);
        Assert.Equal(2, Game.RemainingTargetCount);
        Assert.Equal(2, Funnels.Length);
        Assert.Equal(0, Game.ScoreManager.CurrentScore);

        HitAll();
        // Next moves on to level 1 with a fresh score.
        Do("wait 2", "tap UI/Success Menu/Buttons/Next", "wait 3");
        Assert.Equal(1, Game.Level.Index);
        Assert.Equal(StateID.kGameMenuInGame, UIState);
        Assert.Equal(0, Game.ScoreManager.CurrentScore);

        // Going Home from the pause menu tears the level down: the game is idle, Game.Level is
        // null and no funnels remain.
        Do("tap UI/In Game Menu/Pause", "wait 0.5", "tap UI/Pause Menu/Home", "wait 3");
        Assert.Equal(StateID.kIdle, GameState);
        Assert.Equal(StateID.kGameMenuMain, UIState);
        Assert.Null(Game.Level);
        Assert.Empty(Funnels);
    }

    [Fact]
    public void PauseStopsTheWheelAndResumeGoesBackToTheGame()
    {
        StartLevel(0);
        // The first funnel's main core transform is the spinning wheel whose rotation is compared.
        Transform wheel = Funnels[0].FunnelCore.MainCore.transform;

        Do("tap UI/In Game Menu/Pause", "wait 0.5");
        // The rotation is sampled after the pause and must be unchanged a second later; after
        // Resume it must differ again.
        Quaternion paused = wheel.rotation;
        Wait(1f);
        Assert.Equal(StateID.kGameMenuPause, UIState);
        Assert.Equal(paused, wheel.rotation);

        Do("tap UI/Pause Menu/Resume", "wait 1");
        Assert.Equal(StateID.kGameMenuInGame, UIState);
        Assert.NotEqual(paused, wheel.rotation);
    }

    [Fact]
    public void RollbackUndoesTheLastShot()
    {
        StartLevel(0);
        // Pool size and ready colour are taken before the shot so they can be compared after the
        // rollback.
        int balls = Game.Launcher.BallPoolSize;
        int colour = ReadyBall().ColourType;
        Shoot(FunnelFor(colour));

        // Rollback is chosen and then fired with Trigger Powerup. Half a second later the targets,
        // pool, score and ready colour must all match their values before the shot.
        Do("tap UI/In Game Menu/Rollback", "tap UI/In Game Menu/Trigger Powerup", "wait 0.5");

        Assert.Equal(2, Game.RemainingTargetCount);
        Assert.Equal(balls, Game.Launcher.BallPoolSize);
        Assert.Equal(0, Game.ScoreManager.CurrentScore);
        Assert.Equal(colour, ReadyBall().ColourType);
    }

    [Fact]
    public void TheJokerBallFitsAnyFunnel()
    {
        StartLevel(0);
        int colour = ReadyBall().ColourType;

        // With the joker chosen, a shot into a funnel of a different colour still counts as a hit
        // and removes a target.
        Do("tap UI/In Game Menu/Jokerball");
        Shoot(FunnelNotFor(colour));

        Assert.Equal(1, Game.RemainingTargetCount);
    }

    [Fact]
    public void TheColourSwitchChangesTheGoals()
    {
        // Level 2 switches the funnel colours on a timer; ten seconds spent paused must leave the
        // colours unchanged.
        StartLevel(2);
        int[] before = Funnels.Select(f => f.ColourType).ToArray();

        Do("tap UI/In Game Menu/Pause", "wait 10");
        Assert.Equal(before, Funnels.Select(f => f.ColourType).ToArray());
        Do("tap UI/Pause Menu/Resume", "wait 1");
        // After resuming, one full SwitchColourInterval must bring a change, and every new colour
        // must pass IsValidColour.
        Wait(Game.Level.SwitchColourInterval);

        Assert.NotEqual(before, Funnels.Select(f => f.ColourType).ToArray());
        Assert.All(Funnels, f => Assert.True(PotionaryGame.IsValidColour(f.ColourType)));
        // The balls carry the new colours, once each: every shot hits and the level is won.
        int spare = Game.Launcher.BallPoolSize - Game.RemainingTargetCount;
        HitAll();
        Assert.Equal(spare, Game.Launcher.BallPoolSize);
    }

    [Fact]
    public void TheDemoPlaysItsMacroAndReturns()
    {
        Load("Main");
        // Help and then Demo starts a playing demo level. Twenty seconds later the demo must be
        // over and back on the idle main menu.
        Do("tap UI/Main Menu/Buttons/Help", "wait 1", "tap UI/Help/Window/Demo", "wait 3");
        Assert.True(Game.DemoMode);
        Assert.Equal(StateID.kPlay, GameState);

        Wait(20f);

        Assert.False(Game.DemoMode);
        Assert.Equal(StateID.kIdle, GameState);
        Assert.Equal(StateID.kGameMenuMain, UIState);
        NoExceptions();
    }

    [Fact]
    public void CoresRebuildTheirFunnelsMoveGoalsAndTakeANewRadius()
    {
        StartLevel(0);
        // Level 0's two funnels; a is then given b's goal.
        Funnel a = Funnels[0], b = Funnels[1];
        Goal old = a.GetGoal();

        // Moving a to b's goal unlinks it from the old goal, whose count falls to 0, and leaves
        // both funnels linked to b's goal.
        a.SetGoal(b.GetGoal());
        Assert.Equal(0, old.LinkedAttachmentCount);
        Assert.Equal(2, b.GetGoal().LinkedAttachmentCount);

        FunnelCore core = a.FunnelCore;
        // A fresh CoreData with only InnerCircleRadius set is applied to the core's own index, and
        // the physics core's circle collider must take the 1.5 radius.
        CoreData data = new CoreData();
        data.InnerCircleRadius = 1.5f;
        core.SetCoreMemberData(core.Index, ref data);
        Assert.Equal(1.5f, core.PhysicsCore.GetComponent<CircleCollider2D>().radius);

        // Asking the core for three attachments returns three and adds a funnel to the scene,
        // giving three in all.
        Assert.Equal(3, core.SetAttachmentCount(true, 3).Count);
        Assert.Equal(3, Funnels.Length);
    }

    [Fact]
    public void GoalsAndSetupsWithoutDataStayUsable()
    {
        // Needs no scene. A Goal built from a blueprint must differ from a default one, and
        // default setups must have empty attachment data.
        Assert.False(new Goal(new GoalBluePrint(0)).Equals(new Goal()));
        Assert.Empty(new FunnelCoreSetup().AttachmentSetupData);
        Assert.Empty(new BlockerCoreSetup().AttachmentSetupData);
    }

    static float[] Fills(Funnel funnel)
    {
        // Reads FunnelGraphics' private instance field funnelSegments by reflection; if the field
        // is renamed or stops being an IList, this helper fails.
        var segments = (System.Collections.IList)typeof(FunnelGraphics).GetField("funnelSegments", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(funnel.FunnelGraphics);
        // The NormFilled value of each segment, in list order.
        return segments.Cast<FunnelSegment>().Select(s => s.NormFilled).ToArray();
    }

    [Fact]
    public void AnAnimatedEmptyingEndsEmpty()
    {
        StartLevel(0);
        Funnel target = FunnelFor(ReadyBall().ColourType);
        // A two-second settle lets the fill animation finish, so the single segment reads fully
        // filled.
        Shoot(target, 2f);
        Assert.Equal(new[] { 1f }, Fills(target));

        // SetFillCount to zero with false, which the test name calls an animated emptying; after
        // two seconds the segment must read 0.
        target.FunnelGraphics.SetFillCount(0, false);
        Wait(2f);

        Assert.Equal(new[] { 0f }, Fills(target));
    }

    [Fact]
    public void ARetryDropsTheScoreStillCountingUp()
    {
        StartLevel(0);
        // A 0.1-second settle means the score display is still counting up when the retry event
        // arrives.
        Shoot(FunnelFor(ReadyBall().ColourType), 0.1f);

        Messenger.SendEvent(Events.kGameRetry);
        Wait(3f);

        // After the retry, the score label must read 0 rather than a value left by the unfinished
        // count.
        Assert.Contains("text UI/In Game Menu/Score: 0", Show());
    }

    [Fact]
    public void ConveyorPagesWrapWithoutAGap()
    {
        StartLevel(2);
        // The pages are the conveyor's TranslateOverTime children with a non-zero XConst; only the
        // first two are compared.
        TranslateOverTime[] pages = Object.FindObjectOfType<BlockerConveyor>().GetComponentsInChildren<TranslateOverTime>().Where(t => t.XConst != 0).ToArray();
        // Their starting horizontal gap must hold to three decimals every half second for fifteen
        // seconds, so a wrap that left a gap would fail.
        float apart = Mathf.Abs(pages[0].transform.localPosition.x - pages[1].transform.localPosition.x);

        for (int i = 0; i < 30; i++)
        {
            Wait(0.5f);
            Assert.Equal(apart, Mathf.Abs(pages[0].transform.localPosition.x - pages[1].transform.localPosition.x), 3);
        }
    }

    static HotTweener AddTransition(string name, float duration = 1f)
    {
        // Adds a HotTweener with this name and duration to the cores' parent, aimed one unit up,
        // so its movement shows in localPosition.
        HotTweener tween = Game.CoreFactory.CoresParent.gameObject.AddComponent<HotTweener>();
        tween.TweenName = name;
        tween.TweenDuration = duration;
        tween.TargetPosition = Vector3.up;
        return tween;
    }

    [Fact]
    public void LeavingDuringTheIntroPlaysItBackAndRemovesTheLauncher()
    {
        Load("Main");
        // The tween is named Core Transition IN, and the level is cancelled half a second into
        // this one-second intro.
        HotTweener intro = AddTransition("Core Transition IN");
        Messenger.SendEvent(Events.kGameStart, new EventData(new LevelID(0, "Challenge")));
        Wait(0.5f);

        Messenger.SendEvent(Events.kGameCancel);
        Wait(0.2f);
        // 0.2 seconds after the cancel, the game is transitioning out and the launcher object is
        // inactive.
        Assert.Equal(StateID.kTransitionOut, GameState);
        Assert.False(Game.Launcher.gameObject.activeSelf);

        Wait(1.5f);
        Assert.Equal(StateID.kIdle, GameState);
        // Once the transition has run, the game is idle and the intro has been played back to the
        // zero local position.
        Assert.Equal(Vector3.zero, intro.transform.localPosition);
        NoExceptions();
    }
}
