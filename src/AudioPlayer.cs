using UnityEngine;

/// <summary>
/// The sound-effect player on the object tagged "SFX Player". It holds the effect clips and a set
/// of AudioControllers (on itself or its children), and plays the clip of every kPlayAudioRequest
/// on the next controller that is free.
/// </summary>
public class AudioPlayer : MonoBehaviour, IEventListener
{
	public AudioClip[] Clips;

	private AudioController[] audioControllers;
	private int lastUsed = -1;

	/// <summary>
	/// The first controller that is not playing; when all are busy, each in turn.
	/// </summary>
	public AudioController NextAvailableAudioController
	{
		get
		{
			if (audioControllers == null)
			{
				audioControllers = GetComponentsInChildren<AudioController>();
			}

			for (int i = 0; i < audioControllers.Length; i++)
			{
				if (!audioControllers[i].IsPlaying)
				{
					lastUsed = i;
					return audioControllers[i];
				}
			}

			lastUsed = (lastUsed + 1) % audioControllers.Length;
			return audioControllers[lastUsed];
		}
	}

	void OnEnable()
	{
		Messenger.AddListener(this, Events.kPlayAudioRequest);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(this, Events.kPlayAudioRequest);
	}

	public void OnIncomingEvent(Events eventID, EventData data)
	{
		if (eventID == Events.kPlayAudioRequest)
		{
			// The payload is the clip; PlayOnce ignores a null one.
			NextAvailableAudioController.PlayOnce(data.GetData<AudioClip>());
		}
	}
}
