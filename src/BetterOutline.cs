using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToJ Effects/Better Outline")]
[RequireComponent(typeof(Text))]
/// <summary>
/// This is a variation of the UnityUI Outline effect, made to be less memory-intensive.
/// </summary>
public class BetterOutline : Shadow
{
    protected BetterOutline()
    {}

    /// <summary>
    /// Draws twelve offset copies behind the text. Eight come from the 3x3 loop at 0.707 of
    /// effectDistance, and four sit at full distance along the axes. A 60-vertex line grows to 780
    /// vertices.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        List<UIVertex> verts = new List<UIVertex>();
        vh.GetUIVertexStream(verts);

        int lastVertCount = verts.Count;
        int start = 0;
        int end = 0;
        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {
                if (x == 0 && y == 0)
                    continue;

                start = end;
                // Each pass shifts the newest unshifted copy and appends a fresh one. The final
                // lastVertCount vertices therefore stay the unshifted text, drawn on top.
                end = verts.Count;
                ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, x * effectDistance.x * 0.707f, y * effectDistance.y * 0.707f);
            }
        }


        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, 0);

        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, 0);

        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, 0, -effectDistance.y);

        start = end;
        end = verts.Count;
        ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, 0, effectDistance.y);


        // Support for ToJ Effects
        // Fancy Text shader: Text that is shaded differently above or below the shading threshhold.
        // On outlined text, this threshold sampling causes a noticable straight line between the fill and the outline.
        // To work around this, we blank out the second UV channel (unused in UI) so that all outlined vertices are above the shading threshold.
        if (GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text"))
        {
            // Covers only the outline vertices, which come before the final lastVertCount text
            // vertices.
            for (int i = 0; i < verts.Count - lastVertCount; i++)
            {
                UIVertex v = verts[i];
                v.uv1 = new Vector2(0, 0);
                verts[i] = v;
            }
        }

        vh.Clear();
        vh.AddUIVertexTriangleStream(verts);
    }
}
