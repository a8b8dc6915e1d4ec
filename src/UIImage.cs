/*
 * Pooled UI image component that keeps a reference to its required Image and re-initialises itself
 * whenever a pool hands it out or takes it back.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine;

[RequireComponent(typeof(Image))]
public class UIImage : UITweenGraphic, IPoolable<UIImage>
{
    public UIImage()
    {

    }

    [SerializeField]
    protected Image image;

    protected Image Image
    {
        get
        {
            // Looked up again on every access, overwriting the serialized field, so it works even
            // before Awake runs.
            image = GetComponent<Image>();
            return image;
        }
    }

    protected override void Awake()
    {
        image = GetComponent<Image>();        
    }

    #region implement IPoolable

    public void OnGet()
    {
        Init(false);
    }

    public void OnReturn()
    {
        // Init runs before Reset on return, matching the Init done in OnGet.
        Init(false);
        Reset(false);        
    }

    public UIImage Item
    {
        get
        {
            // The pool receives this same component instance.
            return this;
        }
    }

    #endregion
}
