/*
 * Runs an in-app purchase from a button press. OnButtonClick checks that the purchase module is
 * ready and that the product is in its cached list. A non-consumable product that is already owned
 * has its effects applied again instead of being bought. Otherwise a confirmation dialog is shown,
 * and its Yes action calls BuyThis. BuyThis requests the purchase, and on success stores the
 * entitlement (ads removed, levels unlocked, or a timed double-star stamp). A loading indicator is
 * shown during the request and hidden in both result branches.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using CodeExtensions;

public class UIIAPButton : UnityEngine.EventSystems.EventTrigger {

	public string PID;

	public void OnButtonClick(string presetPID)
	{
        LocalisedText locale = LocalisedText.GetInstance();
        // An empty or null argument falls back to the serialized PID.
        string pid = string.IsNullOrEmpty(presetPID) ? PID : presetPID;
		Messenger.SendEvent(Events.kButtonPress, null);
        AnalyticsWrapper.ButtonTouchIAP();
        com.fennenix.components.iap.UnityIAPModule iapModule = com.fennenix.components.iap.UnityIAPModule.GetInstance();
        // Without an initialised module, product info is unavailable, so the user gets a
        // connection error instead.
        if (!iapModule.IsInited)
        {
            Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateErrorMessageView(locale["NeedInternetConnection"])));
            return;
        }
        var product = Array.Find(iapModule.CachedProductInfo.Products, (com.fennenix.components.iap.ProductInfo elem) =>
        {
            return elem.ID == pid;
        });
        // A pid missing from the cached product list is treated as a programming error and throws.
        if (product == null) { throw new System.InvalidOperationException(); }

        //Check whether its already purchased
		if(!iapModule.IsConsumable(pid) && iapModule.AlreadyPurchased(pid))
		{
            Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateNotifyMessageView(locale["IAPAlreadyPurchasedTitle"], locale["IAPAlreadyPurchasedContents"])));
            // Applies the stored effects again without charging, so state lost on this device is
            // restored.
            if (pid == "com.fennenix.colorfill.io.removeads")
            {
                Storage.Save(Constants.StorageKeys.KAdsRemoved, true);
                AdvertisementWrapper.HideBannderAdvert();
            }
            if(pid == "com.fennenix.colorfill.io.unlocklevels") {
                LevelManager.UnlockAllLevels(100);
            }
            if(pid == "com.fennenix.colorfill.io.holidaypack") {
                LevelManager.UnlockAllLevels(100);
                Storage.Save(Constants.StorageKeys.KAdsRemoved, true);
            }
			return;
		}
        var msg = LocalisedText.GetInstance()[product.Description];
        // The description may contain "{0}", which is replaced with whole hours: a lifetime of 90
        // minutes gives floor(1.5) = 1.
        var desc = msg.Contains("{0}") ? string.Format(msg, Mathf.FloorToInt((float)(Constants.DoubleStar.kLifetimeInMin) / 60f)) : msg;
        var confirmDialog = UIMessagePanelView.CreateConfirmMessageView(desc);
        confirmDialog.YesButtonAction = (object args) => {
            //Check if its a doubledstarstimelimited
            if (pid == "com.fennenix.colorfill.io.doubledstarstimelimited") {
                // The timed product needs a resolved address, presumably so ServerClock has a
                // usable time; without one the purchase stops here.
                if (string.IsNullOrEmpty(CheckInternetConnectivity.GetInstance().ResolvedIPAddress)) {
                    Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateErrorMessageView(locale["NeedInternetConnection"])));
                    return;
                }

                if (Storage.Exist(Constants.StorageKeys.kDoubleStarTimestamp)) {
                    var storedTimeStamp = (UInt64)Storage.Load(Constants.StorageKeys.kDoubleStarTimestamp);
                    // If an earlier stamp has not yet expired, a second Yes/No warning must be
                    // accepted before buying.
                    if (ServerClock.GetInstance().Now < SecureTimestamp.GetExpiredAt(storedTimeStamp)) {
                        var confirmDlg = UIMessagePanelView.CreateConfirmMessageView(locale["IAPDoubleStarActivatedWarning"]);
                        confirmDlg.ButtonDisplay = UIMessagePanelView.ButtonDisplayType.YesNo;
                        confirmDlg.YesButtonAction = (object obj) => {
                            BuyThis(pid);
                        };
                        Messenger.SendEvent(Events.kShowMessagePanel, new EventData(confirmDlg));
                        return;
                    }
                }
            }
            
            BuyThis(pid);
        };
        Messenger.SendEvent(Events.kShowMessagePanel, new EventData(confirmDialog)); 
	}
    private void BuyThis(string pid) {
        var iap = com.fennenix.components.iap.UnityIAPModule.GetInstance();
        Messenger.SendEvent(Events.kShowLoading, null);
        var locale = LocalisedText.GetInstance();
		// The result callback arrives later, so loading stays visible until one of the two
		// branches hides it.
		iap.TryPurchase(pid, (com.fennenix.components.iap.UnityIAPModule.PurchaseResult args) =>
			{
                if(args.Succeeded) {
                    // The product is looked up by the purchased item's id from the result, not by
                    // pid.
                    var target = Array.Find(iap.CachedProductInfo.Products, (com.fennenix.components.iap.ProductInfo obj) =>
                    {
                        return obj.ID == args.TargetItem.definition.id;
                    });
					Messenger.SendEvent(Events.kHideLoading, null);
					Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateNotifyMessageView(locale["IAPTryPurchaseOk"], target.DisplayName.FromTagged())));
					if (target.RemoveAds)
					{
                        Storage.Save(Constants.StorageKeys.KAdsRemoved, true);
                        AdvertisementWrapper.HideBannderAdvert();
					}
                    if (pid == "com.fennenix.colorfill.io.doubledstarstimelimited") {
                        // Overwrites any stored stamp, so a new purchase starts a fresh period
                        // from now rather than adding to the old one.
                        var ts = SecureTimestamp.Create(ServerClock.GetInstance().Now, Constants.DoubleStar.kLifetimeInMin);
                        Storage.Save(Constants.StorageKeys.kDoubleStarTimestamp, ts);
                    }
                    if(pid == "com.fennenix.colorfill.io.unlocklevels") {
                        LevelManager.UnlockAllLevels(100);
                    }
                    if(pid == "com.fennenix.colorfill.io.holidaypack") {
                        LevelManager.UnlockAllLevels(100);
                        Storage.Save(Constants.StorageKeys.KAdsRemoved, true);
                        AdvertisementWrapper.HideBannderAdvert();
                    }
				}
				else {
					Messenger.SendEvent(Events.kHideLoading, null);
				    Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateErrorMessageView(locale["IAPTryPurchaseError"])));
				}
			});
    }
}
