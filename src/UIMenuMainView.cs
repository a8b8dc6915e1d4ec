/*
 * Main menu screen. The back button asks to quit, and a timer plus a progress fill show how long a
 * stored Double Star powerup stays active. Setup waits for a synced server clock, retrying every
 * second. It then removes an expired timestamp or starts the timer and a ten-second progress loop.
 * CancelInvoke stops both on disable or when the timer expires.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIMenuMainView : MonoBehaviour
{
    public AndroidBackButton AndroidBackButton;

    [Header("Double Star Timer Setting")]
    public TimerPanel Timer;
    public Image DoubleStarProgress;

    // Use this for initialization
    void Start ()
    {
        AndroidBackButton.BackButtonAction =
            (obj) =>
            {
                UIMessagePanelView.ViewInfo message = UIMessagePanelView.CreateConfirmMessageView(LocalisedText.GetInstance()["QuitApp"]);
                // Only the Yes action is set; answering Yes quits the application.
                message.YesButtonAction =
                    (args) =>
                    {
                        Application.Quit();
                    };

                Messenger.SendEvent(Events.kShowMessagePanel, new EventData(message));
            };
    }

    void OnEnable()
    {
        // Init
        DoubleStarProgress.fillAmount = 0;
        Timer.gameObject.SetActive(false);
        SetupDoubleStarIcon();
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    public bool IsNewProductInShop()
    {
        return true;
    }

    void SetupDoubleStarIcon()
    {
        if (ServerClock.GetInstance().IsSynced)
        {
            DateTime expiryTime = GetDoubleStarTime();

            // GetDoubleStarTime returns Now when nothing is stored, so a missing timestamp also
            // lands here and the timer stays hidden.
            if (ServerClock.GetInstance().Now >= expiryTime)
            {
                if (Storage.Exist(Constants.StorageKeys.kDoubleStarTimestamp))
                {
                    SecureTimestamp.Destroy((ulong)Storage.Load(Constants.StorageKeys.kDoubleStarTimestamp));
                    Storage.Remove(Constants.StorageKeys.kDoubleStarTimestamp);
                }

                return;
            }

            Timer.WhenTimerExpiredAction =
                () =>
                {
                    CancelInvoke();
                    Timer.gameObject.SetActive(false);
                };

            Timer.DestinationTime = GetDoubleStarTime();
            Timer.gameObject.SetActive(true);
            UpdateDoubleStarProgress();
        }
        else
        {
            Invoke("SetupDoubleStarIcon", 1.0f);
        }
    }

    void UpdateDoubleStarProgress()
    {
        TimeSpan delta = (Timer.DestinationTime - ServerClock.GetInstance().Now);
        // The fill rises from 0 to 1 over the lifetime. With a 60-minute lifetime and 15 minutes
        // left, it is (60 - 15) / 60 = 0.75.
        DoubleStarProgress.fillAmount = ((float)Constants.DoubleStar.kLifetimeInMin - (float)delta.TotalMinutes) / (float)Constants.DoubleStar.kLifetimeInMin;
        Invoke("UpdateDoubleStarProgress", 10.0f);
    }

    DateTime GetDoubleStarTime()
    {
        if (!Storage.Exist(Constants.StorageKeys.kDoubleStarTimestamp))
        {
            return ServerClock.GetInstance().Now;
        }

        return SecureTimestamp.GetExpiredAt((ulong)Storage.Load(Constants.StorageKeys.kDoubleStarTimestamp));
    }

    public void OnTouchDoubleStarButton()
    {
        Messenger.SendEvent(Events.kShowMessagePanel,
            new EventData(UIMessagePanelView.CreateNotifyMessageView("Double Star", "You can get additional stars while this Power Up is activated!")));
    }
}
