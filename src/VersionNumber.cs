/*
 * Shows the version text resource prefixed with v; a missing resource throws on txt.text.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class VersionNumber : MonoBehaviour
{
    void Start()
    {
        TextAsset txt = (TextAsset)Resources.Load("version", typeof(TextAsset));
        GetComponent<TextMesh>().text = string.Format("v{0}", txt.text);
    }
}
