using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Enables or disables components of this gameObject and hierarchy based on the objects position on screen;
/// </summary>

[RequireComponent(typeof(RectTransform))]
public class DisableMe : MonoBehaviour
{
	#region Classes
	/// <summary>
	/// Wraps a MonoBehaviour so the list of components that were already disabled can be sorted and
	/// binary searched by instance ID.
	/// </summary>
	private class MonoComparer : System.IComparable
	{
		public MonoBehaviour monoRef;
		public MonoComparer(MonoBehaviour constr)
		{
			monoRef = constr;
		}
		public MonoComparer(MonoComparer constr)
		{
			monoRef = constr.monoRef;
		}
		public MonoComparer()
		{
			monoRef = null;
		}

		/// <summary>
		/// Orders by instance ID, with empty wrappers after every filled one, so Sort and
		/// BinarySearch agree on one order.
		/// </summary>
		public int CompareTo(object comparerer)
		{
			MonoComparer _compareme = comparerer as MonoComparer;

			// This behaviour comes last if there's
			// no instance in it
			if (monoRef == null)
			{
				return 1;
			}

			if (_compareme == null || _compareme.monoRef == null)
			{
				return -1;
			}

			if (monoRef.GetInstanceID() < _compareme.monoRef.GetInstanceID())
			{
				return -1;
			}

			if (monoRef.GetInstanceID() > _compareme.monoRef.GetInstanceID())
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Gets the structure populated with the monoB instance.
		/// </summary>
		/// <returns>The get.</returns>
		/// <param name="monoB">Mono b.</param>
		public MonoComparer Get(MonoBehaviour monoB)
		{
			// Reuses this wrapper instead of allocating a new one, and returns it so the call can
			// be chained.
			monoRef = monoB;
			return this;
		}
	}
	#endregion
	/// <summary>
	/// If this is a horizontal group we can calculate sizing a little differently 
	/// so the width is calculated using the parents width instead of each individual MonoBehaviours width
	/// </summary>

	public bool m_useCustomHorizontalGroupCellForRect = false;
	/// <summary>
	/// Finds specific components to disable/enable. This means it will 
	/// not include components attached to children, i.e a MonoBehaviour
	/// attached to another gameObject which is a child of this hierarchy.
	/// </summary>

	public bool m_localComponentsOnly = false;
	/// <summary>
	/// Finds and ignores all Text MonoBehaviours
	/// </summary>

	public bool m_ignoreText = false;
	/// <summary>
	/// Extra margin X factor for a bit of overlap before objects get paused.
	/// </summary>
	[SerializeField] private float extraMarginXFactor = 0.5f;
	/// <summary>
	/// Extra margin Y factor for a bit of overlap before objects get paused.
	/// </summary>
	[SerializeField] private float extraMarginYFactor = 0.5f;

	bool m_pausedChildComponents = false;

	RectTransform m_transform;
	public RectTransform M_transform {
		get 
		{
			if (m_transform == null)
			{
				m_transform = GetComponent<RectTransform>();
			}
			return m_transform;
		}
	}

	Rect m_rect;
	Rect m_fullScreenRect;
	Rect m_itemRect;
	System.Action m_Callback;
	bool m_HasCallback;

	int m_skipFrame;

	List<MonoComparer> m_inactiveComponents;
	Canvas[] m_canvases;

	void Start()
	{
		m_skipFrame = 0;

		m_transform = GetComponent<RectTransform>();

		// Calculate the base full screen rect which is centered on the middle of the screen.
		m_fullScreenRect = new Rect(-(Screen.width + extraMarginXFactor) * 0.5f * transform.lossyScale.x
		                           ,-(Screen.height + extraMarginYFactor) * 0.5f * transform.lossyScale.y
		                           ,(Screen.width + extraMarginXFactor) * transform.lossyScale.x
		                           ,(Screen.height + extraMarginYFactor) * transform.lossyScale.y);

		if (m_inactiveComponents == null)
		{
			// Capacity is sized to every MonoBehaviour in the hierarchy, so adding entries while
			// disabling should not need to grow the list.
			m_inactiveComponents = new List<MonoComparer>(GetComponentsInChildren<MonoBehaviour>().Length);
		}

		if (m_canvases == null)
		{
			m_canvases = GetComponentsInChildren<Canvas>();
		}

		// Forces a first evaluation so the state is correct before any transform change is seen;
		// an item that starts on screen keeps its components as they are.
		UpdateComponentState(BuildItemRect(true),
		                     true,
		                     true,
		                     false);
	}

	void Update()
	{
		// While frames are being skipped, hasChanged is left set, so a move made during the skip
		// is still picked up afterwards.
		if (m_skipFrame > 0)
		{
			m_skipFrame--;
			return;
		}

		UpdateComponentState(BuildItemRect());
		// Cleared after each check so the rect is rebuilt only when the transform moves again.
		m_transform.hasChanged = false;
	}

	bool AssertChange()
	{
		return m_transform != null && m_transform.hasChanged;
	}

	bool BuildItemRect(bool force = false)
	{
		if (AssertChange() || force)
		{
			m_rect = M_transform.rect;

			// Builds the item rect using the elements center and rect size
			// scaled by the scale amounts.
			m_itemRect.center = m_transform.position;
			m_itemRect.width = m_rect.width * m_transform.lossyScale.x;
			m_itemRect.height = m_rect.height * m_transform.lossyScale.y;
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// If you want to perform some extra functionality when the control is enabled
	/// set the callback to the method you want to be performed each time the
	/// control is enabled.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void SetCallback(System.Action callback)
	{
		m_Callback = callback;
		m_HasCallback = callback != null;
	}

	/// <summary>
	/// Refreshes the control and triggers the callback.
	/// This forces the control to reset
	/// </summary>
	public void Refresh(bool refreshDisabled = true, bool refreshEnabled = true)
	{
		UpdateComponentState(BuildItemRect(true),
		                     true,
		                     refreshDisabled,
		                     refreshEnabled);
	}

	/// <summary>
	/// Restores all components.
	/// </summary>
	public void Restore()
	{
		SetComponentsActive(true);
	}

	/// <summary>
	/// Skip frames before resuming updates
	/// </summary>
	/// <param name="numToSkip">The number of frames to skip.</param>
	public void SkipFrame(int numToSkip, bool undoChanges = false)
	{
		m_skipFrame = numToSkip;

		if (undoChanges)
		{
			SetComponentsActive(true);
		}
	}

	/// <summary>
	/// Returns the screen width plus the extra margin factor.
	/// </summary>
	public float ExtraMarginXFactor
	{
		get 
		{
			// This returns the screen width multiplied by the factor. Start, by contrast, adds the
			// raw factor to the screen size.
			return Screen.width * extraMarginXFactor;
		}
	}

	/// <summary>
	/// Returns the screen height plus the extra margin factor.
	/// </summary>
	public float ExtraMarginYFactor
	{
		get 
		{ 
			return Screen.height * extraMarginYFactor;
		}
	}

	/// <summary>
	/// Update enabled/disabled state of the components attached on this hierarchy.
	/// </summary>
	/// <param name="changed">True if t</param>
	void UpdateComponentState(bool changed, bool force = false, bool refreshDisabled = true, bool refreshEnabled = true)
	{
		if (changed || force)
		{
			// Disable/Enable the Monobehaviour components.
			if (!m_fullScreenRect.Overlaps(m_itemRect))
			{
				if (!m_pausedChildComponents || (force && refreshDisabled))
				{
					// Off screen the components are paused, also when a forced refresh finds
					// them paused already.
					SetComponentsActive(false);
				}
			}
			else
			{
				if (m_pausedChildComponents || (force && refreshEnabled))
				{
					// On screen the components run, also when a forced refresh finds them
					// running already.
					SetComponentsActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the components active or inactive
	/// </summary>
	/// <param name="set">If set to <c>true</c> setting.</param>
	void SetComponentsActive(bool set)
	{
		MonoBehaviour[] _components = m_localComponentsOnly ? GetComponents<MonoBehaviour>() : GetComponentsInChildren<MonoBehaviour>();
		
		if (!set)
		{
			if (m_inactiveComponents != null && !m_pausedChildComponents)
			{
				// The list is rebuilt when the item pauses so it holds only the components that
				// were off before; a pass on a paused item keeps it.
				m_inactiveComponents.Clear();
			}

			for (int i = 0; i < _components.Length; ++i)
			{
				DisableComponent(_components[i]);
			}

			if (m_inactiveComponents != null)
			{
				// The list must be sorted before EnableComponent runs BinarySearch on it, or the
				// search results are undefined.
				m_inactiveComponents.Sort();
			}
		}
		else
		{
			for (int i = 0; i < _components.Length; ++i)
			{
				EnableComponent(_components[i]);
			}

			if (m_inactiveComponents != null)
			{
				// Cleared only after enabling, because EnableComponent depends on this list to
				// skip components that were off before.
				m_inactiveComponents.Clear();
			}

			if (m_HasCallback)
			{
				m_Callback();
			}
		}
		
		// This must track the state just applied, because UpdateComponentState decides whether to
		// toggle by reading it.
		m_pausedChildComponents = !set;

		if (m_canvases != null)
		{
			foreach(Canvas _canvas in m_canvases)
			{
				if (_canvas != null)
				{
					// Canvases are taken from the hierarchy in Start and switched together with
					// the components. Canvases destroyed since then are skipped.
					_canvas.enabled = set;
				}
			}
		}
	}

	void EnableComponent(MonoBehaviour component)
	{
		if (AssertComponent(component))
		{
			if (m_inactiveComponents != null)
			{
				// Check to make sure we dont mess with what was disabled previously
				// unless we already sorted the list.
				MonoComparer _findme = new MonoComparer(component);
				int index = m_inactiveComponents.BinarySearch(_findme);
				
				// A negative index means the component was not disabled before this pass, so it is
				// turned back on.
				if (index < 0 || index >= m_inactiveComponents.Count)
				{
					Set(true, component);
				}
			}
			else
			{
				Set(true, component);
			}
		}
	}

	void DisableComponent(MonoBehaviour component)
	{
		if (AssertComponent(component))
		{
			// Components that are already off are recorded rather than toggled, so re-enabling
			// leaves them off.
			if (!component.enabled)
			{
				if (m_inactiveComponents != null && !m_pausedChildComponents)
				{
					// Add the already disabled item to the list.
					MonoComparer _alreadyInactiveOne = new MonoComparer(component);
					m_inactiveComponents.Add(_alreadyInactiveOne);
				}
			}
			else
			{
				Set(false, component);
			}
		}
	}

	void Set(bool on, MonoBehaviour component)
	{
		if (component != null)
		{
			component.enabled = on;
		}
	}

	bool AssertComponent(MonoBehaviour component)
	{
		bool _notIgnoredText = true;
		// If it's a text component and we would like to ignore text
		// don't disable it.
		if (m_ignoreText)
		{
			// This matches only the exact Text type. Subclasses of Text are still disabled.
			if (component.GetType() == typeof(Text))
			{
				_notIgnoredText = false; // Dont disable....
			}
		}

		// The component never disables itself, because that would stop its Update from ever
		// turning things back on.
		return component != null && component != this && _notIgnoredText;
	}

	void OnDestroy()
	{
		m_transform = null;

		if (m_inactiveComponents != null)
		{
			m_inactiveComponents.Clear();
		}

		if (m_canvases != null)
		{
			m_canvases = null;
		}
	}
}
