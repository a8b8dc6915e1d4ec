/*
 * UI text effect that builds a soft drop shadow from nine faint copies of the glyph mesh, one at
 * effectDistance and eight ringed around it by blurSpread. ModifyMesh creates the copies with
 * Shadow's ApplyShadowZeroAlloc and can limit them to the stream's trailing visible characters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

[RequireComponent (typeof(Text))]
[AddComponentMenu ("UI/ToJ Effects/Soft Shadow", 3)]
public class SoftShadow : Shadow
{
	/// <summary>
	/// Step between the ring copies and the main shadow; 1 puts the copies one unit off on each
	/// axis.
	/// </summary>
	[SerializeField]
	private float m_BlurSpread = 1f;
	
	[SerializeField]
	private bool m_OnlyInitialCharactersDropShadow = true;
	
	protected SoftShadow ()
	{}
	
	public float blurSpread
	{
		get { return m_BlurSpread; }
		// Marking vertices dirty makes the UI rebuild the mesh, so ModifyMesh runs again with the
		// new value.
		set { m_BlurSpread = value;  if (graphic != null) graphic.SetVerticesDirty(); }
	}
	
	public bool onlyInitialCharactersDropShadow
	{
		get { return m_OnlyInitialCharactersDropShadow; }
		set { m_OnlyInitialCharactersDropShadow = value;  if (graphic != null) graphic.SetVerticesDirty(); }
	}

	public override void ModifyMesh (VertexHelper vh)
	{
		if (!IsActive())
			return;

		var verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);
		
		var start = verts.Count;	
		Text text = GetComponent<Text>();
		
		var finalVerts = new List<UIVertex>();				
		if(onlyInitialCharactersDropShadow)
			finalVerts = verts.GetRange(start - text.cachedTextGenerator.characterCountVisible * 6, text.cachedTextGenerator.characterCountVisible * 6);
		else
			finalVerts = verts;
			
		Color dropColor = effectColor;
		// Each layer gets a quarter of the colour's alpha, e.g. 0.8 becomes 0.2, so the
		// overlapping copies fade towards the edges.
		dropColor.a /= 4;
			
		int end = 0;
		int count = finalVerts.Count;
		ApplyShadowZeroAlloc(finalVerts, dropColor, end, finalVerts.Count, effectDistance.x, effectDistance.y);
		
        // Eight passes over the 3x3 grid of offsets, each copying the block the previous pass
        // appended, so a range of N vertices grows to 10N.
        for(int x = -1; x <= 1; x++)
        {
        	for(int y = -1; y <= 1; y++)
        	{
        		// The centre offset is skipped because the first shadow pass already covers it.
        		if(x != 0 || y != 0)
        		{
	            	end = count;
	            	count = finalVerts.Count;			
					ApplyShadowZeroAlloc(finalVerts, dropColor, end, finalVerts.Count, effectDistance.x + x * blurSpread, effectDistance.y + y * blurSpread);
				}
			}
		}
		
		// The trailing block left after the passes is dropped and the whole original stream is
		// appended, so the text is drawn after, and over, its shadows.
		if(onlyInitialCharactersDropShadow)
		{
			finalVerts.RemoveRange(finalVerts.Count - text.cachedTextGenerator.characterCountVisible * 6, text.cachedTextGenerator.characterCountVisible * 6);
			finalVerts.AddRange(verts);
		}
		
		//fancy text hacks
		if(text.material.shader == Shader.Find("Text Effects/Fancy Text"))
		{
			// All but the final start vertices, the shadow copies, get uv1 cleared; the text's own
			// vertices keep theirs.
			for(int i = 0; i < finalVerts.Count - start; i++)
				{
  				UIVertex tempVertex = finalVerts[i];
  				tempVertex.uv1 = new Vector2(0, 0);
  				finalVerts[i] = tempVertex;
			}
		}
		
		vh.Clear ();
		vh.AddUIVertexTriangleStream (finalVerts);
	}
}
