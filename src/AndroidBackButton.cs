/*
 * When Escape, which Unity reports for the Android back key, is released, calls the assigned
 * BackButtonAction with Args; nothing happens while no action is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AndroidBackButton : MonoBehaviour
{
    public Action<object> BackButtonAction;
    public object Args;

    void Start()
	{
	
    }
	void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (BackButtonAction != null)
            {
                BackButtonAction(Args);
            }
        }
    }
}
