/*
 * Drives the visuals of the tutorial demo and forwards its control buttons to the DemoController
 * singleton. It shows a dialogue box whose text is revealed character by character, finger taps,
 * and arrows that fill and then hide. It also toggles power-up objects and shows a next/retry/exit
 * panel. Each animation is a coroutine started and stopped by its string name, so one kind can be
 * cancelled without the others. ClearAll stops them all and returns every element to hidden.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;

public class UIDemoView : MonoBehaviour {
    [Header("UIDemoView")]
    public ScaleTweeningEffect DialogueEffect;
    public LimitVisibleCharacters DialogueTextEffect;
    public Text Dialogue;
    public Image[] Fingers;
    public Image BigArrow;
    public Image BigArrow2;

    public Image SmallArrow;
    public Image SmallArrow2;

    public GameObject PowerUpButtons;
    public GameObject[] RollbackToggleObjects;
    public GameObject[] JokerballToggleObjects;
    
    public GameObject UserInputBasicObject;
    public GameObject DemoControlObject;
    public GameObject DemoControlNextButtonObject;

    [Header("Sprites")]
    public Sprite FingerOn;
    public Sprite FingerOff;

    private void Start() {
    }

    public void OnTouchExitDemo() {
        DemoController.GetInstance().Stop();
        ClearAll();
        gameObject.SetActive(false);
    }

    public void OnTouchNextDemo() {
        DemoController.GetInstance().Next();
    }

    public void OnTouchRetryDemo() {
        DemoController.GetInstance().Retry();
    }

    public void ShowDemoControls() {
        // The Next button is hidden on the last demo, which leaves only retry and exit.
        DemoControlNextButtonObject.SetActive(!DemoController.GetInstance().IsLastDemo);

        // Init runs before the panel is activated and Do after, so the scale effect starts from
        // its initial state each time.
        ScaleTweeningEffect effect = DemoControlObject.GetComponent<ScaleTweeningEffect>();
        effect.Init();
        DemoControlObject.SetActive(true);
        effect.Do();
    }

    public void ClearAll() {
        // Coroutines are stopped first so a running arrow or finger coroutine cannot re-show or
        // change an element after it is reset.
        StopAllCoroutines();
        DemoControlObject.SetActive(false);
        ClearArrows();
        ClearFingers();
        HideDialogue();
        ResetPowerupButtons();
    }

    public void ClearFingers() {
        StopCoroutine("AnimatingFinger");
        Array.ForEach(Fingers, elem => {
            elem.gameObject.SetActive(false);
        });
    }

    public void ClearArrows() {
        StopCoroutine("AnimatingArrow");
        // Fill is reset to 0 so the next AnimatingArrow starts from an empty arrow.
        BigArrow.fillAmount = 0.0f;
        BigArrow.gameObject.SetActive(false);
        BigArrow2.fillAmount = 0.0f;
        BigArrow2.gameObject.SetActive(false);
        SmallArrow.fillAmount = 0.0f;
        SmallArrow.gameObject.SetActive(false);
        SmallArrow2.fillAmount = 0.0f;
        SmallArrow2.gameObject.SetActive(false);
    }

    public void ResetPowerupButtons() {
        Array.ForEach(JokerballToggleObjects, elem => {
            elem.SetActive(false);
        });
        Array.ForEach(RollbackToggleObjects, elem => {
            elem.SetActive(false);
        });
    }

    public void HideDialogue() {
        DialogueTextEffect.visibleCharacterCount = 0;
        DialogueEffect.Init();
    }

    public void ShowDialogue(string text) {
        // The text is hidden by setting 0 visible characters before the new text is assigned, so
        // it cannot flash fully before the reveal.
        DialogueTextEffect.visibleCharacterCount = 0;
        Dialogue.text = text;
        DialogueEffect.Init();
        DialogueEffect.Do();
        // The character reveal is hooked to the effect's AfterAction, so it begins when the scale
        // effect invokes that action.
        DialogueEffect.AfterAction = () => {
            StartCoroutine("AnimatingDialogueText");
        };
    }

    public void ShowFingerObject_OnBall() {
        StopCoroutine("AnimatingFinger");
        // Finger 0 marks the ball; it stays visible after its tap flash, while the joker and
        // rollback fingers hide themselves.
        Fingers[0].sprite = FingerOff;
        Fingers[0].gameObject.SetActive(true);
        StartCoroutine("AnimatingFinger", Fingers[0]);
    }

    public void ShowFingerObject_JokerBall() {
        ClearFingers();
        StopCoroutine("AnimatingFingerWithHiding");
        Fingers[1].sprite = FingerOff;
        Fingers[1].gameObject.SetActive(true);
        // Finger 1 is the joker ball and finger 2 the rollback ball; other fingers are cleared
        // first so only one shows.
        StartCoroutine("AnimatingFingerWithHiding", Fingers[1]);
    }

    public void ShowFingerObject_RollbackBall() {
        ClearFingers();
        StopCoroutine("AnimatingFingerWithHiding");
        Fingers[2].sprite = FingerOff;
        Fingers[2].gameObject.SetActive(true);
        StartCoroutine("AnimatingFingerWithHiding", Fingers[2]);
    }

    public void ShowBigArrowObject_JokerBall() {
        ClearFingers();
        // Arrows are not cleared here, so several arrows can animate at once until ClearArrows
        // runs.
        StartCoroutine("AnimatingArrow", BigArrow);
    }

    public void ShowBigArrowObject_RollbackBall() {
        ClearFingers();
        StartCoroutine("AnimatingArrow", BigArrow2);
    }

    public void ShowSmallArrowObject_Score() {
        StartCoroutine("AnimatingArrow", SmallArrow);
    }

    public void ShowSmallArrowObject_Lives() {
        StartCoroutine("AnimatingArrow", SmallArrow2);
    }

    public void ToggleObject_JokerBall () {
        Array.ForEach(JokerballToggleObjects, elem => {
            // activeInHierarchy is false when a parent is inactive, so such an object is switched
            // on rather than off.
            elem.SetActive(!elem.activeInHierarchy);
        });
    }

    public void ToggleObject_RollbackBall () {
        Array.ForEach(RollbackToggleObjects, elem => {
            elem.SetActive(!elem.activeInHierarchy);
        });
    }

    public void ShowUserInputObject_Basic() {
        UserInputBasicObject.SetActive(true);
    }

    /// <summary>
    /// Flashes the pressed sprite for 0.1 s and leaves the finger visible.
    /// </summary>
    private IEnumerator AnimatingFinger(Image target) {
        target.sprite = FingerOn;
        yield return new WaitForSeconds(0.1f);
        target.sprite = FingerOff;
    }

    /// <summary>
    /// Flashes for 0.1 s, then hides the finger 1 s later, 1.1 s after it starts.
    /// </summary>
    private IEnumerator AnimatingFingerWithHiding(Image target) {
        target.sprite = FingerOn;
        yield return new WaitForSeconds(0.1f);
        target.sprite = FingerOff;
        yield return new WaitForSeconds(1f);
        target.gameObject.SetActive(false);
    }

    private IEnumerator AnimatingArrow(Image target) {
        target.fillAmount = 0.0f;
        target.gameObject.SetActive(true);

        float dt = 0f;
        // The fill runs from 0 to 1 over 0.75 s with linear easing; dt is the total time passed,
        // so at 0.375 s the fill is about 0.5.
        TweenVar tween = new TweenVar(0, 1, 0.75f, EaseType.Linear);
        while (tween.elapsed < tween.duration) {
            yield return new WaitForEndOfFrame();
            // The value is applied before Update, so each frame shows the previous frame's
            // progress; the end value is then set explicitly.
            target.fillAmount = tween.value;
            dt += Time.deltaTime;
            tween.Update(dt);
        }

        target.fillAmount = tween.endVal;

        // The filled arrow stays for 2 s and then hides.
        yield return new WaitForSeconds(2f);
        target.gameObject.SetActive(false);
    }

    private IEnumerator AnimatingDialogueText() {
        // The tween runs from 0 to the text length over 0.5 s. For a 20-character text, all 20
        // characters are visible by the end.
        var tween = new TweenVar(0, Mathf.CeilToInt(Dialogue.text.Length), 0.5f);
        float dt = 0f;
        while (tween.elapsed < tween.duration) {
            yield return new WaitForEndOfFrame();
            DialogueTextEffect.visibleCharacterCount = Mathf.CeilToInt(tween.value);
            dt += Time.deltaTime;
            tween.Update(dt);
        }

        // Forces the full length in case the last tween value fell short.
        DialogueTextEffect.visibleCharacterCount = Dialogue.text.Length;

        yield break;
    }

    #region onclick
    public void OnTouchUserInput_Basic() {
        UserInputBasicObject.SetActive(false);
        // Releases a DemoController that is waiting for the player's tap.
        DemoController.GetInstance().IsWaitingForUserInput = false;
    }
    #endregion
}
