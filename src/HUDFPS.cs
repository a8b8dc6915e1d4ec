/*
 * Shows the average frame rate over each updateInterval window on the TextMesh.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class HUDFPS : MonoBehaviour {
    public float updateInterval = 0.5f;

    private float accum = 0f; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private TextMesh label;

    public bool TextureMemorySnapshot = false;

	void OnEnable() {
        label = GetComponent<TextMesh>();
		timeleft = updateInterval;
	}

	void Update() {
		timeleft -= Time.deltaTime;
		// Each frame adds its instant rate scaled by timeScale. For example, 30 frames of 1/60 s
		// at timeScale 1 average 60, while timeScale 0.5 reports 30.
		accum += Time.timeScale / Time.deltaTime;
		++frames;

		if (timeleft <= 0.0) { 
			float fps = accum / frames;
			string text = string.Format("{0:F2} FPS", fps);

			if (text != label.text) {
				label.text = text;
			}

			timeleft = updateInterval;
			accum = 0f;
			frames = 0;

		}
	}
}
