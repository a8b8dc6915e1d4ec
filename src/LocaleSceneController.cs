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

        // The load is asynchronous, so the scene switch happens after Start returns.
        SceneManager.LoadSceneAsync("Update");
    }

    private void HideLoading()
    {
        uiLoadingView.gameObject.SetActive(false);
    }
}
