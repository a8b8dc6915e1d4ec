/*
 * Builds the level-select panel from a list of level assets, pairing each level that has save data
 * with a button child, in list order. An existing UILevelButton child is kept while its type
 * matches the level's state. Otherwise it is destroyed, and the prefab for that state, looked up
 * in PrefabPaths, is spawned under the same root or under a new one. Each level's state carries
 * into the next, so the level after a completed one is shown as active, and a locked level after
 * an active one gets its asset and flashes. The completed count is then written to every
 * completion label.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelectionFiller : SelectionFiller 
{
	[SerializeField]
	LevelButtonPrefabPathDictionary levelPrefabPaths = null;

	[SerializeField]
    UIText[] levelCompletionText = null;

    [SerializeField]
    ButtonTweenScriptableObject unlockableLevelButtonTweenBehaviour = null;

    [SerializeField]
    Color buttonBackgroundColour = Color.white;

    protected override PrefabPathDictionary PrefabPaths 
    {
		get
		{
			// Copies the serialized dictionary into the base class's prefabPaths field on first
			// read; later reads return that cached value.
			if( prefabPaths == null ) {
                prefabPaths = levelPrefabPaths;
			}

			return prefabPaths;
		}
	}

    void UpdateLevelCompletionText( int numCompleted, int numTotal )
    {
        for( int i = 0; i < levelCompletionText.Length; i++ )
        {
            UIText text = levelCompletionText[ i ];

            // Null entries are skipped; every other label gets the same text, e.g. 3 completed of
            // 10 gives "3/10".
            if( text != null )
            {
                text.SetText( numCompleted.ToString() + "/" + numTotal.ToString() );
            }
        }
    }

	public void PopulatePanelWithObjects( List<LevelScriptableObject> assets ) 
    {
		// Holds the state of the previous level processed; starting at kCompleted makes a locked
		// first level count as active.
		Constants.LevelSaveState stateToSet = Constants.LevelSaveState.kCompleted;
		// Includes inactive buttons; their order decides which level each one is matched to.
		UILevelButton[] levelButton = GetComponentsInChildren<UILevelButton>( true );
		
        int numComplete = 0;
		int totalStars = 0;
		// Buttons exist only for levels that got one, so they are taken in turn.
		int buttonIndex = 0;

		for( int i = 0; i < assets.Count; i++ ) 
        {
			LevelScriptableObject assetRef = assets[ i ];
			LevelManager.LevelSaveData saveData = LevelManager.LoadLevelSave( new LevelID( assetRef.level.Index, assetRef.level.GameMode ) );
			
            // Levels without save data get no button and leave stateToSet and buttonIndex
            // unchanged, but still count in the total shown in the completion text.
            if( saveData == null ) 
            {
                continue;
			}
	
			// Completed takes precedence over unlocked; a level that is neither is locked.
			Constants.LevelSaveState currentSaveState = saveData.Completed ? Constants.LevelSaveState.kCompleted : saveData.Unlocked ? Constants.LevelSaveState.kActive : Constants.LevelSaveState.kLocked;
			
            // Example: previous level completed, this one locked, so this one is treated as
            // active.
            if( stateToSet == Constants.LevelSaveState.kCompleted && currentSaveState == Constants.LevelSaveState.kLocked ) 
            {
				currentSaveState = Constants.LevelSaveState.kActive;
			}

			UILevelButton uiLevelButton = null;
			RectTransform buttonRoot = null;
	
			// Buttons are matched to levels in order; a button of the wrong state is destroyed,
			// but its root is reused for the replacement.
			if ( buttonIndex < levelButton.Length ) 
            {
				uiLevelButton = levelButton[buttonIndex++];
                buttonRoot = uiLevelButton.transform.parent as RectTransform;
				
                // The type is compared after the promotion above, so a locked button for a
                // promoted level is replaced by an active one.
                if( uiLevelButton.ButtonType != (int)currentSaveState ) 
                {
                    DestroyImmediate( uiLevelButton.gameObject );
                    uiLevelButton = null;
				}
			}
			
            if( uiLevelButton == null ) 
            {
				string prefabPath = null;
				
                // With no prefab for this state the level is skipped, and stateToSet keeps the
                // earlier level's state.
                if( PrefabPaths.TryGetValue( ( int )currentSaveState, out prefabPath ) ) 
                {
					if ( buttonRoot == null ) 
                    {
                        // A new root is made only once the existing buttons have run out; it is a
                        // copy of the RectTransform prefab loaded from Resources, parented to this
                        // panel.
                        GameObject rootObj = ( GameObject )Instantiate( Resources.Load( "Prefabs/UI/RectTransform" ) );
						buttonRoot = rootObj.transform as RectTransform;
                        buttonRoot.SetParent(transform);
						rootObj.name = "Button Root";
						uiLevelButton = GetObject( prefabPath, buttonRoot).GetComponent<UILevelButton>();
                        // The names carry the sibling index and the level index, so roots and
                        // buttons can be told apart in the hierarchy.
                        buttonRoot.gameObject.name = string.Format( "{0} i{1} level {2}", buttonRoot.gameObject.name, buttonRoot.transform.GetSiblingIndex(), assetRef.level.Index);
						uiLevelButton.gameObject.name = string.Format( "{0} {1} level {2}", uiLevelButton.gameObject.name, buttonRoot.transform.GetSiblingIndex(), assetRef.level.Index);
                        buttonRoot.localPosition = new Vector3(buttonRoot.localPosition.x, buttonRoot.localPosition.y, 0);
					} else {
                        uiLevelButton = GetObject(prefabPath, buttonRoot).GetComponent<UILevelButton>();
					}
				} else {
					continue;
				}
			}

			totalStars += saveData.Stars;
				
			LevelScriptableObject levelAsset = null;

			// A locked level gets a null asset unless the previous level is active; that is also
			// the case flashed below.
			switch( currentSaveState ) 
            {
				case Constants.LevelSaveState.kLocked: 
					if( stateToSet == Constants.LevelSaveState.kActive ) 
                    {
						levelAsset = assetRef;
					}
				break;

				case Constants.LevelSaveState.kCompleted: 
					levelAsset = assetRef;
                    // Only levels that ended up with a button are counted as completed.
                    numComplete++;
				break;

				case Constants.LevelSaveState.kActive: 
					levelAsset = assetRef;
				break;
			}

			if( uiLevelButton != null ) 
            {
                uiLevelButton.SetLevelAsset(levelAsset, saveData, currentSaveState);
                uiLevelButton.StarColor = PotionaryGame.Get.ScoreManager.StarColour;
                uiLevelButton.SetBackgroundSprite(ref buttonBackgroundColour);
                // Moving each processed root to the end leaves the processed roots in asset-list
                // order, after any others.
                buttonRoot.transform.SetAsLastSibling();
                RectTransform lvlRectTransform =  uiLevelButton.transform as RectTransform;
                // Sets unit scale and places the button at its root's origin.
                lvlRectTransform.localScale = Vector3.one;
                lvlRectTransform.localPosition = Vector3.zero;

				if ( stateToSet == Constants.LevelSaveState.kActive && currentSaveState == Constants.LevelSaveState.kLocked ) 
                {
					uiLevelButton.Flash( unlockableLevelButtonTweenBehaviour );
				}
			}
		
			// Carries this level's final state into the next iteration.
			stateToSet = currentSaveState;
        }

        // The total is assets.Count, so it includes levels skipped for missing save data or a
        // missing prefab.
        UpdateLevelCompletionText( numComplete, assets.Count );
    }
}
