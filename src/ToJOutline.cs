/*
 * UI mesh effect that outlines a graphic with four copies of its vertices in effectColor, shifted
 * diagonally by (±x, ±y) of effectDistance, then writes the grown stream back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu ("UI/ToJ Effects/ToJ Outline", 15)]
public class ToJOutline : Shadow
{
	protected ToJOutline ()
	{}
	
	public override void ModifyMesh (VertexHelper vh)
	{
		if (!IsActive())
			return;

		List<UIVertex> verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);
		int start = verts.Count;
	
		// The original plus four copies: a 60-vertex stream ends at 300, so capacity is reserved
		// before copying.
		int neededCapacity = verts.Count * 5;	
		if (verts.Capacity < neededCapacity)
			verts.Capacity = neededCapacity;
			
		int end = 0;
		int count = verts.Count;
		ApplyShadowZeroAlloc (verts, effectColor, end, verts.Count, effectDistance.x, effectDistance.y);
		
		// Each pass copies only the block the previous pass appended, not every vertex so far.
		end = count;
		count = verts.Count;
		ApplyShadowZeroAlloc (verts, effectColor, end, verts.Count, effectDistance.x, -effectDistance.y);
		
		end = count;
		count = verts.Count;
		ApplyShadowZeroAlloc (verts, effectColor, end, verts.Count, -effectDistance.x, effectDistance.y);
		
		end = count;
		count = verts.Count;
		ApplyShadowZeroAlloc (verts, effectColor, end, verts.Count, -effectDistance.x, -effectDistance.y);
		
		//fancy text hacks
		Text text = GetComponent<Text>();
		// Text may be absent on this object; when the Fancy Text shader is used, uv1 is cleared on
		// the outline copies only.
		if(text != null && text.material.shader == Shader.Find("Text Effects/Fancy Text"))
		{
			for(int i = 0; i < verts.Count - start; i++)
				{
  				UIVertex tempVertex = verts[i];
  				tempVertex.uv1 = new Vector2(0, 0);
  				verts[i] = tempVertex;
			}
		}
		
		vh.Clear ();
		vh.AddUIVertexTriangleStream (verts);
	}
}
