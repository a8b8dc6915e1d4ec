/*
 * A level-select button. SetLevelAsset gives it a level, its one-based label and its star fill. A
 * click either starts that level or, when locked, offers an unlock through a confirmation dialog.
 * Both paths work only through messenger events that carry a LevelID.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILevelButton : UIButton
{
	[SerializeField] Constants.LevelSaveState buttonType;
    [SerializeField] Graphic myIcon;
    [SerializeField] Image stars;
    [SerializeField] Image backGroundImage;

    LevelScriptableObject myAsset;

    public override int ButtonType
    {
        get
        {
            return (int)buttonType;
        }
    }

    public Color StarColor
    {
        set
        {
            if (stars != null)
                stars.color = value;
        }
    }

    /// <summary>
    /// Colour is passed by reference but only read. Nothing happens when no background image is
    /// assigned.
    /// </summary>
    public void SetBackgroundSprite(ref Color col, bool enable = true)
    {
        if (backGroundImage != null)
        {
            backGroundImage.color = col;
            backGroundImage.enabled = enable;
        }
    }

    /// <summary>
    /// The Wiggler is added on first use and reused by later flashes.
    /// </summary>
    public void Flash(ButtonTweenScriptableObject behaviour)
    {
        var be = GetComponent<BackgroundEffect>();
        be.StartFlashIfNotFlashing();

        if (myIcon != null)
        {
            var wiggler = myIcon.GetComponent<Wiggler>();
            if (wiggler == null)
            {
                wiggler = myIcon.gameObject.AddComponent<Wiggler>();
            }
            wiggler.StartWiggle();
        }
    }

    void SetStarCount(int count)
    {
        if (stars != null)
            stars.fillAmount = count / 3f;
    }


	public void SetLevelAsset(LevelScriptableObject asset, LevelManager.LevelSaveData lsd, Constants.LevelSaveState buttonType)
	{
		this.buttonType = buttonType;
        // A null asset marks the button locked but keeps any earlier myAsset, so a click still
        // acts on that earlier level.
        if (asset == null)
        {
            this.buttonType = Constants.LevelSaveState.kLocked;
            return;
        }
        // Searches inactive children too, so a hidden label is still set.
        Text text = GetComponentInChildren<Text>(true);
        if (text != null)
        {
            // Level indices start at zero, so index 0 is labelled "1".
            text.text = (asset.level.Index + 1).ToString();
        }

        SetStarCount(lsd.Stars);

        myAsset = asset;
	}

	public override void OnButtonActivate(PointerEventData data)
    {
		// With no level assigned, a click does nothing, not even the button-press event.
		if (myAsset == null || myAsset.level == null)
		{
		    return;
		}
        Messenger.SendEvent(Events.kButtonPress, null);
        if (this.buttonType == Constants.LevelSaveState.kLocked)
        {
            var confirmDlg = UIMessagePanelView.CreateConfirmMessageView(LocalisedText.GetInstance()["VideoUnlockLevel"]);
            confirmDlg.YesButtonAction = (object obj) =>
            {
                var request = new LevelID();
                request.levelIndex = myAsset.level.Index;
                request.gameMode = myAsset.level.GameMode;
                var unlockRequest = new RequestForUnlockLevelID();
                unlockRequest.Target = request;
                // AutoProceed is false, so unlocking does not by itself start the level.
                unlockRequest.AutoProceed = false;
                Messenger.SendEvent(Events.kRequestLevelUnlock, new EventData(unlockRequest));
            };
            Messenger.SendEvent(Events.kShowMessagePanel, new EventData(confirmDlg));
        }
        else
        {
            var levelID = new LevelID();
            levelID.levelIndex = myAsset.level.Index;
            levelID.gameMode = myAsset.level.GameMode;
            Messenger.SendEvent(Events.kGameStart, new EventData(levelID));
        }
	}
}
