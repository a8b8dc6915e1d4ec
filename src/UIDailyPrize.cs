using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Daily prize wheel: weighted spin gated by a cooldown measured on the server clock. Segment 0
/// holds the mystery prize, which unlocks a product.
/// </summary>
public class UIDailyPrize : MonoBehaviour
{
	public AndroidBackButton AndroidBackButton;

	// Temporaries
	[SerializeField]
	PurchaseManager purchaseManager;
	[SerializeField]
	ScoreManager scoreManager;
	[SerializeField]
	GameObject prizeWheel;
	[SerializeField]
	TimerPanel timerPanel;
	[SerializeField]
	int			minimumRotationToTravel;	// For when choosing a random number to rotate to, rotates at least this amount

	float						rotationToTravel;

	[SerializeField]
	float						startingAngle = 45f / 2.0f;
	[SerializeField]
	float						segmentDegrees = 45.0f;
	[SerializeField]
	float						timeToSpin = 5.0f;
	[SerializeField]
	EventTriggerButton			backButton;
	[SerializeField]
	Sprite						starImage;

	[SerializeField]
	AudioClip					spinningSound;

	[Header("Index to spin to. Set to negative to disable (required for release)")]
	[SerializeField]
	int		forceWinIndex = -1;

	[SerializeField]
	List<WheelPrize> segments = new List<WheelPrize>();

	[SerializeField]
	[Header(" ")]
	int coolDays;

	[Header(" ")]
	[SerializeField]
	int coolHours;

	[SerializeField]
	[Header(" ")]
	int coolMinutes;

	[SerializeField]
	[Header(" ")]
	int coolSeconds;

	[SerializeField]
	string lastSpinTimeStampSaveString = "lastSpinTime";

	[SerializeField]
	RotateToPosition prizeWheelRotate;
	[SerializeField]
	EaseType easeType;

	[SerializeField]
	AudioClip soundEffectWin;

	DateTime lastSpinTimeStamp;
	bool isTimeStampLoaded;

	[SerializeField]
	PrizesScriptableObject prizesScriptableObject;
	// Used for checking times
	PrizesScriptableObject usedScriptableObject;
	[SerializeField]
	UIText	stateMessageObject;
	[SerializeField]
	Text	title;
	[SerializeField]
	Text	instructions;

	string defaultMessage;
	string errorMessage;

	ProbCalc2<int>			probabilityCalculator = null;
	Dictionary<int, int>	weightsDictionary = new Dictionary<int, int> ();
	List<ProductScriptableObject>	lockedProductsFound;

	public static TimeSpan GetTimeRequired()
	{
		GameObject UIPanelManagerGO = GameObject.FindGameObjectWithTag("UI Panel Manager");
		if (UIPanelManagerGO != null)
		{
			UIDailyPrize UIDP = UIPanelManagerGO.GetComponentInChildren<UIDailyPrize>(true);
			if (UIDP != null)
			{
				return UIDP.TimeRequired;
			}
		}
		// With no panel found, a 999-hour cooldown is used, so a saved timestamp will almost never
		// count as elapsed.
		return new TimeSpan (999,0, 0);
	}

	public static bool CheckTimestamp(string timestampName)
	{
		// Get last state in which player left from
		if (Storage.Exist(timestampName))
		{
			// Get last saved Date time
			DateTime lastTime = (DateTime)Storage.Load(timestampName);
			
			TimeSpan elapsedTime = ServerClock.GetInstance().Now-lastTime;
			
			TimeSpan requiredTime = GetTimeRequired();
			
			// No saved timestamp means the player has never spun, so the spin is allowed.
			return (elapsedTime >= requiredTime);
		}
		
		return true;
	}

	public bool TimeSynced
	{
		get { return ServerClock.GetInstance ().IsSynced; }
	}

	private void UpdatePrizeWheelCollection()
	{
		List<PrizesScriptableObject>	prizeCollections = new List<PrizesScriptableObject>();
		
		// Instantiate prizes collections
		if (ObjectHolder.GetInstance().PrizeCollectionAssetBundleObjects != null)
		{
			Array.ForEach (ObjectHolder.GetInstance().PrizeCollectionAssetBundleObjects, (elem) => { prizeCollections.Add ((PrizesScriptableObject) elem); });
		}
		else
		{
			Tools.AssetLoader.AddAllResourcesAtPathToList<PrizesScriptableObject> ( prizeCollections, "Data/PrizeCollections" );
		}	

		if (prizeCollections != null && prizeCollections.Count > 0 && ServerClock.GetInstance().IsSynced)
		{
			// For checking during given time span
			DateTime now = ServerClock.GetInstance().Now;
			
			// Only collections flagged for a time span whose window contains the current server
			// time are candidates.
			List<PrizesScriptableObject> startDatePrizeCollection = prizeCollections.FindAll ( x => x.forceUseDuringGivenTimeSpan && x.AssertGivenTimeSpan && x.GetStartDateTime() < now && x.GetEndDateTime() > now);
			
			if (startDatePrizeCollection != null && startDatePrizeCollection.Count > 0)
			{
				// Retrieve the one with the highest priority (lowest index)
				
				// Found index
				int foundIndex = prizeCollections.Count;
				
				// Another index to know which loop index
				int different_index = prizeCollections.Count;
				
				for (int i = 0; i < startDatePrizeCollection.Count; ++i)
				{
					if (startDatePrizeCollection[i].index < foundIndex)
					{
						foundIndex = startDatePrizeCollection[i].index;
						different_index = i;
					}
				}
				
				// Use the new found server prize collection for deciding the prizes
				usedScriptableObject = startDatePrizeCollection[different_index];
			}
			else
			{
				// Prize wheel with base data
				usedScriptableObject = prizesScriptableObject;
			}
		}
		else
		{
			// Prize wheel with base data
			usedScriptableObject = prizesScriptableObject;
		}
	}

	void Start ()
	{
		AndroidBackButton.BackButtonAction = x => { Messenger.SendEvent ( Events.kMenuCancel ); };
	}

	void OnEnable()
	{
		// Initial message set
		if (string.IsNullOrEmpty(defaultMessage))
		{
			LocalisedText localisedText = LocalisedText.GetInstance();
			defaultMessage = string.Format( localisedText["DailyPrizeNextSpin"] );
		}
		
		if (string.IsNullOrEmpty(errorMessage))
		{
			LocalisedText localisedText = LocalisedText.GetInstance();
			errorMessage = string.Format( localisedText["DailyPrizeTryAgain"] );
		}
		
		// Load time
		LoadTimeStamp ();
		
		// If time is synced
		if (ServerClock.GetInstance().IsSynced)
		{
			// If times elapsed, show prize wheel
			if (IsTimeElapsed ())
			{
				ShowWheel ();
			}

			// Else show timer
			else
			{
				ShowTimer ();
			}
		}

		// Else show wait notice
		else
		{
			ShowWaitNotice ();
		}
	}
	
	void OnDisable()
	{
		isTimeStampLoaded = false;
	}
	
	void ShowTimerExt(object obj)
	{
		timerPanel.gameObject.SetActive ( true );
	}
	
	void ShowTimer ()
	{
		if (prizeWheel != null && timerPanel != null)
		{
			stateMessageObject.SetText( defaultMessage );
			
			// Get time remaining
			DateTime now = ServerClock.GetInstance().Now;
			TimeSpan elapsedTime = GetTimeElapsed();
			TimeSpan remainingTime = TimeRequired - elapsedTime;
			
			timerPanel.DestinationTime = now + remainingTime;
			
			timerPanel.WhenTimerExpiredAction = ShowWheel;
			
			timerPanel.gameObject.SetActive ( true );
			timerPanel.Components.Label.gameObject.SetActive ( true );
			
			timerPanel.RefreshTimer ();
		}
	}

	void ShowWaitNotice ()
	{
		if (prizeWheel != null && timerPanel != null)
		{
			// Enable timer panel again
			timerPanel.gameObject.SetActive ( true );
			stateMessageObject.SetText( errorMessage );
			
			// Disable label only
			timerPanel.Components.Label.gameObject.SetActive ( false );
		}
	}
	
	void ShowWheel()
	{
		if (prizeWheel != null && timerPanel != null)
		{
			// Disable the timer panel only
			timerPanel.gameObject.SetActive ( false );
			
			// Rotate wheel back to start
			// HACK for times when we are re-enabling and we haven't spun
			if (prizeWheelRotate != null)
			{
				prizeWheelRotate.Reset ();
			}
			
			// Populate prizes
			PopulatePrizes ();
		}
	}

	void QueryFail()
	{
		Messenger.SendEvent( Events.kGameLose );
	}

	public void DeleteSaveData()
	{
		PlayerPrefs.DeleteKey(lastSpinTimeStampSaveString);
	}

	void PopulatePrizes()
	{
		// Update collections
		UpdatePrizeWheelCollection ();
		
		if (usedScriptableObject != null && segments.Count > 0)
		{
			if (weightsDictionary == null)
			{
				weightsDictionary = new Dictionary<int, int>();
			}
			else
			{
				weightsDictionary.Clear ();
			}
			
			// Populate segments prize texts
			for (int i = 0; (i + 1) < segments.Count && i < usedScriptableObject.prizes.Count; ++i)
			{
				if (i < usedScriptableObject.prizes.Count)
				{
					segments [i+1].PrizeEntry = usedScriptableObject.prizes [i];
				
					weightsDictionary.Add (i+1, (usedScriptableObject.forceEqualProbs ? 1 : usedScriptableObject.prizes [i].weight));
				}
			}
			
			// Populate first segment have mystery prize always
			Helper.GetFirstMember<WheelPrize>(segments).PrizeEntry = prizesScriptableObject.mysteryPrize;
			weightsDictionary.Add (0, (usedScriptableObject.forceEqualProbs ? 1 : usedScriptableObject.mysteryPrize.weight));
		}
	}

	int GetRandomSegment()
	{
		int[] idxVals = null;
		int[] weightsVals = null;

		idxVals = new int[weightsDictionary.Keys.Count];
		weightsVals = new int[weightsDictionary.Values.Count];
		
		weightsDictionary.Keys.CopyTo(idxVals, 0);
		weightsDictionary.Values.CopyTo(weightsVals, 0);

		// Built on every spin because weightsDictionary may have lost key 0 since the previous
		// spin.
		probabilityCalculator = new ProbCalc2<int>(idxVals, weightsVals);

		return probabilityCalculator.GetNext();
	}

	public void SpinWheel()
	{
		if (prizeWheelRotate != null && !prizeWheelRotate.IsSpinning && IsTimeElapsed ())
		{
			Messenger.SendEvent ( Events.kPlayAudioRequest, new EventData ( spinningSound ) );
			List<ProductScriptableObject>	productAssets = PotionaryGame.Get.ProductAssets;
			
			// Check linked product state
			lockedProductsFound = productAssets.FindAll ( elem => 
			                                             Array.Exists ( prizesScriptableObject.linkedPrizeProductIndices, idx => idx == elem.Index ) && 
			                                             	!ProductManager.LoadProductSave(elem.Index).Unlocked );
			
			int segIndex = -1;

			// A mystery slot can only be rolled while a linked product is still locked. A forced
			// index of 0 is allowed only here.
			if (lockedProductsFound.Count > 0)
			{
				if (forceWinIndex >= 0 && forceWinIndex < segments.Count)
				{
					segIndex = forceWinIndex;
				}
				else
				{
					segIndex = GetRandomSegment ();
				}
			}
			else
			{
				if (forceWinIndex >= 1 && forceWinIndex < segments.Count)
				{
					segIndex = forceWinIndex;
				}
				else
				{
					// ignore the mystery prize slot
					// as a temporary measure to make sure they get every other prize before winning the next unlock
					// whilst retaining the probabilities of the prizes

					weightsDictionary.Remove ( 0 );
					
					segIndex = GetRandomSegment ();
				}
			}

			// Get value of probability in weightsDictionary
			int valueInDictionary = 0;
			weightsDictionary.TryGetValue (segIndex, out valueInDictionary);

			float turnsPerSegment = 1.0f / segments.Count;
			float angleAdd = turnsPerSegment * 360 * Mathf.Deg2Rad;

			// Rounds down to whole turns so the landing angle depends only on the chosen segment
			// and jitter.
			minimumRotationToTravel -= minimumRotationToTravel % 360;
			// Example: 8 segments, minimum 1000, segment 3: 720 + 22.5 + jitter within ±22.5 + 135
			// degrees.
			rotationToTravel = minimumRotationToTravel + startingAngle + UnityEngine.Random.Range(-segmentDegrees * 0.5f, segmentDegrees * 0.5f) + segIndex * angleAdd * Mathf.Rad2Deg;
			prizeWheelRotate.RotationToTravel = rotationToTravel;
			prizeWheelRotate.TimeToTarget = timeToSpin;
			prizeWheelRotate.EaseType = easeType;
			prizeWheelRotate.SetStartRotation(new Vector3(0, 0, startingAngle), true);
			prizeWheelRotate.CallBackWhenFinished = this.OnSpinComplete;
			prizeWheelRotate.SetTween(true);

			if(backButton != null)
			{
				backButton.gameObject.SetActive(false);
			}
		}
	}

	protected int GetWheelSegmentIndex(float angleRads)
	{
		if (segments.Count == 0)
		{
			return -1;
		}

		// Radians per segment: 2π divided by the number of segments.
		float radiansPerSegment = 1.0f / segments.Count * 2 * Mathf.PI;
		float fIndex = (angleRads /= radiansPerSegment);
		int index = Mathf.FloorToInt(fIndex);
		index %= segments.Count;
		
		return index;
	}

	public void OnSpinComplete()
	{
		// Get the float value from the quaterion
		float angle = 0.0f;
		Vector3 axis = -Vector3.forward;
		
		// Convert to radians because that's what the index maths expects
		prizeWheelRotate.transform.localRotation.ToAngleAxis(out angle, out axis);
		// Adding 360 keeps the angle positive when the axis points backwards; an infinite result
		// is treated as 0.
		float angleDegrees = (360 + (angle * axis.z));
		if (HelperMethods.IsInf(angleDegrees))
		{
			angleDegrees = 0;
		}
		
		int prizeIndex = GetWheelSegmentIndex(angleDegrees * Mathf.Deg2Rad);

		AnalyticsWrapper.DailyPrizeAnalytics(prizeIndex);

		LocalisedText localisedText = LocalisedText.GetInstance();

		// Start with the hard case
		if (prizeIndex != 0)
		{
			// Get associated prize
			PrizesScriptableObject.Prize prize = segments[prizeIndex].PrizeEntry;
			
			int probabilityPrizeWon = prize.weight;

			// Get probability value within dictionary
			weightsDictionary.TryGetValue (prizeIndex, out probabilityPrizeWon);

			// Get reward type out of amount
			PowerUpID rewardType = PowerUpID.kExtraStars;
			
			if (rewardType == PowerUpID.kExtraStars)
			{
				// Stars are only awarded while a purchaseManager is assigned; otherwise the spin
				// still uses up the cooldown.
				if (purchaseManager != null)
				{
					// Give player extra stars.
					purchaseManager.starCurrency.AddAmount ( prize.rewardAmount, null );
					scoreManager.UpdateTotalStars ();
					UIMessagePanelView.ViewInfo info = UIMessagePanelView.CreateNotifyMessageView ( localisedText["DailyPrizeWin"], string.Format ( localisedText["DailyPrizeStars"], prize.rewardAmount ), starImage, PotionaryGame.Get.ScoreManager.StarColour );
	
					info.stateToRestore = States.StateID.kGameMenuMain;
					info.SwitchToGivenState = true;
					info.DoNotSwitchToPreviousState = true;
	
					// Closing the win message shows the cooldown timer.
					info.OkButtonAction = ShowTimerExt;
	
					Messenger.SendEvent ( Events.kShowMessagePanel, new EventData ( info ) );

					Messenger.SendEvent( Events.kPlayAudioRequest, new EventData ( soundEffectWin ) );
				}
			}
		}
		else
		{
			if (prizesScriptableObject != null && prizesScriptableObject.linkedPrizeProductIndices != null && prizesScriptableObject.linkedPrizeProductIndices.Length > 0)
			{
				if (lockedProductsFound != null && lockedProductsFound.Count > 0)
				{
					// Picks one still-locked linked product uniformly at random.
					int productToUnlock = UnityEngine.Random.Range ( 0, lockedProductsFound.Count );
					
					// Unlock third party product
					if (purchaseManager != null)
					{
						Messenger.SendEvent ( Events.kRequestProductUnlock, new EventData ( lockedProductsFound[productToUnlock].Index ) );
					}				
					
					// Clear list
					lockedProductsFound.Clear ();
				}
			}
		}
		// Save time to list.
		SaveTimeStamp();

		if(backButton != null)
		{
			backButton.gameObject.SetActive(true);
		}
	}
	
	void SaveTimeStamp()
	{
		if (ServerClock.GetInstance().IsSynced)
		{
			lastSpinTimeStamp = ServerClock.GetInstance().Now;
			isTimeStampLoaded = true;
			Storage.Save(lastSpinTimeStampSaveString, lastSpinTimeStamp);
		}
	}
	
	void LoadTimeStamp()
	{
		if (!isTimeStampLoaded)
		{
			object timeStamp = Storage.Load( lastSpinTimeStampSaveString );
			if (timeStamp != null)
			{
				lastSpinTimeStamp = (DateTime)timeStamp;
				isTimeStampLoaded = true;
			}
			else
			{
				isTimeStampLoaded = false;
			}
		}
	}

	TimeSpan GetTimeElapsed()
	{
		if ( ServerClock.GetInstance().IsSynced )
		{
			// Get Current Date
			DateTime currentTime = ServerClock.GetInstance().Now;
			
			// If there is a record of last time
			if ( isTimeStampLoaded )
			{
				// Calculate minutes elapsed
				TimeSpan elapsedTime = currentTime - lastSpinTimeStamp;
				return elapsedTime;
			}
		}
		
		// Without a sync or a saved timestamp, elapsed time is reported as the full cooldown, so a
		// never-spun wheel counts as ready.
		return TimeRequired;
	}

	TimeSpan TimeRequired
	{
		// coolDays is not included; the cooldown only uses hours, minutes and seconds.
		get { return new TimeSpan (  coolHours, coolMinutes, coolSeconds ); }
	}

	/// <summary>
	/// Never ready while unsynced, even if the player has never spun.
	/// </summary>
	bool IsTimeElapsed()
	{
		if(!ServerClock.GetInstance().IsSynced)
		{
			return false;
		}

		// Calculate minutes elapsed
		TimeSpan elapsedTime = GetTimeElapsed();
		
		return (elapsedTime >= TimeRequired);
	}

	public bool IsDailyPrizeWheelReady()
	{
		// Get last state in which player left from
		if (Storage.Exist(lastSpinTimeStampSaveString))
		{
			// Get last saved minutes
			DateTime lastTime;
			object timeStamp = Storage.Load(lastSpinTimeStampSaveString);
			if (timeStamp != null)
			{
				lastTime = (DateTime)timeStamp;
				
				// If server not synced, the wheel is not ready
				if (!ServerClock.GetInstance().IsSynced)
				{
					return false;
				}
				
				// Use newly found time
				DateTime currentTime = ServerClock.GetInstance().Now;
				
				// Calculate time elapsed
				TimeSpan elapsedTime = currentTime-lastTime;
				return (elapsedTime >= TimeRequired);
			}
			else
			{
				// A key that exists but loads as null counts as ready.
				return true;
			}
		}
		
		return true;
	}

	[Serializable]
	public class WheelPrize
	{
		[SerializeField]
		Text						textBox;

		[SerializeField]
		PrizesScriptableObject.Prize	prize;

		public PrizesScriptableObject.Prize PrizeEntry
		{
			set
			{
				prize = value;

				// A negative rewardAmount leaves the segment's previous text on screen.
				if (prize.rewardAmount >= 0 && textBox != null)
				{
					textBox.text = prize.rewardAmount + "";
				}
			}
			get
			{
				return prize;
			}
		}
	}
}
