using System;
using System.Collections.Generic;
using Tools;
using UnityEngine;

public class ProductManager : AssetManager 
{
	#region dividers
	private const string divider = ".";
	#endregion

	#region classes
	/// <summary>
	/// The Product save data.
	/// </summary>
	[Serializable]
	public class ProductSaveData : SaveData
	{
		#region member_variables
		private bool unlocked;
		#endregion

		#region private_methods
		public ProductSaveData(int levelIndex) : base(levelIndex)
		{
			// Only index 0 starts unlocked. The index is set here because the base constructor
			// does not store it.
			SetData(levelIndex, levelIndex == 0 ? true : false); // first product is unlocked.
		}
		#endregion

		#region public_methods
		public bool Unlocked
		{
			get
			{
				return unlocked;
			}
		}

		public void SetData(int productIndex, bool unlocked)
		{
			index = productIndex;
			this.unlocked = unlocked;
		}
		#endregion
	}

	/// <summary>
	/// The settings for the product selection page.
	/// </summary>
	[Serializable] public class ProductPageSettings
	{
		#region dividers
		public const string loadString = "Product.Settings";
		#endregion

		#region member vars
		/// <summary>
		/// -1 means no product is selected. IsSelectedProductIndexValid tests for this value.
		/// </summary>
		public int selectedProductIndex = -1;
		#endregion

		#region private_methods
		public ProductPageSettings()
		{

		}
		#endregion

		#region public_methods
		public int SelectedProductIndex
		{
			get
			{
				return selectedProductIndex;
			}
		}

		public bool Compare(ProductPageSettings other)
		{
			if (other == null)
			{
				return false;
			}

			if (selectedProductIndex != other.SelectedProductIndex)
			{
				return false;
			}
			
			return true;
		}

		public bool IsSelectedProductIndexValid()
		{
			return selectedProductIndex > -1;
		}
		#endregion
	}
	#endregion
	
	#region member_variables
	// Name of resource path for loading.
	[SerializeField] string productAssetPath = "Data/Products";
	[SerializeField] string productUnlockIconDefinitionsPath = "Data/Product Unlock Icon Definitions";
	// This will hold our products
	[SerializeField] List<ProductSaveData> saveData = new List<ProductSaveData>();
	// This Will hold our assets
	[SerializeField] List<ProductScriptableObject> productAssets = new List<ProductScriptableObject>();
	[SerializeField] ProductSelectionFiller selectionFiller;
	[SerializeField] UIText[] levelText;
	[SerializeField] ProductPageSettings settings;
	
	Dictionary<ProductSelectionFiller.ProductUnlockCategory, ProductUnlockIconDefinition> productUnlockTypes = new Dictionary<ProductSelectionFiller.ProductUnlockCategory, ProductUnlockIconDefinition>();
	static ProductManager productManagerInstance;

	/// <summary>
	/// New products will be queued here.
	/// </summary>
	public static List<int> newlyUnlockedProducts = null;
	#endregion
	
	#region private_methods
	/// <summary>
	/// Returns the product save data.
	/// </summary>
	public List<ProductSaveData> ProductSaves
	{
		get 
		{ 
			return saveData; 
		}
	}
	
	/// <summary>
	/// Returns the number of ProductSaveData contained
	/// in the ProductSaves list.
	/// </summary>
	public static int ProductSavesCount
	{
		get 
		{
			return Get.ProductSaves.Count;
		}
	}
	/// <summary>
	/// Returns the product assets.
	/// </summary>
	public List<ProductScriptableObject> ProductAssets
	{
		get 
		{
			return productAssets;
		}
	}
	
	public void SelectProduct(int newProductIndex)
	{
		ProductPageSettings _settings = GetProductPageOptions();
		if (newProductIndex != _settings.selectedProductIndex)
		{
			if (selectionFiller != null)
			{
				// This indexes ProductAssets directly, so newProductIndex must be inside the
				// loaded asset range.
				selectionFiller.SelectProduct(ProductAssets[newProductIndex]);
			}
		}
	}
	
	static ProductManager Get
	{
		get 
		{
			if (productManagerInstance == null)
			{
				// The instance is found lazily and cached. It is null when no ProductManager is in
				// the scene, and callers then throw unless they check for it.
				productManagerInstance = FindObjectOfType<ProductManager>();
			}
			return productManagerInstance;
		}
	}

	public static ProductUnlockIconDefinition GetProductIconDef(ProductSelectionFiller.ProductUnlockCategory category)
	{
		ProductUnlockIconDefinition _unlockDef = null;
		if (category != ProductSelectionFiller.ProductUnlockCategory.kNone)
		{
			if (Get.productUnlockTypes != null && Get.productUnlockTypes.Count > 0 && Get.productUnlockTypes.TryGetValue(category, out _unlockDef))
			{
				return _unlockDef;
			}

			// A category with no definition is logged and null is returned. NONE returns null
			// without logging.
			if (_unlockDef == null)
			{
				Debug.LogError("No unlock Icon definition found for unlock category: " + category.ToString());
			}
		}

		return _unlockDef;
	}

	public static ProductUnlockIconDefinition GetLockedStarAlpha(ProductSelectionFiller.ProductUnlockCategory category)
	{
		ProductUnlockIconDefinition _unlockDef = null;
		if (Get.productUnlockTypes != null)
		{
			return _unlockDef;
		}

		return _unlockDef;
	}
	
	public void RepopulateProducts()
	{
		if (selectionFiller != null)
		{
			selectionFiller.PopulatePanelWithObjects(ProductAssets);
		}
	}
	#endregion
	
	#region public_methods
	// Use this for initialization
	void Start () 
	{
		Init();
	}
	
	void Init()
	{
		settings = null;
		settings = GetProductPageOptions();
	}
	
	/// <summary>
	/// Reset to the start state.
	/// Finds all the associated product assets and adds them to the
	/// ProductAssets list.
	/// </summary>
	public void Reset()
	{
		// Check products.
		if (productUnlockTypes == null)
		{
			productUnlockTypes = new Dictionary<ProductSelectionFiller.ProductUnlockCategory, ProductUnlockIconDefinition>();
		}

		if (productUnlockTypes.Count == 0)
		{
			List<ProductUnlockIconDefinition> _allAssets = new List<ProductUnlockIconDefinition>();
			// The first definition loaded for a category wins, and later duplicates are ignored.
			AssetLoader.AddAllResourcesAtPathToList<ProductUnlockIconDefinition>(_allAssets, productUnlockIconDefinitionsPath);

			for (int i = 0; i < _allAssets.Count; ++i)
			{
				if (!productUnlockTypes.ContainsKey(_allAssets[i].category))
				{
					productUnlockTypes.Add(_allAssets[i].category, _allAssets[i]);
				}
			}
		}

		// Check levels.
		if (ProductAssets.Count == 0)
		{
			AssetLoader.AddAllResourcesAtPathToList<ProductScriptableObject>(ProductAssets, productAssetPath);

			// One null slot is added per asset, so save data can be addressed by product index and
			// filled in lazily by GetPreloadedProductSave.
			saveData.Capacity = ProductAssets.Count;
			for (int i = 0; i < ProductAssets.Count; ++i)
			{
				saveData.Add(null);
			}
			
			if (ProductAssets.Count == 0)
			{
				return;
			}
		}
	}

	void UpdateLevelText(int level)
	{
		for (int i = 0; i < levelText.Length; ++i)
		{
			if (levelText[i] != null)
			{
				// The level is shown one based, so level 0 displays as "1".
				levelText[i].SetText((level + 1).ToString());
			}
		}
	}
	
	public static int GetUnlockedProductCount(List<ProductScriptableObject> assets)
	{
		if (assets == null || assets.Count == 0)
		{
			return 0;
		}
		
		int _unlockedCount = 0;
		for (int i = 0; i < assets.Count; ++i)
		{
			// This looks up by the asset's own Index, not by its position in the list.
			ProductSaveData _data = GetPreloadedProductSave(assets[i].Index);
			if (_data != null && _data.Unlocked == true)
			{
				_unlockedCount += 1;
			}
		}
		
		return _unlockedCount;
	}
	
	/// <summary>
	/// Save the product game save data.
	/// </summary>
	public static void SaveProduct(ProductManager.ProductSaveData toSave)
	{
		if (toSave == null || toSave.Index < 0)
		{
			return;
		}
		
		Storage.Save (CreateSaveString(toSave.Index), toSave);
		
		// The in-memory cache is updated only when a slot already exists for that index. The save
		// to disk happens either way.
		if (Get.saveData.Count > toSave.Index)
		{
			Get.saveData[toSave.Index] = toSave;
		}
	}

	/// <summary>
	/// Asserts that the settings passed in are the same as those curretly saved
	/// </summary>
	/// <returns><c>true</c>, if product options was asserted, <c>false</c> otherwise.</returns>
	/// <param name="ppsToCheck">Settings.</param>
	public static bool AssertProductOptions(ProductPageSettings ppsToCheck)
	{
		ProductPageSettings pps = Storage.Load<ProductPageSettings>(ProductPageSettings.loadString);
		
		if (pps == null)
		{
			return false;
		}
		
		ProductSaveData psd = LoadProductSave(pps.selectedProductIndex);
		if (psd == null)
		{
			return false;
		}
		
		// If they're previously modifying which product is
		// selected and they've now previously unlocked that
		// product we simply fail our assertion. This should cause
		// the product information to be updated through the IPageSetup
		// interface.
		if (psd.Unlocked == false)
		{
			return false;
		}

		// Finally return the assertion of the current settings
		// with the passed in settings.
		return pps.Compare(ppsToCheck);
	}

	
	/// <summary>
	/// Loads the product page settings from disk.
	/// </summary>
	/// <returns>The product page options.</returns>
	public static ProductPageSettings LoadProductPageOptions()
	{
		ProductPageSettings _settings = Storage.Load<ProductPageSettings>(ProductPageSettings.loadString);
		
		if (_settings == null)
		{
			_settings = new ProductPageSettings();
		}
		
		return _settings;
	}
	
	/// <summary>
	/// Sets the product page options, this will disk save the settings
	/// by default, set toDisk to false to only locally save.
	/// </summary>
	/// <param name="settings">Settings.</param>
	public static void SaveProductPageOptions(ProductPageSettings settings, bool toDisk = true)
	{
		if (toDisk)
		{
			Storage.Save(ProductPageSettings.loadString, settings);
		}
		
		Get.settings = settings;
	}
	
	/// <summary>
	/// Used to reset product selection.
	/// </summary>
	public static void ClearProductPageOption()
	{
		ProductPageSettings _settings = Storage.Load<ProductPageSettings>(ProductPageSettings.loadString);
		// Whatever was loaded is discarded. The selection always resets to the default of -1.
		_settings = new ProductPageSettings();
		
		Storage.Save(ProductPageSettings.loadString, _settings);

		Get.settings = _settings;
	}
	
	/// <summary>
	/// Returns the last cached copy of product page settings.
	/// If there is no setting cached currently it will load, cache, 
	/// and return the setting.
	/// </summary>
	/// <returns>The product page options.</returns>
	public static ProductPageSettings GetProductPageOptions()
	{
		if (Get == null)
		{
			// With no manager in the scene, settings are loaded fresh on every call and not
			// cached.
			return LoadProductPageOptions();
		}

		// Always double check
		if (Get.settings == null)
		{
			Get.settings = LoadProductPageOptions();
		}

		return Get.settings;
	}
	
	/// <summary>
	/// Load the save product data first then fall back on 
	/// building the product save data. If this method fails
	/// it will return null.
	/// </summary>
	/// <param name="productIndex">Index.</param>
	public static ProductManager.ProductSaveData LoadProductSave(int productIndex)
	{
		ProductManager.ProductSaveData toLoad = null;
		
		// Invalid index.
		if (productIndex < 0)
		{
			return null;
		}

		// Try to load anew the save matching the name
		toLoad = Storage.Load<ProductManager.ProductSaveData>(CreateSaveString(productIndex));
		
		// If we find the save, cache it
		if (toLoad != null && productIndex < Get.saveData.Count)
		{
			// The cache is keyed by the index stored in the loaded save, so a save stored with
			// another index updates that slot instead.
			Get.saveData[toLoad.Index] = toLoad;
		}
		else if (toLoad == null)
		{
			// Else we'll build our own save...
			toLoad = new ProductManager.ProductSaveData(productIndex);
		}
		
		// Return save
		return toLoad;
	}
	
	/// <summary>
	/// Returns our preloaded Product save data.
	/// </summary>
	/// <returns>The product save data.</returns>
	public static ProductManager.ProductSaveData GetPreloadedProductSave(int productIndex)
	{
		if (productIndex < 0)
		{
			return null;
		}
		
		ProductSaveData toReturn = null;
		if (productIndex < Get.saveData.Count)
		{
			toReturn = Get.saveData[productIndex];
		}
		
		// If the save file doesn't exist,
		// it will load a new one.
		if (toReturn == null)
		{
			toReturn = LoadProductSave(productIndex);
			if (productIndex < Get.saveData.Count)
			{
				Get.saveData[productIndex] = toReturn;
			}
			return toReturn;
		}
		
		return toReturn;
	}
	
	#endregion
	
	#region static_methods
	/// <summary>
	/// Create a save string for the level index data passed in.
	/// </summary>
	/// <param name="levelIndex">Level index.</param>
	private static string CreateSaveString(int levelIndex)
	{
		// For example, index 3 gives the key "Product.3".
		return string.Format("Product" + divider + "{0}", levelIndex.ToString());
	}

	/// <summary>
	/// Unlocks all products.
	/// </summary>
	public static void UnlockAllProducts()
	{
		// This only covers indices that have slots, so unlocking does nothing until Reset has
		// filled saveData.
		for (int i = 0; i < ProductSavesCount; ++i)
		{
			ProductSaveData _save = LoadProductSave(i);
			if (_save.Unlocked == false)
			{
				_save.SetData(_save.Index, true);
				SaveProduct(_save);
			}
		}
	}
	
	/// <summary>
	/// Unlocks all products.
	/// </summary>
	public void UnlockAll()
	{
		UnlockAllProducts();
	}
	
	/// <summary>
	/// Deletes all save data.
	/// </summary>
	public static void DeleteAllSaveData()
	{
		List<ProductScriptableObject> _allAssets = new List<ProductScriptableObject>();
		// Load from resources
		AssetLoader.AddAllResourcesAtPathToList<ProductScriptableObject>(_allAssets, "Data/Products");
		
		DeleteGivenSaveData(_allAssets);
		
		ClearProductPageOption();
	}

	/// <summary>
	/// Deletes all save data.
	/// </summary>
	public void DeleteSaveData()
	{
		DeleteAllSaveData();
	}
	
	/// <summary>
	/// Deletes all given save data based on the List of ProductScriptableObject data
	/// passed in by the calling method.
	/// </summary>
	/// <param name="productList">Product list.</param>
	public static void DeleteGivenSaveData(List<ProductScriptableObject> productList)
	{
		if (productList == null)
		{
			return;
		}
		
		// Delete save data
		for (int i = 0; i < productList.Count; ++i)
		{
			// Overwrites each save with default data, so only product 0 stays unlocked.
			SaveProduct(new ProductSaveData(i));
		}
	}
	
	/// <summary>
	/// Will update all the product progress based on the list of ProductScriptableObjects
	/// passed in. Ths will cause a single player reward to go out.
	/// </summary>
	public static void UpdateProductProgress(List<ProductScriptableObject> assets)
	{
		if (assets == null)
		{
			return;
		}
		
		int _unlockedCount = 0;
		ProductManager.ProductPageSettings _ppSettings = GetProductPageOptions();
		List<int> _newlyUnlockedProducts = null;

		for (int i = 0; i < assets.Count; ++i)
		{
			ProductScriptableObject _po = assets[i];
			ProductManager.ProductSaveData _pss = GetPreloadedProductSave(_po.Index);
			Constants.ProductSaveState _saveState = Constants.ProductSaveState.kLocked;

			bool _newlyUnlockedProduct = false;

			if(_pss != null)
			{
				// load our product as long as it's the first one in the sorted order
				// or it has been unlocked.
				if (i == 0 || _pss.Unlocked)
				{
					_saveState = Constants.ProductSaveState.kUnlocked;
				}
				else
				{
					_saveState = Constants.ProductSaveState.kLocked;
				}

				// Attempt to unlock the product.
				if (_saveState == Constants.ProductSaveState.kLocked)
				{
					// The reward request goes out and the product is counted as newly unlocked,
					// but the save data itself is not changed here.
					if (PotionaryGame.ShouldProductBeUnlocked(_po))
					{
						UIPanelManager.PassiveRewardRequest<ProductUnlockReward, int>(_po.Index);
						_saveState = Constants.ProductSaveState.kUnlocked;
						_newlyUnlockedProduct = true;

						_newlyUnlockedProducts = HelperMethods.InstantiateListIfNeeded<int>(_newlyUnlockedProducts, -1);
						// This records the list position i, not the asset Index.
						_newlyUnlockedProducts.Add(i);
					}
				}
			}
			else
			{
				// A missing save skips the product completely, including the selection check and
				// the count.
				continue; // Keep going though as dev's could be switching out the name of the product.
			}
			
			// Update if the product is selected in our PageSettings.
			// This is typically done when resetting product unlocks as we need to make
			// sure an unlocked product is selected at all times.
			if (_ppSettings.selectedProductIndex == i && _saveState == Constants.ProductSaveState.kLocked)
			{
				_ppSettings.selectedProductIndex = 0;
			}

			switch(_saveState)
			{
				case Constants.ProductSaveState.kLocked:
					// currently our locked state is untracked since we know assume anything that
					// has not been unlocked is locked.
				break;
				case Constants.ProductSaveState.kUnlocked:
					// _unlockedCount is counted here but is not used after the loop.
					_unlockedCount += 1;
				break;
				case Constants.ProductSaveState.kSelected:
					_unlockedCount += 1; // Selected is always unlocked..
				break;
			}
		}

		// Assign newly unlocked products to our static list;
		if (_newlyUnlockedProducts != null && _newlyUnlockedProducts.Count > 0)
		{
			// Products are appended to the static queue, which keeps any entries already waiting
			// from earlier calls.
			newlyUnlockedProducts = HelperMethods.InstantiateListIfNeeded<int>(newlyUnlockedProducts, -1);
			newlyUnlockedProducts.AddRange(_newlyUnlockedProducts);
			_newlyUnlockedProducts.Clear();
		}
	}
	#endregion
}
