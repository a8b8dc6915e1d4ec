using UnityEngine;
using System.Collections.Generic;
using System;
using Tools;

/// <summary>
/// Level manager.
///	Accessed as a singleton.
/// </summary>
public class LevelManager : MonoBehaviour {

	[SerializeField]
	private LevelSelectionFiller levelButtonCreator;

	[SerializeField] string levelAssetPath = "Data/Levels";
	[SerializeField] string colourPackAssetPath = "Data/ColourPacks";

	[SerializeField] private List<LevelSaveData> levelSaves = new List<LevelSaveData>();

	[SerializeField] private UIText[] levelText;
	[SerializeField] List<LevelScriptableObject> levelAssets = new List<LevelScriptableObject>();
	[SerializeField] List<LevelScriptableObject> demoLevelAssets = new List<LevelScriptableObject>();

	private List<Colour> currentGameColours;
	[SerializeField] private List<GameColoursScriptableObject> colourPackAssets = new List<GameColoursScriptableObject>();
	[SerializeField] private bool shuffleColourPacks = true;

	/// <summary>
	/// Helper function for obtaining the right color packs that
	/// fulfil the minimum amount of colours required.
	/// </summary>
	/// <returns>The colour packs.</returns>
	/// <param name="minimumColourCount">Minimum colour count.</param>
	public List<GameColoursScriptableObject> GetColourPacks(int minimumColourCount){
		List<GameColoursScriptableObject> possibles =  colourPackAssets.FindAll (x => x.gameColours.Count >= minimumColourCount);
		return possibles;
	}

	public static int LevelSavesCount{
		get{
			return Get.levelSaves.Count;
		}
	}

	public List<LevelScriptableObject> LevelAssets{
		get{
			return levelAssets;
		}
		set{
			levelAssets = value;
		}
	}

	public List<LevelScriptableObject> DemoLevelAssets{
		get{
			return demoLevelAssets;
		}
		set{
			demoLevelAssets = value;
		}
	}

	public List<GameColoursScriptableObject> ColourPackAssets{
		get{
			return colourPackAssets;
		}
	}

	/// <summary>
	/// Looked up by scene search on first use and cached; static members fail if no LevelManager
	/// exists in the scene.
	/// </summary>
	private static LevelManager Get{
		get{
			if (levelManagerInstance == null) {
				levelManagerInstance = FindObjectOfType<LevelManager>();
			}
			return levelManagerInstance;
		}
	}

	public static bool IsPreloaded{
		get; private set;
	}

	private static LevelManager levelManagerInstance = null;

	void Start(){

	}

	void Init(){

	}

	/// <summary>
	/// Resets this instance, loading the level and
	/// colour pack assets if none are present.
	/// </summary>
	public void Reset(){

		//	if the manager don't have assets,
		//	get from prefabs
		if (LevelAssets.Count == 0) {

			//	attempt to get level objects
			//	if they are not loaded,
			//	used the resources method
			if (!TryLoadLevelAssetFromAssetBundleCache ()) {
				Tools.AssetLoader.AddAllResourcesAtPathToList<LevelScriptableObject> (LevelAssets, levelAssetPath);
			}

			// One null placeholder per level asset lets saves be stored by level index before they
			// are loaded.
			levelSaves.Capacity = LevelAssets.Count;

			for (int i = 0; i < LevelAssets.Count; i++) {
				levelSaves.Add(null);
			}

			if (LevelAssets.Count == 0) {
				return;
			}

		}

		if (ColourPackAssets.Count == 0) {
			Tools.AssetLoader.AddAllResourcesAtPathToList<GameColoursScriptableObject> (ColourPackAssets, colourPackAssetPath);
		
			if (ColourPackAssets.Count == 0) {
				return;
			}
		}

		// Only reached once both level and colour pack assets exist; it forces save data to be
		// preloaded again on next access.
		IsPreloaded = false;
	}

	/// <summary>
	/// Obtaining Level Objects from Asset Bundle is more ideal,
	/// as it executes less CPU work.
	/// Called when reset is called.
	/// </summary>
	/// <returns><c>true</c>, if assets were loaded and store to cache, <c>false</c> otherwise.</returns>
	bool TryLoadLevelAssetFromAssetBundleCache(){


		if (ObjectHolder.GetInstance ().LevelAssetBundleObjects != null) {
			LoadLevelFromAssetObject (ObjectHolder.GetInstance ().LevelAssetBundleObjects);
			return  true;
		}

		return  false;
	}

	/// <summary>
	/// Loads the level assets from the given objects into the list.
	/// </summary>
	/// <param name="objects">Objects.</param>
	/// <param name="into">Into.</param>
	private static void LoadLevelFromAssetObject(UnityEngine.Object[] objects, List<LevelScriptableObject> into){

		// Reassigning the parameter does not reach the caller, so a null list passed in is filled
		// but then lost.
		into = HelperMethods.InstantiateListIfNeeded (into);

		//	convert to appropriate type and add
		Array.ForEach<UnityEngine.Object> (objects, delegate(UnityEngine.Object elem) {
			LevelScriptableObject asset = (LevelScriptableObject)elem;
			into.Add(asset);
		});

		//	sort appropriately for 
		//	even if asset bundle can do this, but not all platforms do this.
		if (into.Count > 0) {
			// Sorts by level index through LevelScriptableObject.CompareTo so list position
			// matches level index.
			into.Sort ();
		}
	}

	/// <summary>
	/// Loads the level assets from the given objects into LevelAssets.
	/// </summary>
	/// <param name="objects">Objects.</param>
	private void LoadLevelFromAssetObject(UnityEngine.Object[] objects){
		LoadLevelFromAssetObject (objects, LevelAssets);
	}

	void UpdateLevelText(int level){
		for (int i = 0; i < levelText.Length; i++) {
			if (levelText[i] != null) {
				// Levels are shown one-based, so index 0 displays as 1.
				levelText[i].SetText((level + 1).ToString());
			}
		}
	}

	public int GetLatestLevelUnlockIndex(){
		for (int i = 0; i < LevelAssets.Count; i++) {
			LevelID levelIndex = new  LevelID(LevelAssets[i].level.Index, LevelAssets[i].level.GameMode);
			LevelManager.LevelSaveData levelSave = LevelManager.LoadLevelSave(levelIndex);
			// Returns the index before the first locked level; if level 0 is locked this gives -1,
			// and if all are unlocked it gives the last index.
			if (levelSave != null && !levelSave.Unlocked) {
				return i - 1;
			}
		}
		return LevelAssets.Count - 1;
	}

	public int GetLatestLevelCompletedIndex(){
		for (int i = 0; i < LevelAssets.Count;i++ ){
			LevelManager.LevelSaveData levelSave = LevelManager.LoadLevelSave (new LevelID {gameMode = LevelAssets[i].level.GameMode, levelIndex = LevelAssets[i].level.Index});
			if (levelSave != null && !levelSave.Completed) {
				return i - 1;
			}
		}
		return LevelAssets.Count - 1;
	}

	public bool IsLevelCompleted(LevelID levelIndex){
		LevelManager.LevelSaveData save  = LevelManager.LoadLevelSave (levelIndex);
		return save!= null && save.Completed;
	}

	public bool IsLevelSkipped(LevelID levelIndex){
		LevelManager.LevelSaveData save  = LevelManager.LoadLevelSave (levelIndex);
		return save!= null && save.Skipped;
	}

	public List<Colour> CurrentGameColours{
		get{
			return currentGameColours;
		}
	}

	/// <summary>
	/// Loads the level.
	/// </summary>
	public Level LoadLevel(LevelID levelIndex){

		if(LevelAssets.Count == 0){
			return  null;
		}

		// Out-of-range indices are clamped to the first or last level instead of failing; the
		// clamp only changes the local copy.
		levelIndex.levelIndex = Mathf.Clamp(levelIndex.levelIndex,0,LevelAssets.Count - 1);
		Level level =  LevelAssets[levelIndex.levelIndex].level;

		if (level == null) {
			return  null;
		}

		UpdateLevelText (levelIndex.levelIndex);

		//	load colour pack.
		if (PotionaryGame.Get.DemoMode) {

		} else{
			if (shuffleColourPacks) {
				//	if the level has no colour packs
				//	then just get it from the pool
				if (LevelAssets [levelIndex.levelIndex].gameColoursScrObj == null) {
					// Levels without a colour pack get this fixed pack and keep it on the asset
					// from then on.
					GameColoursScriptableObject colourPack = Tools.AssetLoader.GetResource<GameColoursScriptableObject> ("Data/ColourPacks/ColourPack 6");
					LevelAssets [levelIndex.levelIndex].gameColoursScrObj = colourPack;
				}

				//	get all the colour packs suitable
				//	for the level.
				List<GameColoursScriptableObject>	possibles = GetColourPacks (LevelAssets[levelIndex.levelIndex].gameColoursScrObj.gameColours.Count);

				//	shuffle it and get 1 of them
				Helper.Shuffle<GameColoursScriptableObject> (possibles);
				// Shuffling then taking the first member picks one qualifying pack at random for
				// this load.
				currentGameColours = Helper.GetFirstMember<GameColoursScriptableObject> (possibles).gameColours;
			}
		}

		return  level;
	}

	public Level LoadDemoLevel (int demoLevelIndex){
		Level level =   DemoLevelAssets[demoLevelIndex].level;
		
		if (level == null) {
			return  null;
		}
		return level;
	}

	/// <summary>
	/// Saves the level.
	/// </summary>
	/// <param name="toSave">To save.</param>
	public static void SaveLevel(LevelSaveData toSave){
		if (toSave == null || toSave.LevelIndex < 0) {
			return;
		}

		// Keys look like "Level.Challenge.3" for level index 3 in mode Challenge.
		string saveIndex = CreateSaveString (toSave.LevelIndex, toSave.GameMode);
		Storage.Save (saveIndex, toSave);

		//	checks if we are currently store preloaded data.
		if (Get.levelSaves.Count > toSave.LevelIndex) {
			Get.levelSaves [toSave.LevelIndex] = toSave;
		}
	}

	/// <summary>
	/// Loads the level save.
	/// </summary>
	/// <returns>The level save.</returns>
	/// <param name="levelIndex">Level index.</param>
	public static LevelSaveData LoadLevelSave(LevelID levelIndex){

		//	dont load if the index is invalid
		LevelSaveData data = null;

		if (levelIndex.levelIndex < 0) {
			return null;
		}

		//	otherwise attempt for loading
		data = Storage.Load<LevelSaveData> (CreateSaveString (levelIndex.levelIndex, levelIndex.gameMode));

		//	if saveData exists
		//	update the preloaded data with what we just load.
		if (data != null) {
			if (levelIndex.levelIndex < Get.levelSaves.Count) {
				// The cache is indexed by level index alone, so levels of different game modes
				// with the same index share one slot.
				Get.levelSaves [data.LevelIndex] = data;
			} else {
				Get.levelSaves.Add (data);
			}
		} else {

			//	else, we need to create a save date with index.
			data = new LevelSaveData (levelIndex.levelIndex, levelIndex.gameMode);

			//	if we get an invalid save data
			//	don't override preloaded save.
			if (levelIndex.levelIndex < Get.levelSaves.Count) {
				Get.levelSaves [data.LevelIndex] = data;
			} else {
				Get.levelSaves.Add (data);
			}
		}

		return data;
	}

	/// <summary>
	/// Preloads all level save.
	/// Caching the current Level Data for fast
	/// random access
	/// </summary>
	public static void PreloadAllLevelSaveWith(List<LevelScriptableObject> assets){

		for (int i = 0; i < assets.Count; i++) {
			LevelID levelIndex = new  LevelID(assets[i].level.Index, assets[i].level.GameMode);
			LoadLevelSave(levelIndex);
		}

		IsPreloaded = true;
	}

	public static LevelSaveData GetPreloadedLevelSave (int levelIndex){

		if (levelIndex < 0) {
			return null;
		}

		// The first call loads every level's save into the cache before answering.
		if (!IsPreloaded) {
			PreloadAllLevelSaveWith (Get.LevelAssets);
		}

		if (levelIndex < Get.levelSaves.Count) {
			return Get.levelSaves[levelIndex];
		}

		return  null;
	}

	private static string CreateSaveString (int levelIndex, string gameModeString){
		return string.Format("Level{0}{1}{0}{2}", ".", gameModeString, levelIndex.ToString());
	}

	public static int GetCompletedLevelCount(){

		List<LevelScriptableObject> objects = new List<LevelScriptableObject>();
		objects.AddRange(Get.LevelAssets.FindAll
		                 (x => GetPreloadedLevelSave(x.level.Index).Completed

		                 ).ToArray());

		return objects.Count;
	}

	public static int GetCompletedLevelCount(string gameMode){
		if (gameMode == null) {
			return 0;
		}

		// Only the completed levels of the given mode are counted; an empty mode means Challenge.
		if (gameMode.Length == 0) {
			gameMode = "Challenge";
		}

		return Get.LevelAssets.FindAll(x => x.level.GameMode == gameMode && GetPreloadedLevelSave(x.level.Index).Completed).Count;
	}

	/// <summary>
	/// Unlocks all Available Levels
	/// </summary>
	/// <param name="to">To.</param>
	public static void UnlockAllLevels(int to = 0){
		int levelAssetCount = Get.LevelAssets.Count;
		// A limit of 0 or less means every level; a limit above the asset count is cut down to it.
		int assetCap = to > 0 ? to : levelAssetCount;
		assetCap = assetCap > levelAssetCount ? levelAssetCount: assetCap;

		for (int i = 0; i < assetCap; i++) {
			LevelID levelID = new  LevelID(i, Get.LevelAssets[i].level.GameMode);
			LevelManager.LevelSaveData save = LevelManager.LoadLevelSave(levelID);
			if (save == null) {
				save = new  LevelManager.LevelSaveData(levelID.levelIndex, levelID.gameMode);
			}
			
			// Only locked levels are rewritten, and their completed, score, stars and skipped
			// values are kept.
			if (!save.Unlocked) {
				save.SetData(save.LevelIndex, save.GameMode,save.Completed,true, save.Score, save.Stars, save.Skipped);
				LevelManager.SaveLevel (save);
			}

		}
	}

	public void UnlockAll(){
		UnlockAllLevels ();
	}

	/// <summary>
	/// Deletes all the saved level save.
	/// </summary>
	public static void DeleteAllSaveData(){

		List<LevelScriptableObject> objects = new List<LevelScriptableObject> ();
		// Loads from the fixed resource path, not levelAssetPath or any asset bundle.
		AssetLoader.AddAllResourcesAtPathToList<LevelScriptableObject> (objects, "Data/Levels");
		DeleteGivenSaveData (objects);
	}

	public void DeleteSaveData(){
		DeleteAllSaveData ();
	}

	/// <summary>
	/// Resets the saved data of the given levels.
	/// </summary>
	/// <param name="levelList">Level list.</param>
	public static void DeleteGivenSaveData(List<LevelScriptableObject> levelList){
		if (levelList == null) {
			return;
		}

		for (int i = 0; i < levelList.Count; i++) {
			// Each level is overwritten with a fresh locked, zero-score record, keyed by its level
			// index.
			SaveLevel(new LevelManager.LevelSaveData(levelList[i].level.Index, levelList[i].level.GameMode));
		}
	}

	/// <summary>
	/// Level save date.
	/// This is a small dataclass for just
	/// save level dates.
	/// </summary>
	[Serializable]
	public class LevelSaveData{

		private int levelIndex;
		private string gameMode;
		private int score;
		private int stars;
		private bool unlocked;
		private bool completed;
		private bool skipped;

		public LevelSaveData(int levelIndex, string gameMode){
			SetData (levelIndex, gameMode, false, false, 0, 0, false);
		}

		public int LevelIndex{
			get{
				return levelIndex;
			}
		}


		public string GameMode{
			get{
				return gameMode;
			}
			set{
				gameMode = value;
			}
		}

		public int Score{
			get{
				return score;
			}
		}

		public int Stars{
			get{
				return stars;
			}
		}

		public bool Unlocked{
			get{
				return unlocked;
			}
		}

		public bool Completed{
			get{
				return completed;
			}
		}

		public bool Skipped{
			get{
				return skipped;
			}
		}

		public void SetData(int levelIndex, string gameMode, bool completed,bool unlocked, int bestScore, int stars, bool skipped){
			this.levelIndex = levelIndex;
			this.gameMode = gameMode;
			this.score = bestScore;
			this.stars = stars;
			this.unlocked = unlocked;
			this.completed = completed;
			this.skipped = skipped;
		}
	}
}
