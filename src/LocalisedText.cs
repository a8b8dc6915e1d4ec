using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.UI;


/// <summary>
/// Shared instance. GetInstance loads one JSON file from Resources into an ID-to-value cache on
/// first access.
/// </summary>
public sealed class LocalisedText
{
    // CONSTRUCTOR
    public static LocalisedText GetInstance()
    {
        LocalisedText instance = Singleton<LocalisedText>.Instance;

        // Initialize
        if (!instance.IsInited)
        {
            instance.Init();
        }

        return instance;
    }

	// TO MAKE THINGS EASIER USE AN UNITY APPROACH INSTEAD OF JSON
	[Serializable]
	public class LocaleData
	{
		public string ID;
		public string Value;
		public string Locale;
	}

	[Serializable]
	public class LocaleDataContainer
	{
		public LocaleData[] LocaleData;
	}

    // SUPPORTED LANGUAUGE
    [Serializable]
    public enum SupportedLanguage
    {
		English = 0,
		Korean = 1,
		German = 2,
		French = 3,
		Spanish = 4,
		Japanese = 5,
		Portuguese = 6,
		Russian = 7,
		Turkish = 8,
		Italian = 9,
        Unknown = -1
    }

    //SAVE//
    public SystemLanguage SelectedLanguage
    {
        get
        {
            if (Storage.Exist("SelectedLanguage"))
            {
                // The stored value is cast back to SystemLanguage through its integer value.
                SystemLanguage lang = (SystemLanguage)(int)Storage.Load("SelectedLanguage");
                return lang;
            }
            return SystemLanguage.Unknown;
        }

		// Okay we have a function to get language ourself, shouldn't really be using this
        set
        {
            Storage.Save("SelectedLanguage", value);
        }
    }

    public int SelectedLanguageIndex
    {
        get
        {
            // Enum.Parse throws for a language name missing from SupportedLanguage. English gives
            // 0, Unknown gives -1.
            return (int)Enum.Parse(typeof(SupportedLanguage), SelectedLanguage.ToString());
        }
    }
    /// <summary>
    /// Cache the result
    /// </summary>
    private Dictionary<string, string> cached;

    /// <summary>
    /// Is ready
    /// </summary>
    public bool IsInited { get; private set; }

    /// <summary>
    /// Initialize instance of LocalisationManager
    /// </summary>
    public void Init()
    {
        // Don't init again
        if (IsInited)
        {
            return;
        }

        // Initialize cache dictionary
        cached = new Dictionary<string, string>();

        // Read locale data of selected language
        TextAsset localeFileText = Resources.Load(GetLocaleDataByCulture(SelectedLanguage)) as TextAsset;
		// FromJson expects a top-level object whose LocaleData array holds ID, Value and Locale
		// entries.
		LocaleDataContainer localeData = JsonUtility.FromJson<LocaleDataContainer>(localeFileText.text);

		Array.ForEach(localeData.LocaleData, elem =>
		{
			string value = BrTag(elem.Value);
			// Dictionary.Add throws on a duplicate ID, which ends Init with IsInited still false.
			this.cached.Add(elem.ID, value);
		});

		

        // Set flag as inited
        IsInited = true;
    }

    public void Reload()
    {
        // Re-init LocalisationManager
        IsInited = false;
        // Clearing the flag makes Init read the saved language again and rebuild the cache.
        Init();

    }

    //HOTFIX : ADD [br] TAG AS NEW LINE TAG//
    public static string BrTag(string str)
    {
        // Only these four spellings are replaced, e.g. "a[br]b" becomes "a" and "b" on two lines.
        string newStr = str;
        newStr = newStr.Replace("[br]", "\n");
        newStr = newStr.Replace("[bR]", "\n");
        newStr = newStr.Replace("[BR]", "\n");
        newStr = newStr.Replace("[Br]", "\n");
        return newStr;
    }

    // Get value by key
    public string this[string key]
    {
        // A missing key comes back as the key itself, with [br] converted. A null key throws from
        // ContainsKey.
        get
        {
            // If we do have the cached key
            // IF for some reason the key does not exist
            // Then we will return what the key is
            if (cached.ContainsKey(key))
            {
                return cached[key];
            }

            return BrTag(key);
        }
    }

    /// <summary>
    /// Get locale data file by given language
    /// </summary>
    private string GetLocaleDataByCulture(SystemLanguage lang)
    {
        // Unknown language means obtain from system language
        if (lang == SystemLanguage.Unknown)
        {
            // Obtain from system
            lang = Application.systemLanguage;
        }

        // Remember last selected language to storage
        SelectedLanguage = lang;

        // Up to version 1 we only define supported language code
        switch (lang)
        {
			// Only English has a file here.
			case SystemLanguage.English:
				return "locale_en_us.json";
        }

		// Every other language is saved as English, so SelectedLanguage reads English afterwards.
		SelectedLanguage = SystemLanguage.English;
		return "locale_en_us.json";
    }

}
