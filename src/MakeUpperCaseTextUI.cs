/*
 * Keeps a Text component's content in upper case. Update compares the text with the last value it
 * wrote and uppercases it only when the two differ, so an unchanged label is not reassigned every
 * frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[AddComponentMenu("GarriRex/Colorfill/Misc/MakeUpperCaseTextUI")]
[RequireComponent(typeof(Text))]
public class MakeUpperCaseTextUI : MonoBehaviour
{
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

    // cachedText
    private string cachedText;
	// Use this for initialization
	void Start ()
    {
	    
	}

    private void Update()
    {
        if (cachedText != Target.text)
        {
            Target.text = Target.text.ToUpper();
            cachedText = Target.text;
        }
    }
	
	// Force
	public void MakeUpperCase()
	{
		// Lets callers uppercase the text at once instead of waiting for the next Update.
		if (cachedText != Target.text)
		{
			Target.text = Target.text.ToUpper();
			cachedText = Target.text;
		}
	}

    // COROUTINE ALPHA
	//http://answers.unity3d.com/questions/996751/uitext-toupper.html
	//https://forum.unity.com/threads/how-to-change-a-ui-text-in-all-caps.462561/
    System.Collections.IEnumerator Updating()
    {
        // Same check as Update, run after each frame's rendering for as long as the coroutine
        // lives.
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (cachedText != Target.text)
            {
                Target.text = Target.text.ToUpper();
                cachedText = Target.text;
            }

        }
    }
}
