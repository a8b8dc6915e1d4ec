/*
 * Runs the screen shown after a failed level. On entry it first checks whether an interstitial
 * advert is due, then shows and animates the fail panel and fills its advert-count label. It then
 * decides whether to offer a level skip or a bonus-star prompt. CheckFailSkipQuestion and
 * BonusStarTriedFlag update counters kept on PotionaryGame, so they carry over between fails. Each
 * delayed popup or advert sets the panel manager's Loading flag, starts a coroutine that waits 1.5
 * seconds, and clears the flag at the end. Exit hides the panel and resets the button effects and
 * shop buttons.
 */
using System;
using System.Collections;

using com.fennenix.components.iap;
using UnityEngine;

namespace States
{
	// Handy state class to control panel activation and event responses for state of the game
	class GameStateMenuFail : UIState
	{
		/***************************************/
		/**	LIFECYCLE
		/***************************************/

		// Constructor
		public GameStateMenuFail( StateID stateID, StateMachine owner )
		: base( stateID, owner )
		{}

		public override void Enter()
		{
			base.Enter();
			
			// This runs before the panel is shown, and its result is kept so that no bonus-star
			// prompt is started while an advert is queued.
			var showingAdvert = ShowInterstitialAdvert();
			
			// turn on panel
			panelManager.SetPanelActive( UIPanelManager.UIPanels.kGameFailMenu, true );

			var panel = panelManager.GetPanel( UIPanelManager.UIPanels.kGameFailMenu )[0];
			
			var scaleList = panel.transform.GetComponentsInChildren<ScaleTweeningEffect>();
			
			// Every ScaleTweeningEffect under the first fail-menu panel gets Init and then Do.
			Array.ForEach( scaleList, elem => {
				elem.Init();
				elem.Do();
			});
			
			var panelList = panelManager.GetPanel( UIPanelManager.UIPanels.kGameFailMenu );
			Array.ForEach( panelList, panelElem => {
				var viewtmp = panelElem.GetComponent<UIFailResultView>();
				if( viewtmp != null ) {
					if( UnityIAPModule.GetInstance().HasAdvertRemoved() ) {
						viewtmp.AdPlays.text = string.Empty;
					}
					else {
						var maxCount = JsonDataBase.GetInstance().ColorfillPreference.InterstitialAdvertCountMax;
						// The label shows the stored count if there is one, or the configured
						// maximum if not. ShowInterstitialAdvert has already saved the count, so
						// once an advert is queued the label shows the maximum again.
						if( Storage.Exist( Constants.StorageKeys.kInterstitialAdvertCount ) ) {
							maxCount = (int)Storage.Load( Constants.StorageKeys.kInterstitialAdvertCount );
						}
						viewtmp.AdPlays.text = string.Format( LocalisedText.GetInstance()["ui_result_success_adplays"], maxCount );
					}
				}
			});
			
			// CheckFailSkipQuestion comes first, so the fail counters update even when an advert
			// is showing. For the flag, 0 starts a countdown, 1 shows the prompt, and -1 means the
			// prompt was already used. For example, 3 becomes 2 and then 1 on later fails, and the
			// next fail shows the prompt.
			if( !CheckFailSkipQuestion() && !showingAdvert ) {
				// Trigger CTA
				if( PotionaryGame.Get.BonusStarTriedFlag == 0 ) {
					PotionaryGame.Get.BonusStarTriedFlag = Constants.Misc.kCallToActionCountForBonusStar;
				}
				else if( PotionaryGame.Get.BonusStarTriedFlag == 1 ) {
					owner.GetComponent<UIPanelManager>().Loading = true;
					owner.StartCoroutine( DelayTriggerCalltoAction() );
				}
				else if( PotionaryGame.Get.BonusStarTriedFlag != -1 ) {
					--PotionaryGame.Get.BonusStarTriedFlag;
				}
			}
			
			panelManager.ResetPowerUpChargeButton();
			panelManager.UpdatePowerUpChargeButton();
			
			panelManager.UpdateShopButton( ProductManager.newlyUnlockedProducts != null && ProductManager.newlyUnlockedProducts.Count>0 );
		}
		
		public override void Update()
		{
			base.Update();
		}
		
		public override void Exit()
		{
			base.Exit();
			
			// disable this panel
			var manager = owner.GetComponent<UIPanelManager>();
			manager.SetPanelActive( UIPanelManager.UIPanels.kGameFailMenu, false );
			
			panelManager.DisableButtonEffects();
			panelManager.UpdateShopButtons( false );
		}
		
		private bool CheckFailSkipQuestion()
		{
			// A repeat fail on the same level raises the streak by one. A fail on a different
			// level starts it again at 1.
			if( PotionaryGame.Get.LastFailedLevelIndex == PotionaryGame.Get.Level.Index ) {
				++PotionaryGame.Get.ConsecutiveFailCount;
			}
			else {
				PotionaryGame.Get.ConsecutiveFailCount = 1;
			}
			
			PotionaryGame.Get.LastFailedLevelIndex = PotionaryGame.Get.Level.Index;
			
			// On the fifth straight fail the streak goes back to 0. A skip is only offered when
			// the failed level is the latest unlocked one, and -1 counts as 0. The method returns
			// true only when that popup is queued.
			if( PotionaryGame.Get.ConsecutiveFailCount >= 5 ) {
				PotionaryGame.Get.ConsecutiveFailCount = 0;
				int max = PotionaryGame.GetLatestLevelUnlockIndex();
				if( max == -1 ) {
					max = 0;
				}
				
				if( max == PotionaryGame.Get.LastFailedLevelIndex ) {
					owner.GetComponent<UIPanelManager>().Loading = true;
					owner.StartCoroutine( DelayShowSkipQuestion() );
					
					return true;
				}
			}
			
			return false;
		}
		
		private bool ShowInterstitialAdvert()
		{
			var result = false;
			if( UnityIAPModule.GetInstance().HasAdvertRemoved() ) {
				return result;
			}
			
			// The counter is only handled if its key already exists. A nonzero count is saved back
			// unchanged. At zero an advert is queued and the configured maximum is saved.
			if( Storage.Exist( Constants.StorageKeys.kInterstitialAdvertCount ) ) {
				var count = (int)Storage.Load( Constants.StorageKeys.kInterstitialAdvertCount );
				if( count == 0 ) {
					owner.GetComponent<UIPanelManager>().Loading = true;
					owner.StartCoroutine( DelayShowAdvert() );
					
					// reset count
					count = JsonDataBase.GetInstance().ColorfillPreference.InterstitialAdvertCountMax;
					result = true;
				}
				Storage.Save( Constants.StorageKeys.kInterstitialAdvertCount, count );
			}
			
			return result;
		}
		
		IEnumerator DelayShowSkipQuestion()
		{
			yield return new WaitForSeconds( 1.5f );
			
			var view = UIMessagePanelView.CreateConfirmMessageView( LocalisedText.GetInstance()["WatchAdToSkipLevel"] );
			view.YesButtonAction = ( object args ) => {
				var tmpId = new LevelID();
				// If the player accepts, this asks to unlock the next level index in the same game
				// mode, with AutoProceed set.
				tmpId.levelIndex = PotionaryGame.Get.LastFailedLevelIndex + 1;
				tmpId.gameMode = PotionaryGame.Get.Level.GameMode;
				
				Messenger.SendEvent( Events.kRequestLevelUnlock, new EventData( new RequestForUnlockLevelID() {Target=tmpId, AutoProceed=true} ) );
			};
			
			Messenger.SendEvent( Events.kShowMessagePanel, new EventData( view ) );
			
			// This clears the Loading flag that CheckFailSkipQuestion set before starting the
			// coroutine.
			owner.GetComponent<UIPanelManager>().Loading = false;
		}
		
		IEnumerator DelayShowAdvert()
		{
			yield return new WaitForSeconds( 1.5f );
			
			AdvertisementWrapper.ShowInterstitialAdvert();
			
			owner.GetComponent<UIPanelManager>().Loading = false;
		}
		
		IEnumerator DelayTriggerCalltoAction()
		{
			yield return new WaitForSeconds( 1.5f );
			
			// The flag is set to -1 before the popup appears, so Enter never starts this prompt
			// again.
			PotionaryGame.Get.BonusStarTriedFlag = -1;
			
			var mpview = UIMessagePanelView.CreateConfirmMessageView( LocalisedText.GetInstance()["CallToActionBonusStar"] );
			mpview.Title = LocalisedText.GetInstance()["ui_common_misc_specialoffer"];
			mpview.YesButtonAction = ( object args ) => {
				Messenger.SendEvent( Events.kStarsRequest, new EventData(PowerUpID.kExtraStars) );
			};
			
			Messenger.SendEvent( Events.kShowMessagePanel, new EventData( mpview ) );
			
			owner.GetComponent<UIPanelManager>().Loading = false;
		}
	}
}
