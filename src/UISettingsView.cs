/*
 * Drives a settings screen made of four tweened sub-panels (settings, credits, support and EULA),
 * showing one at a time. Start copies saved GameSettings into the toggle and theme buttons, then
 * RefreshUI redraws every button and writes their state back to storage; RefreshUI is public so it
 * can be re-run. OnEnable rebuilds the sub-panel array, resets the tweens and reopens the settings
 * sub-panel each time the view is shown, while OnDisable hides all four. The view also sets up the
 * back button, the language switch and the version label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class UISettingsView : MonoBehaviour
{
	public AndroidBackButton AndroidBackButton;

	[Header("SettingsPanel")]
	public ScaleTweeningEffect				SettingsPanel;

	public UISettingToggleButton			BGM;
	public UISettingToggleButton			SFX;
	public UISettingToggleButton			Notifications;
	public UIBackgroundColourOptionButton[]	BackgroundColourButtons;
	
	[Header("CreditPanel")]
	public ScaleTweeningEffect				CreditPanel;
	
	[Header("SupportPanel")]
	public ScaleTweeningEffect				SupportPanel;
	public Text								VersionInfo;
	
	[Header("EulaPanel")]
	public ScaleTweeningEffect				EulaPanel;
	
	[Header("Others")]
	public ScaleTweeningEffect				CloseButton;

	GameSettings							gameSettings;
	ScaleTweeningEffect[]					subPanels;
	ScaleTweeningEffect						currentPanel;
	
	void Start ()
	{
		AndroidBackButton.BackButtonAction = x => { Messenger.SendEvent( Events.kMenuCancel ); };

		gameSettings = GameSettings.Load();

		BGM.Selected = gameSettings.BGM;
		SFX.Selected = gameSettings.SFX;
		Notifications.Selected = gameSettings.Notifications;
		// Index 0 is the dark theme option and index 1 the light one, so at least two buttons must
		// be assigned.
		BackgroundColourButtons[0].Selected = gameSettings.DarkTheme;
		BackgroundColourButtons[1].Selected = gameSettings.LightTheme;

		// Redrawing also saves the settings that were just loaded.
		RefreshUI ();

		SetVersionInfo ();
	}

	void OnEnable ()
	{
		// Unity calls OnEnable before Start on first activation, so this array already exists when
		// Start runs and when OnDisable needs it.
		subPanels = new ScaleTweeningEffect[] { SettingsPanel, CreditPanel, SupportPanel, EulaPanel };

		Array.ForEach ( subPanels, (elem) => { elem.Init (); } );
		
		CloseButton.Init ();

		// Clearing the current panel makes SwitchSubPanel take its first-show branch, which hides
		// nothing.
		currentPanel = null;

		SwitchSubPanel ( SettingsPanel );
		
		CloseButton.Do ();
	}
	
	void OnDisable ()
	{
		// Disable all subpanel gameObjects
		Array.ForEach ( subPanels, (elem) => { elem.gameObject.SetActive ( false ); } );
	}
	
	public void OnTouchCreditButton ()
	{
		SwitchSubPanel ( CreditPanel );
	}
	
	public void OnTouchSupportButton ()
	{
		SwitchSubPanel ( SupportPanel );
	}
	
	public void OnTouchEulaButton ()
	{
		SwitchSubPanel ( EulaPanel );
	}

	public void OnTouchContactButton ()
	{
		Application.OpenURL ( LocalisedText.GetInstance ()["HaveYourSayLink"] );
	}
	
	public void OnTouchBackToSettingsButton ()
	{
		SwitchSubPanel ( SettingsPanel );
	}
	
	public void OnTouchLanguageButton ()
	{
		// Shows the loading panel, closes this menu, removes the saved language key and then loads
		// the Locale scene asynchronously.
		UIPanelManager.GetInstance ().GetPanel ( UIPanelManager.UIPanels.kLoading ) [0].SetActive ( true );
		Messenger.SendEvent ( Events.kMenuCancel );
		Storage.Remove ( "LanguageSelected" );
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ( "Locale" );
	}

	public void RefreshUI ()
	{
		Array.ForEach ( BackgroundColourButtons, ( elem ) => { RefreshBackgroundColourOptionButton ( elem ); } );

		RefreshToggle ( BGM );
		RefreshToggle ( SFX );
		RefreshToggle ( Notifications );

		// Toggle states are copied into the settings object after the buttons are redrawn, so the
		// saved values match what the screen shows.
		gameSettings.BGM = BGM.Selected;
		gameSettings.SFX = SFX.Selected;
		gameSettings.Notifications = Notifications.Selected;
		
		if ( BackgroundColourButtons[0].Selected )
		{
			gameSettings.ThemeColours =  new float[]
			{
				BackgroundColourButtons[0].TargetColour.r, BackgroundColourButtons[0].TargetColour.g, 
				BackgroundColourButtons[0].TargetColour.b, BackgroundColourButtons[0].TargetColour.a
			};
			gameSettings.DarkTheme = true;
			gameSettings.LightTheme = false;
		}

		// If both theme buttons are selected, this block runs second and the light theme is what
		// gets saved.
		if ( BackgroundColourButtons[1].Selected )
		{
			// The colour is stored as four floats in r, g, b, a order.
			gameSettings.ThemeColours =  new float[]
			{
				BackgroundColourButtons[1].TargetColour.r, BackgroundColourButtons[1].TargetColour.g, 
				BackgroundColourButtons[1].TargetColour.b, BackgroundColourButtons[1].TargetColour.a
			};
			gameSettings.DarkTheme = false;
			gameSettings.LightTheme = true;
		}

		GameSettings.Save ( gameSettings );
	}

	void SwitchSubPanel ( ScaleTweeningEffect next )
	{
		// First show after enabling: activate and tween in without hiding anything.
		if ( currentPanel == null )
		{
			next.gameObject.SetActive ( true );
			
			next.Do ();
			
			currentPanel = next;

			return;
		}
		
		// Otherwise the old panel is only deactivated, with no tween out, before the new one
		// tweens in.
		currentPanel.gameObject.SetActive ( false );
		next.gameObject.SetActive ( true );
		
		next.Do ();
		
		currentPanel = next;
	}

	void SetVersionInfo ()
	{
		// Set version info
		TextAsset versionInfoTextFile = Resources.Load<TextAsset> ( "version" );

		string contentsVersionString = string.Empty;
		ContentsUpdator.UpdateInfo contentsVersionInfo = new ContentsUpdator.UpdateInfo ();
		contentsVersionInfo.Name = "updateinfo_essential_v2";
		if ( contentsVersionInfo.LoadFromLocal () )
		{
			// With a contents version of 12 this gives " c12", which is appended after the version
			// resource's text; if the local update info fails to load, no suffix is added.
			contentsVersionString = string.Format ( " c{0}", contentsVersionInfo.ContentsVersion );
		}

		VersionInfo.text = string.Format ( "Version {0}{1}", versionInfoTextFile.text, contentsVersionString );
	}

	void RefreshBackgroundColourOptionButton ( UIBackgroundColourOptionButton button )
	{
		Color	tempColour = button.ButtonImage.color;
		// Keeps the button's RGB and only sets alpha: fully opaque when selected, invisible
		// otherwise.
		tempColour.a = button.Selected ? 1f : 0f;
		button.ButtonImage.color = tempColour;
	}
	
	void RefreshToggle ( UISettingToggleButton toggle )
	{
		// Colour and object slot 0 show the on state and slot 1 the off state, so exactly one of
		// the two objects is active.
		toggle.ButtonImage.color = toggle.Selected ? toggle.ToggleColours [ 0 ] : toggle.ToggleColours [ 1 ];

		toggle.ToggleObjects [ 0 ].SetActive ( toggle.Selected );
		toggle.ToggleObjects [ 1 ].SetActive ( !toggle.Selected );
	}
}
