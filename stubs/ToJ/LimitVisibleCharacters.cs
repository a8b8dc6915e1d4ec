// Stand-in for LimitVisibleCharacters (ToJ text effects): a UI mesh effect that holds how many characters of its Text are visible.
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/ToJ Effects/Limit Visible Characters")]
public class LimitVisibleCharacters : BaseMeshEffect
{
    [SerializeField]
    private int m_VisibleCharacterCount;

    public int visibleCharacterCount
    {
        get { return m_VisibleCharacterCount; }
        set { m_VisibleCharacterCount = value; }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
    }
}
