/*
 * Shows a paged help dialog with a clip art image, texts, page dots and Prev/Next/Demo buttons.
 * CheckLevelHelp opens it once per level, using a saved flag, for levels listed in the
 * preferences. Show stores the page and activates the object, and OnEnable then renders that page.
 * SetPage fills the clip art, which can be animated at AnimFPS frames per second, along with the
 * texts, page counter, dots and button states. The Demo button either opens the shop or starts a
 * demo level that redirects back to the originating level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIHelpView : MonoBehaviour {
    #region members
    [Header("UIHelpView components")]
    public ScaleTweeningEffect[] Effects;
    public Image ClipArt;
    public ScaleTweeningEffect ClipArtEffect;
    public Text Title;
    public Text SubTitle;
    public Text Text;
    public Button Prev;
    public Button Next;
    public Button Demo;
    public GameObject[] PageDots;

    [Header("UIHelpView Info")]
    public HelpViewInfo[] Helps;

    /// <summary>
    /// Page used for button states and by the Demo and animation code; callers update it before
    /// SetPage because SetPage reads it.
    /// </summary>
    private int current;
    /// <summary>
    /// RGB (255, 229, 84) marks the selected page dot; the other dots are white.
    /// </summary>
    private static readonly Color kSelectedColor = new Color(255f / 255f, 229f / 255f, 84f / 255f);
    private static readonly Color KDelsectedColor = Color.white;
    private bool animLoop;
    #endregion

    public int InitialPageIndex {
        get;
        private set;
    }
    /// <summary>
    /// 레벨 시작했을 때 체크 컨텍스트에서 들어감.
    /// </summary>
    public static void CheckLevelHelp(LevelID checkingLevel) {
        // The level's position in LevelIndicesConnectedToHelp is the help page index. If the list
        // is [3, 7], level index 7 opens page 1.
        int index = Array.FindIndex(JsonDataBase.GetInstance().ColorfillPreference.LevelIndicesConnectedToHelp, 
            elem => elem == checkingLevel.levelIndex);
        if (index != -1) {
            string flag = string.Format("DEMO.Dismissed.{0}", checkingLevel);
            if (Storage.Exist(flag)) {
                return;
            }
            // The flag is saved before the panel opens, so the help appears only once per level
            // even if it is closed at once.
            Storage.Save(flag, true);
            var helpView = UIPanelManager.GetInstance().GetPanel(UIPanelManager.UIPanels.kGameHelpPane)[0].GetComponent<UIHelpView>();
            helpView.Show(index, checkingLevel);
        }
    }

    private void Start() {
    }

    private void OnEnable() {
        // Show sets InitialPageIndex before activating, so OnEnable renders the requested page;
        // SetPage then recomputes Prev.
        Prev.interactable = false;
        current = InitialPageIndex;
        SetPage(current);
        Array.ForEach(Effects, elem => {
            elem.Init();
            elem.Do();
        });
    }

    public void Show(int page, LevelID fromLevel) {
        InitialPageIndex = page;
        gameObject.SetActive(true);
        // A Demo value of -1 means the page has no demo, so no redirect back to the level is set
        // up.
        if (Helps[InitialPageIndex].Demo != -1) {
            DemoController.GetInstance().IsRedirectingGameAfterDemoEnd = true;
            DemoController.GetInstance().RedirectGameLevel = fromLevel;
        }
    }

    private void SetPage(int page) {
        InitialPageIndex = page;
        // Stops the previous page's animation before its sprites are replaced.
        StopCoroutine("Animating");

        LocalisedText language = LocalisedText.GetInstance();

        ClipArtEffect.Init();
        ClipArtEffect.Do();
        // The first sprite is shown at once; the animation coroutine runs only when AnimFPS is
        // above 0.
        ClipArt.sprite = Helps[page].ClipArt[0];
        if (Helps[page].AnimFPS > 0) {
            animLoop = true;
            StartCoroutine("Animating");
        }

        Title.text = language[Helps[page].Title];
        // The total comes from the number of dots; page index 2 with 5 dots shows "3/5".
        SubTitle.text = string.Format("{0}/{1}", page + 1, PageDots.Length);
        Text.text = language[Helps[page].Text];

        for (int i = 0; i < PageDots.Length; i++) {
            PageDots[i].GetComponentInChildren<Image>().color = i == page ? kSelectedColor : KDelsectedColor;
        }

        // Next and Prev are based on current, not page, which is why callers set current first.
        if (current == Helps.Length - 1) {
            Next.interactable = false;
        }
        else {
            Next.interactable = true;
        }

        if (current == 0) {
            Prev.interactable = false;
        }
        else {
            Prev.interactable = true;
        }

        Demo.interactable = !(Helps[page].Demo == -1);
    }

    #region onclick

    public void OnTouchPageDot(int page) {
        current = page;
        SetPage(page);
    }

    public void OnTouchCloseButton() {
        animLoop = false;
        StopCoroutine("Animating");
        gameObject.SetActive(false);
    }

    public void OnTouchNext() {
        current++;
        SetPage(current);
    }

    public void OnTouchPrev() {
        current--;
        SetPage(current);
    }

    public void OnTouchDemo() {
        // A Link of "shop" in any letter case sends the shop event and closes the dialog instead
        // of running a demo.
        if (!string.IsNullOrEmpty(Helps[current].Link) && Helps[current].Link.ToLower() == "shop") {
            Messenger.SendEvent(Events.kShop, default(EventData));
            OnTouchCloseButton();
            return;
        }
        if (Helps[current].Demo == -1) {
            return;
        }
        DemoController.GetInstance().LoadingMacroIndex = Helps[current].Demo;
        PotionaryGame.Get.DemoMode = true;
        // The demo macro index is also used as the level index, with an empty game mode.
        var levelid = new LevelID {
            levelIndex = Helps[current].Demo,
			gameMode = string.Empty
        };
        Messenger.SendEvent(Events.kGameStart, new EventData(levelid));
        OnTouchCloseButton();
    }
    #endregion

    private IEnumerator Animating() {
        if (Helps[current].ClipArt.Length > 0) {
            // With an AnimFPS of 4, each frame lasts 0.25 s; the index wraps to 0 after the last
            // sprite.
            float wait = 1.0f / Helps[current].AnimFPS;
            int index = 0;
            // Runs until OnTouchCloseButton clears animLoop or the coroutine is stopped by name.
            while (animLoop) {
                ClipArt.sprite = Helps[current].ClipArt[index++];
                if (index >= Helps[current].ClipArt.Length) {
                    index = 0;
                }
                yield return new WaitForSeconds(wait);
            }
        }
        yield break;
    }

    [Serializable]
    public class HelpViewInfo {
        public Sprite[] ClipArt;
        public float AnimFPS;

        public string Title;
        public string Text;
        /// <summary>
        /// Demo macro index.
        /// </summary>
        public int Demo;

        public string Link;
    }
}
