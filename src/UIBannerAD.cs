using System.Collections;
using CodeExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 게임 중에 뜨는 배덜 광고 동작 담당.
/// time based 로 동작하지 말아야함. 앱도 끌 수 있고 핸드폰 전원끌 수도 있음.
/// </summary>
public class UIBannerAD : MonoBehaviour {
    public string ConnectedUrl;

    public string SecondaryConnectedUrl;
    public bool IsFacebookLink;

    public Button CloseButton;
    public Text CloseButtonLabel;

    /// <summary>
    /// Set on a tap; cleared by EnableClose or when the Facebook coroutine finishes its wait.
    /// </summary>
    private bool touched;
    private bool leftApp = false;

    private void Start() {
    }

    public void EnableClose() {
        touched = false;
        CloseButton.interactable = true;
    }

    public void OnTouchBanner() {
        if (touched) {
            return;
        }
        touched = true;
        if (IsFacebookLink) {
            // Stopping by name before starting keeps only one pending fallback check.
            StopCoroutine("OpenFacebookPage");
            StartCoroutine("OpenFacebookPage", new string[] { string.Format("fb://page/{0}", ConnectedUrl), SecondaryConnectedUrl });
        }
        else {
            Application.OpenURL(ConnectedUrl);
        }
    }

    public void OnTouchClose() {
        gameObject.SetActive(false);
    }

    private IEnumerator OpenFacebookPage(string[] links) {
        Application.OpenURL(links[0]);
        yield return new WaitForSeconds(1.0f);
        touched = false;
        // If OnApplicationPause ran during the one-second wait, the fallback link is skipped and
        // the flag is reset for the next tap.
        if (leftApp) {
            leftApp = false;
        }
        else {
            Application.OpenURL(links[1]);
        }
    }

    private void OnApplicationPause() {
        leftApp = true;
    }
}
