/*
 * Shows an announcement popup that is reused from one announcement to the next. SetData fills the
 * title and contents and builds a per-announcement storage key. Show fades the canvas group in and
 * turns input on only after the fade finishes. Closing can come from the close button, Hide, or
 * the Android back button while the popup is shown; it saves the key as true if the toggle is on,
 * fades out, then runs the callback given to Show or asks the announcement module for the next
 * announcement. Data that starts with "[encoded]" is decoded into a title and can grant stars.
 */
using System;
using System.Text;
using CodeExtensions;
using UnityEngine;
using UnityEngine.UI;

public sealed class UIAnnouncementView : MonoBehaviour {
    public UICanvasGroupFadeEffect UICanvasGroupFadeEffect;
    public AndroidBackButton AndroidBackButton;
    public Text Title;
    public Text DisplayEndDatetime;
    public Text Contents;
    public GameObject ClipArtSlot;
    public Image ClipArt;
    public Toggle DoNotShowAgain;

    public bool IsShown {
        get;
        private set;
    }

    /// <summary>
    /// Holds "Announcement.&lt;ID&gt;" from SetData, saved as true on close when DoNotShowAgain is
    /// on.
    /// </summary>
    private string doNotShowFlag;
    /// <summary>
    /// Callback passed to Show; when null, closing moves on to the next announcement instead.
    /// </summary>
    private Action afterAction;

    private void Start() {
        AndroidBackButton.BackButtonAction = obj => {
            // IsShown is cleared only in the fade-out callback, so back presses are ignored once
            // the popup has fully faded out.
            if (IsShown) {
                OnTouchClose();
            }
        };
    }

    public void Show(Action after = null) {
        IsShown = true;
        afterAction = after;
        UICanvasGroupFadeEffect.FadeIn(() => {
            UICanvasGroupFadeEffect.Target.blocksRaycasts = true;
            UICanvasGroupFadeEffect.Target.interactable = true;
        });
    }

    public void Hide() {
        OnTouchClose();
    }

    public void OnTouchClose() {
        if (DoNotShowAgain.isOn) {
            Storage.Save(doNotShowFlag, true);
        }
        // Raycasts and interaction are switched off only when the fade ends, and the callback or
        // next announcement runs after that.
        UICanvasGroupFadeEffect.FadeOut(() => {
            UICanvasGroupFadeEffect.Target.blocksRaycasts = false;
            UICanvasGroupFadeEffect.Target.interactable = false;
            IsShown = false;
            if (afterAction != null) {
                afterAction();
            }
            else {// next message
                AnnouncementModule.GetInstance().ShowNextAnnouncement();
            }
        });
    }

    public void SetData(AnnouncementInfo info) {
        doNotShowFlag = string.Format("Announcement.{0}", info.ID);
        Title.text = info.Title.FromTagged();
        Contents.text = info.Contents.FromTagged();

        // Each call resets the toggle to on and usable and hides the clip art, so nothing carries
        // over from the previous announcement.
        DoNotShowAgain.interactable = true;
        DoNotShowAgain.isOn = true;
        ClipArtSlot.SetActive(false);

        if (!string.IsNullOrEmpty(info.Data) && info.Data.StartsWith("[encoded]")) {
            // For encoded data the toggle stays on and cannot be changed, so closing always saves
            // the do-not-show flag.
            DoNotShowAgain.interactable = false;
            // 9 is the length of the "[encoded]" prefix; the rest is Base64 text decoded as UTF-8.
            string rawString = info.Data.Remove(0, 9); // remove [encoded]
            byte[] decodedBytes = Convert.FromBase64String(rawString);
            string plainText = Encoding.UTF8.GetString(decodedBytes);
            var tokens = plainText.Split(new[] { ":" },
                StringSplitOptions.RemoveEmptyEntries);
            Title.text = tokens[0];
            // Tokens come from splitting on ":" with empty parts dropped; the first token is the
            // title, and a star grant needs tokens 1 and 2 to match, with token 3 as the count.
            if (tokens[1] == "runtime_content_add" && tokens[2] == "star") {
                int addStars = tokens[3].ToInt();
                var panelManager = UIPanelManager.GetInstance();
                // Uses the first image preset of the message panel's view as the star sprite.
                var starSprite = panelManager.GetPanel(UIPanelManager.UIPanels.kMessagePanel)[0]
                    .GetComponent<UIMessagePanelView>().ImagePresets[0];
                ClipArtSlot.SetActive(true);
                ClipArt.sprite = starSprite;
                ClipArt.color = Color.yellow;

                Contents.text = string.Format(LocalisedText.GetInstance()["StarsAddedContents"], addStars);
                
                // The stars are credited inside SetData, so each call with such data adds them
                // again.
                panelManager.PurchaseManager.starCurrency.AddAmount(addStars, null);
                panelManager.ScoreManager.UpdateTotalStars();
            }
        }
    }
}
