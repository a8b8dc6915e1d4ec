/*
 * Shows one modal message at a time from a ViewInfo. SetViewInfo fills the title, text and
 * optional image, picks the visible buttons, and schedules auto-hide and a popup sound. The static
 * factories build common cases: Confirm with Yes/No, Notify with Ok, and Error with a single No
 * button. Button presses call the matching action with Args. The back button and background
 * touches send panel events or run auto-hide, depending on the layout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class UIMessagePanelView : MonoBehaviour
{
    public AndroidBackButton AndroidBackButton;

    public Text Title;
    public Text Contents;

    public GameObject ImageObject;
    public Image ImageSlot;

    public GameObject NoButtonObject;
    public GameObject OkButtonObject;
    public GameObject YesButtonObject;

    public GameObject ButtonGroup;

    public enum ButtonDisplayType
    {
        None,
        Cancel,
        Ok,
        YesNo,
        OkCancel
    }

    /// <summary>
    /// Args is passed unchanged to whichever action runs. An AutoHideAfterSeconds of zero or less
    /// turns auto-hide off.
    /// </summary>
    [Serializable]
    public class ViewInfo
    {
        public string Title;
        public string Contents;
        public Sprite Image;
        public AudioClip PopupSound;
        public float PopupSoundDelay;
        public Color ImageColour;
        public ButtonDisplayType ButtonDisplay;
        public Action<object> YesButtonAction;
        public Action<object> NoButtonAction;
        public Action<object> OkButtonAction;
        public Action<object> AutoHideAction;
        public object Args;
        public bool DoNotSwitchToPreviousState;
        public bool SwitchToGivenState;
        public States.StateID stateToRestore;
        public float AutoHideAfterSeconds;
    }

    public Sprite[] ImagePresets;
    public AudioClip[] AudioPresets;

    ViewInfo currentViewInfo;

    public static ViewInfo CreateConfirmMessageView(string contents, Sprite image = null, Color? col = null)
    {
        // A null colour falls back to white.
        Color imageColour = col.HasValue ? col.Value : Color.white;

        return new ViewInfo()
        {
            Title = LocalisedText.GetInstance()["Confirm"],
            Contents = contents,
            Image = image,
            ImageColour = imageColour,
            ButtonDisplay = ButtonDisplayType.YesNo
        };
    }

    public static ViewInfo CreateNotifyMessageView(string title, string contents, Sprite image = null, Color? col = null)
    {
        Color imageColour = col.HasValue ? col.Value : Color.white;

        return new ViewInfo()
        {
            Title = title,
            Contents = contents,
            Image = image,
            ImageColour = imageColour,
            ButtonDisplay = ButtonDisplayType.Ok
        };
    }

    public static ViewInfo CreateErrorMessageView(string contents, Sprite image = null, Color? col = null)
    {
        Color imageColour = col.HasValue ? col.Value : Color.white;

        return new ViewInfo()
        {
            Title = LocalisedText.GetInstance()["Error"],
            Contents = contents,
            Image = image,
            ImageColour = imageColour,
            ButtonDisplay = ButtonDisplayType.Cancel
        };
    }

    /// <summary>
    /// Write-only. It hides all three buttons and shows the group, then re-enables buttons for the
    /// layout; None hides the whole group, and an unlisted value shows Ok alone.
    /// </summary>
    public ButtonDisplayType ButtonDisplay
    {
        set
        {
            // Hide all
            NoButtonObject.SetActive(false);
            OkButtonObject.SetActive(false);
            YesButtonObject.SetActive(false);
            ButtonGroup.SetActive(true);

            switch (value)
            {
                case ButtonDisplayType.None:
                    {
                        ButtonGroup.SetActive(false);
                    }
                    break;
                case ButtonDisplayType.Cancel:
                    {
                        NoButtonObject.SetActive(true);
                    }
                    break;
                case ButtonDisplayType.Ok:
                    {
                        OkButtonObject.SetActive(true);
                    }
                    break;
                case ButtonDisplayType.YesNo:
                    {
                        YesButtonObject.SetActive(true);
                        NoButtonObject.SetActive(true);
                    }
                    break;
                case ButtonDisplayType.OkCancel:
                    {
                        OkButtonObject.SetActive(true);
                        NoButtonObject.SetActive(true);
                    }
                    break;
                default:
                    {
                        OkButtonObject.SetActive(true);
                    }
                    break;
            }
        }
    }

    public void SetViewInfo(ViewInfo info)
    {
        currentViewInfo = info;

        Title.text = info.Title;
        Contents.text = info.Contents;

        // Empty or null strings hide their label instead of showing a blank line.
        Title.gameObject.SetActive(!string.IsNullOrEmpty(info.Title));
        Contents.gameObject.SetActive(!string.IsNullOrEmpty(info.Contents));

        if (info.Image != null)
        {
            ImageSlot.sprite = info.Image;
            ImageSlot.color = info.ImageColour;
            ImageObject.SetActive(true);
        }
        else
        {
            ImageObject.SetActive(false);
        }

        ButtonDisplay = info.ButtonDisplay;

        // An earlier message's auto-hide timer is cancelled, as any of the three button actions
        // cancels it.
        CancelInvoke("AutoHideInvoke");
        if (info.AutoHideAfterSeconds > 0)
        {
            Invoke("AutoHideInvoke", info.AutoHideAfterSeconds);
        }

        // PlayPopupSound reads currentViewInfo when it runs, so it plays the sound of whichever
        // message is current after the delay.
        if (info.PopupSound != null)
        {
            Invoke("PlayPopupSound", info.PopupSoundDelay);
        }
    }

    /// <summary>
    /// With an AutoHideAction, it runs that action with Args and then sends kMessagePanelNo. With
    /// no action or no current message, it loads the Main scene and sends nothing.
    /// </summary>
    void AutoHideInvoke()
    {
        if (currentViewInfo != null)
        {
            if (currentViewInfo.AutoHideAction != null)
            {
                currentViewInfo.AutoHideAction(currentViewInfo.Args);
            }
            else
            {
                SceneManager.LoadScene("Main");
                return;
            }
        }
        else
        {
            SceneManager.LoadScene("Main");
            return;
        }

        Messenger.SendEvent(Events.kMessagePanelNo);
    }

    /// <summary>
    /// Each button handler first cancels the auto-hide timer so the message cannot also hide
    /// itself. It then runs its action only if one was set.
    /// </summary>
    public void InvokeYesButtonAction()
    {
        CancelInvoke("AutoHideInvoke");

        if (currentViewInfo != null)
        {
            if (currentViewInfo.YesButtonAction != null)
            {
                currentViewInfo.YesButtonAction(currentViewInfo.Args);
            }
        }
    }

    public void InvokeNoButtonAction()
    {
        CancelInvoke("AutoHideInvoke");

        if (currentViewInfo != null)
        {
            if (currentViewInfo.NoButtonAction != null)
            {
                currentViewInfo.NoButtonAction(currentViewInfo.Args);
            }
        }
    }

    public void InvokeOkButtonAction()
    {
        CancelInvoke("AutoHideInvoke");

        if (currentViewInfo != null)
        {
            if (currentViewInfo.OkButtonAction != null)
            {
                currentViewInfo.OkButtonAction(currentViewInfo.Args);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Back maps onto the layout: YesNo, OkCancel and Cancel send kMessagePanelNo, Ok sends
        // kMessagePanelOk, and None does nothing.
        AndroidBackButton.BackButtonAction =
            (obj) =>
            {
                if (currentViewInfo != null)
                {
                    if (currentViewInfo.ButtonDisplay == ButtonDisplayType.OkCancel ||
                        currentViewInfo.ButtonDisplay == ButtonDisplayType.YesNo)
                    {
                        Messenger.SendEvent(Events.kMessagePanelNo);
                    }
                    else if (currentViewInfo.ButtonDisplay == ButtonDisplayType.Ok)
                    {
                        Messenger.SendEvent(Events.kMessagePanelOk);
                    }
                    else if (currentViewInfo.ButtonDisplay == ButtonDisplayType.Cancel)
                    {
                        Messenger.SendEvent(Events.kMessagePanelNo);
                    }
                }
            };
    }

    public void PlayPopupSound()
    {
        Messenger.SendEvent(Events.kPlayAudioRequest, new EventData(currentViewInfo.PopupSound));
    }

    public void OnTouchBackground()
    {
        if (currentViewInfo != null)
        {
            // Only buttonless messages close on a background touch, using the same path as
            // auto-hide.
            if (currentViewInfo.ButtonDisplay == ButtonDisplayType.None)
            {
                AutoHideInvoke();
            }
        }
    }
}
