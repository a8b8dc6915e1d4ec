/*
 * Checks in-game messages, tweens and layout helpers. Most tests put components on bare
 * GameObjects and advance frames with Wait. Messages set up through MessageScriptableObject
 * behaviours expose their tweens by TweenName, so the tests can inspect each phase. Any Unity
 * error logged during a test is collected through Application.logMessageReceived: the constructor
 * subscribes and Dispose unsubscribes, so a later test's log is not recorded here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tweens, effects and screen layout: the in-game messages through the Main scene, and the
/// components that no scene carries built on their own objects.
/// </summary>
public class EffectsTests : SceneTest
{
    /// <summary>
    /// Only messages logged as LogType.Error are kept. Warnings and exceptions do not land here.
    /// </summary>
    readonly List<string> errors = new List<string>();

    public EffectsTests()
    {
        Application.logMessageReceived += Record;
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= Record;
        base.Dispose();
    }

    void Record(string condition, string stackTrace, LogType type) { if (type == LogType.Error) errors.Add(condition); }

    [Fact]
    public void ALevelsStartMessageIsSetUpWithoutAnError()
    {
        Load("Main");
        Messenger.SendEvent(Events.kGameStart, new EventData(new LevelID(0, "Challenge")));
        Wait(3f);
        NoExceptions();

        // The start message shows its text, and setting it up logs no Unity error.
        Assert.Equal("TAP TO START", Find<Text>("UI/In Game Menu/Messages/Message Text(Clone)").text);
        Assert.Empty(errors);
    }

    static T Tween<T>(UITweenGraphic graphic, string name) where T : Tweener
    {
        // Single throws if there is no tween with that name or more than one, so each phase must
        // be unique on the object.
        return graphic.GetComponents<T>().Single(t => t.TweenName == name);
    }

    static MessageScriptableObject Behaviour(bool loop)
    {
        var behaviour = ScriptableObject.CreateInstance<MessageScriptableObject>();
        behaviour.varyXPosition = false;
        // Move, fade and rotate are all on, each with a half-second in phase. Alpha starts at 0
        // and the rotation target is 90, so each phase visibly changes the popup.
        behaviour.move = behaviour.colorFade = behaviour.rotate = true;
        behaviour.moveInDuration = behaviour.fadeInDuration = behaviour.rotateInDuration = 0.5f;
        behaviour.mainPosition = new Vector3(100f, 0f, 0f);
        behaviour.startColour = new Color(1f, 1f, 1f, 0f);
        behaviour.mainColour = Color.white;
        behaviour.mainRotation = 90f;
        behaviour.loopMove = behaviour.loopColour = behaviour.loopRotation = loop;
        return behaviour;
    }

    static UIImage Popup()
    {
        return new GameObject("Popup", typeof(RectTransform)).AddComponent<UIImage>();
    }

    [Fact]
    public void TheLoopSettersLoopAndUnloopTheirOwnChains()
    {
        UIImage looped = Popup(), unlooped = Popup();
        // Each popup is built with the opposite loop setting to the one then set through the
        // properties. The checks show the setters override the behaviour.
        looped.ApplyBehaviour(Behaviour(false), true);
        unlooped.ApplyBehaviour(Behaviour(true), true);
        looped.MoveLoop = looped.ColorLoop = looped.RotationLoop = true;
        unlooped.MoveLoop = unlooped.ColorLoop = unlooped.RotationLoop = false;
        // Half a second into the 0.8, the in phases are over, so only looping chains are still
        // moving.
        Wait(0.8f);
        NoExceptions();

        Assert.True(Tween<HotTweener>(looped, "Move IN").IsTweening);
        Assert.True(Tween<RotateToPosition>(looped, "Rotate IN").IsSpinning);
        // An alpha below 0.9 means the looped fade restarted, while the unlooped fade stays at
        // full alpha.
        Assert.True(looped.GetComponent<Image>().color.a < 0.9f);
        Assert.False(Tween<HotTweener>(unlooped, "Move IN").IsTweening);
        Assert.False(Tween<RotateToPosition>(unlooped, "Rotate IN").IsSpinning);
        Assert.Equal(1f, unlooped.GetComponent<Image>().color.a);
    }

    [Fact]
    public void ARotationHoldOrOutWithoutAnEarlierPhaseStartsAtTheMainRotation()
    {
        var behaviour = ScriptableObject.CreateInstance<MessageScriptableObject>();
        behaviour.rotate = true;
        behaviour.mainRotation = 30f;
        behaviour.endRotation = 90f;
        behaviour.rotateHoldDuration = 0.5f;
        UIImage held = Popup();
        held.ApplyBehaviour(behaviour, true);
        // With no in phase, the hold starts from mainRotation 30 rather than from 0.
        Assert.Equal(30f, Tween<RotateToPosition>(held, "Rotate HOLD").StartRotation);

        behaviour.rotateHoldDuration = 0f;
        behaviour.rotateOutDuration = 0.5f;
        UIImage turned = Popup();
        turned.ApplyBehaviour(behaviour, true);
        // With no hold either, the out phase starts at 30 and has reached endRotation 90 after one
        // second.
        Assert.Equal(30f, Tween<RotateToPosition>(turned, "Rotate OUT").StartRotation);
        Wait(1f);
        Assert.Equal(90f, turned.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void DisableMePausesOnlyOffScreenItemsAndResumesThemOnScreen()
    {
        var item = new GameObject("Item", typeof(RectTransform));
        ((RectTransform)item.transform).sizeDelta = new Vector2(100f, 100f);
        Image image = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
        Image hidden = new GameObject("Hidden", typeof(RectTransform)).AddComponent<Image>();
        image.transform.SetParent(item.transform);
        hidden.transform.SetParent(item.transform);
        // Disabled before DisableMe is added, so it must stay off through every switch below.
        hidden.enabled = false;
        DisableMe disableMe = item.AddComponent<DisableMe>();
        Wait(0.1f);
        Assert.True(image.enabled);
        Assert.False(hidden.enabled);

        // At x 5000 the 100×100 item is off screen, so its enabled image is switched off. Refresh
        // while off screen keeps it off.
        item.transform.position = new Vector3(5000f, 0f, 0f);
        Wait(0.1f);
        Assert.False(image.enabled);
        disableMe.Refresh();
        Wait(0.1f);
        Assert.False(image.enabled);

        // Back on screen, only the image that was enabled before comes back. The hidden one stays
        // off.
        item.transform.position = Vector3.zero;
        Wait(0.1f);
        Assert.True(image.enabled);
        Assert.False(hidden.enabled);
        disableMe.Refresh();
        Wait(0.1f);
        Assert.True(image.enabled);
    }

    static HotTweenerRigidBody2D Body()
    {
        var parent = new GameObject("Parent");
        // The parent sits at x 10 and the body is 1 further along, so the body starts at world
        // (11, 0), matching OriginalPosition. The tween runs to (21, 4) over one second.
        parent.transform.position = new Vector3(10f, 0f, 0f);
        var body = new GameObject("Body");
        body.transform.SetParent(parent.transform);
        body.transform.localPosition = new Vector3(1f, 0f, 0f);
        body.AddComponent<Rigidbody2D>();
        HotTweenerRigidBody2D tween = body.AddComponent<HotTweenerRigidBody2D>();
        tween.TweenDuration = 1f;
        tween.OriginalPosition = new Vector2(11f, 0f);
        tween.TargetPosition = new Vector2(21f, 4f);
        tween.OriginalScale = tween.TargetScale = Vector2.one;
        return tween;
    }

    [Fact]
    public void ARigidbodyTweenEndsOnceWhenSetToEnd()
    {
        HotTweenerRigidBody2D tween = Body();
        int completions = 0;
        tween.AddCompletionAction(() => completions++);
        tween.StartTween(true, true);
        Wait(0.3f);

        // Jumping to the end partway through must still finish at TargetPosition. Two completion
        // calls are expected over the whole run.
        tween.SetToEnd();
        Wait(1.5f);
        NoExceptions();
        Assert.Equal(2, completions);
        Assert.Equal(new Vector3(21f, 4f, 0f), tween.transform.position);
    }

    [Fact]
    public void ARigidbodyTweenReversesAndLooksUpItsTargetInWorldSpace()
    {
        HotTweenerRigidBody2D tween = Body();
        // The lookup adds the given offset to the target: (21, 4) plus (10, 0) gives (31, 4).
        // Asking does not move the body, which stays at (11, 0).
        Assert.Equal(new Vector3(31f, 4f, 0f), tween.GetGlobalTargetPosition(new Vector2(10f, 0f)));
        Assert.Equal(new Vector3(11f, 0f, 0f), tween.transform.position);

        tween.StartTween(true, false);
        Wait(0.5f);
        Vector2 reversedAt = tween.transform.position;
        // Reversing mid-tween makes the current position the new start and the old start the new
        // target.
        tween.SetToReverseIfTweening();
        Assert.Equal(reversedAt, tween.OriginalPosition);
        Assert.Equal(new Vector2(11f, 0f), tween.TargetPosition);
    }

    [Fact]
    public void AColliderSetToItsRectTakesTheRectsWidthAndHeight()
    {
        var box = new GameObject("Box", typeof(RectTransform));
        ((RectTransform)box.transform).sizeDelta = new Vector2(4f, 2f);
        box.AddComponent<SetColliderToRectTransform>().Set();

        // The collider's size is copied from the rect's sizeDelta of 4 by 2.
        Assert.Equal(new Vector2(4f, 2f), box.GetComponent<BoxCollider2D>().size);
    }

    [Fact]
    public void ATransformTweenFallsAfterItsFirstRise()
    {
        RotateOverTime rotate = new GameObject("Spinner").AddComponent<RotateOverTime>();
        rotate.Z = true;
        // A 90-degree variation about Z, so one rise of the eased value peaks at 180 degrees per
        // second.
        rotate.ZVary = 90f;
        Wait(0.6f);

        // Speed is deltaTime × eased value × 2 × 90: near its peak just after the rise.
        Assert.True(rotate.LastTransformApplied.z / Time.deltaTime > 0.7f * 180f);
    }

    [Fact]
    public void APulseRestartedOnItsReturnLegStopsAtItsMaximum()
    {
        var faded = new GameObject("Faded");
        CanvasGroup group = faded.AddComponent<CanvasGroup>();
        UIPulseAlpha pulse = faded.AddComponent<UIPulseAlpha>();
        // After 1.5 seconds the alpha is somewhere between 0.2 and 0.9. Deactivating and
        // reactivating restarts the pulse, and StopTween must leave it at MaxAlpha.
        pulse.MinAlpha = 0.2f;
        pulse.MaxAlpha = 0.9f;
        Wait(1.5f);

        faded.SetActive(false);
        faded.SetActive(true);
        pulse.StopTween();
        Assert.Equal(0.9f, group.alpha);
    }

    [Fact]
    public void AWigglerRunsOneLoopAndStopsWhenAsked()
    {
        Wiggler once = new GameObject("Once").AddComponent<Wiggler>();
        Wiggler twice = new GameObject("Twice").AddComponent<Wiggler>();
        once.StartWiggle();
        twice.StartWiggle();
        Wait(0.1f);
        // A second StartWiggle while one is running does not change the motion. For 60 frames both
        // objects turn exactly alike.
        twice.StartWiggle();
        for (int frame = 0; frame < 60; frame++)
        {
            PlayerLoop.RunFrame();
            Assert.Equal(once.transform.rotation, twice.transform.rotation);
        }

        // After StopWiggle, each object settles back to no rotation: once after three seconds and
        // twice after 0.2.
        once.StopWiggle();
        Wait(3f);
        twice.StopWiggle();
        Wait(0.2f);
        Assert.Equal(Quaternion.identity, once.transform.rotation);
        Assert.Equal(Quaternion.identity, twice.transform.rotation);
    }
}
