/*
 * Shows the shop with a fade-in, filling it from the game's product assets and refreshing the star
 * total when a score manager exists. While the shop is open the wheel is paused and the Vectrosity
 * renderer hidden. Exit closes the filler's page, hides the panel and undoes both.
 */
using UnityEngine;


namespace States
{
    class GameStateMenuShop : UIState
    {
        private UICanvasGroupFadeEffect effect;
        public GameStateMenuShop(StateID stateID, StateMachine owner)
            : base(stateID, owner) 
        {
            myPanelID = UIPanelManager.UIPanels.kGameShopPanel;
        }


        public override void Enter()
        {
            SetFadeIn(true);
            base.Enter();
            var filler = panelManager.GetComponentInChildren<ProductSelectionFiller>(true);
            filler.PopulatePanelWithObjects(PotionaryGame.Get.ProductAssets);

            int prodCount = ProductManager.GetUnlockedProductCount(PotionaryGame.Get.ProductAssets);
            if (panelManager.ScoreManager != null)
            {
                panelManager.ScoreManager.UpdateTotalStars();
            }
            panelManager.SetPanelActive(myPanelID, true);

            // These two calls pair with UnPauseWheel and SetVisible(true) in Exit. Changing one
            // side without the other leaves the wheel paused or the renderer hidden after the shop
            // closes.
            PotionaryGame.PauseWheel();
            VectrosityRendererInstance.SetVisible(false);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Exit()
        {
            base.Exit();
            var filler = panelManager.GetComponentInChildren<ProductSelectionFiller>(true);
            filler.ClosePage();

            panelManager.SetPanelActive(myPanelID, false);
            PotionaryGame.UnPauseWheel();
            VectrosityRendererInstance.SetVisible(true);
        }
    }
}
