/*
 * Builds, tracks and tears down the cores of a level: funnel cores, blocker cores and blocker
 * conveyors. The Add methods feed AddCore, which takes a core from its CorePool or loads a prefab,
 * gives it a fresh CoreData built from the setup, and hands shared goals to its attachments. The
 * three lists record the cores this factory added, and Clear, Reset, SwitchColours and the debug
 * toggles work from them. PauseWheel and SetCoreMovement instead search the hierarchy under
 * coresParent. CalculateLaunchDirection aims at the first funnel core and allows for a "Core
 * Transition IN" tween that is still running.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoreFactory : MonoBehaviour {

	private  List<FunnelCore>  		funnelCores = new List<FunnelCore> ();
	private  List<BlockerCore>  	blockerCores = new List<BlockerCore> ();
	private  List<BlockerConveyor> 	blockerConveyors = new List<BlockerConveyor> ();
	/// <summary>
	/// Emptied by Clear; the CommonFunnelGoals property builds its result from the funnel cores and
	/// does not read this list.
	/// </summary>
	private List<Goal> 				commonFunnelGoals = new List<Goal>();

	[SerializeField]
	private AttachablePool			funnelPool;
	[SerializeField]
	private AttachablePool 			blockerPool;

	[SerializeField]
	private AttachmentPhysicsPool	funnelPhysicsPool;
	[SerializeField]
	private AttachmentPhysicsPool	blockerPhysicsPool;

	[SerializeField]
	private CorePool	funnelCorePool;
	[SerializeField]
	private CorePool	blockerCorePool;
	[SerializeField]
	private CorePool	blockerConveyorPool;

	[SerializeField]
	private Transform 				coresParent;
	
	public Transform 		CoresParent { get { return coresParent; } }

	/// <summary>
	/// Not serialized and not read by any method here; the debug toggles set their flags directly
	/// on the cores.
	/// </summary>
	private bool 			showDebugInfo;

	/// <summary>
	/// These paths are used only when the matching CorePool is unassigned. They go to
	/// Resources.Load in CreateNewCore, so they are relative to a Resources folder.
	/// </summary>
	[SerializeField]
	private string 			funnelCorePrefabPath = "Prefabs/Cores/Funnel Core";
	[SerializeField]
	private string 			blockerCorePrefabPath = "Prefabs/Cores/Blocker Core";
	[SerializeField]
	private string 			blockerConveyorPrefabPath = "Prefabs/Cores/Conveyor";



	// Use this for initialization
	void Start () {
		// For each enabled HotTweener named "Core Transition IN", the factory is placed at that
		// tween's original position and scale. If several match, the last one found wins.
		HotTweener[] tweens = GetComponents<HotTweener>();
		
		foreach (HotTweener tween in tweens) {
			if (tween.TweenName == "Core Transition IN"
			    && tween.enabled) {
				transform.localPosition = tween.OriginalPosition;
				transform.localScale = tween.OriginalScale;
			}
		}
	}

	void Awake () {

	}

	/// <summary>
	/// Collects, in order of first appearance, every goal from every funnel core with no
	/// duplicates, using List.Contains. For example, cores holding [A,B] and [B,C] give [A,B,C].
	/// Each read builds a new list.
	/// </summary>
	public List<Goal> CommonFunnelGoals { 
		get { 
			List<Goal> goals = new List<Goal>();
			for (int i = 0; i < funnelCores.Count; i++) {
				List<Goal> tmp = funnelCores[i].CommonFunnelGoals;
				for (int j = 0 ; j < tmp.Count; j ++) {
					if (!goals.Contains(tmp[j]))
						goals.Add(tmp[j]);
				}
			}

			return goals;
		} 
	}

	/// <summary>
	/// Finds cores by scanning under coresParent rather than through the lists, so it also reaches
	/// cores this factory did not add. GetComponentsInChildren skips inactive objects by default.
	/// Nothing happens if coresParent is unassigned.
	/// </summary>
	public void PauseWheel(bool pause)
	{
		if (CoresParent != null) {
			List<TransformOverTime> componentsToPauseOrPlay = new List<TransformOverTime>();
			
			FunnelCore[] funnelCores = coresParent.GetComponentsInChildren<FunnelCore> ();
			for (int i = 0; i < funnelCores.Length; ++i) {
				if (funnelCores [i].MainCore != null) {
					var components = funnelCores[i].MainCore.GetComponents<TransformOverTime>();
					componentsToPauseOrPlay.AddRange(components);
				}
			}
			
			// Conveyors are paused through their own SetPaused, not through their
			// TransformOverTime components.
			BlockerConveyor[] conveyorCores = coresParent.GetComponentsInChildren<BlockerConveyor> ();
			for (int i = 0; i < conveyorCores.Length; ++i) {
				if (conveyorCores [i].MainCore != null) {
					conveyorCores[i].SetPaused(pause);
				}
			}
			
			BlockerCore[] blockerCores = coresParent.GetComponentsInChildren<BlockerCore> ();
			for (int i = 0; i < blockerCores.Length; ++i) {
				if (blockerCores [i].MainCore != null) {
					var components = blockerCores[i].MainCore.GetComponents<TransformOverTime>();
					componentsToPauseOrPlay.AddRange(components);
				}
			}
			// SetTween gets the inverse of pause: pausing passes false and resuming passes true.
			for (int i = 0; i < componentsToPauseOrPlay.Count; ++i) {
				componentsToPauseOrPlay[i].SetTween(!pause);
			}
		}

	}
	public void Reset()
	{
		ResetCores<FunnelCore, Funnel> (funnelCores);
		ResetCores<BlockerCore, Blocker> (blockerCores);
		ResetCores<BlockerConveyor, Blocker> (blockerConveyors);
	}


	/// <summary>
	/// Cores go back to the pool when one is given; without a pool they are destroyed with
	/// DestroyImmediate. Null entries are skipped, and the list is emptied either way.
	/// </summary>
	private void ClearCores<CoreType>(List<CoreType> cores, Pool<AttachCore> pool = null) where CoreType : AttachCore
	{
		if (cores != null) {
			for (int i = 0; i < cores.Count; ++i) 
			{
				if (cores[i] != null) {
					if (pool != null)
					{
						pool.ReturnItem(cores[i]);
					}
					else
					{
						DestroyImmediate(cores[i].gameObject);
					}


				}
			}
			cores.Clear ();
		}
	}

	public void Clear()
	{
		// A pool field left unassigned in the Inspector is passed as null, so those cores are
		// destroyed instead of returned.
		ClearCores<FunnelCore> (funnelCores, funnelCorePool);
		ClearCores<BlockerCore> (blockerCores, blockerCorePool);
		ClearCores<BlockerConveyor> (blockerConveyors, blockerConveyorPool);
		
		commonFunnelGoals.Clear ();
	}

	public void AddFunnelCore(int index, FunnelCoreSetup setup, List<GoalBluePrint> goals)
	{
		// Falls back to the factory's own transform when no cores parent is assigned.
		Transform parent = (coresParent != null ? coresParent : transform);

		AddCore<FunnelCore>(index, setup, goals, funnelCorePrefabPath, parent, funnelCores, funnelCorePool, funnelPool);
		// AddCore appends the new core to funnelCores, so the last member is the core just added.
		FunnelCore lastFunnelCore = Helper.GetLastMember<FunnelCore>(funnelCores);
		if (lastFunnelCore != null)
			lastFunnelCore.SetAttachmentPhysicsPool(funnelPhysicsPool);
	}
	public void AddBlockerCore(int index, BlockerCoreSetup setup, List<GoalBluePrint> goals)
	{
		Transform parent = (coresParent != null ? coresParent : transform);

		AddCore<BlockerCore>(index, setup, goals, blockerCorePrefabPath, parent, blockerCores, blockerCorePool, blockerPool);
		BlockerCore lastBlockerCore = Helper.GetLastMember<BlockerCore>(blockerCores);
		// Used without a null check, unlike the funnel path. AddCore has either appended a core by
		// this point or already thrown.
		lastBlockerCore.IsAlwaysBlocking = setup.IsAlwaysBlocking;
		lastBlockerCore.CapsOn = setup.CapsOn;
		BlockerCore physicsBlockerCore = Helper.GetLastMember<BlockerCore>(blockerCores);
		if (physicsBlockerCore != null)
			physicsBlockerCore.SetAttachmentPhysicsPool(blockerPhysicsPool);
	}
	public void AddBlockerConveyor(int index, BlockerConveyorSetup setup, List<GoalBluePrint> goals)
	{
		Transform parent = (coresParent != null ? coresParent : transform);

		AddCore<BlockerConveyor>(index, setup, goals, blockerConveyorPrefabPath, parent, blockerConveyors, blockerConveyorPool, blockerPool);
		BlockerConveyor lastConveyor = Helper.GetLastMember<BlockerConveyor>(blockerConveyors);
		lastConveyor.IsAlwaysBlocking = setup.IsAlwaysBlocking;
		lastConveyor.CapsOn = setup.CapsOn;
	}

	/// <summary>
	/// Uses the pool when one is given and loads prefabPath only otherwise. Attachments are created
	/// per entry of setup.AttachmentSetupData, and goals is read at the same index i. goals must
	/// therefore be at least as long as the position of the last entry that reaches the goal step.
	/// Entries with a null goalSetup, or that produce no attachments, are skipped without shifting
	/// that index.
	/// </summary>
	public void AddCore<CoreCompType>(int index, CoreSetup setup, List<GoalBluePrint> goals, string prefabPath, Transform parent, List<CoreCompType> coreCompsOUT, CorePool corePool = null, AttachablePool pool = null) where CoreCompType : AttachCore
	{
		GameObject core = null;

		if (corePool != null)
		{
			core = corePool.GetItem(parent, Vector2.zero, Vector3.one).Item.gameObject;
		}
		else
		{
			core = CreateNewCore(prefabPath, parent);
		}

		var coreComp = core.GetComponent<CoreCompType> ();
		coreComp.SetAttachablePool(pool);

		CoreData coreData = new CoreData();
		// A new CoreData per core, so cores built from one setup keep separate settings.
		coreData.Init(setup.CoreMemberData);
		coreComp.SetCoreMemberData(index, ref coreData);
		coreCompsOUT.Add (coreComp);
		
		for (int i = 0; i < setup.AttachmentSetupData.Count; i++) {
			AttachmentSetup attachSetup = setup.AttachmentSetupData[i];
			if (attachSetup.goalSetup == null)
				continue;
			var attachments = coreComp.AddAttachmentCount(attachSetup.AttachmentCount);

			if (attachments == null || attachments.Count == 0)
				continue;

			// One goal object per attachment group; every attachment in the group receives that
			// same instance.
			FunnelGoal goalForAttachments = new FunnelGoal(goals[i]);

			SetupAttachmentCommonGoals<Attachable>(goalForAttachments, attachments);
		}
		// Runs once, after all attachment groups have been added.
		coreComp.UpdateOutput ();
	}

	/// <summary>
	/// Gives every attachment the same Goal reference, so a later change to it, such as a colour
	/// switch, reaches all of them. A null goal or a null or empty list is ignored.
	/// </summary>
	public void SetupAttachmentCommonGoals<AttachType>(Goal setup, List<AttachType> attachments) where AttachType : Attachable
	{
		if (setup == null || attachments == null || attachments.Count == 0)
			return;

		for (int i = 0; i < attachments.Count; ++i) {
			attachments[i].SetGoal(setup);
		}
	}

	/// <summary>
	/// Funnel and blocker cores are limited to the Z axis and conveyors to the X axis, and then
	/// every collected component is enabled or disabled. Unlike PauseWheel, this reads coresParent
	/// without a null check. CorePhysics.SetJoints acts only until joints have been enabled, so
	/// passing false later leaves those joints on.
	/// </summary>
	public void SetCoreMovement(bool setAs)
	{
		List<TransformOverTime> components = new List<TransformOverTime>();
		List<CorePhysics> physicsToChange = new List<CorePhysics>();
		FunnelCore[] funnelCores = coresParent.GetComponentsInChildren<FunnelCore> ();
		for (int i = 0; i < funnelCores.Length; ++i) {
			if (funnelCores [i].MainCore != null) {
				var compns = funnelCores[i].MainCore.GetComponents<TransformOverTime>();
				for (int j = 0; j < compns.Length; ++j) {
					compns[j].X = false;
					compns[j].Y = false;
					compns[j].Z = true;
				}
				components.AddRange(compns);
				if (funnelCores[i].CorePhysics){
					physicsToChange.Add(funnelCores[i].CorePhysics);
				}

			}
		}

		BlockerConveyor[] conveyorCores = coresParent.GetComponentsInChildren<BlockerConveyor> ();
		for (int i = 0; i < conveyorCores.Length; ++i) {
			if (conveyorCores [i].MainCore != null) {
				var compns = conveyorCores[i].MainCore.GetComponents<TransformOverTime>();
				for (int j = 0; j < compns.Length; ++j) {
					compns[j].X = true;
					compns[j].Y = false;
					compns[j].Z = false;
				}
				components.AddRange(compns);
				if (conveyorCores[i].CorePhysics){
					physicsToChange.Add(conveyorCores[i].CorePhysics);
				}
				
			}
		}

		BlockerCore[] blockerCores = coresParent.GetComponentsInChildren<BlockerCore> ();
		for (int i = 0; i < blockerCores.Length; ++i) {
			if (blockerCores [i].MainCore != null) {
				var compns = blockerCores[i].MainCore.GetComponents<TransformOverTime>();
				for (int j = 0; j < compns.Length; ++j) {
					compns[j].X = false;
					compns[j].Y = false;
					compns[j].Z = true;
				}
				components.AddRange(compns);
				if (blockerCores[i].CorePhysics){
					physicsToChange.Add(blockerCores[i].CorePhysics);
				}

			}
		}
		for (int i = 0; i < components.Count; ++i) {
			components[i].enabled = setAs;
		}
		for (int i = 0; i < physicsToChange.Count; ++i) {
			physicsToChange[i].SetJoints(setAs);
		}
	}

	/// <summary>
	/// Calls Reset on each non-null core in the list; a null list is ignored.
	/// </summary>
	private void ResetCores<CoreType, AttachableType>(List<CoreType> cores) where CoreType : AttachCore where AttachableType : Attachable
	{
		if (cores != null) {
			for (int i = 0; i < cores.Count; i++) {
				ResetCore (cores[i]);
			}
		}
	}
	
	
	private void ResetCore(AttachCore core)
	{
		if (core != null) {
			core.Reset();
		}
	}

	/// <summary>
	/// Shuffles the colour indices 0..N-1 and gives each shared funnel goal one of them, never
	/// reusing a colour. It then refreshes every funnel core's attachments.
	/// </summary>
	public void SwitchColours()
	{
		List<int> colourSequence = new List<int>(PotionaryGame.Get.GameColours.Count);

		for (int i = 0; i < PotionaryGame.Get.GameColours.Count; ++i){
			colourSequence.Add(i);
		}

		if (colourSequence == null)
			return;

		Helper.Shuffle<int> (colourSequence);

		//Randomly set the colour of each goal in the list
		List<Goal> commonFunnelGoals = CommonFunnelGoals;


		for (int i = 0; i < commonFunnelGoals.Count; ++i)
		{
			// Random.Range with int arguments excludes the upper bound. It needs at least as many
			// colours as goals, because an empty sequence leaves index 0 out of range and throws.
			int randomColourSequenceIndex = Random.Range(0, colourSequence.Count);

			// A pick that equals the goal's current colour is swapped with the next entry,
			// wrapping at the end. For example, [2,0,1] with current colour 0 and pick index 1
			// becomes [2,1,0], so the goal gets 1 and [2,0] remains. When only one entry remains,
			// the swap is with itself, so the goal keeps its colour.
			if (colourSequence[randomColourSequenceIndex] == commonFunnelGoals[i].ColourType){
				int tmpRandomColour = colourSequence[randomColourSequenceIndex];
				int nextRandomColourIndex = randomColourSequenceIndex + 1;
				nextRandomColourIndex = (nextRandomColourIndex == colourSequence.Count ? 0 : nextRandomColourIndex);

				colourSequence[randomColourSequenceIndex] = colourSequence[nextRandomColourIndex];
				colourSequence[nextRandomColourIndex] = tmpRandomColour;
			}
			commonFunnelGoals[i].ColourType = colourSequence[randomColourSequenceIndex];
			

			// Removing the used entry keeps two goals from receiving the same colour.
			colourSequence.RemoveAt(randomColourSequenceIndex);
		}

		
		if (funnelCores == null)
			return;

		for (int i = 0; i < funnelCores.Count; ++i) {
			if (funnelCores[i] != null){
				funnelCores[i].UpdateAttachments(false);
			}
		}
	}

	/// <summary>
	/// Reaches the factory through the PotionaryGame singleton, so it looks only at that instance's
	/// funnel cores.
	/// </summary>
	public static int GetCoreIndex(AttachCore core)
	{
		return PotionaryGame.Get.CoreFactory.FindCoreIndex(core);
	}

	/// <summary>
	/// Searches funnel cores only, so blocker cores and conveyors always give -1.
	/// </summary>
	public int FindCoreIndex(AttachCore core)
	{
		for (int i = 0; i < funnelCores.Count; ++i) {
			if (funnelCores[i] == core)
				return i;
		}
		
		return -1;
	}

	/// <summary>
	/// With no funnel core, returns straight up. Otherwise it returns the normalized 2D direction
	/// from the start to the first funnel core's target, as a Vector3 with z of 0. If the two
	/// points coincide, Normalize yields a zero vector.
	/// </summary>
	public Vector3 CalculateLaunchDirection(Vector3 startingGlobalPos)
	{
		if (ContainsMainTarget ()) {
			Vector2 destinationGlobalPos = GetFunnelCoreGlobalPosition ();
			var launchDir = destinationGlobalPos - HelperMethods.V3ToV2(startingGlobalPos);
	
			launchDir.Normalize();

			return launchDir;
		}
		
		return Vector3.up;
	}

	/// <summary>
	/// Uses the first enabled "Core Transition IN" tween. While it runs, this asks the tween where
	/// the first funnel core will end up; once finished, it converts the core's local position
	/// through the factory transform. With no such tween, the factory's own position is returned.
	/// </summary>
	private Vector2 GetFunnelCoreGlobalPosition() {
		HotTweener[] tweens = GetComponents<HotTweener>();
		for (int tweenI = 0; tweenI < tweens.Length; tweenI++) {
			HotTweener tween = tweens[tweenI];
			if (tween.TweenName == "Core Transition IN"
			    && ContainsMainTarget()
			    && tween.enabled) {
				Vector3 targetGlobalPos;
				Vector3 funnelCoreLocalPos = Helper.GetFirstMember<FunnelCore>(funnelCores).transform.localPosition;

				if (!tween.IsTimeElapsed)
				{
					targetGlobalPos = tween.GetGlobalTargetPosition(funnelCoreLocalPos);	
				}
				else
				{
					targetGlobalPos = transform.TransformPoint(funnelCoreLocalPos);
				}
				return targetGlobalPos;
			}
			
		}
		return transform.position;
	}

	public static GameObject CreateNewCore(string prefabPath, Transform parent)
	{
		// Resources.Load returns null for a missing path, and Instantiate then throws. The parent
		// is set keeping world position, and the local scale is then forced to 1.
		Object loadTarget = Resources.Load(prefabPath);
		var newCore = (GameObject) Instantiate(loadTarget);
		newCore.transform.SetParent(parent, true);
		newCore.transform.localScale = new Vector3(1f, 1f, 1f);
		return newCore;
	}

	/// <summary>
	/// True while any HotTweener on this object has time left, whatever its name or enabled state.
	/// </summary>
	public bool IsTweening()
	{
		HotTweener[] tweens = GetComponents<HotTweener>();

		foreach (HotTweener tween in tweens) {
			if (!tween.IsTimeElapsed) {
				return true;
			}
		}

		return false;
	}
	public bool ContainsMainTarget()
	{
		return funnelCores.Count > 0;
	}

	/// <summary>
	/// Flips each core's flag separately, so cores that start in mixed states stay mixed;
	/// SetDebugInfo forces them all to one value. Conveyors are not touched by either method.
	/// </summary>
	public void ToggleDebugInfo()
	{
		for (int i = 0; i < funnelCores.Count; ++i) {
			funnelCores[i].DebugDrawGeometry = !funnelCores[i].DebugDrawGeometry;
		}
		for (int i = 0; i < blockerCores.Count; ++i) {
			blockerCores[i].BlockerCorePhysics.DebugDrawGeometry = !blockerCores[i].BlockerCorePhysics.DebugDrawGeometry;
		}
	}
	public void SetDebugInfo(bool setAs)
	{
		for (int i = 0; i < funnelCores.Count; ++i) {
			funnelCores[i].DebugDrawGeometry = setAs;
		}
		for (int i = 0; i < blockerCores.Count; ++i) {
			blockerCores[i].BlockerCorePhysics.DebugDrawGeometry = setAs;
		}
	}

}
