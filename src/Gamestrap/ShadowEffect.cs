/*
 * Unity's UI Shadow under its own Add Component menu entry, with no added behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Gamestrap
{
	[AddComponentMenu("UI/Gamestrap UI/Shadow")]
    public class ShadowEffect : Shadow
    {
    }
}
