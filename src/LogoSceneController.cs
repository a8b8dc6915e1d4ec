/*
 * Plays a timed logo intro, then moves to the next scene. One coroutine waits, starts the theme,
 * and slides the logo upward while the background brightens from black to white. It then fades the
 * logo text in and finally loads NextSceneName. Each animation steps a linear TweenVar with the
 * total elapsed frame time until it reaches its duration.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;
using UnityEngine.SceneManagement;

public class LogoSceneController : MonoBehaviour
{
    [System.Serializable]
    public class UIComponents
    {
        public Image LogoText;
        public Image Logo;
        public Image Background;
    }

    /// <summary>
    /// These are all in seconds except LogoY1 and LogoY2, which are the logo's start and end local
    /// Y positions.
    /// </summary>
    [System.Serializable]
    public class TweenSettings
    {
        public float LogoY1 = 0f;
        public float LogoY2 = 150f;
        public float LogoTweenDelay1 = 0.5f;
        public float LogoTweenDuration = 1f;
        public float LogoTweenDelay2 = 0.1f;
        public float LogoTextDelay1 = 0.1f;
        public float LogoTextColourTweenDuration = 0.5f;
        public float LogoTextDelay2 = 1f;
    }

    public UIComponents UI;
    public TweenSettings TweenSetting;
    public AudioSource LogoTheme;
    public string NextSceneName;

    void Start()
    {
        Application.targetFrameRate = 60;
        StartCoroutine(Do());
    }

    private void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

    IEnumerator Do()
    {
        float dt = 0f;

        // Both tweens share LogoTweenDuration and the same dt, so the movement and the brightening
        // end together.
        TweenVar tween = new TweenVar(TweenSetting.LogoY1, TweenSetting.LogoY2, TweenSetting.LogoTweenDuration, EaseType.Linear);
        TweenVar tweenColourBackground = new TweenVar(0f, 1f, TweenSetting.LogoTweenDuration, EaseType.Linear);

        yield return new WaitForSeconds(0.5f);
        LogoTheme.Play();
        yield return new WaitForSeconds(TweenSetting.LogoTweenDelay1);

        while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();
            // Values are applied before Update, so the first frame shows each start value.
            UI.Logo.transform.localPosition = new Vector3(0f, tween.value, 0f);
            UI.Background.color = new Color(tweenColourBackground.value, tweenColourBackground.value, tweenColourBackground.value, 1f);
            dt += Time.deltaTime;
            tween.Update(dt);
            tweenColourBackground.Update(dt);
        }
        // Snaps to the end values, because the last applied tween value can fall short of them.
        UI.Logo.transform.localPosition = new Vector3(0f, tween.endVal, 0f);
        UI.Background.color = Color.white;
        yield return new WaitForSeconds(TweenSetting.LogoTweenDelay2);

        TweenVar tweenColourText = new TweenVar(0f, 1f, TweenSetting.LogoTextColourTweenDuration, EaseType.Linear);

        // Resets dt so that the text tween measures its own time from zero.
        dt = 0f;
        yield return new WaitForSeconds(TweenSetting.LogoTextDelay1);

        while (tweenColourText.elapsed < tweenColourText.duration)
        {
            yield return new WaitForEndOfFrame();
            UI.LogoText.color = new Color(1f, 1f, 1f, tweenColourText.value);
            dt += Time.deltaTime;
            tweenColourText.Update(dt);
        }
        UI.LogoText.color = Color.white;
        yield return new WaitForSeconds(TweenSetting.LogoTextDelay2);

        // Records a saved flag only when the next scene is the opening scene.
        if (NextSceneName == "scene_opening")
            Storage.Save("OpenScenePlayed", true);

        // An empty NextSceneName leaves the scene as it is after the intro.
        if (!string.IsNullOrEmpty(NextSceneName))
        {
            SceneManager.LoadScene(NextSceneName);
        }
    }
}
