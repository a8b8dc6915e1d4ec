/*
 * Shows a row of star images that are filled or dimmed to rate a result, and writes a running star
 * total into text fields. Stars come from a Resources prefab, either once in Init for
 * always-visible panels or on the first SetStarCount otherwise. SetStarCount and SetTotalStarCount
 * call Init themselves, so they work even before Start. currentStarCount records how many stars
 * are filled, and the colour setters use it to repaint only the filled or only the empty stars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StarPanel : MonoBehaviour
{
    /// <summary>
    /// When true, stars are created once and kept; Reset only recolours them instead of destroying
    /// them.
    /// </summary>
    [SerializeField] private bool isAlwaysVisible;
    [SerializeField] private bool isStartingFilled;
    [SerializeField] private int currentStarCount;
    [SerializeField] private Text[] totalStarsCollected;

    private bool inited = false;

    [SerializeField] private Color starColour = Color.white;
    [SerializeField] private Color starEmptyColour = Color.gray;
    [SerializeField] private int maxStars = 3;
    [SerializeField] private float starXOffset = 15;
    [SerializeField] public List<Transform> stars = new List<Transform>(3);
    [SerializeField] private string starPrefabPath = "Prefabs/Star";

    /// <summary>
    /// Setting this to true also forces isAlwaysVisible on, so a pre-filled panel keeps its stars.
    /// Stars are still created only by Init, which runs once.
    /// </summary>
    public bool IsStartingFull
    {
        set
        {
            if (isStartingFilled != value)
            {
                isStartingFilled = value;
				if (!isAlwaysVisible && IsStartingFull)
				{
                    isAlwaysVisible = IsStartingFull;
				}
            }
			else
			{
                isStartingFilled = value;
			}
		}
        get { return isStartingFilled; }
    }
    public void SetStarCount(float normCompletion)
    {
        Init();

        // Maps 0..1 completion onto 1..maxStars, so at least one star is always filled. With
        // maxStars 3: 0 gives 1, 0.5 gives 1+1=2, and 1 gives 3.
        var starCount = 1 + Mathf.RoundToInt(normCompletion * (maxStars - 1));
        if (!isAlwaysVisible)
        {
            // SetupStars does nothing once the list has stars, so repeated calls reuse the first
            // set.
            SetupStars(maxStars);
            FillStars(starCount);
        }
        else
        {
            FillStars(starCount);
        }
        currentStarCount = starCount;
    }

    public void SetTotalStarCount(int starsTotal)
    {
        Init();

        // A negative total is ignored, and the texts keep their last value.
        if(starsTotal >= 0)
        UpdateStarHistory(starsTotal);
    }

    private void UpdateStarHistory(int amount)
    {
        for (int i = 0; i < totalStarsCollected.Length; i++)
        {
            var txt = totalStarsCollected[i];
            txt.text = amount.ToString();
        }
    }

    /// <summary>
    /// Hidden panels lose their star objects and their count is reset to 0. Always-visible panels
    /// are only recoloured, and currentStarCount is left unchanged.
    /// </summary>
    public void Reset(bool toFullStarCount = false)
    {
        if (!isAlwaysVisible)
        {
            DestroyStars();
            return;
        }
        FillStars(toFullStarCount ? maxStars : 0);
    }

    /// <summary>
    /// The first starCount stars get the full colour at alpha 1; the rest get the empty colour at
    /// alpha 0.5. Alpha is always overridden, whatever the configured colours hold. Null slots are
    /// skipped.
    /// </summary>
    void FillStars(int starCount)
    {
        int i = 0;
        for (; i < stars.Count && i < starCount; i++)
        {
            if (stars[i] != null)
            {
                var image = stars[i].GetComponent<Image>();
                var c = starColour;
                c.a = 1;
                image.color = c;
            }
        }
        for (; i < stars.Count; i++)
        {
            if (stars[i] != null)
            {
                var image = stars[i].GetComponent<Image>();
                var c = starEmptyColour;
                c.a = 0.5f;
                image.color = c;
            }
        }
    }

    public int GetStarCount()
    {
        return currentStarCount;
    }

    void DestroyStars()
    {
        for (int i = 0; i < stars.Count; i++)
        {
            Destroy(stars[i].gameObject);
            stars[i] = null;
        }
        stars.Clear();
        currentStarCount = 0;
    }

    public void SetStarColour(ref Color starColour)
    {
        this.starColour = starColour;
        // Only stars below currentStarCount are repainted, so empty stars keep their colour.
        for (int i = 0; i < stars.Count && i < currentStarCount; i++)
        {
            if (stars[i] != null)
            {
                var image = stars[i].GetComponent<Image>();
                var c = starColour;
                c.a = 1;
                image.color = c;
            }
        }
    }

    public void SetStarColourEmpty(ref Color starColourEmpty)
    {
        this.starEmptyColour = starColourEmpty;
        for (int i = currentStarCount; i < stars.Count; i++)
        {
            if (stars[i] != null)
            {
                var image = stars[i].GetComponent<Image>();
                var c = starEmptyColour;
                c.a = 0.5f;
                image.color = c;
            }
        }
    }

    /// <summary>
    /// Each call loads the prefab again and parents the new star under this panel at local origin
    /// with unit scale.
    /// </summary>
    void SetupStars(int starCount)
    {
        if (stars.Count > 0)
            return;


        for (int i = 0; i < starCount; i++)
        {
            var instance = Resources.Load(starPrefabPath);
            var obj = (GameObject)Instantiate(instance);
            // Appends to the existing name, so "Star(Clone)" becomes "Star(Clone)Star(Clone) 0".
            obj.name += string.Format("{0} {1}", obj.name, i.ToString());
            obj.transform.SetParent(transform);
            obj.transform.localScale = Vector3.one;


            obj.transform.localPosition = Vector3.zero;

            stars.Add(obj.transform);
        }
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Guarded by inited, so later changes to isAlwaysVisible or IsStartingFull do not create stars
    /// again.
    /// </summary>
    public void Init()
    {
        if (inited)
            return;

        if (isAlwaysVisible)
        {
            SetupStars(maxStars);
            // Uses the serialized currentStarCount when the panel does not start full.
            FillStars(isStartingFilled ? maxStars : currentStarCount);
        }

        inited = true;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
