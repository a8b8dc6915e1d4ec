using UnityEngine;
using com.fennenix.components.iap;

namespace States
{
    /// <summary>
    /// Boots the game on its first Update, once every object of the scene has started: data,
    /// statistics, the level and product assets, the line renderer, the game's services and the
    /// saved settings. Then it reports the app loaded and goes idle.
    /// </summary>
    class GameStateStartup : State
    {
        public GameStateStartup(StateID stateID, StateMachine owner)
            : base(stateID, owner)
        {
        }

        public override void Update()
        {
            base.Update();

            // Data that the Update scene took from the contents bundles wins over Resources.
            ObjectHolder holder = ObjectHolder.GetInstance();
            if (holder.JsonDataAssetBundleObjects != null)
            {
                JsonDataBase.GetInstance().InitWith(holder.JsonDataAssetBundleObjects);
            }
            else
            {
                JsonDataBase.GetInstance().Init();
            }

            GamePlayStatistics.GetInstance().Init();
            Object.FindObjectOfType<LevelManager>().Reset();
            Object.FindObjectOfType<ProductManager>().Reset();
            VectrosityRendererInstance.Init();

            // The game's services: the sign-in, the store, the ads and the server clock.
            Social.localUser.Authenticate(signedIn => { });
            UnityIAPModule.GetInstance().Init();
            AdvertisementWrapper.Init();
            if (!UnityIAPModule.GetInstance().HasAdvertRemoved())
            {
                AdvertisementWrapper.ShowBannerAdvert();
            }
            ServerClock.GetInstance().Init(Resources.Load<AppPreference>("AppPreference").ServerClockLink);

            if (Storage.Exist(Constants.StorageKeys.kPrimaryGameSettings))
            {
                float[] colour = GameSettings.Load().ThemeColours;
                Camera.main.backgroundColor = new Color(colour[0], colour[1], colour[2], colour[3]);
                GameSettings.Load().ApplyAudio();
            }

            // An error that sent the game back here is reported once.
            if (holder.LastExceptionObject != null)
            {
                UIErrorReportView report = Object.FindObjectOfType<UIErrorReportView>();
                report.Target = holder.LastExceptionObject;
                report.Show();
                holder.LastExceptionObject = null;
            }

            Messenger.SendEvent(Events.kAppLoaded);
            owner.SetNextState(StateID.kIdle);
        }
    }
}
