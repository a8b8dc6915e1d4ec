/*
 * Drives the in-game HUD: a launch button, a trigger button and two powerup toggles, Rollback and
 * Jokerball, whose choices are passed to the game's launcher, plus cooldown fills read from stored
 * timestamps. OnEnable resets the view, wires the checker callbacks, makes sure the used flags
 * exist, subscribes to messenger events and starts a one-second refresh loop; OnDisable undoes all
 * of this. RegisterLaunchAction must be called to hook the PointerDown handlers before either
 * button reacts. Jokerball is spent when a ball launches and Rollback when the trigger button is
 * pressed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIIngameView : MonoBehaviour, IEventListener
{
    public AndroidBackButton AndroidBackButton;

    [Header("PowerupButtonComponents")]
    public PowerupButtonComponents Rollback;
    public PowerupButtonComponents Jokerball;

    [Header("RewindEffectComponents")]
    public UIFancyRewindEffect RewindEffect;

    [Header("OtherComponent")]
    public GameObject LaunchButtonObject;
    public GameObject TriggerPowerupButtonObject;
    public GameObject AlmostInvisibleBlockerObject;
    public GameObject LevelLabelObject;

    private System.Action launchAction;
    private System.Action powerAction;

    /// <summary>
    /// One powerup's UI: a canvas group for the dimmed look, a cooldown fill, the button that sends
    /// the use event, and the checker the player toggles.
    /// </summary>
    [Serializable]
    public class PowerupButtonComponents
    {
        public CanvasGroup Group;
        public Image Fill;
        public UIPowerButton Button;
        public UICheckerEffect Checker;
    }

    bool IsJokerballUsed()
    {
        if (Storage.Exist(Constants.StorageKeys.kJokerballPowerupUsedFlag))
        {
            return (bool)Storage.Load(Constants.StorageKeys.kJokerballPowerupUsedFlag);
        }

        return false;
    }

    bool IsRollbackUsed()
    {
        if (Storage.Exist(Constants.StorageKeys.kRollbackPowerupUsedFlag))
        {
            return (bool)Storage.Load(Constants.StorageKeys.kRollbackPowerupUsedFlag);
        }

        return false;
    }

    // Use this for initialization
    void Start()
    {
        // The back button pauses the game through the messenger, except in demo mode, where it
        // does nothing.
        AndroidBackButton.BackButtonAction =
            (arg) =>
            {
                if (!PotionaryGame.Get.DemoMode)
                {
                    Messenger.SendEvent(Events.kGamePause, null);
                }
            };
    }

    void OnEnable()
    {
        // Reset checker and fills
        Rollback.Checker.ResetChecker();
        Jokerball.Checker.ResetChecker();
        Rollback.Fill.fillAmount = 0;
        Jokerball.Fill.fillAmount = 0;

        // Display initial view
        LaunchButtonObject.SetActive(true);
        AlmostInvisibleBlockerObject.SetActive(false);
        TriggerPowerupButtonObject.SetActive(false);

        // Setting checker event
        Jokerball.Checker.OnToggleCheckerEvent =
            (obj) =>
            {
                // The two powerups are mutually exclusive. Toggling Jokerball first clears a
                // checked Rollback, tells the launcher Rollback's new state, and swaps the trigger
                // button back to the launch button.
                if (Rollback.Checker.IsChecked)
                {
                    Rollback.Checker.ResetChecker();
                    PotionaryGame.Get.Launcher.ToggleRollbackBall(Rollback.Checker.IsChecked);
                    LaunchButtonObject.SetActive(true);
                    TriggerPowerupButtonObject.SetActive(false);
                }

                PotionaryGame.Get.Launcher.ToggleJokerBall(Jokerball.Checker.IsChecked);
            };

        // Rollback mirrors that exclusivity, and its bool argument also picks the visible button:
        // true shows the trigger button that fires OnTouchPowerupButton, false restores the launch
        // button.
        Rollback.Checker.OnToggleCheckerEvent =
            (obj) =>
            {
                if (Jokerball.Checker.IsChecked)
                {
                    Jokerball.Checker.ResetChecker();
                    PotionaryGame.Get.Launcher.ToggleJokerBall(Jokerball.Checker.IsChecked);
                }

                PotionaryGame.Get.Launcher.ToggleRollbackBall(Rollback.Checker.IsChecked);
                LaunchButtonObject.SetActive(!obj);
                TriggerPowerupButtonObject.SetActive(obj);
            };

        // Setting Powerup state
        // Note: Following line is making sure both flags exist, so that those won't be null at the first place
        if (!Storage.Exist(Constants.StorageKeys.kJokerballPowerupUsedFlag))
        {
            Storage.Save(Constants.StorageKeys.kJokerballPowerupUsedFlag, false);
        }

        if (!Storage.Exist(Constants.StorageKeys.kRollbackPowerupUsedFlag))
        {
            Storage.Save(Constants.StorageKeys.kRollbackPowerupUsedFlag, false);
        }

        // A powerup starts enabled when its used flag is false. UpdatingPowerupButtons then
        // overrides this from the cooldown timestamps once the server clock is synced.
        SetupPowerupButtonComponents(Jokerball, !(bool)Storage.Load(Constants.StorageKeys.kJokerballPowerupUsedFlag));
        SetupPowerupButtonComponents(Rollback, !(bool)Storage.Load(Constants.StorageKeys.kRollbackPowerupUsedFlag));

        UpdatingPowerupButtons();

        // Setting message handlers
        Messenger.AddListener(this, Events.kBallLaunched);
        Messenger.AddListener(this, Events.kBallReady);
        Messenger.AddListener(this, Events.kGameCancel);
    }

    void OnDisable()
    {
        // Clearing the checkers and launcher toggles first stops a chosen powerup from carrying
        // past this view. CancelInvoke then ends the refresh loop.
        WhenGameCancel();
        Messenger.RemoveListener(this);
        CancelInvoke();
    }

    void OnLaunchButtonClicked(PointerEventData data)
    {
        if (launchAction != null)
        {
            // The blocker goes on before the launch callback runs. It stays on until kBallReady
            // hides it in WhenBallReady.
            AlmostInvisibleBlockerObject.SetActive(true);
            launchAction();
        }
    }

    void OnPowerLaunchButtonClicked(PointerEventData data)
    {
        if (powerAction != null)
        {
            powerAction();
        }
    }

    public void RegisterLaunchAction(System.Action launchAction)
    {
        if (LaunchButtonObject != null)
        {
            // The argument only drives the launch button; the trigger button is always bound to
            // OnTouchPowerupButton. A missing object or EventTrigger skips that button.
            this.launchAction = launchAction;
            EventTrigger eventTrigger = LaunchButtonObject.GetComponent<EventTrigger>();
            if (eventTrigger != null)
            {
                RegisterEventListenerWithTrigger(eventTrigger, OnLaunchButtonClicked);
            }
        }

        if (TriggerPowerupButtonObject != null)
        {
            powerAction = OnTouchPowerupButton;

            EventTrigger eventTrigger = TriggerPowerupButtonObject.GetComponent<EventTrigger>();
            if (eventTrigger != null)
            {
                RegisterEventListenerWithTrigger(eventTrigger, OnPowerLaunchButtonClicked);
            }
        }
    }

    void RegisterEventListenerWithTrigger(EventTrigger trigger, Action<PointerEventData> action)
    {
        // Builds one PointerDown entry that casts BaseEventData to PointerEventData before calling
        // the handler, so the action fires on press.
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.RemoveAllListeners();
        entry.callback.AddListener(
            (data) =>
            {
                action((PointerEventData)data);
            }
        );

        // Clearing the list replaces earlier entries, so calling RegisterLaunchAction again does
        // not stack handlers.
        trigger.triggers.Clear();
        if (!trigger.triggers.Contains(entry))
        {
            trigger.triggers.Add(entry);
        }
    }

    public void OnTouchPowerupButton()
    {
        // Only acts while Rollback is checked: it sends the use event, toggles the checker and
        // dims the button.
        if (Rollback.Checker.IsChecked)
        {
            Rollback.Button.ManualSendEvent();
            Rollback.Checker.ToggleChecker();
            SetupPowerupButtonComponents(Rollback, false);
        }
    }

    void WhenBallReady()
    {
        AlmostInvisibleBlockerObject.SetActive(false);
    }

    void WhenBallLaunched()
    {
        // Jokerball is spent on the launch itself. If it is checked when kBallLaunched arrives,
        // its use event is sent, the checker is reset and the button is dimmed.
        if (Jokerball.Checker.IsChecked)
        {
            Jokerball.Button.ManualSendEvent();
            Jokerball.Checker.ResetChecker();
            SetupPowerupButtonComponents(Jokerball, false);
        }
    }

    void SetupPowerupButtonComponents(PowerupButtonComponents target, bool enable)
    {
        target.Group.alpha = enable ? 1.0f : 0.5f;
        target.Checker.Disabled = !enable;
    }

    /// <summary>
    /// Returns true when the powerup is ready and updates the optional fill. A missing key means no
    /// cooldown, giving fill 0 and true. Once the server clock passes the expiry, the secure
    /// timestamp and the key are removed, also giving fill 0 and true.
    /// </summary>
    public static bool CheckTimestamp(string timestampName, Image fill, float lifetime)
    {
        if (Storage.Exist(timestampName))
        {
            ulong timestamp = (ulong)Storage.Load(timestampName);
            DateTime expiryTime = SecureTimestamp.GetExpiredAt(timestamp);

            if (ServerClock.GetInstance().Now >= expiryTime)
            {
                SecureTimestamp.Destroy(timestamp);
                Storage.Remove(timestampName);

                if (fill != null)
                {
                    fill.fillAmount = 0;
                }

                return true;
            }
            else
            {
                // Example: a 30-minute lifetime with 12 minutes left gives 1 - (30 - 12) / 30 =
                // 0.4. The fill therefore equals the remaining fraction and drains toward 0.
                TimeSpan delta = (expiryTime - ServerClock.GetInstance().Now);

                if (fill != null)
                {
                    fill.fillAmount = 1.0f - ((lifetime - (float)delta.TotalMinutes) / lifetime);
                }

                return false;
            }
        }
        else
        {
            if (fill != null)
            {
                fill.fillAmount = 0;
            }

            return true;
        }
    }

    void UpdatingPowerupButtons()
    {
        // Until the server clock syncs, the buttons keep their state while the loop keeps polling.
        if (ServerClock.GetInstance().IsSynced)
        {
            ColorfillPreference preference = JsonDataBase.GetInstance().ColorfillPreference;

            // Jokerball
            if (CheckTimestamp(Constants.StorageKeys.kJokerballPowerupTimestamp, Jokerball.Fill, (float)(preference.JokerballReplenishInMin)))
            {
                // A finished cooldown clears the used flag, so the next OnEnable also starts the
                // powerup as available.
                Storage.Save(Constants.StorageKeys.kJokerballPowerupUsedFlag, false);
                SetupPowerupButtonComponents(Jokerball, true);
            }
            else
            {
                SetupPowerupButtonComponents(Jokerball, false);
            }

            // Rollback
            if (CheckTimestamp(Constants.StorageKeys.kRollbackPowerupTimestamp, Rollback.Fill, (float)(preference.RollbackReplenishInMin)))
            {
                Storage.Save(Constants.StorageKeys.kRollbackPowerupUsedFlag, false);
                SetupPowerupButtonComponents(Rollback, true);
            }
            else
            {
                SetupPowerupButtonComponents(Rollback, false);
            }
        }

        // Reschedules itself every second; only CancelInvoke ends the loop.
        Invoke("UpdatingPowerupButtons", 1.0f);
    }

    void WhenGameCancel()
    {
        Rollback.Checker.ResetChecker();
        Jokerball.Checker.ResetChecker();

        // The launcher is only told when a game instance exists.
        if (PotionaryGame.Get != null)
        {
            PotionaryGame.Get.Launcher.ToggleJokerBall(false);
            PotionaryGame.Get.Launcher.ToggleRollbackBall(false);
        }
    }

    public void TriggerRewindEffect()
    {
        RewindEffect.Activate();
    }

    public void OnIncomingEvent(Events eventID, EventData data)
    {
        // Dispatches the three events subscribed in OnEnable and ignores any other ID.
        switch (eventID)
        {
            case Events.kBallReady:
                {
                    WhenBallReady();
                }
                break;
            case Events.kBallLaunched:
                {
                    WhenBallLaunched();
                }
                break;
            case Events.kGameCancel:
                {
                    WhenGameCancel();
                }
                break;
        }
    }
}
