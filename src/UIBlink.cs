/*
 * Fades the attached Image between an on alpha and an off alpha, holding each state for its own
 * duration; Update flips the state when the stored switch time passes, then cross-fades and
 * schedules the next switch.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Blink the attached image.
/// </summary>
[RequireComponent(typeof(Image))]
public class UIBlink : MonoBehaviour
{
	public float m_onTime = 0.75f;
	public float m_offTime = 0.1f;
	public float m_onAlpha = 1.0f;
	public float m_offAlpha = 0.0f;
	public float m_crossfadeTime = 0.01f;

	private bool m_isOn = true;
	private float m_nextChangeTime;
	private Image m_image;

	private void Awake()
	{
		m_image = gameObject.GetComponent<Image>();
		m_isOn = true;
		UpdateAlpha();
		// Both steps run once here so that the image starts at the on alpha and the first switch
		// is scheduled relative to Awake.
		UpdateChangeTime();
	}

	private void Update()
	{
		if( Time.time >= m_nextChangeTime )
		{
			m_isOn = !m_isOn;
			UpdateAlpha();
			UpdateChangeTime();
		}
	}

	private void UpdateAlpha()
	{
		if( m_image != null )
		{
			m_image.CrossFadeAlpha( GetAlpha(), m_crossfadeTime, true );
		}
	}

	private void UpdateChangeTime()
	{
		// Counted from the frame that switches, so a late frame delays every later switch
		// slightly.
		m_nextChangeTime = Time.time + GetChangeTime();
	}

	private float GetAlpha()
	{
		if( m_isOn )
		{
			return m_onAlpha;
		}
		else
		{
			return m_offAlpha;
		}
	}

	private float GetChangeTime()
	{
		if( m_isOn )
		{
			return m_onTime;
		}
		else
		{
			return m_offTime;
		}
	}
}
