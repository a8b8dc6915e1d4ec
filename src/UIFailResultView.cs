/*
 * Holds references to an ad-plays label and a more-stars object; its lifecycle methods do nothing.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UIFailResultView : MonoBehaviour {
    public Text AdPlays;

    public GameObject MoreStars;

    private void Start() {
    }

    private void OnEnable() {
    }

    private void Disable() {
    }
}
