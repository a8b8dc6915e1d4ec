using System;
using UnityEngine;


/// <summary>
/// 	This is a player preference manager. 	
/// 	This stores platform specific player playerPreferences for the 
/// 	game. This can be saved and loaded using 
/// 	unity standard library functions.
/// </summary>
[Serializable]
public class GameSettings {

	public bool BGM;
	public bool SFX;
	public bool Notifications;
	public bool DarkTheme;
	public bool LightTheme;

	public float[] ThemeColours;

	public GameSettings ()
	{
	}

	/// <summary>
	/// Defaults are sound and notifications on, dark theme on, and four zeroed theme colour values.
	/// </summary>
	public static GameSettings CreateNew()
	{
		GameSettings settings = new GameSettings ();
		settings.BGM = true;
		settings.SFX = true;
		settings.Notifications = true;
		settings.DarkTheme = true;
		settings.LightTheme = false;
		settings.ThemeColours = new float[4];
		return settings;
	}

	/// <summary>
	/// Turns the game's audio on or off: the controllers of the sound-effect player follow SFX,
	/// any other AudioController (the music) follows BGM.
	/// </summary>
	public void ApplyAudio(){
		foreach (AudioController controller in UnityEngine.Object.FindObjectsOfType<AudioController>()) {
			controller.IsOn = controller.GetComponentInParent<AudioPlayer>() != null ? SFX : BGM;
		}
	}

	public static void Save(GameSettings target){
		Storage.Save (Constants.StorageKeys.kPrimaryGameSettings, target);
	}

	/// <summary>
	/// Falls back to the defaults only when no entry exists; if a stored entry is not a
	/// GameSettings the cast yields null.
	/// </summary>
	public static GameSettings Load(){
		GameSettings newSetting = CreateNew();
		if (Storage.Exist (Constants.StorageKeys.kPrimaryGameSettings)) {
			newSetting = Storage.Load (Constants.StorageKeys.kPrimaryGameSettings) as GameSettings;
		}
		return newSetting;
	}
}
