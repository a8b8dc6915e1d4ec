/*
 * Shows a prefix, text and suffix on a UI Text component, joined by a separator, and grows the
 * rect's height by one starting height per line break. As a pool item, OnGet initialises and
 * activates it and OnReturn clears the text and resets the base; behaviour assets set its font
 * size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UIText : UITweenGraphic, IPoolable<UIText>
{
	[SerializeField]
	protected Text textbox;
	[SerializeField]
	protected string prefix = string.Empty;
	[SerializeField]
	protected string suffix = string.Empty;
	[SerializeField]
	protected string actualText = string.Empty;
	
	private float initialHeight;

	[SerializeField]
	protected string spaceBetweenTexts = string.Empty;

	protected Text Textbox 
	{
		get 
		{
			// Fetched on every access, so it works even before Awake runs.
			textbox = GetComponent<Text>();
			return textbox;
		}
	}

	protected override void Awake()
	{
		textbox = GetComponent<Text>();
	}

	protected override void Start()
	{
		base.Start();

		// Height before any expansion; each extra line later adds this much.
		initialHeight = Textbox.rectTransform.rect.size.y;

		if (actualText != null && actualText.Length > 0)
		{
			SetText(actualText);
		}
	}

	public override void Init(bool reApplyBehaviour)
	{
		base.Init(false);
	}
	
	public override void Reset(bool forceStop = false)
	{
		Textbox.text = string.Empty;
		base.Reset(false);
	}

	public UIText Item { get { return this; } }
	
	public void OnGet()
	{
		Init(false);
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
	}
	
	public void OnReturn()
	{
		Reset(false);
	}

	public void SetText(string text)
	{
		actualText = text;
		// The separator goes on both sides of the text; prefix and suffix are looked up through
		// LocalisedText, the text itself is not.
		Textbox.text = string.Format("{0}{3}{1}{3}{2}", LocalisedText.GetInstance()[prefix], actualText, LocalisedText.GetInstance()[suffix], spaceBetweenTexts);

		// Counts line breaks: text with two breaks splits into three pieces, giving count 2, so
		// the box grows by 2 * initialHeight.
		int count = Textbox.text.Split('\n').Length-1;
		ExpandByLineCount(count);
	}

	public int ResizeTextMaxSize
	{
		get { return Textbox.resizeTextMaxSize; }
		set { Textbox.resizeTextMaxSize = value; }
	}

	public override void ApplyBehaviour(MessageScriptableObject behaviour, bool forceReApply)
	{
		base.ApplyBehaviour(behaviour, forceReApply);

		if (behaviour == null)
		{
			return;
		}

		Textbox.fontSize = behaviour.fontSize;
	}

	public void ExpandByLineCount(int count)
	{
		Textbox.rectTransform.sizeDelta = new Vector2(Textbox.rectTransform.sizeDelta.x,Textbox.rectTransform.sizeDelta.y + (count * initialHeight));
	}
}
