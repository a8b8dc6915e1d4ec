/*
 * Builds and refreshes the product selection page. Product assets are grouped into buckets by how
 * they unlock, and each bucket's buttons are created or reused, then filtered by ball availability
 * data from JsonDataBase. PopulatePanelWithObjects drives the flow: it restores the saved selected
 * index, then calls CreateButton for each bucket, which calls SetupButtonWithAsset for each asset
 * to choose locked, unlocked or selected state from save data. It then recolours star-cost
 * buttons, applies the availability check and writes the progression text. Buttons are tracked per
 * bucket in existingButtons and per asset index in indexSortedProductButtons, and SelectProduct,
 * the flashing helpers and ClosePage use the second.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Constants;
using UnityEngine.SceneManagement;

/// <summary>
/// Will fill in a Product Page with objects from a list
/// either via dynamically creating new objects or by reusing existing ones
/// </summary>
public class ProductSelectionFiller : SelectionFiller
{
    /// <summary>
    /// Unlock categories. When productSortOrder does not list a category, its numeric value is used
    /// as its bucket index, and kCount (8) sets how many buckets SortAssets creates.
    /// FindProductUnlockCategory picks kMultiAnd or kMultiOr for assets that use more than one
    /// unlock method.
    /// </summary>
    public enum  ProductUnlockCategory : int
    {
        kNone = 0,
        kStarCost = 1,
        kMysteryPrize = 2,
        kLevelReach = 3,
        kLevelTotal = 4,
        kLevelTotalAll = 5,
        kMultiAnd = 6,
        kMultiOr = 7,
        kCount = 8
    }

    public bool UseEmptyStarColourForLockedProduct
    {
        get
        {
            return this.useEmptyStarColourForLockedProduct;
        }
    }

    public float LockedCurrencyIconAlpha
    {
        get
        {
            return this.lockedCurrencyIconAlpha;
        }
    }

    public bool UseEmptyStarColourForCurrencyText
    {
        get
        {
            return this.useEmptyStarColourForCurrencyText;
        }
    }

    public bool UseLockedCurrencyAlphaForText
    {
        get
        {
            return this.useLockedCurrencyAlphaForText;
        }
    }

    /// <summary>
    /// Both flags affect only the cost text of dimmed star-cost buttons: the first replaces the
    /// default white with the empty star colour, and the second applies lockedCurrencyIconAlpha to
    /// it.
    /// </summary>
    [SerializeField] private bool                               useEmptyStarColourForCurrencyText = false;
    [SerializeField] private bool                               useLockedCurrencyAlphaForText = false;

    /// <summary>
    /// Chooses between the empty and the normal star colour for the icon of a dimmed star-cost
    /// button.
    /// </summary>
    [SerializeField] private bool                               useEmptyStarColourForLockedProduct = true;
    /// <summary>
    /// Alpha given to the star icon of dimmed star-cost buttons, kept within 0..1 in the Inspector.
    /// </summary>
    [SerializeField, Range(0, 1.0f)] private float              lockedCurrencyIconAlpha = 0.8f;

    /// <summary>
    /// Falls back to the serialized productPrefabPaths when the base prefabPaths is null or empty,
    /// and keeps that choice for later calls. Keys are ProductSaveState values as ints, so each
    /// button state has its own prefab path.
    /// </summary>
    protected   override    PrefabPathDictionary                PrefabPaths { get { if (prefabPaths == null || prefabPaths.Count() == 0) { prefabPaths = productPrefabPaths; } return prefabPaths; } }
    [SerializeField]        private ProductButtonPrefabPathDictionary     productPrefabPaths;
    /// <summary>
    /// A category's position in this list is its bucket index in SortAssets; categories not listed
    /// fall back to their enum value.
    /// </summary>
    [SerializeField]        private List<ProductUnlockCategory>           productSortOrder              = new List<ProductUnlockCategory>();
    [SerializeField]        private Color                                 selectedButtonBackgroundColour = Color.white;
    [SerializeField]        private Color                                 unSelectedBackgroundColour     = Color.grey;
    /// <summary>
    /// Every non-null entry gets the same "unlocked/enabled" text.
    /// </summary>
    [SerializeField]        private UIText[]                              completionText;


    /// <summary>
    /// Incremented by SetupButtonWithAsset for each unlocked or selected button, and reset at the
    /// start of each population.
    /// </summary>
    private int                             unlockedProductCount = 0;
    /// <summary>
    /// Asset indices of buttons that were started flashing, used by StopAllButtonsFromFlashing to
    /// find them again.
    /// </summary>
    private List<int>                       flashingProducts;
    /// <summary>
    /// Asset index of the selected product. It is restored from the page options before buttons are
    /// built and written back by ClosePage.
    /// </summary>
    private int                             selectedProductIndex;

    /// <summary>
    /// Buttons addressed by asset index; a slot is filled only the first time a button is set up
    /// for that index.
    /// </summary>
    private List<UIProductButton>           indexSortedProductButtons;
    /// <summary>
    /// Assets bucketed by SortAssets; built on the first population and reused afterwards.
    /// </summary>
    private List<List<ProductSortType>>     sortedAssetCategories;
    /// <summary>
    /// Buttons per bucket, addressed by the category index taken from each bucket's first entry.
    /// </summary>
    private List<List<UIProductButton>>     existingButtons = new List<List<UIProductButton>>();

    public int                              UnlockedProductCount { get { return unlockedProductCount; } }

    /// <summary>
    /// Call this when the element is no longer required to be populated
    /// </summary>
    public void ClosePage()
    {
        // Stopping the flashing also clears ProductManager.newlyUnlockedProducts, so these
        // products do not flash again when the page reopens.
        StopAllButtonsFromFlashing();

        var productPageStorage = ProductManager.GetProductPageOptions();
        productPageStorage.selectedProductIndex = selectedProductIndex;
        ProductManager.SaveProductPageOptions(productPageStorage, true);
    }

    public void PopulatePanelWithObjects(List<ProductScriptableObject> assets)
    {
        if (assets == null)
            return;

        // The selected index must be valid before buttons are built, because SetupButtonWithAsset
        // compares each asset's index against it.
        UpdateSelectedProductIndex(assets.Count);

        existingButtons   = existingButtons.InstantiateListIfNeeded(-1);

        // Sorting happens only once; later calls reuse the buckets built from the first asset
        // list.
        if (sortedAssetCategories == null)
        {
            sortedAssetCategories = SortAssets(assets, productSortOrder);
        }

        // Pads the lookup with assets.Count nulls when it is shorter than the asset list, so it
        // can be indexed by asset index.
        indexSortedProductButtons   = indexSortedProductButtons.InstantiateListIfNeeded(-1);
        if (indexSortedProductButtons.Count < assets.Count)
        {
            for (int i = 0; i<assets.Count; ++i)
            {
                indexSortedProductButtons.Add(null);
            }
        }

        // Reset here because SetupButtonWithAsset increments it for every unlocked or selected
        // asset in this pass.
        unlockedProductCount = 0;
        for (int i = 0; i < sortedAssetCategories.Count; ++i)
        {
            if (sortedAssetCategories.Count <= i || sortedAssetCategories[i].Count == 0)
            {
                continue;
            }

            ProductTypeContainer container = new ProductTypeContainer();
            container.prodSortType = sortedAssetCategories[i];
            // The bucket's category is read from its first entry. It decides which existingButtons
            // slot and which comparer are used.
            int category = container.prodSortType[0].unlockCategory.ToInt();
            container.category = category;

            bool needsSorting = false;
            // On the first pass existingButtons is empty, so it gets one null slot per bucket.
            // needsSorting is set only at that point, which makes CreateButton sort that bucket.
            if (existingButtons.Count == 0)
            {
                needsSorting = true;
                for (int j = 0; j < sortedAssetCategories.Count; ++j)
                {
                    existingButtons.Add(null);
                }
            }

            CreateButton(container, needsSorting);
        }

        // Runs after all buttons exist so the star-cost buttons can be recoloured.
        SortButtonArrangement(existingButtons);

        // CheckWithJsonData works only once. It has to run before the progression text is written
        // because it sets EnabledProductCount.
        CheckWithJsonData();

        UpdateProductUnlockProgressionText(unlockedProductCount, EnabledProductCount);
    }

    private static List<List<ProductSortType>> SortAssets(List<ProductScriptableObject> assets, List<ProductUnlockCategory> productSortOrder)
    {
        // Creates kCount (8) empty buckets, then places each asset by its unlock category.
        // Example: with productSortOrder [kLevelReach, kStarCost], level-reach assets go to bucket
        // 0 and star-cost assets to bucket 1, while a mystery-prize asset, which is not listed,
        // goes to bucket 2 by its enum value.
        List<List<ProductSortType>> sortedUnlockCategories = new List<List<ProductSortType>>();

        sortedUnlockCategories = new List<List<ProductSortType>>();
        for (int i = 0; i < ProductUnlockCategory.kCount.ToInt(); ++i)
        {
            sortedUnlockCategories.Add(new List<ProductSortType>());
        }

        for (int i = 0; i < assets.Count; ++i)
        {
            ProductUnlockCategory categoryFound = FindProductUnlockCategory(assets[i]);
            int index = productSortOrder.FindIndex(x => x == categoryFound);
            if (index != -1)
                sortedUnlockCategories[index].Add(new ProductSortType(categoryFound, assets[i]));
            else
                sortedUnlockCategories[categoryFound.ToInt()].Add(new ProductSortType(categoryFound, assets[i]));
        }
        return sortedUnlockCategories;
    }

    private void CreateButton(ProductTypeContainer assetGroup, bool sort)
    {
        // The first time, FillButtonList gives the bucket one null slot per asset; after that it
        // returns the existing list unchanged.
        List<UIProductButton> found = existingButtons[assetGroup.category];
        existingButtons[assetGroup.category] = assetGroup.FillButtonList(found);

        // change the tracking arrangement list depending on the category
        if (sort)
            assetGroup.Sort();

        // Each asset is paired with the button at the same position in the bucket's list. A null
        // there makes SetupButtonWithAsset create a new button.
        for (int i = 0; i < assetGroup.prodSortType.Count; ++i)
        {
            ProductScriptableObject asset = assetGroup.prodSortType[i].asset;
            UIProductButton newButton = null;

            newButton = existingButtons[assetGroup.category][i];

            newButton = SetupButtonWithAsset(asset, i, (ProductSelectionFiller.ProductUnlockCategory)assetGroup.category, newButton);

            if (newButton != false)
            {
                // The button is recorded only while the asset's index slot is still empty, so a
                // button already tracked for that index stays in place.
                if (indexSortedProductButtons[assetGroup.prodSortType[i].asset.index] == null)
                {
                    existingButtons[assetGroup.category][i]    = newButton;
                    indexSortedProductButtons[newButton.MyAsset.index] = newButton;
                }
            }
        }
    }

    private UIProductButton SetupButtonWithAsset(ProductScriptableObject asset, int iCatAsset, ProductUnlockCategory categoryFound, UIProductButton productButton)
    {
        // Returns null, leaving the slot empty, for a null asset, for an asset with no preloaded
        // save entry, or when there is no prefab path for the resulting state.
        if (asset == null)
        {
            return null;
        }

        // Check if the button is actually unlocked or not
        ProductManager.ProductSaveData productDataStored = ProductManager.GetPreloadedProductSave(asset.Index);

        // Asset index 0 counts as unlocked whenever save data exists. A locked asset that
        // PotionaryGame.ShouldProductBeUnlocked accepts is unlocked on the spot, and a
        // ProductUnlockReward request is sent with its index.
        Constants.ProductSaveState buttonState = Constants.ProductSaveState.kLocked;

        if (productDataStored != null)
        {
            if (asset.Index == 0 || productDataStored.Unlocked)
            {
                buttonState = Constants.ProductSaveState.kUnlocked;
            }
            else
            {
                buttonState = ProductSaveState.kLocked;
            }

            if (buttonState == ProductSaveState.kLocked && PotionaryGame.ShouldProductBeUnlocked(asset))
            {
                 UIPanelManager.PassiveRewardRequest<ProductUnlockReward, int>(asset.Index);
                 buttonState = Constants.ProductSaveState.kUnlocked;
            }
        }
        else
        {
            return null;
        }

        // If the remembered selection turns out to be locked, selectedProductIndex falls back to
        // 0; only buttons set up after this point see the new value.
        if (selectedProductIndex == asset.Index)
        {
            if (buttonState == Constants.ProductSaveState.kLocked)
            {
                selectedProductIndex = 0;
            }
            else
            {
                buttonState = Constants.ProductSaveState.kSelected;
            }
        }

        RectTransform rt = null;
        // A reused button built from the locked prefab is destroyed once its asset is unlocked or
        // selected. Its parent root is kept in rt so the replacement takes the same place. Any
        // other reused button is kept as it is.
        if (productButton != null)
        {
            if (productButton.ButtonType == ProductSaveState.kLocked.ToInt())
            {
                if (buttonState == Constants.ProductSaveState.kUnlocked || buttonState == Constants.ProductSaveState.kSelected)
                {
                    rt = productButton.transform.parent as RectTransform;
                    DestroyImmediate(productButton.gameObject);
                    productButton = null;
                }
            }
        }

        if (productButton == null)
        {
            string pathToPrefab = null;
            if (!PrefabPaths.TryGetValue(buttonState.ToInt(), out pathToPrefab))
            {
                // unknown
                return null;
            }


            // A new root is loaded from the "Prefabs/UI/RectTransform" resource, parented to this
            // page and moved to the end of its siblings, so buttons appear in creation order. The
            // root and button names get the sibling index and asset index appended.
            if (rt == null)
            {
                GameObject go = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/RectTransform")));
                rt    = go.transform as RectTransform;
                rt.SetParent(this.transform);
                go.name = "Button Root";

                productButton   = GetObject(pathToPrefab, rt).GetComponent<UIProductButton>();
                ProductUnlockIconDefinition iconDef = ProductManager.GetProductIconDef(categoryFound);
                productButton.SetProductAsset(asset, productDataStored, buttonState, iconDef);
                rt.transform.SetAsLastSibling();

                rt.gameObject.name  = string.Format("{0} i{1} asset {2}", rt.gameObject.name, rt.transform.GetSiblingIndex(), asset.Index);
                productButton.gameObject.name     = string.Format("{0} {1} asset {2}", productButton.gameObject.name, rt.transform.GetSiblingIndex(), asset.Index);
                rt.localPosition                 = new Vector3(rt.localPosition.x, rt.localPosition.y, 0);
            }
            else
            {
                // When a root is reused, the new button is reset before its asset is set.
                productButton = GetObject(pathToPrefab, rt).GetComponent<UIProductButton>();
                productButton.Reset();
                ProductUnlockIconDefinition iconDef = ProductManager.GetProductIconDef(categoryFound);
                productButton.SetProductAsset(asset, productDataStored, buttonState, iconDef);
            }

            // Scale one, sizeDelta zero and local position zero fit the button to its root.
            RectTransform buttonRt = productButton.transform as RectTransform;
            buttonRt.localScale     = Vector3.one;
            buttonRt.sizeDelta      = Vector2.zero;
            buttonRt.localPosition = Vector3.zero;
        }

        // Locked buttons keep their background; only unlocked and selected buttons are given a
        // colour.
        if (buttonState == Constants.ProductSaveState.kSelected)
            productButton.SetSelected(ref selectedButtonBackgroundColour);
        else if (buttonState == Constants.ProductSaveState.kUnlocked)
            productButton.SetUnSelected(ref unSelectedBackgroundColour);

        switch (buttonState)
        {
            case ProductSaveState.kLocked:
                break;
            case ProductSaveState.kUnlocked:
                unlockedProductCount++;            
                break;
            case ProductSaveState.kSelected:
                unlockedProductCount++;
                break;
        }

        // Each newly unlocked product flashes once, because its index is removed from
        // newlyUnlockedProducts as soon as flashing starts.
        if (IsNewUnlockProduct(productButton, asset.index))
        {
            StartFlashingProduct(productButton, asset.index);
            ProductManager.newlyUnlockedProducts.Remove(asset.index);
        }
        return productButton;
    }

    private void SortButtonArrangement(List<List<UIProductButton>> finalProductbuttonList)
    {
        if (finalProductbuttonList == null)
        {
            return;
        }

        // Only buckets whose index equals kStarCost, kLevelReach or kLevelTotal are handed on; the
        // others are left alone.
        for (int i = 0; i < finalProductbuttonList.Count; ++i)
        {
            // finalProductbuttonList holds each category's buttons at the category's enum value.
            switch ((ProductUnlockCategory)i)
            {
                case ProductUnlockCategory.kStarCost:
                    SetButtonsAsStarCostButtons(finalProductbuttonList[i]);
                    break;
                case ProductUnlockCategory.kLevelReach:
                    SetButtonsAsLevelReachButtons(finalProductbuttonList[i]);
                    break;
                case ProductUnlockCategory.kLevelTotal:
                    SetButtonsAsLevelTotalButtons(finalProductbuttonList[i]);
                    break;
            }// switch((ProductUnlockCategory)i)
        } // for (int i = 0; i < finalProductbuttonList.Count; ++i)
    }

    /// <summary>
    /// Example: 5 unlocked out of 12 enabled products gives "5/12".
    /// </summary>
    private void UpdateProductUnlockProgressionText(int numCompleted, int numTotal)
    {
        for (int i = 0; i < completionText.Length; ++i)
        {
            UIText uiText = completionText[i];
            if (uiText != null)
                uiText.SetText(string.Format("{0}/{1}", numCompleted, numTotal));
        }
    }

    private void UpdateSelectedProductIndex(int assetCount)
    {
        // Example: with 10 assets, a saved index of 10 or -1 is out of range, so the selection
        // becomes 0 and is saved at once; a saved index of 4 is kept.
        var prodPageOptions    = ProductManager.GetProductPageOptions();
        selectedProductIndex = 0;
        if (prodPageOptions.selectedProductIndex >= 0 && prodPageOptions.selectedProductIndex < assetCount)
        {
            selectedProductIndex = prodPageOptions.selectedProductIndex;
        }
        else
        {
            prodPageOptions.selectedProductIndex = selectedProductIndex;
            ProductManager.SaveProductPageOptions(prodPageOptions, true);
        }
    }

    private void SetButtonsAsLevelTotalButtons(List<UIProductButton> prodButtons)
    {
        if (prodButtons == null)
        {
            return;
        }
    }

    private void SetButtonsAsLevelReachButtons(List<UIProductButton> prodButtons)
    {
        if (prodButtons == null)
        {
            return;
        }
    }

    private void SetButtonsAsStarCostButtons(List<UIProductButton> prodButtons)
    {
        if (prodButtons == null)
        {
            return;
        }

        // Applies the star-cost colouring to every button in the bucket, in list order.
        for (int i = 0; i < prodButtons.Count; ++i)
        {
            UIProductButton prodButton = prodButtons[i];
            SetButtonAsStarCostButton(ref prodButton);
        }
    }

    private void SetButtonAsStarCostButton(ref UIProductButton prodButton)
    {
        // The star is drawn dimmed, at lockedCurrencyIconAlpha, while the player has fewer stars
        // than the cost or already owns the ball.
        if (PotionaryGame.Get.ScoreManager.PurchaseManager.StarCount < prodButton.MyAsset.starCost 
            || IsProductButtonUnlocked(prodButton))
        {
            // The icon uses the empty or the normal star colour, depending on
            // useEmptyStarColourForLockedProduct, with its alpha replaced by
            // lockedCurrencyIconAlpha. At the default of 0.8 the star is drawn at 80% opacity.
            Color emptyStarColor = useEmptyStarColourForLockedProduct ? PotionaryGame.Get.ScoreManager.StarColourEmpty : PotionaryGame.Get.ScoreManager.StarColour;
            emptyStarColor.a     = lockedCurrencyIconAlpha;
            prodButton.StarColor = emptyStarColor;

            // The cost text is white unless the two text flags change its colour or alpha; it is
            // only coloured when the button has a StarCost text.
            Color costText       = Color.white;
            if (useEmptyStarColourForCurrencyText)
            {
                costText         = PotionaryGame.Get.ScoreManager.StarColourEmpty;   
            }

            if (useLockedCurrencyAlphaForText)
            {
                costText.a       = lockedCurrencyIconAlpha;
            }
            
            if (prodButton.StarCost != null)
            {
                prodButton.StarCost.color = costText;
            }
        }
        else
        {
            // An affordable button that is still locked shows the normal star colour; the cost
            // text colour is not changed in this branch.
            Color starColor      = PotionaryGame.Get.ScoreManager.StarColour;
            prodButton.StarColor = starColor;
        }
    }

    public static ProductUnlockCategory FindProductUnlockCategory(ProductScriptableObject productAsset)
    {
        if (productAsset == null)
        {
            return ProductUnlockCategory.kNone;
        }

        // Collects every unlock method the asset uses. A total-level-count unlock becomes
        // kLevelTotalAll when gameModeRestriction is null or empty, and kLevelTotal otherwise.
        List<ProductUnlockCategory> results = new List<ProductUnlockCategory>();
        if (productAsset.useStarCost)
            results.Add(ProductUnlockCategory.kStarCost);
        if (productAsset.useAsPrizeWheelUnlockable)
            results.Add(ProductUnlockCategory.kMysteryPrize);
        if (productAsset.useTotalUnlockedLevelCount)
        {
            if (string.IsNullOrEmpty(productAsset.gameModeRestriction))
                results.Add(ProductUnlockCategory.kLevelTotalAll);
            else
                results.Add(ProductUnlockCategory.kLevelTotal);
        }
        if (productAsset.useUnlockLevelCompletionIndex)
            results.Add(ProductUnlockCategory.kLevelReach);

        // Example: useStarCost together with useUnlockLevelCompletionIndex collects two
        // categories, giving kMultiAnd when ANDCostCategories is set and kMultiOr otherwise. A
        // single collected category is returned through GetFirstMember, and none gives kNone.
        if (results.Count == 0)
            return ProductUnlockCategory.kNone;

        if (productAsset.ANDCostCategories)
        {
            if (results.Count > 1)
                return ProductUnlockCategory.kMultiAnd;

            return results.GetFirstMember();
        }

        if (results.Count > 1)
            return ProductUnlockCategory.kMultiOr;

        return results.GetFirstMember();
    }

    public static bool IsProductButtonUnlocked(UIProductButton productButton)
    {
        // A selected button counts as unlocked; a null button gives false.
        if (productButton != null)
        {
            return productButton.ButtonType == ProductSaveState.kUnlocked.ToInt() || productButton.ButtonType == ProductSaveState.kSelected.ToInt();
        }
        return false;
    }

    private bool IsNewUnlockProduct(UIProductButton productButton, int index)
    {
        // True only while the index is listed in ProductManager.newlyUnlockedProducts; a null list
        // gives false.
        return ProductManager.newlyUnlockedProducts != null && ProductManager.newlyUnlockedProducts.Contains(index);
    }

    private void StartFlashingProduct(UIProductButton productButton, int index)
    {
        if (productButton == null)
            return;

        // Starts the flash and rays on the button's BackgroundEffect when there is one. The asset
        // index is recorded either way, so StopAllButtonsFromFlashing can find the button later.
        BackgroundEffect flashEffect = productButton.GetComponent<BackgroundEffect>();
        if (flashEffect != null)
        {
            flashEffect.StartFlashIfNotFlashing();
            flashEffect.StartRaysIfNotRaying();
        }// if (flashEffect != null)

        flashingProducts = flashingProducts.InstantiateListIfNeeded(-1);
        flashingProducts.Add(productButton.MyAsset.index);
    }

    private void StopAllButtonsFromFlashing()
    {
        if (flashingProducts == null)
        {
            return;
        }

        for (int i = 0; i<flashingProducts.Count; ++i)
        {
            // Buttons are found through the asset-index lookup, so only buttons tracked there are
            // stopped.
            UIProductButton button = indexSortedProductButtons[flashingProducts[i]];
            if (button != null)
            {
                BackgroundEffect flashEffect = button.GetComponent<BackgroundEffect>();
                if (flashEffect != null)
                {
                    flashEffect.StopFlash();
                    flashEffect.StopRays();
                }// if (flashEffect != null)
            }// if (button != null)
        }

        // Clearing both lists ends the flashing record for this page and for ProductManager.
        flashingProducts.Clear();
        ProductManager.newlyUnlockedProducts.Clear();
    }

    public void SelectProduct(ProductScriptableObject asset)
    {
        if (asset == null)
        {
            return;
        }

        // if there is an already set product get rid of its background color
        var prodOptions        = ProductManager.GetProductPageOptions();
        // The previous index is read from the stored page options, and the new index is written
        // into both the options and selectedProductIndex. Saving is left to ClosePage.
        selectedProductIndex = prodOptions.selectedProductIndex;

        int previousProductIndex   = prodOptions.selectedProductIndex;
        prodOptions.selectedProductIndex = selectedProductIndex = asset.Index;

        if (indexSortedProductButtons == null)
        {
            return;
        }

        // The old button loses its selected colour before the new one gets it, so selecting the
        // same product again still leaves it selected.
        UIProductButton unSelectButton = indexSortedProductButtons[previousProductIndex];
        if (unSelectButton != null)
            unSelectButton.SetUnSelected(ref unSelectedBackgroundColour);

        UIProductButton selButton = indexSortedProductButtons[asset.index];
        if (selButton != null)
        {
            // The slot must hold this asset's own button before it is marked as selected.
            if (selButton.MyAsset.index != asset.index)
            {
                return;
            }
            selButton.SetSelected(ref selectedButtonBackgroundColour);
        }
    }

    /// <summary>
    /// Number of buttons left active by CheckWithJsonData; it is set only when that data passes its
    /// checks.
    /// </summary>
    public int EnabledProductCount { get; private set; }

    /// <summary>
    /// Makes CheckWithJsonData run only once per page instance.
    /// </summary>
    private bool jsonDataChecked = false;

    private void CheckWithJsonData()
    {
        if (jsonDataChecked)
            return;
        jsonDataChecked = true;

        BallProductContentsInfo ballProdInfo = JsonDataBase.GetInstance().BallProductContentsInfo;

        // When the data is missing or its Version is 0 or less, every button stays active.
        if (ballProdInfo == null || ballProdInfo.Version <= 0)
        {
            return;
        }

        // AvailableBallRange is read as inclusive from/to pairs, so its length must be even and at
        // least 2.
        if (ballProdInfo.AvailableBallRange == null
         || ballProdInfo.AvailableBallRange.Length < 2
         || ballProdInfo.AvailableBallRange.Length % 2 != 0)
        {
            return;
        }

        List<KeyValuePair<int, int>> availableBallRange = new List<KeyValuePair<int, int>>();
        // default value is all unavailable. 
        Dictionary<int, bool> unavilableCheckDic = new Dictionary<int, bool>();
        // Balls listed as unavailable are stored as false first. The range pass only adds keys
        // that are not yet present, so a range cannot switch these balls on.
        if (ballProdInfo.UnavailableBalls != null)
            Array.ForEach(ballProdInfo.UnavailableBalls, elem => unavilableCheckDic.Add(elem, false));
        
        // range to list
        for (int i = 0; i < ballProdInfo.AvailableBallRange.Length; i += 2)
        {
            availableBallRange.Add(new KeyValuePair<int, int>(
                ballProdInfo.AvailableBallRange[i], ballProdInfo.AvailableBallRange[i + 1]));
        }

        // range to unavailable dictionary. 
        for (int i = 0; i < availableBallRange.Count; ++i)
        {
            // Example: ranges [0, 3, 10, 12] with UnavailableBalls [2] give true for 0, 1, 3, 10,
            // 11 and 12, and false for 2.
            int rangeCnt = availableBallRange[i].Key;
            while (rangeCnt < availableBallRange[i].Value + 1)
            {
                if (!unavilableCheckDic.ContainsKey(rangeCnt))
                    unavilableCheckDic.Add(rangeCnt, true);

                rangeCnt++;
            }
        }

        // enable balls in range and disable the rest.
        int enabledCnt = 0;
        for (int i = 0; i < existingButtons.Count; ++i)
        {
            if (existingButtons[i] != null)
            {
                for (int j = 0; j < existingButtons[i].Count; ++j)
                {
                    // An asset that got no button leaves an empty slot.
                    if (existingButtons[i][j] == null)
                        continue;
                    // A button stays active only if its asset index maps to true. Otherwise its
                    // parent root is hidden, so the whole slot disappears.
                    int itemIndex = existingButtons[i][j].MyAsset.Index;
                    if (!unavilableCheckDic.ContainsKey(itemIndex) || !unavilableCheckDic[itemIndex])
                    {
                        existingButtons[i][j].transform.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        ++enabledCnt;
                    }
                }
            }
        }

        EnabledProductCount = enabledCnt;
    }
}

/// <summary>
/// Base for assets that carry an index; GenericSortCompareTo orders them by that Index in ascending
/// order.
/// </summary>
public abstract class UnlockableScriptableObject : ScriptableObject
{
    public abstract int Index { get; }

    /// <summary>
    /// Returns -1, 0 or 1 so that lower indices sort first. An Index of -1 on this object, or a
    /// null other, compares as equal. Example: Index 3 against an other with Index 5 gives -1.
    /// </summary>
    protected int GenericSortCompareTo(UnlockableScriptableObject other)
    {
        if (this.Index == -1)
            return 0;

        if (other == null)
            return 0;

        if (other.Index == Index)
            return 0;

        if (other.Index < Index)
            return 1;

        if (other.Index > Index)
            return -1;

        return 0;
    }
}
