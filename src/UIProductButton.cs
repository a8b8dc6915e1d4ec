/*
 * Drives a shop product button from a ProductSaveState. Locked buttons show a star price, or
 * visuals from an unlock definition; unlocked and selected buttons show the product's sprite.
 * SetSelected and SetUnSelected switch the background colour and check mark. A press sends an
 * unlock request or a selection event through Messenger. SetProductAsset and its helpers only turn
 * elements on and fill them, so Reset is what hides everything and returns the button to locked
 * with no asset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Holoville.HOTween;

public class UIProductButton : UIButton
{
    [SerializeField]
    Constants.ProductSaveState buttonType;

    [SerializeField]
    Image starSprite = null;
    [SerializeField]
    Text starCost = null;
	[SerializeField]
	Image checkMarkSprite = null;
	[SerializeField]
	Image mainSprite = null;
    /// <summary>
    /// Set by SetProductAsset when an asset is given and cleared by Reset; GetStarCost and
    /// ButtonAction read its fields, so they expect it to be set.
    /// </summary>
    ProductScriptableObject myAsset = null;

    [SerializeField]
    ProductUnlockIconDefinition productUnlockDef = null;
    [SerializeField]
    Image backGroundImage = null;
    [SerializeField]
    GameObject starPrizeObject = null;
    [SerializeField]
    Text titletext = null;
    [SerializeField]
    Text gameModeName = null;
    [SerializeField]
    Text levelAmount = null;
    [SerializeField]
    Text bottomtext = null;
    /// <summary>
    /// Starts as kNone and is set from an unlock definition by AssignUnlockDefinition.
    /// </summary>
    ProductSelectionFiller.ProductUnlockCategory category = ProductSelectionFiller.ProductUnlockCategory.kNone;

    public override int ButtonType { get { return (int)buttonType; } }
    public Image StarSprite
    {
        get
        {
            if (starSprite == null)
            {
                // Falls back to the first Image on this object or its children, inactive ones
                // included.
                starSprite = GetComponentInChildren<Image>(true);
            }
            return starSprite;
        }
    }
    public Text StarCost
    {
        get
        {
            if (starCost == null)
            {
                // Same fallback as StarSprite, for the first Text.
                starCost = GetComponentInChildren<Text>(true);
            }
            return starCost;
        }
    }
    public Color StarColor
    {
        set
        {
            // Colours the first Image found on the star cost text's parent or below it.
            if (StarCost != null)
            {
                var perant = starCost.transform.parent;
                var bgimage = perant.GetComponentInChildren<Image>(true);

                if (bgimage != null)
                {
                    bgimage.color = value;
                }
            }
        }
    }

    public ProductScriptableObject MyAsset { get { return myAsset; } }

    public int GetStarCost()
    {
        return myAsset.starCost;
    }

    public void Reset()
    {
        // Each optional element is blanked and hidden only when it is assigned. Unity also calls a
        // method with this name when the component is reset in the editor.
        if( mainSprite != null )
        {
            mainSprite.sprite = null;
            mainSprite.color = Color.white;
            mainSprite.enabled = false;
        }

        if( backGroundImage != null )
        {
            backGroundImage.color = Color.white;
            backGroundImage.enabled = false;
        }

        // The star sprite and cost are cleared only when a prize object is assigned.
        if( starPrizeObject != null )
        {
            if (StarSprite != null)
            {
                StarSprite.enabled = false;
            }
            if (StarCost != null)
            {
                StarCost.enabled = false;
                StarCost.text = string.Empty;
            }
        }

        if( titletext != null )
        {
            titletext.enabled = false;
            titletext.text = string.Empty;
            titletext.color = Color.white;
        }

        if ( gameModeName != null)
        {
            gameModeName.enabled = false;
            gameModeName.text = string.Empty;
            gameModeName.color = Color.white;
        }

        if( levelAmount != null )
        {
            levelAmount.enabled = false;
            levelAmount.text = string.Empty;
            levelAmount.color = Color.white;
        }

        if ( bottomtext != null )
        {
            bottomtext.enabled = false;
            bottomtext.text = string.Empty;
            bottomtext.color = Color.white;
        }

        buttonType = Constants.ProductSaveState.kLocked;

        myAsset = null;
    }

    void SetMainSprite( Sprite spr, ref Color col, bool enable = true )
    {
        // Without a sprite nothing changes, and the current one stays.
        if( mainSprite != null && spr != null )
        {
            mainSprite.sprite = spr;
            mainSprite.color = col;
            mainSprite.enabled = enable;
        }
    }

    void SetBackgroundSprite( ref Color col, bool enable = true )
    {
        if( backGroundImage != null )
        {
            backGroundImage.color = col;
            backGroundImage.enabled = enable;
        }
    }

    void SetStarPrice( ref Color col, bool enable = true, int amount = 0 )
    {
        // Passing enable false does nothing rather than hiding the price; hiding is left to Reset.
        if( starPrizeObject != null && enable )
        {
            // Every Text under the prize object takes the colour, including the cost text.
            var texts = starPrizeObject.GetComponentsInChildren<Text>( true );

            for (int i  = 0; i < texts.Length; ++i )
            {
                texts[i].color = col;
                texts[i].enabled = enable;
            }

            if (StarSprite != null && enable)
            {
                StarSprite.enabled = enable;
            }

            if (StarCost != null && enable)
            {
                StarCost.enabled = enable;
                StarCost.text = amount.ToString( );
            }
        }
    }

    void SetLevelProgress( ref Color col, bool enable = true, int amount = 0, string textTop = null, string textBottom = null, string gameMode = null)
    {
        // Each text is shown only when enabled and given a value; an amount of 0 leaves the level
        // count hidden.
        if( titletext != null && enable && !string.IsNullOrEmpty( textTop ) )
        {
            titletext.enabled = enable;
            titletext.text = textTop;
            titletext.color = col;
        }

        if (gameModeName != null && enable && !string.IsNullOrEmpty(gameMode))
        {
            gameModeName.enabled = enable;
            gameModeName.text = gameMode;
            gameModeName.color = col;
        }

        if ( levelAmount != null && enable && amount > 0 )
        {
            levelAmount.enabled = enable;
            levelAmount.text = amount.ToString();
            levelAmount.color = col;
        }

        if (bottomtext != null && enable && !string.IsNullOrEmpty(textBottom))
        {
            bottomtext.enabled = enable;
            bottomtext.text = textBottom;
            bottomtext.color = col;
        }
    }

	void AssignUnlockDefinition( ProductUnlockIconDefinition productUnlockDef ) 
    {
		// A null definition resets category to kNone but keeps the previously stored definition.
		if (productUnlockDef == null) {
			category = ProductSelectionFiller.ProductUnlockCategory.kNone;
		} else {
			this.productUnlockDef = productUnlockDef;
			category = productUnlockDef.category;
		}
	}

    void ApplyUnlockIconDefintion(ProductUnlockIconDefinition productUnlockDef)
    {
        if (productUnlockDef == null)
        {
            return;
		}

		AssignUnlockDefinition( productUnlockDef );            
        // The icon is shown unless all three show flags are set.
        if(
            !this.productUnlockDef.showStarCost            ||
            !this.productUnlockDef.showLevelReach          ||
            !this.productUnlockDef.showLevelTotal   
        )
        {
            SetMainSprite( this.productUnlockDef.icon, ref this.productUnlockDef.iconColour, true );
        }

        // Only definitions marked colourable take the seasonal colour when IsXmas is true; all
        // others use their own background colour.
        if( productUnlockDef.XMasBackgroundColourable && PotionaryGame.IsXmas() )
        {
            Color backgroundColour = PotionaryGame.GetXMasColour();
            SetBackgroundSprite(ref backgroundColour, true);
        }
        else
        {
            Color backgroundColour = this.productUnlockDef.backgroundColour;
            SetBackgroundSprite(ref backgroundColour, true);
        }

        // The price appears only when showStarCost is set, since SetStarPrice ignores a false
        // enable.
        SetStarPrice( ref this.productUnlockDef.textColour, this.productUnlockDef.showStarCost, myAsset.starCost );

        // showLevelTotal takes priority and shows totalUnlockedLevelCount; otherwise
        // showLevelReach shows the level index from unlockLevelCompletionIndex. Both pass the game
        // mode.
        if( this.productUnlockDef.showLevelTotal )
        {
            SetLevelProgress( ref this.productUnlockDef.textColour, this.productUnlockDef.showLevelTotal, myAsset.totalUnlockedLevelCount, this.productUnlockDef.textTitle, this.productUnlockDef.textBottom, myAsset.unlockLevelCompletionIndex.gameMode);
        }
        else if( this.productUnlockDef.showLevelReach )
        {
            SetLevelProgress( ref this.productUnlockDef.textColour, this.productUnlockDef.showLevelReach, myAsset.unlockLevelCompletionIndex.levelIndex, this.productUnlockDef.textTitle, this.productUnlockDef.textBottom, myAsset.unlockLevelCompletionIndex.gameMode );
        }
    }

    public ProductSelectionFiller.ProductUnlockCategory ProductUnlockCategory { get { return category; } }

    public void SetProductAsset( ProductScriptableObject asset, ProductManager.ProductSaveData psd, Constants.ProductSaveState buttonType, ProductUnlockIconDefinition productUnlockDef = null )
    {
        // The parameter has the same name as the field, so this.buttonType is needed to store the
        // state.
        this.buttonType = buttonType;
		
		// A null asset forces the locked state, hides the cost and returns before the uppercase
		// pass.
		if( asset == null ) 
        {
            this.buttonType = Constants.ProductSaveState.kLocked;

            if (StarCost != null)
            {
                StarCost.enabled = false;
            }

            return;
		}
        else
        {
			myAsset = asset;

			if( this.buttonType == Constants.ProductSaveState.kLocked ) 
            {
				// Without a definition, a locked button shows only the star price, in the
				// ScoreManager's star colour.
				if( productUnlockDef == null ) 
                {
                    Color col = PotionaryGame.Get.ScoreManager.StarColour;
                    SetStarPrice( ref col, true, asset.starCost );
				} 
                else 
                {
					ApplyUnlockIconDefintion( productUnlockDef );
				}
			} 
            else if( this.buttonType == Constants.ProductSaveState.kUnlocked || this.buttonType == Constants.ProductSaveState.kSelected ) 
            {
				// Here the definition only sets category; the button shows the product's own
				// sprite.
				AssignUnlockDefinition( productUnlockDef );

				if( mainSprite != null ) 
                {
					mainSprite.sprite = asset.sprite;
					mainSprite.enabled = true;
				}
			}
		}

		// The default GetComponentsInChildren skips inactive children, so only active labels are
		// uppercased.
		MakeUpperCaseTextUI[] uppercaseUI = GetComponentsInChildren<MakeUpperCaseTextUI>();

		for( int i = 0; i < uppercaseUI.Length; i++ ) 
        {
			uppercaseUI[i].MakeUpperCase();
		}
    }

    public void SetSelected(ref Color selectedColour)
    {              
        // Locked buttons ignore selection, so only unlocked or selected buttons can change between
        // these two states.
        if(buttonType == Constants.ProductSaveState.kLocked)
            return;

        buttonType = Constants.ProductSaveState.kSelected;
        SetBackgroundSprite( ref selectedColour, true );
        if (checkMarkSprite != null)
            checkMarkSprite.enabled = true;
    }

    public void SetUnSelected(ref Color unselectedColour)
    {
        if(buttonType == Constants.ProductSaveState.kLocked)
            return;

        buttonType = Constants.ProductSaveState.kUnlocked;
        SetBackgroundSprite( ref unselectedColour, true );
        if (checkMarkSprite != null)
            checkMarkSprite.enabled = false;
    }

    void ButtonAction()
    {
        // Locked asks for an unlock, unlocked selects the ball type, and an already selected
        // button sends nothing.
        if (buttonType == Constants.ProductSaveState.kLocked)
        {
            Messenger.SendEvent(Events.kTryProductUnlock, new EventData(myAsset.Index));
        }
        else if (buttonType != Constants.ProductSaveState.kSelected)
        {
            Messenger.SendEvent(Events.kBallTypeSelect, new EventData(myAsset.Index));
        }
    }

	public override void OnButtonActivate( PointerEventData data ) 
    {
		// Presses are ignored until an asset with a sprite path is set; the generic press event is
		// sent before the specific one.
		if( myAsset == null || myAsset.spritePath == null ) 
        {
			return;
		}

        Messenger.SendEvent(Events.kButtonPress, null);
        ButtonAction();
	}
}
