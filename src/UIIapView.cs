/*
 * Fills the shop's product entries from a product list. All single entries are hidden first.
 * Products whose Show is false are skipped, promotion products go to PromotionItemEntry, and the
 * rest fill SingleItemEntries in order. SetInfo writes the price and localized name into child
 * texts found by object name, sets the button's PID and shows the entry. The Android back button
 * sends a menu-cancel event.
 */
using System;
using com.fennenix.components.iap;
using UnityEngine;
using UnityEngine.UI;

public class UIIapView : MonoBehaviour {
    #region members
    public AndroidBackButton AndroidBackButton;

    public GameObject PromotionItemEntry;

    public GameObject[] SingleItemEntries;
    #endregion

    private void Start() {
        #region event handling
        AndroidBackButton.BackButtonAction = obj => Messenger.SendEvent(Events.kMenuCancelReturn, null);
        #endregion
    }

    public void Setup(ProductInfo[] source) {
        Array.ForEach(SingleItemEntries, elem => {
            elem.SetActive(false);
        });

        int singleItemIndex = 0;
        Array.ForEach(source, elem => {
            if (!elem.Show) {
                return;
            }
            if (elem.Promotion) {
                // With more than one promotion product, the last one wins the single promotion
                // entry.
                SetInfo(elem, PromotionItemEntry);
            }
            else {
                // Needs at least as many single entries as shown non-promotion products; unused
                // entries stay hidden.
                SetInfo(elem, SingleItemEntries[singleItemIndex++]);
            }
        });
    }

    private void SetInfo(ProductInfo info, GameObject target) {
        // Passing true also finds texts on inactive children, since the entry may still be hidden.
        var texts = target.GetComponentsInChildren<Text>(true);
        Array.ForEach(texts, elem => {
            if (elem.gameObject.name == "DisplayPrice") {
                elem.text = info.DisplayPrice;
            }
            if (elem.gameObject.name == "DisplayName") {
                elem.text = LocalisedText.GetInstance()[info.DisplayName];
            }
        });
        target.GetComponent<UIIAPButton>().PID = info.ID;
        target.SetActive(true);
    }
}
