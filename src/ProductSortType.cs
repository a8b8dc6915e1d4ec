/*
 * Holds the data used to order product buttons within one unlock-category bucket. ProductSortType
 * pairs an asset with its unlock category. ProductTypeContainer holds a bucket's entries and
 * category index, sizes the matching button list with FillButtonList and reorders the entries with
 * Sort. Each comparer puts invalid entries first, then entries outside its category, and then
 * orders by the category's cost value and finally by asset index.
 */
using System.Collections.Generic;

public class ProductSortType
{
    public ProductSortType(ProductSelectionFiller.ProductUnlockCategory unlockCategory, ProductScriptableObject asset)
    {
        this.asset = asset;
        this.unlockCategory = unlockCategory;
    }

    public ProductSelectionFiller.ProductUnlockCategory unlockCategory;
    public ProductScriptableObject asset;
}

public class ProductTypeContainer
{
    /// <summary>
    /// Category index of the bucket. Sort picks its comparer from it, and the page uses it as the
    /// existingButtons index.
    /// </summary>
    public int category;
    public List<ProductSortType> prodSortType;

    public List<UIProductButton> FillButtonList(List<UIProductButton> productList)
    {
        // The list gets one null per entry only when it is empty; a list that already has entries
        // is returned unchanged, whatever its length.
        productList     = productList.InstantiateListIfNeeded(-1);
        if (productList.Count == 0)
        {
            for (int i = 0; i < prodSortType.Count; ++i)
            {
                productList.Add(null);
            }
        }

        return productList;
    }

    public void Sort()
    {
        // Only kStarCost, kLevelReach and kLevelTotal buckets are reordered; the others keep the
        // order of the asset list.
        switch((ProductSelectionFiller.ProductUnlockCategory)category)
        {
            case ProductSelectionFiller.ProductUnlockCategory.kStarCost:
                prodSortType.Sort(CompareAssetsByStarCost);
                break;
            case ProductSelectionFiller.ProductUnlockCategory.kLevelReach:
                prodSortType.Sort(CompareAssetsByLevelReach);
                break;
            case ProductSelectionFiller.ProductUnlockCategory.kLevelTotal:
                prodSortType.Sort(CompareAssetsByLevelTotal);
                break;
        }
    }

    private bool Assert(ProductSortType a)
    {
        // True only when both the entry and its asset are present.
        if (a == null || a.asset == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Example: star costs 50 (index 3), 20 (index 7) and 20 (index 2) sort as index 2, then 7,
    /// then 3.
    /// </summary>
    private int CompareAssetsByStarCost(ProductSortType a, ProductSortType b)
    {
        if (!Assert(a))
        {
            if (!Assert(b))
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        if (!Assert(b))
        {
            return 1;
        }

        if (a.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kStarCost)
        {
            if (b.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kStarCost)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else if (b.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kStarCost)
        {
            return 1;
        }

        if (a.asset.starCost < b.asset.starCost)
        {
            return -1;
        }
        else if (a.asset.starCost == b.asset.starCost)
        {
            if (a.asset.index < b.asset.index)
            {
                return -1;
            }
            else if (a.asset.index > b.asset.index)
            {
                return 1;
            }
            else
            {
                // Equal cost with an equal asset index is treated as a data error: a
                // DuplicatedSortTargetException is stored on ObjectHolder and the "Main" scene is
                // loaded.
                ObjectHolder.GetInstance().LastExceptionObject = new DuplicatedSortTargetException();
                UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
                return 0;
            }
        }
        return 1;
    }

    private int CompareAssetsByLevelReach(ProductSortType a, ProductSortType b)
    {
        if (!Assert(a))
        {
            if (!Assert(b))
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        if (!Assert(b))
        {
            return 1;
        }

        if (a.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kLevelReach)
        {
            if (b.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kLevelReach)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else if (b.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kLevelReach)
        {
            return 1;
        }

        // Orders by the level index of unlockLevelCompletionIndex, then by asset index; duplicates
        // are handled as in CompareAssetsByStarCost.
        if (a.asset.unlockLevelCompletionIndex.levelIndex < b.asset.unlockLevelCompletionIndex.levelIndex)
        {
            return -1;
        }
        else if (a.asset.unlockLevelCompletionIndex.levelIndex == b.asset.unlockLevelCompletionIndex.levelIndex)
        {
            if (a.asset.index < b.asset.index)
            {
                return -1;
            }
            else if (a.asset.index > b.asset.index)
            {
                return 1;
            }
            else
            {
                ObjectHolder.GetInstance().LastExceptionObject = new DuplicatedSortTargetException();
                UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
                return 0;
            }
        }
        return 1;
    }

    private int CompareAssetsByLevelTotal(ProductSortType a, ProductSortType b)
    {
        if (!Assert(a))
        {
            if (!Assert(b))
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }

        if (!Assert(b))
        {
            return 1;
        }

        if (a.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kLevelTotal)
        {
            if (b.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kLevelTotal)
            {
                return 0;
            }
            else
            {
                return -1;
            }
        }
        else if (b.unlockCategory != ProductSelectionFiller.ProductUnlockCategory.kLevelTotal)
        {
            return 1;
        }

        // Orders by totalUnlockedLevelCount, then by asset index.
        if (a.asset.totalUnlockedLevelCount < b.asset.totalUnlockedLevelCount)
        {
            return -1;
        }
        else if (a.asset.totalUnlockedLevelCount == b.asset.totalUnlockedLevelCount)
        {
            if (a.asset.index < b.asset.index)
            {
                return -1;
            }
            else if (a.asset.index > b.asset.index)
            {
                return 1;
            }
            else
            {
                // Unlike the other two comparers, an equal cost and equal index simply compare as
                // equal here.
                return 0;
            }
        }
        return 1;
    }
}
