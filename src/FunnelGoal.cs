/*
 * A goal whose blueprint target, colour type and tag can be snapshotted and restored through the
 * memento caretaker, which it joins on Init. Progress comes from its linked attachments. The
 * remaining count is the blueprint total minus the sum of their success counts.
 */
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class FunnelGoal : Goal, MementoPattern.IOriginator {

    public class FunnelGoalMemento : MementoPattern.Memento {
        public int totalTarget;
        public int colourType;
        public string tagID = string.Empty;

        public FunnelGoalMemento()
            : base((Helper.ToInt(Constants.MementoType.kFunnelGoal))) {
        }
    }

    public FunnelGoal()
        : base() {
    }

    public FunnelGoal(GoalBluePrint copy) : base(copy) { }

    public void OriginatorUpdate() {
    }

    public MementoPattern.Memento RecordMemento() {
        var bluePrint = GetBluePrint();
        // Without a blueprint there is nothing to snapshot, so null is returned.
        if (bluePrint == null) { return null; }
        return new FunnelGoalMemento() {
            totalTarget = bluePrint.totalTarget,
            colourType = bluePrint.colourType,
            tagID = bluePrint.TagID
        };
    }

    public void RevertToMemento(MementoPattern.Memento restoreTo) {

        // Mementos of any other type are ignored, which is what lets the cast below succeed for
        // the ones that pass.
        if(restoreTo.MyType != Helper.ToInt(Constants.MementoType.kFunnelGoal)) { return; }

        var bluePrint = GetBluePrint();
        if(bluePrint == null) { return; }

        FunnelGoalMemento data = (FunnelGoalMemento)restoreTo; //must retain data type
        bluePrint.totalTarget = data.totalTarget;
        bluePrint.colourType = data.colourType;
        bluePrint.TagID = data.tagID;
    }

    public override int RemainingTargetCount {
        get {
            var bluePrint = GetBluePrint();
            // A total of 10 with attachments at 3 and 4 leaves 3; more successes than the total
            // give a negative number.
            return bluePrint.TotalTarget - CurrentSuccessCount;
        }
    }

    public int CurrentSuccessCount { 
        get {
            int count = 0;
            if (linkedAttachments == null) { return count; }
            for (int i = 0; i < linkedAttachments.Count; i++) {
                if (linkedAttachments[i] == null){ continue; }
                count += linkedAttachments[i].CurrentSuccessCount;
            }
            return count;
        } 
    }

    public override void Init() {
        base.Init();
        MementoPattern.CareTaker.RegisterOriginator(this);
    }

    public override void Reset() {
        base.Reset();
    }
}
