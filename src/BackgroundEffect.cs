using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws the eye to a button: a flash image behind it pulses from clear to opaque and back, and a
/// rays image turns slowly. Each is shown only while it runs; a button may leave either empty.
/// </summary>
public class BackgroundEffect : MonoBehaviour
{
	[SerializeField]
	private Image mainImage;

	[SerializeField]
	private Image flashImage;

	[SerializeField]
	private Image raysImage;

	// Seconds from clear to opaque; the way back takes as long again.
	[SerializeField]
	private float flashInterval = 0.5f;

	[SerializeField]
	private float raysDegreesPerSec = 45f;

	private bool flashing;
	private bool raying;
	private float flashTime;

	public void SetMainImage(Sprite sprite)
	{
		mainImage.sprite = sprite;
	}

	public void StartFlashIfNotFlashing()
	{
		if (flashing)
		{
			return;
		}

		flashing = true;
		flashTime = 0f;
		if (flashImage != null)
		{
			flashImage.enabled = true;
		}
	}

	public void StopFlash()
	{
		flashing = false;
		if (flashImage != null)
		{
			flashImage.enabled = false;
		}
	}

	public void StartRaysIfNotRaying()
	{
		if (raying)
		{
			return;
		}

		raying = true;
		if (raysImage != null)
		{
			raysImage.enabled = true;
		}
	}

	public void StopRays()
	{
		raying = false;
		if (raysImage != null)
		{
			raysImage.enabled = false;
		}
	}

	void Update()
	{
		if (flashing && flashImage != null)
		{
			flashTime += Time.deltaTime;

			// Runs 0 to 2 each cycle; the second half comes back down.
			float t = (flashTime / flashInterval) % 2f;
			Color col = flashImage.color;
			col.a = t > 1f ? 2f - t : t;
			flashImage.color = col;
		}

		if (raying && raysImage != null)
		{
			raysImage.transform.Rotate(new Vector3(0f, 0f, raysDegreesPerSec * Time.deltaTime));
		}
	}
}
