/*
 * Drives a draggable slider that bends audio through a low-pass and a high-pass filter and turns a
 * character to match. A touch that starts on _MichaelCollider begins a drag; while it is held, the
 * slider target follows that touch's horizontal world movement, clamped to _MinDeltaX.._MaxDeltaX,
 * and on release it eases back to zero. Each frame UpdateSlider moves the current delta toward the
 * target, then UpdateFilters and MoveBtnSlider apply it. The object stays inactive until the
 * MoonwalkEnabled preference is set, which DelayShow does once enough PlayedTime is stored.
 */
using UnityEngine;

public class DialogAudioFilters : MonoBehaviour 
{
	public static event System.Action EventQuitStage;

	public AnimationCurve _AnimLowPasFilter;
	public AudioLowPassFilter _LowPasFilter;

	public AnimationCurve _AnimHighPasFilter;
	public AudioHighPassFilter _HighPasFilter;

	public float _LerpSpeed = 9;

	public Transform _ButtonSlider;
	public int _BtnSliderNumFrames = 8;
	public float _MinDeltaX;
	public float _MaxDeltaX;

	public float _MoonwalkScale = 1.0f;
    public float _MoonwalkFrame;
    public Collider _MichaelCollider;
    public MichaelJacksonScript _MichelJackson;
    public MoonwalkTileLight[] _MoonwalkTileLights;
    public GameObject _AppearFX;

    public float _ReturnSpeed = 3.0f;
    public float _TimeToShow = 5;
    public float _DelayShow = 1;

    private bool m_bMoonwalkAvailable = false;
    private bool m_bCrystalsAvailable = false;
    private int m_nCurrentMoonwalkTile = 0;
    /// <summary>
    /// -1 when no drag runs; otherwise the ID of the touch that started it, so other touches are
    /// ignored.
    /// </summary>
    private int m_nDragID = -1;

	private float m_fCurrentDelta = 0.0f;
	private float m_fDestDelta = 0.0f;
	/// <summary>
	/// Target delta at drag start; the drag movement is added to it.
	/// </summary>
	private float m_fPressedDelta = 0.0f;

	private float m_fTimer;
	private float m_fNumLoops = 4;
	private float m_fStartReturnDelta = 0;
	/// <summary>
	/// Sign of the step UpdateSlider takes while returning; MoveBtnSlider re-derives it from the
	/// delta's sign each frame, so a return always heads back to zero.
	/// </summary>
	private int   m_nDir = 1;

	private bool   m_bDragEnabled = false;

	private Vector3 m_vBtnSliderInitPos;
	private Vector3 m_vBtnSliderPrevPos;
	private Collider m_COBtnCollider;
	private Material m_COBtnMaterial;
    private Object m_FxToDestroy;

	void Awake()
	{
		m_vBtnSliderInitPos = _ButtonSlider.localPosition;
		UpdateFilters();
		m_COBtnCollider = _ButtonSlider.collider;
        m_bMoonwalkAvailable = PlayerPrefs.GetInt("MoonwalkEnabled", 0) == 1;
        // If not yet unlocked, the object hides and, when CrystalsEnabled is set, waits for
        // monster loading to end before deciding to appear.
        if (!m_bMoonwalkAvailable)
        {
            m_bCrystalsAvailable = PlayerPrefs.GetInt("CrystalsEnabled", 0) == 1;
            if (m_bCrystalsAvailable)
            {
                MonsterManager.EventEndLoading += EvEndLoadingMonsters;
            }
            gameObject.SetActive(false);
        }
        else
        {
            GameInput.EventTouchDown += EvTouchDown;
            GameInput.EventTouchPressed += EvTouchPressed;
            GameInput.EventTouchUp += EvTouchUp;
        }
	}

	void OnDestroy()
	{
        // Removing a handler that was never added does nothing, so all four are removed whichever
        // branch Awake took.
        MonsterManager.EventEndLoading -= EvEndLoadingMonsters;
		GameInput.EventTouchDown -= EvTouchDown;
		GameInput.EventTouchPressed -= EvTouchPressed;
		GameInput.EventTouchUp -= EvTouchUp;
	}

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateSlider();
	}

    private void ShowFX()
    {
        m_FxToDestroy = Instantiate(_AppearFX);
        Invoke("DestroyFX", 3);
    }

    private void DestroyFX()
    {
        Destroy(m_FxToDestroy);
    }
	
	protected virtual void UpdateSlider()
	{
		// While dragging, the delta jumps straight to the target; otherwise it steps by
		// _ReturnSpeed per second and is clamped so it can't pass the target. Example: delta 0.6,
		// speed 3, direction -1 and 0.1 s frames give 0.3, then 0.0, and updates stop.
		if (m_fCurrentDelta != m_fDestDelta)
		{
            if (!m_bDragEnabled)
            {
                m_fCurrentDelta += _ReturnSpeed * Time.deltaTime * m_nDir;
                if (m_nDir > 0 && m_fCurrentDelta > m_fDestDelta)
                {
                    m_fCurrentDelta = m_fDestDelta;
                }
                else if (m_nDir < 0 && m_fCurrentDelta < m_fDestDelta)
                {
                    m_fCurrentDelta = m_fDestDelta;
                }
            }
            else
            {
                m_fCurrentDelta = m_fDestDelta;
            }
			UpdateFilters();
			MoveBtnSlider(m_fCurrentDelta);
		}
	}

	protected void UpdateFilters()
	{
		// Mathf.Lerp clamps its factor to 0..1, so cutoffs stay between 10 and 22000. A positive
		// delta drives the high-pass curve by delta / _MaxDeltaX; a negative one drives the
		// low-pass curve by 1 - delta / _MinDeltaX, e.g. -0.25 with _MinDeltaX -1 gives 0.75.
		if (m_fCurrentDelta > 0)
		{
            _LowPasFilter.cutoffFrequency = Mathf.Lerp(10, 22000, _AnimLowPasFilter.Evaluate(1.0f));
            _HighPasFilter.cutoffFrequency = Mathf.Lerp(10, 22000, _AnimHighPasFilter.Evaluate(m_fCurrentDelta / _MaxDeltaX));
		}
		else if (m_fCurrentDelta < 0)
		{
            _LowPasFilter.cutoffFrequency = Mathf.Lerp(10, 22000, _AnimLowPasFilter.Evaluate(1.0f - m_fCurrentDelta / _MinDeltaX));
            _HighPasFilter.cutoffFrequency = Mathf.Lerp(10, 22000, _AnimHighPasFilter.Evaluate(0));
		}
        else
        {
            _LowPasFilter.cutoffFrequency = Mathf.Lerp(10, 22000, _AnimLowPasFilter.Evaluate(1));
            _HighPasFilter.cutoffFrequency = Mathf.Lerp(10, 22000, _AnimHighPasFilter.Evaluate(0));
        }
	}

	void EvTouchDown(int nID)
	{
		RaycastHit hitInfo;
        if (_MichaelCollider.Raycast(Camera.main.ScreenPointToRay(GameInput.GetPosition(nID)), out hitInfo, Mathf.Infinity))
		{
			// The target starts at the current delta, so a slider caught mid-return stays where it
			// is.
			m_fDestDelta = m_fCurrentDelta;
			m_fPressedDelta = m_fDestDelta;
			m_bDragEnabled = true;
			m_vBtnSliderPrevPos = GameInput.GetPosition(nID);
			m_vBtnSliderPrevPos.z = 22;
			m_nDragID = nID;
		}
	}

	void EvTouchUp(int nID)
	{
		if (m_bDragEnabled && m_nDragID == nID)
		{
			m_fDestDelta = 0; m_fPressedDelta = 0;
			m_bDragEnabled = false;
            // Points the return step back toward zero from the side the slider was released on.
            m_nDir = m_fCurrentDelta < 0 ? 1 : -1;
		}
	}

	void EvTouchPressed(int nID)
	{
		if (m_bDragEnabled && m_nDragID == nID)
		{
			Vector3 vTouch = GameInput.GetPosition(nID);
			vTouch.z = 22;
			// ScreenToWorldPoint takes z as distance from the camera and both points use 22.
			// m_vBtnSliderPrevPos holds the touch-down point, so vDelta is the whole move since
			// the drag began. Example: pressed 0.2 plus a 0.5 move with _MaxDeltaX 0.6 gives 0.6.
			Vector3 vDelta = Camera.main.ScreenToWorldPoint(vTouch) - Camera.main.ScreenToWorldPoint(m_vBtnSliderPrevPos);

			m_fDestDelta = Mathf.Clamp(m_fPressedDelta + vDelta.x, _MinDeltaX, _MaxDeltaX);
		}
	}

	void MoveBtnSlider(float fDelta)
	{
		_ButtonSlider.localPosition = m_vBtnSliderInitPos + _ButtonSlider.right * fDelta;
        // While returning, the character faces the slider's side; while dragging it faces front.
        if (fDelta < 0)
        {
            if (!m_bDragEnabled)
            {
                m_nDir = 1;
                _MichelJackson.FaceLeft();
            }
            else
            {
                m_nDir = -1;
                _MichelJackson.FaceFront();
            }
        }
        else if (fDelta > 0)
        {
            if (!m_bDragEnabled)
            {
                m_nDir = -1;
                _MichelJackson.FaceRight();
            }
            else
            {
                m_nDir = 1;
                _MichelJackson.FaceFront();
            }
        }
        else
        {
            _MichelJackson.FaceFront(); 
        }


	}

    private void EvEndLoadingMonsters()
    {
        float fLevelTime = PlayerPrefs.GetFloat("PlayedTime", 0);
        // Appears only once stored PlayedTime reaches _TimeToShow, after a wait of _DelayShow
        // seconds.
        if (fLevelTime >= _TimeToShow)
        {
            Invoke("DelayShow", _DelayShow);
        }
    }

    private void DelayShow()
    {
        GameInput.EventTouchDown += EvTouchDown;
        GameInput.EventTouchPressed += EvTouchPressed;
        GameInput.EventTouchUp += EvTouchUp;
        // The stored flag makes later Awake calls take the enabled path directly.
        PlayerPrefs.SetInt("MoonwalkEnabled", 1);
        gameObject.SetActive(true);
        animation.Play();
    }

    public void EvEndShowingDialog()
    {
        TSingleton<DialogManager>.singleton.ShowDialog("DialogMoonwalk");
    }
}
