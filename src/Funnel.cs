/*
 * Runs a funnel that takes in balls and tracks progress toward a shared goal. A ball of a matching
 * colour counts as a success and goes to the parent FunnelCore, but only while the goal still has
 * targets; any other ball explodes. Every ball raises AddedBallCount. The text and the graphics
 * fill show the goal's remaining and completed counts. Init registers the funnel with the memento
 * caretaker and Reset deregisters it; in between its two counters can be saved and restored, and
 * OriginatorUpdate then redraws instantly.
 */
using UnityEngine;
using MementoPattern;

public class Funnel : Attachable, MementoPattern.IOriginator
{
    [SerializeField]
    TextMesh targetText;
    [SerializeField]
    private bool showText = true;
    /// <summary>
    /// Counts every ball that reaches AddBall, matched or exploded.
    /// </summary>
    int addedBallCount;


    #region Properties
    public FunnelPhysics FunnelPhysics
    {
        get{return physics as FunnelPhysics;}
        set{physics = value;}
    }
    public FunnelGraphics FunnelGraphics
    {
        // Looks the graphics up in children once when none is set, and stores the result in
        // graphics.
        get
        {
            if(Graphics == null)
            {
                graphics = GetComponentInChildren<FunnelGraphics>();
            }
            return graphics as FunnelGraphics;
        }
        set{graphics = value;}
    }
    public float AngleSize
    {
        get
        {
            return FunnelPhysics != null ? FunnelPhysics.AngleOpening : 0f;
        }
    }
    public FunnelCore FunnelCore
    {
        // A hard cast: a core of another type throws InvalidCastException.
        get{return (FunnelCore)core;}
    }
    public bool ShowText
    {
        get
        {
            return showText;
        }
        set
        {
            // Applied at once; UpdateTargetText may later hide the text again when no targets
            // remain.
            showText = value;
            if(targetText != null)
            {
                targetText.gameObject.SetActive(value);
            }
        }
    }
    public int AddedBallCount
    {
        get
        {
            return addedBallCount;
        }
        // kFunnelHit fires only on a strict increase, so lowering or resetting the count stays
        // silent.
        set
        {
            if(addedBallCount < value)
            {
                addedBallCount = value;
                Messenger.SendEvent(Events.kFunnelHit,null);
            }
            else
            {
                addedBallCount = value;
            }
        }
    }
    #endregion


    public override void SetGoal(Goal goal)
    {
        base.SetGoal(goal);
        UpdateTargets();
    }


    /// <summary>
    /// Finds the core and a TextMesh, including inactive children, before UpdateTargets so the
    /// first display uses them.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        MementoPattern.CareTaker.RegisterOriginator(this);
        core = GetComponentInParent<FunnelCore>();
        CurrentSuccessCount = 0;
        addedBallCount = 0;
        if(targetText == null)
        {
            targetText       = GetComponentInChildren<TextMesh>(true);
        }
        UpdateTargets();
    }


    public override void EnableGraphics()
    {
        if(FunnelPhysics != null)
        {
            if(FunnelGraphics != null)
            {
                FunnelGraphics.RefreshGraphics();
            }
        }
    }


    protected override void Reset()
    {
        base.Reset();
        MementoPattern.CareTaker.DeRegisterOriginator(this);
        CurrentSuccessCount = 0;
        addedBallCount = 0;
    }


    public void AddBall(Ball toAdd)
    {
        if(toAdd == null)
        {
            return;
        }

        // A right-coloured ball after the goal is met also explodes.
        if(IsColourType(toAdd.ColourType) && RemainingTargetCount > 0)
        {
            CurrentSuccessCount++;
            if(FunnelCore != null)
            {
                FunnelCore.AddBall(toAdd);
            }
        }
        else
        {
            toAdd.Explode(true);
        }
        // Goes through the property, so every ball fires kFunnelHit.
        AddedBallCount++;
    }


    public int GetCurrentTargetCount()
    {
        if(commonGoal == null)
        {
            return 0;
        }
        return commonGoal.RemainingTargetCount;
    }


    public override void OnGet()
    {
        base.OnGet();
    }


    public override void OnReturn()
    {
        base.OnReturn();
    }


    public void UpdateTargetText()
    {
        if(commonGoal != null && targetText != null)
        {
            int currentTargetCount = commonGoal.RemainingTargetCount;
            targetText.text = currentTargetCount.ToString();
            // Hidden when text is off or nothing remains. Example: showText on and 3 remaining
            // shows "3". With 0 remaining and the text already inactive, neither branch runs and
            // it stays hidden.
            if(!showText || (targetText.gameObject.activeSelf && currentTargetCount <= 0))
            {
                targetText.gameObject.SetActive(false);
            }
            else if((showText || !targetText.gameObject.activeSelf) && currentTargetCount > 0)
            {
                targetText.gameObject.SetActive(true);
            }
        }
    }


    public void UpdateTargets(bool instant = false)
    {
        UpdateTargetText();
        if(commonGoal != null && targetText != null && FunnelGraphics != null)
        {
            // Fill is the completed count: total 10 with 4 remaining gives 6. It is skipped
            // without a target text.
            FunnelGraphics.SetFillCount(commonGoal.TotalTarget - commonGoal.RemainingTargetCount,instant);
        }
    }


    /// <summary>
    /// Only acts when the wall has points. Trigger walls turn white; solid walls take the goal's
    /// colour.
    /// </summary>
    public void SetWallsAsTriggers(bool setTo) 
    {
        if(Physics.Wall != null && Physics.Wall.points.Length > 0)
        {
            Physics.Wall.isTrigger = setTo;
            Color wallColour = Color.black;
            if(setTo)
            {
                wallColour = Color.white;
            }
            else
            {
                wallColour = PotionaryGame.GetColourForType(commonGoal.ColourType);
            }
            Renderer.color = wallColour;
        }
    }


    #region KEEP PLAYER SAVE STATE
    public void OriginatorUpdate()
    {
        UpdateTargets(true);
    }


    public Memento RecordMemento()
    {
        return new FunnelMemento(CurrentSuccessCount,addedBallCount);
    }


    /// <summary>
    /// Mementos of other types are ignored. The field is written directly, so restoring does not
    /// fire kFunnelHit; OriginatorUpdate refreshes the display.
    /// </summary>
    public void RevertToMemento(Memento restoreTo)
    {
        if(restoreTo.MyType != Helper.ToInt(Constants.MementoType.kFunnel))
        {
            return;
        }

        FunnelMemento memento  = (FunnelMemento)restoreTo;

        CurrentSuccessCount    = memento.CurrentSuccessCount;
        addedBallCount         = memento.AddedBallCount;
    }


    public class FunnelMemento : Memento
    {
        int  currentSuccessCount  = 0;
        int  addedBallCount       = 0;

        public FunnelMemento(int currentSuccessCount,int addedBallCount) : base(Helper.ToInt(Constants.MementoType.kFunnel))
        {
            // Stamps the frame on which the snapshot was taken.
            frameCount                     = Time.frameCount;
            this.currentSuccessCount       = currentSuccessCount;
            this.addedBallCount            = addedBallCount;
        }


        public int CurrentSuccessCount
        {
            get{return currentSuccessCount;}
        }


        public int AddedBallCount
        {
            get{return addedBallCount;}
        }
    }
    #endregion
}
