/*
 * Sets its Text label once, at Start, from whether the first toggle switch's GameObject is active.
 * Later toggling and the other array entries are not reflected.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOnOffButton : MonoBehaviour {
    public OnOffToggle[] toggleSwitches;

    void Start() {
        Text onOffButtonText = GetComponent<Text>();

        if (toggleSwitches != null) {
            if (toggleSwitches.Length > 0) {
                if (toggleSwitches[0] != null) {
                    onOffButtonText.text = toggleSwitches[0].gameObject.activeSelf ?
                        "Debug ON"
                        : "Debug OFF";
                }
            }
        }
    }

}
