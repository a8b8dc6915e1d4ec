using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A script to handle currency values and the purchasing mechanism as well.
/// </summary>
public class PurchaseManager : MonoBehaviour {

    //This is the saveKey value for the currency.

    //A running sum of all the stars a player has earned.
    [SerializeField]
    private string starCurrencyKey;

    [SerializeField]
    private string pointsKey;

    //Represents the total amount of stars a player has earned.
    public CurrencySystem starCurrency;

    [SerializeField]
    private int starRewardCount = 30;

    //These are for keeping track of players purchases to make sure they have enough to
    //complete the transaction. Purchases can also be made with a variety of stuff, not just
    //stars.
    #region PURCHASING MECHANISM ENUMERATORS AND VARIABLES
    public enum PurchaseReturnCode
    {
        kSuccess,
        kNotEnoughStars,
        kNotEnoughProgress,
        kNotEnoughLevelsCompleted,
        kMysteryPrizeWheelOnly,
        kNotEnoughOfAny,

        kCount
    };


    /// <summary>
    /// Maps purchase code to the star cost to deduct. Entries are never removed, so one code can be
    /// redeemed by Purchase more than once.
    /// </summary>
    private Dictionary<int, int> recentPurchaseCodes = new Dictionary<int, int>();

    //The idea is to generate unique purchase codes.
    private static int tempPurchaseCodeSystem = 0;

    #endregion

    public int StarRewardCount
    {
        get { return starRewardCount; }
    }

    public int StarCount
    {
        get { return (starCurrency != null) ? starCurrency.GetTotal() : 0; }
    }

    void Start()
    {
        if(starCurrency == null)
            starCurrency = new CurrencySystem(starCurrencyKey);
    }

    void Update()
    {
        
    }

    #region PURCHASING MECHANISM
    //The idea is to generate unique purchase codes.
    private static int GeneratePurchaseCode()
    {
        // Hands out the current counter value and then increments it, so codes run 0, 1, 2... The
        // counter is static, so codes are unique across all PurchaseManager instances for the
        // session.
        int ret = PurchaseManager.tempPurchaseCodeSystem;

        ++PurchaseManager.tempPurchaseCodeSystem;

        return ret;
    }

    /// <summary>
    /// Stores the star cost under the code so Purchase can deduct it later. Dictionary.Add throws
    /// on a duplicate code, so codes must stay unique; returnCode is always kSuccess here.
    /// </summary>
    private int LogPurchaseCode(int code, int cost, out PurchaseReturnCode returnCode)
    {
        returnCode = PurchaseReturnCode.kSuccess;

        recentPurchaseCodes.Add(code, cost);

        return code;
    }

    /// <summary>
    /// Use to get a code for a purchase using the cost and method of additional costs listed
    /// below.
    /// 1) Stars - star cost
    /// 2) Progression within data - see class below
    /// </summary>
    /// <param name="cost">A scriptable object representing the product to purchase.</param>
    /// <param name="returnCodes">PurchaseReturnCode values representing whether success
    /// was granted or failed. See enum above for more information.</param>
    /// <returns>A unique code for the product based on the cost provided. If unsuccessful (-1)
    /// is returned.</returns>
    public int RequestPurchaseCode(ProductScriptableObject cost, out List<PurchaseReturnCode> returnCodes)
    {
        // Callers always get a list back, even when starCurrency or cost is null; in that case it
        // is replaced by null at the end.
        returnCodes = new List<PurchaseReturnCode>();

        List<PurchaseReturnCode> failedReturnCodes = null;

        if(starCurrency != null && cost != null)
        {
            int totalStars = starCurrency.GetTotal();

            failedReturnCodes = new List<PurchaseReturnCode>();

            //Checks to see if we should go with and-logic (all questions
            //must be true) or or-logic (as many questions as can be answered
            //true with stop the loop).
            if(cost.ANDCostCategories)
            {
                // Starts true and any failing check clears it, so with AND-logic every enabled
                // category must pass. With no category enabled the purchase succeeds.
                bool orLogicStop = true; //This is the value checked via or-logic.

                //Checks the Stars.
                if(cost.useStarCost)
                {
                    //Errors are bad, so make it false.
                    if (totalStars < cost.starCost)
                    {
                        orLogicStop = false;
                        failedReturnCodes.Add(PurchaseReturnCode.kNotEnoughStars);
                    }
                }

                //Checks the Level progression.
                if(cost.useUnlockLevelCompletionIndex)
                {
                    //This order works out to the height level being wrong except for the
                    //base level. The base will ignore this question.
                    if (cost.unlockLevelCompletionIndex.levelIndex != -1 &&
                        !PotionaryGame.IsLevelCompleted(cost.unlockLevelCompletionIndex))
                    {
                        orLogicStop = false;
                        failedReturnCodes.Add(PurchaseReturnCode.kNotEnoughProgress);
                    }
                }

                if(cost.useTotalUnlockedLevelCount)
                {
                    // An empty or null gameModeRestriction counts completed levels across all
                    // modes; otherwise only that mode is counted.
                    int totalLevelCount = (!string.IsNullOrEmpty(cost.gameModeRestriction)) ?
                                                LevelManager.GetCompletedLevelCount(cost.gameModeRestriction) :
                                                LevelManager.GetCompletedLevelCount();

                    if (totalLevelCount < cost.totalUnlockedLevelCount)
                    {
                        orLogicStop = false;
                        failedReturnCodes.Add(PurchaseReturnCode.kNotEnoughLevelsCompleted);
                    }

                }

                // A prize-wheel item can never be bought here; earlier failure codes are dropped
                // so the caller sees only kMysteryPrizeWheelOnly.
                if (cost.useAsPrizeWheelUnlockable)
                {
                    orLogicStop = false;
                    failedReturnCodes.Clear();
                    failedReturnCodes.Add(PurchaseReturnCode.kMysteryPrizeWheelOnly);
                }

                if (orLogicStop)
                {
                    //Success has been achieved.
                    PurchaseReturnCode internalReturnCode = PurchaseReturnCode.kSuccess;
                    // The logged cost is the star cost even when stars were not an enabled
                    // category, so Purchase can still deduct starCost.
                    return LogPurchaseCode(GeneratePurchaseCode(), cost.starCost, out internalReturnCode);
                }

            }
            else
            {
                //Checks the Stars.
                if (cost.useStarCost)
                {
                    //Errors are bad, so make it false.
                    if (totalStars >= cost.starCost)
                    {
                        PurchaseReturnCode purchaseCode;
                        // Even when stars pass, the returned code logs starCost, so Purchase
                        // deducts it.
                        return LogPurchaseCode(GeneratePurchaseCode(), cost.starCost, out purchaseCode);
                    }

                    //Error was accomplished.
                    failedReturnCodes.Add(PurchaseReturnCode.kNotEnoughStars);
                }

                //Checks the Level progression.
                if (cost.useUnlockLevelCompletionIndex)
                {
                    //This order works out to the height level being wrong except for the
                    //base level. The base will ignore this question.
                    if (cost.unlockLevelCompletionIndex.levelIndex == -1 ||
                        PotionaryGame.IsLevelCompleted(cost.unlockLevelCompletionIndex))
                    {
                        PurchaseReturnCode purchaseCode;
                        // A purchase unlocked by progress still logs starCost, so redeeming the
                        // code deducts starCost stars.
                        return LogPurchaseCode(GeneratePurchaseCode(), cost.starCost, out purchaseCode);
                    }
                    
                    failedReturnCodes.Add(PurchaseReturnCode.kNotEnoughProgress);
                }

                if (cost.useTotalUnlockedLevelCount)
                {
                    int totalLevelCount = 0;

                    if (string.IsNullOrEmpty(cost.gameModeRestriction))
                    {
                        totalLevelCount = LevelManager.GetCompletedLevelCount();
                    }
                    else
                    {
                        totalLevelCount = LevelManager.GetCompletedLevelCount(cost.gameModeRestriction);
                    }

                    if (totalLevelCount >= cost.totalUnlockedLevelCount)
                    {
                        PurchaseReturnCode purchaseCode;
                        return LogPurchaseCode(GeneratePurchaseCode(), cost.starCost, out purchaseCode);
                    }
                    else
                    {
                        failedReturnCodes.Add(PurchaseReturnCode.kNotEnoughLevelsCompleted);
                    }

                }

                // Reached only when every enabled category failed, so a prize-wheel flag replaces
                // the collected failures.
                if(cost.useAsPrizeWheelUnlockable)
                {
                    failedReturnCodes.Clear();
                    failedReturnCodes.Add(PurchaseReturnCode.kMysteryPrizeWheelOnly);
                }

            }
        }

        // On success the method returns early, so this list holds only failures; it is null when
        // starCurrency or cost was null.
        returnCodes = failedReturnCodes;

        //Failure - not enough progression to complete the purchase.
        return -1;
    }

    /// <summary>
    /// Deducts the star cost logged for this code and returns false for an unknown code. Throws if
    /// starCurrency is null.
    /// </summary>
    public bool Purchase(int purchaseCode)
    {
        int starsToDeduct = 0;

        if(recentPurchaseCodes.TryGetValue(purchaseCode, out starsToDeduct))
        {
            starCurrency.AddAmount(-starsToDeduct);
            return true;
        }

        return false;
    }
    #endregion

    public void EraseData()
    {
        starCurrency.EraseData();
    }

    /// <summary>
    /// Base class for simple currencies.
    /// </summary>
    public class CurrencySystem
    {
        private readonly string saveKey;

        /// <summary>
        /// Per-source totals live only in memory; only the overall total is written to Storage.
        /// </summary>
        private Dictionary<string, int> sourceAmounts = new Dictionary<string, int>();

        public CurrencySystem(string totalSaveKey)
        {
            // The key gets a "Currency." prefix, so a starCurrencyKey of "Stars" is stored under
            // "Currency.Stars".
            this.saveKey = string.Concat("Currency", ".", totalSaveKey);
        }

        /// <summary>
        /// A negative amount spends. Nothing stops the total from going below zero, e.g. 10 stars
        /// less a cost of 30 saves -20.
        /// </summary>
        public int AddAmount(int amount, string sourceKey = null)
        {
            if(sourceKey != null)
            {
                int sourceAmount = 0;

                if (sourceAmounts.TryGetValue(sourceKey, out sourceAmount))
                {
                    sourceAmounts[sourceKey] = sourceAmount + amount;
                }
                else
                {
                    sourceAmounts.Add(sourceKey, amount);
                }
            }

            int totalAmount = 0;
            
            // A missing save counts as zero, so the first call saves just the amount.
            object data = Storage.Load(saveKey);
            
            //No total currency amount, so create one.
            if (data == null)
            {
            }
            else
            {
                // The stored value must be a boxed int or this cast throws.
                totalAmount = (int)data;
            }

            totalAmount += amount;
            
            Storage.Save(saveKey, totalAmount);

            return totalAmount;
        }

        public int GetSourceAmount(string sourceKey)
        {
            if(sourceKey != null)
            {
                int sourceAmount = 0;

                if(sourceAmounts.TryGetValue(sourceKey, out sourceAmount))
                {
                    return sourceAmount;
                }
            }

            return 0;
        }

        public int GetTotal()
        {
            object data = Storage.Load(saveKey);

            // With nothing saved this counts as zero stars and logs a warning each call.
            if (data == null)            
            {    
                Debug.LogWarning("No Star Currency Data Found");
                
                return 0;
            }

            int amount = (int)data;

            return amount;
        }

        public void EraseData()
        {
            Storage.Save(saveKey, 0);
        }
    }
}
