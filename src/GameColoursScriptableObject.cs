/*
 * Asset holding the game's colour list, edited in the inspector and serialized by Unity.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameColoursScriptableObject : ScriptableObject {
    public List<Colour> gameColours = new List<Colour>();	
}
