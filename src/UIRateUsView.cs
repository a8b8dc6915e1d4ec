/*
 * Rate-us popup. Stars fill up to the touched one, and the rate button saves a flag after which
 * MayIAppear returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRateUsView : MonoBehaviour
{
    [Header("UIRateUsView components")]
    public Image[] StarImages;
    public ScaleTweeningEffect Effect;

    // CALL THIS FROM GAME
    public static bool MayIAppear()
    {
        bool playerSaidRateUs = false;
        if (Storage.Exist(Constants.StorageKeys.kRateUsFlag))
        {
            playerSaidRateUs = (bool)Storage.Load(Constants.StorageKeys.kRateUsFlag);
        }

        return !playerSaidRateUs;
    }

    void Start()
    {
    }

    void OnEnable()
    {
        // An index of -1 empties every star before the entry effect plays.
        OnTouchStar(-1);
        Effect.Init();
        Effect.Do();
    }

    public void OnTouchStar(int starIndex)
    {
        for(int i=0; i<StarImages.Length; ++i)
        {
            StarImages[i].fillAmount = (i <= starIndex) ? 1.0f : 0.0f;
        }
    }

    public void OnTouchRateButton()
    {
        Storage.Save(Constants.StorageKeys.kRateUsFlag, true);

        LocalisedText localeText = LocalisedText.GetInstance();
        string currentMarketUrl = string.Empty;

        currentMarketUrl = localeText["GooglePlayStoreLink"];

        // The second-to-last star picks the link. With five stars, the player must choose at least
        // four to get the store link; otherwise the feedback link opens.
        string url = (StarImages[StarImages.Length - 2].fillAmount < 1.0f) ? localeText["HaveYourSayLink"] : currentMarketUrl;
        Application.OpenURL(url);
        gameObject.SetActive(false);
    }

}
