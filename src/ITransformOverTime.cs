/*
 * Changing a transform over time with HOTween: per-axis flags choose X, Y and Z, each with a
 * constant and a varying amount. An ease type and interval shape the added tweens, and the
 * IEnumerator runs the tweening, with IsTweening and SetTween exposing whether it is active.
 */
using Holoville.HOTween;
using System.Collections;

interface ITransformOverTime
{
	void FlipDirection();
	void ToggleConstantMove();
	void ToggleVariableMove();
	
	IEnumerator TweeningTransform();
	void SetTween(bool setTo);
	
	bool        X               { get; set; }
	bool        Y               { get; set; }
	bool        Z               { get; set; }
	float       XConst          { get; set; }   
	float       YConst          { get; set; }
	float       ZConst          { get; set; }
	float       XVary           { get; set; }
	float       YVary           { get; set; }
	float       ZVary           { get; set; }
	EaseType    TweenAdditionEaseType { get; set; }
	float       TweenInterval   { get; set; }
	bool 	    IsTweening 		{ get; set;}
}
