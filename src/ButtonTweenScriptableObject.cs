/*
 * Editable data asset holding tween settings: an ease type, an optional alpha range with an
 * interval, and canvas-group and start-on-enable flags.
 */
using UnityEngine;
using Holoville.HOTween;



public class ButtonTweenScriptableObject : ScriptableObject 
{
    public EaseType easeType;
    public bool alphaTween;
    public float minAlpha;
    public float maxAlpha = 1.0f;
    public float pulseInterval = 1f;
    
    public bool useCanvasgroup = true;

    public bool beginOnEnable = true;
   
}
