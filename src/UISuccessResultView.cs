/*
 * Holds result-screen references; its Start, OnEnable and Disable bodies are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISuccessResultView : MonoBehaviour
{
	public Text AdPlays;

	public GameObject MoreStars;

	void Start ()
	{
	}

	void OnEnable ()
	{
	}

	void Disable ()
	{
	}
}
