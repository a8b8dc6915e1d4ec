/*
 * Shows or hides its own GameObject and mirrors that state in an optional debug label; ToggleSelf
 * instead flips an internal flag and swaps this object's Text between two Inspector strings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class OnOffToggle : MonoBehaviour
{
	public Text debugButtonText;

	private bool functionActive = false;

	[SerializeField]
	private string onText;
	[SerializeField]
	private string offText;

	public void Toggle()
	{
		SetOn(!gameObject.activeSelf);
	}

	public void SetOn(bool on)
	{
		gameObject.SetActive(on);

		if (debugButtonText != null)
		{
			debugButtonText.text = string.Format("Debug {0}", on ? "ON" : "OFF");
		}
	}

	public void SetOn()
	{
		SetOn(true);	
	}

	public void SetOff()
	{
		SetOn(false);
	}

	public void ToggleSelf()
	{
		functionActive = !functionActive;
		Text text = GetComponent<Text>();
		if (text != null && !string.IsNullOrEmpty(onText) && !string.IsNullOrEmpty(offText))
		{
			text.text = functionActive ? onText : offText;
			// Turns a typed backslash-n from the Inspector into a real line break.
			text.text = text.text.Replace("\\n", "\n");
		}
	}
}
