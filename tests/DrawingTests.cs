/*
 * Checks the wheel's ring drawing by building Circle objects from a level's colour wheel
 * definitions and reading the VectorLine list they keep, through reflection. Some tests first
 * start a level through a game start event so that FunnelCore exists and supplies the funnel edge
 * points that cut the rings. Others feed in hand-made edges, or none. The last tests cover
 * stand-alone helpers for geometry, colour and text boxes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Vectrosity;
using Xunit;
using static Tools.Geo;

/// <summary>
/// The wheel's drawing: the rings that a level's wheel builds from its colour wheel definition,
/// and the helpers that they and the debug text use.
/// </summary>
public class DrawingTests : SceneTest
{
    /// <summary>
    /// Looked up afresh on each use. Before a level starts there is no FunnelCore in the scene, so
    /// this is null.
    /// </summary>
    static FunnelCore Core { get { return Object.FindObjectOfType<FunnelCore>(); } }

    static ColorWheelScriptableObject LevelWheel(int index) { return PotionaryGame.Get.LevelAssets[index].wheelGraphicsScrObj; }

    /// <summary>
    /// Only the first definition for the element type is used. If the wheel has no entry for the
    /// type, collection stays null and the return line throws.
    /// </summary>
    static CircleData Definition(ColorWheelScriptableObject wheel, WheelElements type)
    {
        CircleDataCollection collection;
        wheel.circleDefinitions.TryGetValue(type, out collection);
        return collection.definitions[0];
    }

    void StartLevel(int index)
    {
        // Starting level index in Challenge mode builds the wheel and its funnels. The
        // three-second wait lets that finish.
        Messenger.SendEvent(Events.kGameStart, new EventData(new LevelID(index, "Challenge")));
        Wait(3f);
        NoExceptions();
    }

    static List<VectorLine> Lines(Circle circle)
    {
        // Reads the private circleLines list that holds a circle's drawn lines.
        return (List<VectorLine>)typeof(Circle).GetField("circleLines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(circle);
    }

    static Vector2 OnRim(float degrees)
    {
        // A point on a radius-2 circle at the given angle, for example 90 degrees giving (0, 2).
        return new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * 2f;
    }

    [Fact]
    public void TheWheelsRimSavedAndRestoredKeepsItsJoinsAndRadius()
    {
        Load("Main");
        CircleData rim = Definition(LevelWheel(1), WheelElements.kOuterRim);
        // The level's shared wheel asset is changed before the level starts, so the rim is built
        // with Fill joins.
        rim.joinsType = Joins.Fill;
        StartLevel(1);
        Circle circle = Core.FunnelCoreGraphics.CircleObjects[Helper.ToInt(WheelElements.kOuterRim)].circles[0];

        // Saving, clearing and re-initialising from the saved data, then cutting again, must give
        // back the same joins and radius.
        CircleData saved = circle.GetCircleData();
        circle.Clear();
        circle.Init(saved);
        circle.AddCutOutInformation(Core.GetAttachmentEdgePoints());
        CircleData restored = circle.GetCircleData();

        Assert.Equal(Joins.Fill, restored.joinsType);
        Assert.Equal(rim.radius, restored.radius);
    }

    [Fact]
    public void ARingDrawsTheArcsBeyondTwoTouchingFunnels()
    {
        Load("Main");
        Circle circle = new Circle();
        circle.Init(Definition(LevelWheel(1), WheelElements.kOuterRim));
        // Funnels over 70-110 and 110-150 degrees touch; a third is over 250-290.
        circle.AddCutOutInformation(new List<Edge> {
            new Edge(OnRim(110), OnRim(70), 40), new Edge(OnRim(150), OnRim(110), 40), new Edge(OnRim(290), OnRim(250), 40) });

        // Funnels at 70–110 and 110–150 merge into one covered span of 70–150, and the third
        // covers 250–290. That leaves two open arcs, 150–250 and 290–70. A null list counts as
        // zero lines.
        Assert.Equal(2, Lines(circle)?.Count ?? 0);
    }

    [Fact]
    public void ARingDrawnAtDepthKeepsItsDepthWhenBuiltAndResized()
    {
        Load("Main");
        StartLevel(1);
        Circle circle = new Circle();
        circle.Init(Definition(LevelWheel(1), WheelElements.kInnerCircle));
        circle.Z = 1f;
        circle.AddCutOutInformation(Core.GetAttachmentEdgePoints());
        // Every point of every line sits at the circle's Z.
        Assert.All(Lines(circle).SelectMany(l => l.points3), p => Assert.Equal(1f, p.z));

        circle.RefreshRadius(1.2f);

        Assert.All(Lines(circle).SelectMany(l => l.points3), p =>
        {
            Assert.Equal(1f, p.z);
            // After a resize, each point also lies on the new radius to four decimal places.
            Assert.Equal(circle.Radius, new Vector2(p.x, p.y).magnitude, 4);
        });
    }

    [Fact]
    public void ACircleNotBuiltYetExportsNothingAndTakesANewWidth()
    {
        Load("Main");
        Circle circle = new Circle();
        circle.Init(Definition(LevelWheel(0), WheelElements.kCentreCircle));

        // Before any lines are built there is nothing to export, so GetCircleData gives null.
        Assert.Null(circle.GetCircleData());
        circle.LineWidthWorld = 0.2f;
        circle.BuildSolidCircle();

        // The width is set in world units and reaches the line as pixels.
        Assert.Equal(Helper.GetWorldPointsToPixels(0.2f), Lines(circle)[0].lineWidth);
    }

    [Fact]
    public void TheClosestPointLiesOnTheLineAndGreyHasHueZero()
    {
        // (3, 1, 0) is the foot of the perpendicular from (3, 5, 0) onto the horizontal line
        // through (1, 1, 0) along (2, 0, 0).
        Assert.Equal(new Vector3(3, 1, 0), HelperMethods.GetClosestPointOnLine(new Vector3(1, 1, 0), new Vector3(2, 0, 0), new Vector3(3, 5, 0)));

        float h, s, v;
        HelperMethods.RGBtoHSV(0.5f, 0.5f, 0.5f, out h, out s, out v);
        // Equal red, green and blue make a grey with no saturation, and its hue comes out as 0.
        Assert.Equal(0f, h);
    }

    [Fact]
    public void ATextBoxHasTheBuiltInFont()
    {
        Assert.NotNull(HelperMethods.CreateTextBox(20, 0.1f).font);
    }
}
