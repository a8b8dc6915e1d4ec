using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToJ Effects/Curve Effect", 6)]
[RequireComponent(typeof(Text))]
/// <summary>
/// This effect curves a text line in a 2-dimensional bezier curve.
/// IMPORTANT: Disable the text GameObject before modifying any of the curve properties,
/// to ensure the state is saved correctly.
/// </summary>
public class CurveEffect : BaseMeshEffect
{
    /// <summary>
    /// Mode of curving
    /// </summary>
    public enum CurveMode
    {
        /// <summary>
        /// Use the text RenderArea as a reference to curve the inputted text.
        /// </summary>
        TextArea,
        /// <summary>
        /// Use the full GameObject RenderArea as a reference to curve the inputted text.
        /// </summary>
        FullRect
    }

    [SerializeField]
    private CurveMode m_CurveMode = CurveMode.TextArea;
    [SerializeField]
    private AnimationCurve m_Curve = new AnimationCurve(new Keyframe(0, 0, 0, 2), new Keyframe(1, 0, -2, 0));
    [SerializeField]
    private float m_Strength = 1f;


    /// <summary>
    /// The bezier curve of the text.
    /// </summary>
    public AnimationCurve curve
    {
        get { return m_Curve; }
        set
        {
            // Assigning the current value skips rebuilding the mesh.
            if (m_Curve == value)
                return;

            m_Curve = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }
    /// <summary>
    /// The strength of the curve.
    /// </summary>
    public float strength
    {
        get { return m_Strength; }
        set
        {
            if (m_Strength == value)
                return;

            m_Strength = value;
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }

    protected CurveEffect()
    { }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        // Empty text has nothing to curve, and verts[0] below needs at least one vertex.
        if (verts.Count == 0)
            return;

        Vector2 min = Vector2.zero;
        Vector2 max = Vector2.zero;

        if (m_CurveMode == CurveMode.FullRect) {
            Rect gameObjectRenderArea = GetComponent<RectTransform>().rect;
            // min holds the top-left corner and max the bottom-right. Only their x values are used
            // below.
            min = new Vector2(gameObjectRenderArea.xMin, gameObjectRenderArea.yMax);
            max = new Vector2(gameObjectRenderArea.xMax, gameObjectRenderArea.yMin);
        } else {
            min = verts[0].position;
            max = verts[verts.Count - 1].position;
            for (int c = 0; c < verts.Count; c++) {
                // Getting the rendered text dimensions to calculate percentage per vertex
                if (verts[c].position.x < min.x)
                    min.x = verts[c].position.x;
                // min.y tracks the highest y and max.y the lowest, matching the FullRect corners.
                // Neither is read afterwards.
                if (verts[c].position.y > min.y)
                    min.y = verts[c].position.y;
                if (verts[c].position.x > max.x)
                    max.x = verts[c].position.x;
                if (verts[c].position.y < max.y)
                    max.y = verts[c].position.y;
            }
        }

        
        float xWidth = max.x - min.x;
        for (int i = 0; i < verts.Count; i++)
        {
            UIVertex v = verts[i];
            // Each vertex moves by the curve value at its horizontal fraction. With the default
            // curve and strength 40, a vertex halfway across rises 20 units while both edges stay
            // put. The vertices of one glyph move separately, so glyphs shear rather than rotate.
            v.position.y += curve.Evaluate((v.position.x - min.x) / xWidth) * strength;
            verts[i] = v;
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }
}
