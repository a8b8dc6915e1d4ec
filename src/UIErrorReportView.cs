/*
 * Shows an error panel that fills a localized template with a code chosen from Target: "0099" when
 * no exception is set, "0010" for a DuplicatedSortTargetException, and "0090" otherwise. The panel
 * is shown and hidden by setting its scale to one or zero. Continue opens a localized feedback
 * link and then hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIErrorReportView : MonoBehaviour {
    public Text Body;
    public Exception Target;

    private void Start() {
    }

    public void Show() {
        string text = LocalisedText.GetInstance()["ui_errormessage_body"];
        if (Target == null) {
            Body.text = string.Format(text, "0099");
        }
        else {
            // The exact type is compared, so subclasses of DuplicatedSortTargetException get
            // "0090".
            if (Target.GetType() == typeof (DuplicatedSortTargetException)) {
                Body.text = string.Format(text, "0010");
            }
            else {
                Body.text = string.Format(text, "0090");
            }
        }

        transform.localScale = Vector3.one;
    }

    public void OnTouchContinue() {
        Application.OpenURL(LocalisedText.GetInstance()["HaveYourSayLink"]);
        transform.localScale = Vector3.zero;
    }
}
