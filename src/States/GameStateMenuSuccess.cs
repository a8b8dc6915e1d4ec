/*
 * Runs the end-of-level success screen: entering it shows the success panel, plays its scale
 * tweens and fills in how many plays remain before the next advert. It then offers at most one
 * follow-up, chosen in order: an interstitial advert when the stored counter hits zero, a one-time
 * remove-ads offer after such an advert, a rate-us prompt on milestone levels, or a bonus-star
 * offer driven by a countdown flag. Each delayed action sets the panel manager's Loading flag
 * before starting a coroutine that waits 1.5 seconds and clears it. Exit uses the panelManager
 * field that Enter assigns, so Enter must run first.
 */
namespace States
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using com.fennenix.components.iap;

    class GameStateMenuSuccess : UIState
    {
        public GameStateMenuSuccess (StateID stateID, StateMachine owner) : base (stateID, owner)
        {
        }
        
        public override void Enter()
        {
            base.Enter ();
            
            // Once the result is saved, balls whose conditions are now met unlock and flash as new.
            PotionaryGame.Get.ScheduleSave (() => ProductManager.UpdateProductProgress (PotionaryGame.Get.ProductAssets));
            // The advert decision comes first because its result picks the branch below, so an
            // interstitial never appears together with the rate-us or bonus-star prompts.
            bool interstitialAdvertShown = ShowInterstitialAdvert();
            
            panelManager = owner.GetComponent<UIPanelManager> ();
            panelManager.SetPanelActive (UIPanelManager.UIPanels.kGameSuccessMenu, true);
            
            GameObject successViewPanel = panelManager.GetPanel (UIPanelManager.UIPanels.kGameSuccessMenu) [0];
            // Each tween is reset with Init before Do so it replays from its start on every visit
            // to the screen.
            var tweens = successViewPanel.transform.GetComponentsInChildren<ScaleTweeningEffect> ();
            Array.ForEach (tweens, elem => {
                elem.Init ();
                elem.Do ();
            });
            
            // Only panel objects that carry a UISuccessResultView get text; the rest are skipped.
            var successViews = panelManager.GetPanel (UIPanelManager.UIPanels.kGameSuccessMenu);
            Array.ForEach (successViews, elem => {
                var view = elem.GetComponent<UISuccessResultView> ();
                if (view != null) {
                    
                    if (UnityIAPModule.GetInstance().HasAdvertRemoved()) {
                        
                        view.AdPlays.text = string.Empty;
                        
                    } else {
                            
                        // With no stored counter yet, the full maximum is shown as the remaining
                        // plays.
                        int interstitialAdvertCount = JsonDataBase.GetInstance().ColorfillPreference.InterstitialAdvertCountMax;
                        if (Storage.Exist (Constants.StorageKeys.kInterstitialAdvertCount)) {
                        
                            interstitialAdvertCount = (int)Storage.Load (Constants.StorageKeys.kInterstitialAdvertCount);
                        }
					    view.AdPlays.text = string.Format(LocalisedText.GetInstance()["ui_result_success_adplays"], interstitialAdvertCount);
                    }
                }
            });

            // Rate-us and bonus-star prompts are only considered when no interstitial was queued.
            if (!interstitialAdvertShown) {
            
                bool rateUsTriedFlag = false;
                
                int levelIndex = PotionaryGame.Get.Level.Index;
				// The flag stores index plus one, so a win on level index 4 stores 5, and
				// replaying that level does not ask again.
				int numLevelReached = levelIndex + 1;

                // Milestones are listed as zero-based level indices, so they are compared with
                // levelIndex rather than numLevelReached.
                bool rateUsNow = Array.Exists (JsonDataBase.GetInstance().ColorfillPreference.RateUsMilestoneLevelIndices, 
				                               elem => elem == levelIndex);
                
                if (UIRateUsView.MayIAppear () && rateUsNow && 
                    PotionaryGame.Get.RateUsTriedFlag != numLevelReached) {
                        
                        rateUsTriedFlag = true;
                        PotionaryGame.Get.RateUsTriedFlag = numLevelReached;

						owner.GetComponent<UIPanelManager> ().Loading = true;
						owner.StartCoroutine (DelayTriggerCalltoAction_RateUs ());
						
                }

                // The bonus-star countdown only moves when rate-us was not triggered. The flag at
                // 0 is loaded with the constant, values above 1 count down, 1 triggers the offer,
                // and -1 means it was already offered. With a constant of 3, four successes give 0
                // to 3, then 2, then 1, then the offer.
                if (!rateUsTriedFlag) {
                    if (PotionaryGame.Get.BonusStarTriedFlag == 0) {
                        
                        PotionaryGame.Get.BonusStarTriedFlag = Constants.Misc.kCallToActionCountForBonusStar;
                        
                    } else if (PotionaryGame.Get.BonusStarTriedFlag == 1) {
                        
						owner.GetComponent<UIPanelManager> ().Loading = true;
                        owner.StartCoroutine (DelayTriggerCalltoAction_BonusStar());
                            
                    } else if (PotionaryGame.Get.BonusStarTriedFlag == -1) {
                        
                        // tried already...
                        
                    } else {
                        
                        --PotionaryGame.Get.BonusStarTriedFlag;
                        
                    }
                }
                
            } else if (Storage.Exist (Constants.StorageKeys.kInterstitialAdvertCount) && AdvertisementWrapper.InterstitialCount >= 2 && !AdvertisementWrapper.OptOutPromotingRemoveAds) {
                
                // Setting this flag first keeps the offer from reappearing on later successes.
                AdvertisementWrapper.OptOutPromotingRemoveAds = true;

                ProductInfo removeAdsInfo = Array.Find (UnityIAPModule.GetInstance().CachedProductInfo.Products, elem => elem.ID == "com.fennenix.colorfill.io.removeads");
                UIMessagePanelView.ViewInfo mpview = UIMessagePanelView.CreateConfirmMessageView(string.Format(LocalisedText.GetInstance()["RemoveAdsOffer"], removeAdsInfo.DisplayPrice));
                mpview.Title = LocalisedText.GetInstance()["ui_common_misc_specialoffer"];
                // Loading stays on during the purchase; a failure clears it at once, while a
                // success leaves clearing to DelayConfirmRemoveAds.
                mpview.YesButtonAction = args =>  {
                    owner.GetComponent<UIPanelManager> ().Loading = true;
                    UnityIAPModule.GetInstance().TryPurchase("com.fennenix.colorfill.io.removeads", pevent => {
                        if (pevent.Succeeded) {
                            owner.StartCoroutine (DelayConfirmRemoveAds());
                        } else 	{
                            owner.GetComponent<UIPanelManager> ().Loading = false;
                        }
                    });
                };

                Messenger.SendEvent(Events.kShowMessagePanel, new EventData(mpview));
            } 
            
            // The charge button is reset before being updated so it reflects the current state
            // from scratch.
            panelManager.ResetPowerUpChargeButton ();
            panelManager.UpdatePowerUpChargeButton ();
            
            // The shop button is highlighted only when the newly unlocked list exists and holds at
            // least one product.
            panelManager.UpdateShopButton (ProductManager.newlyUnlockedProducts != null && ProductManager.newlyUnlockedProducts.Count > 0);
        }
        
        public override void Exit ()
        {
            base.Exit ();

            // Button effects and shop highlighting are turned off along with the panel so they do
            // not carry into the next state.
            panelManager.SetPanelActive (UIPanelManager.UIPanels.kGameSuccessMenu, false);
            panelManager.DisableButtonEffects ();
            panelManager.UpdateShopButtons(false);
        }
        
        /// <summary>
        /// Returns true only when the stored counter exists and is 0; in that case it queues the
        /// advert and writes the maximum back as the new count. Any other stored value is saved
        /// unchanged, and with ads removed or no stored counter nothing is shown.
        /// </summary>
        bool ShowInterstitialAdvert () {
          
            bool interstitialAdvertShown = false;

            if (UnityIAPModule.GetInstance ().HasAdvertRemoved ()) {
                return interstitialAdvertShown;
            }
            
            if (Storage.Exist (Constants.StorageKeys.kInterstitialAdvertCount)) {
                
                int interstitialAdvertCount = (int)Storage.Load (Constants.StorageKeys.kInterstitialAdvertCount);
                if (interstitialAdvertCount == 0) {
                
                    owner.GetComponent<UIPanelManager> ().Loading = true;
                    owner.StartCoroutine (DelayShowAdvert ());
                    interstitialAdvertCount = JsonDataBase.GetInstance().ColorfillPreference.InterstitialAdvertCountMax;
                    interstitialAdvertShown = true;
                }
                Storage.Save (Constants.StorageKeys.kInterstitialAdvertCount, interstitialAdvertCount);
            }
            return interstitialAdvertShown;
        }
        
        /// <summary>
        /// Runs after a successful remove-ads purchase: it clears Loading, shows a confirmation,
        /// stores the removed flag and hides the banner.
        /// </summary>
        IEnumerator DelayConfirmRemoveAds () {

            yield return new WaitForSeconds(1.5f);

            owner.GetComponent<UIPanelManager> ().Loading = false;
            
            Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateNotifyMessageView (string.Empty, LocalisedText.GetInstance()["IAPTryPurchaseOk"])));
            
            Storage.Save (Constants.StorageKeys.KAdsRemoved, true);
            AdvertisementWrapper.HideBannderAdvert();
        }

        /// <summary>
        /// The advert is shown only after the 1.5-second wait, and Loading is cleared right after
        /// the call.
        /// </summary>
        IEnumerator DelayShowAdvert () {

            yield return new WaitForSeconds(1.5f);
            AdvertisementWrapper.ShowInterstitialAdvert ();
            owner.GetComponent<UIPanelManager> ().Loading = false;
        }

        IEnumerator DelayTriggerCalltoAction_BonusStar () {

            yield return new WaitForSeconds(1.5f);
            
            // Setting -1 before showing the offer marks it as done, so Enter's countdown takes no
            // further action.
            PotionaryGame.Get.BonusStarTriedFlag = -1;
            UIMessagePanelView.ViewInfo mpview = UIMessagePanelView.CreateConfirmMessageView(LocalisedText.GetInstance()["CallToActionBonusStar"]);
            mpview.Title = LocalisedText.GetInstance()["ui_common_misc_specialoffer"];
            // Accepting sends a stars request for the extra-stars power-up.
            mpview.YesButtonAction = args =>  {
                Messenger.SendEvent(Events.kStarsRequest, new EventData (PowerUpID.kExtraStars));
            };
            Messenger.SendEvent(Events.kShowMessagePanel, new EventData(mpview));
            owner.GetComponent<UIPanelManager> ().Loading = false;
        }
        
        /// <summary>
        /// The rate-app request carries no event data.
        /// </summary>
        IEnumerator DelayTriggerCalltoAction_RateUs () {
			
			yield return new WaitForSeconds(1.5f);
			
			Messenger.SendEvent(Events.kAskRateApp, null);
			owner.GetComponent<UIPanelManager> ().Loading = false;
		}
    }
}
