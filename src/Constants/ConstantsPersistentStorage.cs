/*
 * Groups fixed keys and tuning values as static readonly fields: string keys for persisted
 * storage, power-up replenish times, the double-star lifetime and misc counters. Fields marked
 * Obsolete steer callers to ColorfillPreference, which BallLauncher already reads for the
 * interstitial maximum.
 */
using System;
using UnityEngine;

namespace Constants
{
	/// <summary>
	/// Keys under which values are saved with Storage; BallLauncher uses kInterstitialAdvertCount.
	/// Changing a string means values saved under the old key are no longer found.
	/// </summary>
	public static class StorageKeys
	{
		static readonly public string kPrimaryGameSettings                             = "GameSettings.Primary";
		static readonly public string kIAPModulePurchaseHistory                        = "UnityIAPMOdule.PurchaseHistory";
		static readonly public string kGamePlayStatistics                              = "Gameplay.StatisticsV1";
		static readonly public string kInterstitialAdvertCount                         = "Gameplay.InterstitialAdvertCount";
		static readonly public string kLastPlayedLevel                                 = "GamePlay.LastPlayedLevel";
		static readonly public string kLastPlayResult                                  = "GamePlay.LastPlayResult";
		static readonly public string kDoubleStarTimestamp                             = "GameSystem.TimeStamp.DoubleStar";
		static readonly public string kJokerballPowerupTimestamp                       = "GameSystem.TimeStamp.PowerupJokerball";
		static readonly public string kRollbackPowerupTimestamp                        = "GameSystem.TimeStamp.PowerupRollback";
		static readonly public string kJokerballPowerupUsedFlag                        = "GameSystem.Flag.JokerballPowerupUsed";
		static readonly public string kRollbackPowerupUsedFlag                         = "GameSystem.Flag.RollbackPowerupUsed";
		static readonly public string kLocalPushNotification01                         = "GameSystem.LocalPushnotification01";
		static readonly public string kRateUsFlag                                      = "GameSystem.RateUsFlag";
		/// <summary>
		/// Contains a {0} placeholder, so it must be formatted with a value before it names a
		/// single key.
		/// </summary>
		static readonly public string kSendingAnalyticFlag                             = "GameSystem.SendingAnalytic.{0}";
        static readonly public string kLastSpinTimeStampSaveString                     = "lastSpinTime";
        static readonly public string KAdsRemoved                                      = "GameSystem.AdsRemoved";
	}

	public static class Powerups
	{
        /// <summary>
        /// Obsolete flags every use of these, steering callers to ColorfillPreference.
        /// </summary>
        [Obsolete("Use ColorfillPreference instead.")]
        static readonly public double kJokerballReplenishInMin = 5;
        [Obsolete("Use ColorfillPreference instead.")]
        static readonly public double kRollbackReplenishInMin = 5;
    }

	public static class DoubleStar
	{
		/// <summary>
		/// Value in minutes; 240 minutes is four hours.
		/// </summary>
		static readonly public double kLifetimeInMin = 240;
	}

	public static class Misc
	{
        /// <summary>
        /// BallLauncher reads InterstitialAdvertCountMax from ColorfillPreference rather than from
        /// this field.
        /// </summary>
        [Obsolete("Use ColorfillPreference instead.")]
        static readonly public int kInterstitialAdvertCountMax = 6;
        static readonly public int kCallToActionCountForBonusStar = 10;
    }
}
