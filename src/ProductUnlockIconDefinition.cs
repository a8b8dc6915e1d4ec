/*
 * Display settings for one unlock-condition icon: sprite, colours, texts, and which cost figures
 * to show.
 */
using UnityEngine;

public class ProductUnlockIconDefinition : UnlockableScriptableObject, System.IComparable<ProductUnlockIconDefinition>
{
    public ProductSelectionFiller.ProductUnlockCategory category;
    public string gameMode;
    public Sprite icon;
    public Color iconColour;
    public Color backgroundColour;
    public string textTitle;
    public string textBottom;
    public Color textColour;

    public bool showStarCost = false;

    public bool showLevelReach = false;

    public bool showLevelTotal = false;

    public bool XMasBackgroundColourable;

    public override int Index
    {
        get
        {
            // The sort index comes from the category's integer value, so CompareTo orders
            // definitions by category.
            return Helper.ToInt ( category );
        }
    }

    public int CompareTo ( ProductUnlockIconDefinition other )
    {
        return GenericSortCompareTo ( other );
    }
}
