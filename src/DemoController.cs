/*
 * Plays scripted demos. Init parses the JSON macro file chosen by LoadingMacroIndex into
 * CurrentMacroSequences. ShowDemo starts the Firing coroutine, which waits each step's Delay, runs
 * its command against the demo UI, ball launcher or game, and then stalls while
 * IsWaitingForUserInput is true. After the last step it clears the UI, waits three seconds and
 * shows the demo controls. Init must run before ShowDemo, since Firing reads the loaded sequence.
 * Stop ends demo mode and either starts a redirect level or cancels the game, while Next advances
 * the file index before asking for a retry.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class DemoController : MonoBehaviour {

    /// <summary>
    /// One step of a macro: wait Delay seconds, then run Command. Data is read only by
    /// ShowDialogue.
    /// </summary>
    [System.Serializable]
    public class MacroData {
        [System.Serializable]
        public enum CommandTypeTraits {
            /// <summary>
            /// JsonUtility stores enums as integers, so macro files refer to commands by these
            /// values; reordering or inserting members changes what existing files do. Idle, and
            /// any member without a case in Firing, contributes only its delay.
            /// </summary>
            Idle = 0,
            BallLaunch = 1,
            BallLaunchWithFinger,
            ToggleJoker,
            ToggleRollback,
            PointJoker,
            PointRollback,
            PointScore,
            FingerOnJoker,
            FingerOnRollback,
            ShowDialogue,
            SimulateRollback,
            TapOnScreenOnly,
            PointLives,
            Pause,
            Resume,
            HideDialogue,
            HideFingers,
            HideArrows,
            WaitForUserInputBasic,
            Retry,
            Quit
        }

        public float Delay;
        public string Data; //represents data for the command type associated

        //We use delays rather than waiting for signals. Might go towards complex waiting when the testing grew
        public CommandTypeTraits Command;
    }

    public MacroData[] CurrentMacroSequences;
    public TextAsset[] MacroFiles;
    public BallLauncher BallLauncher;
    public AudioClip RollbackSfx = null;

    public bool IsRedirectingGameAfterDemoEnd { get; set; }
    public LevelID RedirectGameLevel { get; set; }

    [Header("Macro")]
    public bool DebugLoadManually;
    public int LoadingMacroIndex;

    /// <summary>
    /// True only on the last file: with three files, that is index 2.
    /// </summary>
    public bool IsLastDemo {
        get { return LoadingMacroIndex == MacroFiles.Length - 1; }
    }

    /// <summary>
    /// Firing stops advancing after the current step until this becomes false;
    /// WaitForUserInputBasic sets it.
    /// </summary>
    public bool IsWaitingForUserInput { get; set; }

    MacroDataContainer[] MacroDataCache;
    public UIDemoView DemoUI { get; set; }

    /// <summary>
    /// Looks up the object by the exact name DemoController on each call; if none is active, Find
    /// returns null and GetComponent throws.
    /// </summary>
    public static DemoController GetInstance() {
        return GameObject.Find("DemoController").GetComponent<DemoController>();
    }

    void Start() {
    }
    public void Init() {
        // The demo UI is taken from the first kDemo panel only when it is not already set.
        if (DemoUI == null) {
            DemoUI = UIPanelManager.GetInstance().GetPanel(
                UIPanelManager.UIPanels.kDemo)[0].GetComponent<UIDemoView>();
        }

        //Open data and load values
        var fileData = MacroFiles[LoadingMacroIndex].text;

        //Parse data and convert into macro data
        MacroDataContainer macroJsonContainer = JsonUtility.FromJson<MacroDataContainer>(fileData);

        // Replaces any previous sequence, so calling Init after NextDemo has changed the index
        // loads the next file.
        CurrentMacroSequences = macroJsonContainer.MacroData;
    }

    public void ShowDemo() {
        DemoUI.gameObject.SetActive(true);
        // Stopping by name first means a repeated ShowDemo restarts from the first step instead of
        // running two sequences at once. String-based StopCoroutine only affects coroutines
        // started by name, as this one is.
        this.StopCoroutine("Firing");
        StartCoroutine("Firing");
        UIPanelManager.GetInstance().GetPanel(UIPanelManager
            .UIPanels.kInGameMenu)[0].GetComponent<UIIngameView>().LevelLabelObject.SetActive(false);
    }

    ///Stopping by force (Menu -> Demo)
    public void Stop() {
        this.StopCoroutine("Firing");
        PotionaryGame.Get.DemoMode = false;

        PotionaryGame.Get.LevelTransitionRequired = true;

        UIPanelManager.GetInstance().GetPanel(UIPanelManager
            .UIPanels.kInGameMenu)[0].GetComponent<UIIngameView>().LevelLabelObject.SetActive(true);

        // The redirect flag is cleared as it is used, so a redirect applies to one Stop only.
        if (IsRedirectingGameAfterDemoEnd) {
            IsRedirectingGameAfterDemoEnd = false;
            Messenger.SendEvent(Events.kGameStart, new EventData(RedirectGameLevel));
        }
        else {
            Messenger.SendEvent(Events.kGameCancel);
        }
    }

    public void Retry() {
        RetryDemo();
    }

    public void Next() {
        NextDemo();
    }

    IEnumerator Firing() {
        int iter = 0;
        while (iter < CurrentMacroSequences.Length) {
            // Each step's delay comes before the step runs: Delay 2 on a BallLaunch step launches
            // two seconds after the previous step finishes.
            yield return new WaitForSeconds(CurrentMacroSequences[iter].Delay);

            switch (CurrentMacroSequences[iter].Command) {
                case MacroData.CommandTypeTraits.BallLaunch:
                    BallLaunchDemo();
                    break;
                case MacroData.CommandTypeTraits.BallLaunchWithFinger:
                    BallLaunchWithFingerDemo();
                    break;
                case MacroData.CommandTypeTraits.ToggleJoker:
                    ToggleJokerBallDemo();
                    break;

                case MacroData.CommandTypeTraits.ToggleRollback:
                    ToggleRollbackBallDemo();
                    break;

                case MacroData.CommandTypeTraits.PointJoker:
                    PointJokerBallDemo();
                    break;

                case MacroData.CommandTypeTraits.PointRollback:
                    PointRollbackBallDemo();
                    break;
                case MacroData.CommandTypeTraits.PointScore:
                    PointScoreDemo();
                    break;

                case MacroData.CommandTypeTraits.ShowDialogue:
                    ShowDialogueDemo(CurrentMacroSequences[iter].Data);
                    break;

                case MacroData.CommandTypeTraits.SimulateRollback:
                    SimulateRollbackDemo();
                    break;

                case MacroData.CommandTypeTraits.TapOnScreenOnly:
                    TapOnScreenOnlyDemo();
                    break;

                case MacroData.CommandTypeTraits.PointLives:
                    PointLivesDemo();
                    break;

                case MacroData.CommandTypeTraits.Pause:
                    PauseGameComponentsDemo();
                    break;

                case MacroData.CommandTypeTraits.Resume:
                    ResumeGameComponentDemo();
                    break;

                case MacroData.CommandTypeTraits.HideDialogue:
                    HideDialogueDemo();
                    break;

                case MacroData.CommandTypeTraits.HideFingers:
                    HideFingersDemo();
                    break;

                case MacroData.CommandTypeTraits.HideArrows:
                    HideArrowsDemo();
                    break;

                case MacroData.CommandTypeTraits.WaitForUserInputBasic:
                    WaitForUserInputBasicDemo();
                    break;

                case MacroData.CommandTypeTraits.Retry:
                    RetryDemo();
                    break;

                case MacroData.CommandTypeTraits.Quit:
                    QuitDemo();
                    break;

            }

            // Polled once per frame until something outside this loop sets the flag false.
            while (IsWaitingForUserInput) {
                yield return new WaitForEndOfFrame();
            }

            iter++;
        }

        // Clears the demo UI, then leaves three seconds before the controls appear.
        DemoUI.ClearAll();
        yield return new WaitForSeconds(3);
        EndOfDemo();
    }

    void BallLaunchDemo() {
        BallLauncher.LaunchBall();
        DemoUI.ResetPowerupButtons();
    }

    void BallLaunchWithFingerDemo() {
        DemoUI.ShowFingerObject_OnBall();
        DemoUI.ResetPowerupButtons();
        BallLauncher.LaunchBall();
    }

    void TapOnScreenOnlyDemo() {
        DemoUI.ShowFingerObject_OnBall();
    }

    void ToggleJokerBallDemo() {
        DemoUI.ShowFingerObject_JokerBall();
        DemoUI.ToggleObject_JokerBall();
        BallLauncher.ToggleJokerBall(true);
    }

    void ToggleRollbackBallDemo() {
        DemoUI.ShowFingerObject_RollbackBall();
        DemoUI.ToggleObject_RollbackBall();
        BallLauncher.ToggleRollbackBall(true);
    }

    void PointJokerBallDemo() {
        DemoUI.ShowBigArrowObject_JokerBall();
    }

    void PointRollbackBallDemo() {
        DemoUI.ShowBigArrowObject_RollbackBall();
    }

    void PointScoreDemo() {
        DemoUI.ShowSmallArrowObject_Score();
    }

    void PointLivesDemo() {
        DemoUI.ShowSmallArrowObject_Lives();
    }

    void ShowDialogueDemo(string text) {
        DemoUI.ShowDialogue(text);
    }

    /// <summary>
    /// Unlike ToggleRollback, this performs a rollback rather than only showing one: the rollback
    /// ball is switched off and recorded state is reverted through the memento caretaker.
    /// </summary>
    void SimulateRollbackDemo() {
        DemoUI.ClearFingers();
        DemoUI.ResetPowerupButtons();
        UIPanelManager.GetInstance().GetPanel(UIPanelManager
            .UIPanels.kInGameMenu)[0].GetComponent<UIIngameView>().TriggerRewindEffect();
        BallLauncher.ToggleRollbackBall(false);
        MementoPattern.CareTaker.Revert();
        Messenger.SendEvent(Events.kPlayAudioRequest, new EventData(RollbackSfx));
    }

    void PauseGameComponentsDemo() {
        PotionaryGame.PauseWheel();
    }

    void ResumeGameComponentDemo() {
        PotionaryGame.UnPauseWheel();
    }

    void HideDialogueDemo() {
        DemoUI.HideDialogue();
    }

    void HideFingersDemo() {
        DemoUI.ClearFingers();
    }

    void HideArrowsDemo() {
        DemoUI.ClearArrows();
    }

    void WaitForUserInputBasicDemo() {
        // The flag is set before the prompt appears; Firing holds on this step until the flag is
        // cleared.
        IsWaitingForUserInput = true;
        DemoUI.ShowUserInputObject_Basic();
        //Set wait false when detect user input
    }

    void RetryDemo() {
        Messenger.SendEvent(Events.kGameRetry);
    }

    void QuitDemo() {
        // Exits through the demo UI's OnTouchExitDemo handler rather than calling Stop directly.
        DemoUI.OnTouchExitDemo();
    }

    void NextDemo() {
        // Init indexes MacroFiles with this value, so it must stay below MacroFiles.Length;
        // IsLastDemo tells when there is no next file.
        ++LoadingMacroIndex;
        RetryDemo();
    }

    void EndOfDemo() {
        DemoUI.ShowDemoControls();
    }

    //--------------------------
    [System.Serializable]
    public class MacroDataContainer {
        /// <summary>
        /// JsonUtility cannot parse a top-level array, so the file's steps sit under a MacroData
        /// key that must match this field name.
        /// </summary>
        public MacroData[] MacroData;

    }
}
