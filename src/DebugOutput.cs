/*
 * Shows the current level index and game mode on a TextMesh, and replaces that with the float from
 * each kDebugInfo event. It registers with Messenger in Awake, OnEnable and Start, and removes
 * itself only in OnDestroy, so it keeps receiving events while disabled.
 */
using UnityEngine;
public class DebugOutput : MonoBehaviour, IEventListener {
    public TextMesh debugOut;

    void Awake() {

        Messenger.AddListener(this, Events.kDebugInfo);
        Messenger.AddListener(this, Events.kLevelLoaded);

        // Level is null until a level exists, so the label is only set once one is present.
        if (PotionaryGame.Get.Level != null) {
            SetString("Level Index: " + PotionaryGame.Get.Level.Index +
                " Game mode: " + PotionaryGame.Get.Level.GameMode);
        }
    }

    void OnEnable() {
        Messenger.AddListener(this, Events.kDebugInfo);
        Messenger.AddListener(this, Events.kLevelLoaded);

        if (PotionaryGame.Get.Level != null) {
            SetString("Level Index: " + PotionaryGame.Get.Level.Index +
                " Game mode: " + PotionaryGame.Get.Level.GameMode);
        }
    }

	// Use this for initialization
	void Start () {
        if (PotionaryGame.Get.Level != null) {
            SetString("Level Index: " + PotionaryGame.Get.Level.Index +
                " Game mode: " + PotionaryGame.Get.Level.GameMode);
        }

        Messenger.AddListener(this, Events.kDebugInfo);
        Messenger.AddListener(this, Events.kLevelLoaded);
    }
	
	// Update is called once per frame
	void Update () {
	}

    void OnDestroy() {
        Messenger.RemoveListener(this);
    }

    void SetString(string text) {
        debugOut.text = text;
    }

    #region IEventListener implementation
    public void OnIncomingEvent(Events eventID, EventData data) {
        switch (eventID) {
            case Events.kDebugInfo:
                if (debugOut != null) {
                    // F4 gives four decimals: 0.123456 shows as 0.1235.
                    debugOut.text = string.Format("{0:F4}", data.GetData<float>());
                }
                break;
            case Events.kLevelLoaded:
                if (debugOut != null) {
                    // The index comes from the event payload, but the game mode is read from the
                    // game's current Level.
                    LevelID lvlID = data.GetData<LevelID>();
                    SetString("Level Index: " + lvlID +
                        " Game mode: " + PotionaryGame.Get.Level.GameMode);
                }
                break;
        }

    }
    #endregion
}
