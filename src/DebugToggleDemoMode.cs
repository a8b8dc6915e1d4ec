/*
 * Copies the game's demo-mode flag into the toggle on each enable and writes it back from
 * OnValueChange.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugToggleDemoMode : MonoBehaviour {
    public Toggle toggle;

	void Start() {
		
	}

    void OnEnable() {
        toggle.isOn = PotionaryGame.Get.DemoMode;
    }

    public void OnValueChange(bool value) {
        PotionaryGame.Get.DemoMode = value;
    }
}
