/*
 * Asset that defines an unlockable product: its index, sprite and sound, and the unlock conditions
 * that ScoreManager.ShouldBeUnlocked evaluates. Each condition is gated by its own use flag.
 * ANDCostCategories chooses whether all enabled conditions must hold or any one of them is enough.
 */
using UnityEngine;

[System.Serializable]
public class ProductScriptableObject : UnlockableScriptableObject, System.IComparable<ProductScriptableObject>
{

    public int index;

    [Header ( "Set Star Cost" )]
    public bool useStarCost;
    public int starCost;

    [Header ( "Set Specific Level Unlock Index" )]
    public bool useUnlockLevelCompletionIndex;

    /// <summary>
    /// ShouldBeUnlocked treats a levelIndex of -1 as already met, and otherwise asks whether this
    /// level is completed.
    /// </summary>
    public LevelID unlockLevelCompletionIndex;

    [Header ( "Set Total Level Completion Unlock" )]
    public bool useTotalUnlockedLevelCount;
    public int totalUnlockedLevelCount;
    public string gameModeRestriction;    // e.g. Challenge

    /// <summary>
    /// When this flag is set, ShouldBeUnlocked returns false whatever the other conditions give.
    /// </summary>
    [Header ( "Set As Prize Wheel Winnable. WARNING! WILL UNSET ALL OTHER CONDITIONS!" )]
    [Header ( "___________________________________________" )]
    public bool useAsPrizeWheelUnlockable;

    [Header ( "\n" )]
    public Sprite sprite;
    public string spritePath;
    [Header ( "\n" )]
    public AudioClip sound;
    public string soundPath;

    /// <summary>
    /// When true, a product with no conditions enabled unlocks. When false, it also unlocks with
    /// none enabled, and otherwise needs at least one enabled condition to hold.
    /// </summary>
    [Header ( "Set to TRUE to combine all ticked unlock conditions" )]
    [Header ( "___________________________________________" )]
    [Header ( "___________________________________________" )]
    [Header ( "Set to FALSE to allow unlock through one of any ticked condition" )]
    public bool ANDCostCategories = true;

    public override int Index
    {
        get
        {
            return index;
        }
    }

    public int CompareTo ( ProductScriptableObject other )
    {
        return GenericSortCompareTo ( other );
    }
}
