/*
 * Replaces a Text's content with its localised string each time the component is enabled.
 * LocaleKey is used as the lookup key when set; otherwise the current text is used, and an unknown
 * key comes back unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("GarriRex/Colorfill/Misc/LocaleTextUI")]
[RequireComponent(typeof(Text))]
public class LocaleTextUI : MonoBehaviour
{ 
    // SERIALIZE
    public string LocaleKey;

    public bool TranslateOnlyOnce;
    public bool IsTranslated { get; private set; }

    // Cached
    private Text _target;
    public Text Target
    {
        get {
            if (_target == null)
                _target = gameObject.GetComponent<Text>();

            return _target;
        }
    }

    // Use this for initialization
    void Start()
    {
     
    }

    void OnEnable()
    {
        // With TranslateOnlyOnce, later enables and refreshes do nothing after the first
        // translation.
        if (TranslateOnlyOnce && IsTranslated)
            return;

        // Get key
        if (!string.IsNullOrEmpty(LocaleKey))
        {
            Target.text = LocaleKey;
        }

        Target.text = LocalisedText.GetInstance()[Target.text];
        IsTranslated = true;
    }

    public void RefreshText()
    {
        OnEnable();
    }

    public void RefreshTextWith(string text)
    {
        Target.text = text;
        OnEnable();
    }

}
