/*
 * Shows and hides a dialog by scaling its transform between zero and its starting scale over
 * _FadeInOutTime seconds. Setting Visible only changes the state, and Update then runs the
 * scale-in or scale-out step each frame. m_fTimer is shared by both directions: it counts up while
 * scaling in and down while scaling out. Reversing mid-animation therefore continues from the
 * current size. SetVisible skips the animation and jumps straight to the end state.
 */
using UnityEngine;

public class DialogScaleInOut : DialogInOut
{
	protected enum EState
	{
		HIDE_SCALE,
		SCALE_IN,
		ACTIVE,
		SCALE_OUT
	}

	public float _FadeInOutTime = 0.5f;

	protected EState m_eState = EState.HIDE_SCALE;
	protected float m_fTimer = 0f;
	
	protected Transform m_COTransform;
	protected Vector3 m_vInitScale;

	public override bool Visible
	{
		// A dialog still scaling in already counts as visible, while IsActive is true only once
		// scaling has finished.
		get { return (m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN); }
		set
		{
			if (value == true)
			{
				// Start showing
				gameObject.SetActive(true);
				if ((m_eState == EState.HIDE_SCALE) || (m_eState == EState.SCALE_OUT))
				{
					m_eState = EState.SCALE_IN;
				}
			}
			else
			{
				// Start hiding
				if ((m_eState == EState.ACTIVE) || (m_eState == EState.SCALE_IN))
				{
					m_eState = EState.SCALE_OUT;
				}
			}
		}
	}

	public override bool IsActive
	{
		get { return (m_eState == EState.ACTIVE); }
	}

	private void Awake()
	{
		m_COTransform = transform;
		// The scale captured here is the full-size base that SetScale multiplies, so it must be
		// read before any scaling happens.
		m_vInitScale = m_COTransform.localScale;
	}

	protected virtual void Start()
	{
		SetVisible(!_HideOnAwake);
	}

	void Update()
	{
		switch (m_eState)
		{
		case EState.HIDE_SCALE:
			break;
		case EState.SCALE_IN:
			UpdateScaleIn();
			break;
		case EState.ACTIVE:
			break;
		case EState.SCALE_OUT:
			UpdateScaleOut();
			break;			
		}
	}

	protected virtual void UpdateScaleOut()
	{
		m_fTimer -= Time.deltaTime;

		if (m_fTimer > 0f)
		{
			// For example, with a fade time of 0.5 and the timer at 0.25, the scale is 0.5 of the
			// initial scale.
			SetScale(m_fTimer / _FadeInOutTime);
		}
		else
		{
			// Hiding End
			m_fTimer = 0f;
			// Ending a scale-out leaves the object active at zero scale. Only SetVisible(false)
			// deactivates it.
			SetScale(0);
			m_eState = EState.HIDE_SCALE;
			if (_EvHidingEnd != null)
				_EvHidingEnd();
		}
	}

	protected virtual void UpdateScaleIn()
	{
		m_fTimer += Time.deltaTime;

		if (m_fTimer < _FadeInOutTime)
		{
			SetScale(m_fTimer / _FadeInOutTime);
		}
		else
		{
			// Active 
			m_fTimer = _FadeInOutTime;
			SetScale(1f);
			m_eState = EState.ACTIVE;
			if (_EvShowingEnd != null)
				_EvShowingEnd();
		}
	}

	protected virtual void SetScale(float fScale)
	{
		m_COTransform.localScale = m_vInitScale * fScale;
	}
		
	public void SetVisible(bool bVisible)
	{
		if (bVisible)
		{
			SetScale(1f);
			m_eState = EState.ACTIVE;
			gameObject.SetActive(true);
			m_fTimer = _FadeInOutTime;
		}
		else
		{
			SetScale(0f);
			m_eState = EState.HIDE_SCALE;
			gameObject.SetActive(false);
			m_fTimer = 0f;
		}
	}

	public void UpdateInitScale()
	{
		m_vInitScale = transform.localScale;

		// m_COTransform is unset until Awake runs, so before then only the base scale is stored.
		if (m_COTransform)
			SetScale(m_fTimer / _FadeInOutTime);
	}
}
