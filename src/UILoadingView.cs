/*
 * Animates a loading spinner while enabled by rotating the image and growing and shrinking its
 * radial fill.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UILoadingView : MonoBehaviour
{
    public Image Spinner;
    public Text Message;
    
    void Start()
    {
    }

    void OnEnable()
    {
        // Started by name so that StopCoroutine with the same name in OnDisable can stop it.
        StartCoroutine("Spinning");
    }

    void OnDisable()
    {
        StopCoroutine("Spinning");
    }

    /// <summary>
    /// Each frame the image turns 5 degrees and the fill moves 0.01, bouncing between 0 and 1 and
    /// flipping direction at each end. One full sweep therefore takes about 100 frames.
    /// </summary>
    private IEnumerator Spinning()
    {
        Spinner.rectTransform.localRotation = Quaternion.Euler(0, 0, 1);
        Spinner.fillAmount = 1;
        Spinner.fillClockwise = false;

        float fill = 1.0f;
        float fillDelta = -0.01f;

        float rotating = 0;

        while (true)
        {
            yield return new WaitForEndOfFrame();

            rotating -= 5;
            fill += fillDelta;

            if(fill < 0)
            {
                fill = 0;
                fillDelta = 0.01f;
                Spinner.fillClockwise = true;
            }
            else if(fill > 1)
            {
                fill = 1;
                fillDelta = -0.01f;
                Spinner.fillClockwise = false;
            }

            Spinner.fillAmount = fill;
            Spinner.rectTransform.localRotation = Quaternion.Euler(0, 0, rotating);
        }
    }
}
