/*
 * Powerups menu showing each powerup's cooldown timer, with a reward video that ends a cooldown
 * early. OnEnable shows a wait panel, and Setup retries every two seconds until the server clock
 * is synced. Each powerup then shows as ready (dimmed, non-interactive) or with a running timer
 * and an active refill button. A successful video schedules DelayEventInvokeHandler, which deletes
 * the stored timestamp and runs Setup again.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Analytics;


public class UIPowerupsView : MonoBehaviour
{
    [Serializable]
    public class ReplenishButtonComponents
    {
        public CanvasGroup Group;
        public TimerPanel Timer;
        public Text TimerText;
    }

    public AndroidBackButton AndroidBackButton;

    public ReplenishButtonComponents Rollback;
    public ReplenishButtonComponents Jokerball;
    public GameObject WaitPanel;

    public UIPanelManager PanelManager;

    /// <summary>
    /// Timestamp key of the latest refill request, read by DelayEventInvokeHandler.
    /// </summary>
    string delayEventInvokeHandlerData;

    // Use this for initialization
    void Start ()
    {
        AndroidBackButton.BackButtonAction = (obj) => { Messenger.SendEvent(Events.kMenuCancelReturn, null); };
    }

    void OnEnable()
    {
        WaitPanel.SetActive(true);

        Rollback.Timer.gameObject.SetActive(false);
        Jokerball.Timer.gameObject.SetActive(false);

        Setup();
    }

    void OnDisable()
    {
        // Only the Setup retry, which OnEnable starts again; a pending refill handler still runs.
        CancelInvoke("Setup");
    }

    void DelayEventInvokeHandler()
    {
        PanelManager.Loading = false;

        string powerUp = delayEventInvokeHandlerData;
        if (powerUp == Constants.StorageKeys.kJokerballPowerupTimestamp)
        {
            AnalyticsWrapper.AdvertPlayAnalytics("RefillPowerupsJokerBall");
        }
        else if (powerUp == Constants.StorageKeys.kRollbackPowerupTimestamp)
        {
            AnalyticsWrapper.AdvertPlayAnalytics("RefillPowerupsRollback");
        }

        AudioListener.pause = false;

        // Deleting both the secure timestamp and its storage key makes the powerup ready again,
        // both here and for CheckTimestamp in the in-game view.
        if (Storage.Exist(powerUp))
        {
            ulong timestamp = (ulong)Storage.Load(powerUp);
            SecureTimestamp.Destroy(timestamp);
            Storage.Remove(powerUp);

            Setup();
        }
    }

    public void OnTouchRefillPowerup(string timestampName)
    {
        // Refilling needs a running cooldown; the button is only interactive while one exists.
        if (!Storage.Exist(timestampName))
        {
            throw new InvalidOperationException();
        }

        // Pause audio
        AudioListener.pause = true;

        delayEventInvokeHandlerData = timestampName;

        // The first callback shows loading and runs the refill handler after two seconds. The
        // second unpauses audio and shows an error, using the last error message when there is one
        // and localised generic text otherwise.
        AdvertisementWrapper.ShowRewardVideoAdvert(
            (arg) =>
            {
                PanelManager.Loading = true;
                Invoke("DelayEventInvokeHandler", 2.0f);
            },
            (arg2) =>
            {
                AudioListener.pause = false;

                if (String.IsNullOrEmpty(AdvertisementWrapper.LastErrorMessage))
                {
                    Messenger.SendEvent(Events.kShowMessagePanel,
                        new EventData(UIMessagePanelView.CreateErrorMessageView(LocalisedText.GetInstance()["RewardVideoError"])));
                }
                else
                {
                    Messenger.SendEvent(Events.kShowMessagePanel,
                        new EventData(UIMessagePanelView.CreateErrorMessageView(AdvertisementWrapper.LastErrorMessage)));
                }
            });
    }

    void Setup()
    {
        if (ServerClock.GetInstance().IsSynced)
        {
            SetupComponents(Rollback, Constants.StorageKeys.kRollbackPowerupTimestamp);
            SetupComponents(Jokerball, Constants.StorageKeys.kJokerballPowerupTimestamp);
            WaitPanel.SetActive(false);
        }
        else
        {
            Invoke("Setup", 2.0f);
        }
    }

    void SetupComponents(ReplenishButtonComponents target, string timestampName)
    {
        DateTime expiryTime = GetExpiryTimeFor(timestampName);

        // A missing timestamp also counts as expired, because GetExpiryTimeFor then returns Now.
        if(ServerClock.GetInstance().Now >= expiryTime)
        {
            SetupReplenishButton(target, false);
            target.Timer.enabled = false;
            target.Timer.gameObject.SetActive(true);
            return;
        }

        SetupReplenishButton(target, true);
        // When the countdown ends, the button switches to the ready state without a full Setup.
        target.Timer.WhenTimerExpiredAction =
            () =>
            {
                // Clears a pending Setup retry; a pending refill handler still runs.
                CancelInvoke("Setup");
                SetupReplenishButton(target, false);
            };

        target.Timer.DestinationTime = GetExpiryTimeFor(timestampName);
        target.Timer.enabled = true;
        target.Timer.gameObject.SetActive(true);
    }

    void SetupReplenishButton(ReplenishButtonComponents target, bool enable)
    {
        target.Group.alpha = enable ? 1.0f : 0.5f;
        target.Group.interactable = enable;
        target.Group.blocksRaycasts = enable;
        // While a cooldown runs, the text is cleared; when ready, it shows the localised ready
        // label.
        target.TimerText.text = enable ? string.Empty : LocalisedText.GetInstance()["ui_common_misc_ready"];
    }

    DateTime GetExpiryTimeFor(string timestampName)
    {
        if (!Storage.Exist(timestampName))
        {
            return ServerClock.GetInstance().Now;
        }

        return SecureTimestamp.GetExpiredAt((ulong)Storage.Load(timestampName));
    }
}
