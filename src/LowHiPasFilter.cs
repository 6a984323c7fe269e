/*
 * Maps a horizontal drag of a slider button to the cutoffs of a low-pass and a high-pass audio
 * filter, and to the facing of a MichaelJacksonScript character. GameInput touch events set a
 * destination offset clamped to [_MinDeltaX, _MaxDeltaX]. Update copies that offset straight into
 * m_fCurrentDelta while dragging. After release the destination returns to zero and the current
 * offset eases toward it. Each change of the current offset recomputes both cutoffs and moves the
 * button.
 */
using UnityEngine;

public class LowHiPasFilter : MonoBehaviour {
	#region Variables
	public AnimationCurve	_AnimLowPasFilter;
	public AudioLowPassFilter _LowPasFilter;

	public AnimationCurve	_AnimHighPasFilter;
	public AudioHighPassFilter _HighPasFilter;

	public Transform	_ButtonSlider;
	public MichaelJacksonScript _MichelJackson;

	public float		_MinDeltaX;
	public float		_MaxDeltaX;

	public float		_LerpSpeed = 9.0f;

	private bool		m_bDragEnabled;
	private float 		m_fCurrentDelta;
	private float		m_fDestDelta;
	
	/// <summary>
	/// Touch that started the current drag; only events carrying this ID move or release the
	/// slider.
	/// </summary>
	private int			m_nDragID = -1;
	private int			m_nDir = 1;
	float m_fNumLoops = 4;

	private Vector3		m_vBtnSliderInitPos;
	private Vector3 	m_vBtnSliderPrevPos;
	#endregion

	#region Private Methods

	// Use this for initialization
	public void Awake () {
		// Captured before any movement, since every slider position is this start point plus an
		// offset along the button's right axis.
		m_vBtnSliderInitPos = _ButtonSlider.localPosition;
		UpdateFilters();

		GameInput.EventTouchDown 	+= EvTouchDown;		
		GameInput.EventTouchPressed += EvTouchPressed;
		GameInput.EventTouchUp 		+= EvTouchUp;

	}

	void OnDestroy () {
		// Static events would otherwise keep calling the handlers of a destroyed component.
		GameInput.EventTouchDown 	-= EvTouchDown;		
		GameInput.EventTouchPressed -= EvTouchPressed;
		GameInput.EventTouchUp 		-= EvTouchUp;
	}

	// Update is called once per frame
	void Update () {	
		UpdateSlider();
	}

	protected void UpdateSlider () {
		if (m_fCurrentDelta != m_fDestDelta) {
			if (!m_bDragEnabled) {
				// After release the offset closes a fixed fraction of the gap each frame: with
				// _LerpSpeed 9 at 60 fps t is 0.15, so a gap of 1 becomes 0.85 after one frame.
				m_fCurrentDelta = Mathf.Lerp(m_fCurrentDelta, m_fDestDelta, _LerpSpeed * Time.deltaTime);
			}
			else {
				m_fCurrentDelta = m_fDestDelta;
			}

			// Snapping within 0.01 ends the easing, so this branch stops running once the offset
			// settles.
			if (Mathf.Abs(m_fCurrentDelta - m_fDestDelta) < 0.01f) {
				m_fCurrentDelta = m_fDestDelta;
			}

			UpdateFilters();
			MoveBtnSlider(m_fCurrentDelta);
		}
	}

	/// <summary>
	/// Cutoffs run from 10 Hz to 22000 Hz by the curve value, which Mathf.Lerp clamps to [0,1].
	/// Right of centre only the high-pass moves, left of centre only the low-pass, and at zero both
	/// sit at their curve ends. With _MinDeltaX -2 and offset -1, the low-pass curve is read at 1 -
	/// 0.5 = 0.5.
	/// </summary>
	protected void UpdateFilters () {
		if (m_fCurrentDelta > 0) {
			// Update Filters (Right)
			_LowPasFilter.cutoffFrequency = Mathf.Lerp(10.0f, 22000.0f, _AnimLowPasFilter.Evaluate(1));
			_HighPasFilter.cutoffFrequency = Mathf.Lerp(10.0f, 22000.0f, _AnimHighPasFilter.Evaluate(m_fCurrentDelta / _MaxDeltaX));
		}
		else if (m_fCurrentDelta < 0) {
			// Update Filters (Left)
			_LowPasFilter.cutoffFrequency = Mathf.Lerp(10.0f, 22000.0f, _AnimLowPasFilter.Evaluate(1 - m_fCurrentDelta / _MinDeltaX));
			_HighPasFilter.cutoffFrequency = Mathf.Lerp(10.0f, 22000.0f, _AnimHighPasFilter.Evaluate(0));
		}
		else {
			_LowPasFilter.cutoffFrequency = Mathf.Lerp(10.0f, 22000.0f, _AnimLowPasFilter.Evaluate(1));
			_HighPasFilter.cutoffFrequency = Mathf.Lerp(10.0f, 22000.0f, _AnimHighPasFilter.Evaluate(0));
		}
	}	
	#endregion
	#region Events
	protected void EvTouchDown (int nTouchID) {
		// Starts from the current offset, so a drag continues from where the button is, even while
		// it is still easing back.
		m_fDestDelta = m_fCurrentDelta;
		m_bDragEnabled = true;
		m_vBtnSliderPrevPos = GameInput.GetPosition(nTouchID);
		m_nDragID = nTouchID;
	}

	public void EvTouchUp (int nID) { 
		if (m_bDragEnabled && m_nDragID == nID) {
			m_fDestDelta = 0;
			m_bDragEnabled = false;
		}
	}

	public void EvTouchPressed (int nID) {
		if (m_bDragEnabled && m_nDragID == nID) {
			Vector3 vTouchPoint = GameInput.GetPosition(nID);
			// Both touch points go through the main camera into world units, so the button follows
			// the finger; only the x change is used.
			Vector3 vDelta = Camera.main.ScreenToWorldPoint(vTouchPoint) - Camera.main.ScreenToWorldPoint(m_vBtnSliderPrevPos);
			m_fDestDelta = Mathf.Clamp(m_fDestDelta + vDelta.x, _MinDeltaX, _MaxDeltaX);
			m_vBtnSliderPrevPos = vTouchPoint;
		}
	}
	#endregion
	
	#region Public Methods
	/// <summary>
	/// While dragging, either side faces the character front. After release, the sign of the
	/// remaining offset picks the side (a left offset faces right, a right offset faces left) until
	/// the offset reaches zero.
	/// </summary>
	private void MoveBtnSlider (float fDelta) {
		_ButtonSlider.localPosition = m_vBtnSliderInitPos + _ButtonSlider.right * fDelta;
		if (fDelta < 0) {
			if (!m_bDragEnabled) {
				m_nDir = 1;
				_MichelJackson.FaceRight();
			}
			else {
				m_nDir = -1;
				_MichelJackson.FaceFront();
			}
		}
		else if (fDelta > 0) {
			if (!m_bDragEnabled) {
				m_nDir = -1;
				_MichelJackson.FaceLeft();
			}
			else {
				_MichelJackson.FaceFront();
				m_nDir = 1;
			}
		}
		else {
			_MichelJackson.FaceFront();
		}
	}
	
	#endregion
}
