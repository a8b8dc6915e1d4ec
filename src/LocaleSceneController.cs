using UnityEngine;
using UnityEngine.SceneManagement;

public class LocaleSceneController : MonoBehaviour
{
    public UILocaleView uiLocaleView;
    public UILoadingView uiLoadingView;

    // Use this for initialization
    void Start()
    {
        LocalisedText localText = LocalisedText.GetInstance();
        // Localised text is loaded before the Update scene is requested.
        localText.Init();

        // With a language stored the Update scene follows; the load is asynchronous, so the scene
        // switch happens after Start returns. Otherwise the picker waits for a choice.
        if (Storage.Exist("LanguageSelected"))
        {
            SceneManager.LoadSceneAsync("Update");
        }
        else
        {
            HideLoading();
            uiLocaleView.gameObject.SetActive(true);
        }
    }

    private void HideLoading()
    {
        uiLoadingView.gameObject.SetActive(false);
    }
}
