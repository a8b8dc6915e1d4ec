/*
 * Language picker. Touching a locale highlights its image and, when it differs from the current
 * language, reloads the localised text and refreshes the three labels. OK records that a language
 * was chosen and loads the Update scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class UILocaleView : MonoBehaviour 
{
    public Image[] LocaleSelectedImages;
    public LocaleTextUI Title;
    public LocaleTextUI Description;
    public LocaleTextUI OKButtonText;

    // Use this for initialization
    void Start () 
    {
    }

    public void OnTouchLocale(int target)
    {
        for (int i = 0; i < LocaleSelectedImages.Length; i++)
        {
            LocaleSelectedImages[i].enabled = (i == target) ? true : false;
        }

        if (target != LocalisedText.GetInstance().SelectedLanguageIndex)
        {
            ReloadLocale(target);
        }
    }

    public void OnTouchOk()
    {
        Storage.Save("LanguageSelected", true);
        SceneManager.LoadScene("Update");
    }

    void ReloadLocale(int target)
    {
        // The index is cast to SupportedLanguage and its name parsed as a SystemLanguage. Each
        // supported name must match a SystemLanguage member, or Enum.Parse throws.
        SystemLanguage selectedLanguage =
        (SystemLanguage) Enum.Parse(typeof(SystemLanguage), ((LocalisedText.SupportedLanguage) target).ToString());
        
        LocalisedText.GetInstance().SelectedLanguage = selectedLanguage;
        LocalisedText.GetInstance().Reload();
        
        Title.RefreshText();
        Description.RefreshText();
        OKButtonText.RefreshText();
    }
}
