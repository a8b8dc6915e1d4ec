using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System;

public class UpdateSceneController : MonoBehaviour {
    public bool TestDoNotUpdate, TestClearCache;

    public ContentsUpdator Updator;
    public Image Progress;
    public Text Label;
    public GameObject Buttons;

    void Start() {
        Updator.OnUpdateProgress = (float fill, string text) => {
            Progress.fillAmount = fill;
            Label.text = text;
        };

        Updator.OnBinaryUpdateRequired = () => {
            string updateServerName = string.Empty;
            #if UNITY_IOS
            updateServerName = "App Store";
            #elif UNITY_ANDROID
            updateServerName = "PlayStore";
            #endif
            Label.text = string.Format(LocalisedText.GetInstance()["NeedBinaryUpdate"], updateServerName);
            Buttons.SetActive(true);
        };

        Label.text = LocalisedText.GetInstance()["ui_common_misc_downloading"];


        CheckInternetConnectivity.GetInstance().BeginCheck(Updator.CurrentAppPreference.CICRESLink, () => { 
            Updator.Init(Updator.UpdateCandidates, () => {
                SceneManager.LoadSceneAsync("Main");
            }, (string args) => {
                SceneManager.LoadSceneAsync("Main");
            });
        }, () => {
            List<AssetBundleCacheInfo> hasCaches = new List<AssetBundleCacheInfo>();
            if (Storage.Exist("CACHE.Levels")) {
                AssetBundleCacheInfo levelCache = (AssetBundleCacheInfo)Storage.Load("CACHE.Levels");
                hasCaches.Add(levelCache);
            }

            if (Storage.Exist("CACHE.Prize")) {
                AssetBundleCacheInfo prizeCache = (AssetBundleCacheInfo)Storage.Load("CACHE.Prize");
                hasCaches.Add(prizeCache);
            }

            if (Storage.Exist("CACHE.JsonDatabase")) {
                //Load previous json database.
                AssetBundleCacheInfo jsoncdb = (AssetBundleCacheInfo)Storage.Load("CACHE.JsonDatabase");
                hasCaches.Add(jsoncdb);
            }

            if (hasCaches.Count > 0) {
                Updator.OnUpdateComplete = () => {
                    SceneManager.LoadSceneAsync("Main");
                };

                Updator.OnUpdateError = (string args) => {
                    SceneManager.LoadSceneAsync("Main");
                };

                Updator.ManualLoadCaches(hasCaches.ToArray());
            }else{
                SceneManager.LoadSceneAsync("Main");
            }
        }, 7f);
    }

    public void OnTouchButtonDoBinaryUpdate() {
        string updateLink = string.Empty;
	    #if UNITY_IOS
        updateLink = LocalisedText.GetInstance()["AppStoreLink"];
        #elif UNITY_ANDROID
        updateLink = LocalisedText.GetInstance()["GooglePlayStoreLink"];
        #endif
        Application.OpenURL(updateLink);
    }

    public void OnTouchButtonSkipBinaryUpdate() {
        Label.text = LocalisedText.GetInstance()["ui_common_misc_loading"];
        Buttons.SetActive(false);
        SceneManager.LoadSceneAsync("Main");
    }
}
