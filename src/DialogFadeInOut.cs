/*
 * Fades the alpha of every listed renderer in and out through a four-state machine driven from
 * Update. Setting Visible starts a fade. The fade-in's end fires _EvShowingEnd; the fade-out's end
 * fires _EvHidingEnd and deactivates the object. The alpha comes from evaluating _Animation at a 0
 * to 1 blend, so the curve shapes the fade. Blend exposes that progress, and DialogMultiFadeInOut
 * multiplies it into its glow.
 */
using UnityEngine;

public class DialogFadeInOut : DialogInOut
{		
	public	float 			_FadeInOutTime	= 0.5f;
	public	AnimationCurve 	_Animation;
	public	Renderer[] 		_Renderers;
	
	protected float 	m_fTimer;
	         	
	protected EState 	m_eState;
	
	protected	float 		m_fActiveTimer;

    public override bool Visible
    {
        get 
        { 
			return m_eState != EState.HIDE_GLOW;
		}

        set
		{
			if(value) // show glow
			{
				gameObject.SetActive(true);
				m_fActiveTimer = 0;
				// The timer is not reset, so showing during a fade-out reverses from the current
				// point: at 0.2 of 0.5 seconds the fade-in takes 0.3 seconds.
				if(m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW)					
				{					
					m_eState = EState.FADE_IN_GLOW;
				}
			}
			else // hide glow
			{
				// Hiding only starts from shown or fading-in states; asking to hide an already
				// hidden or fading-out glow changes nothing.
				if(m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW)
				{
					m_eState = EState.FADE_OUT_GLOW;
				}
			}
		}
    }
			
    public override bool IsActive
    {
        get { return m_eState == EState.ACTIVE_GLOW; }
    }
	
	protected enum EState
	{
		HIDE_GLOW,
		FADE_IN_GLOW,
		ACTIVE_GLOW,
		FADE_OUT_GLOW,
	}
	
	public float Blend
	{
		get
		{
			// Runs from 0 when hidden to 1 when fully shown, following the timer through each
			// fade.
			return m_fTimer / _FadeInOutTime;	
		}
	}
	
	private Material[] 	m_COMaterials;		
	private Color[] 	m_vColor;
	
	void Awake()
	{
		// Renderer.material gives each renderer its own material instance, so fading here leaves
		// shared materials untouched. The original colour is kept so only alpha changes.
		m_COMaterials = new Material[_Renderers.Length];
		m_vColor 	  = new Color[_Renderers.Length];
		for(int i = 0; i < m_COMaterials.Length; i++)
		{
			m_COMaterials[i] = _Renderers[i].material;
			m_vColor[i]		 = _Renderers[i].material.GetColor("_Color");
		}
	}
	
	public virtual void Start()
	{
		// Starts directly in the final state with no fade, according to _HideOnAwake.
		SetVisible(!_HideOnAwake);
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch(m_eState)
		{
			case EState.HIDE_GLOW: break;
			case EState.FADE_IN_GLOW:	UpdateFadeInGlow(); break;
			case EState.ACTIVE_GLOW:	UpdateActive(); break;
			case EState.FADE_OUT_GLOW:	UpdateFadeOutGlow(); break;
		}
	}

	private void UpdateFadeOutGlow ()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer > 0)
		{
			SetBlend(m_fTimer / _FadeInOutTime);
		}
		else
		{
			// The timer is clamped to 0 so a later fade-in starts from nothing. The state is set
			// before deactivation, because Update stops running once the object is inactive.
			m_fTimer = 0;
			SetBlend(0);
			m_eState = EState.HIDE_GLOW;
			if(_EvHidingEnd != null)
				_EvHidingEnd();
			gameObject.SetActive(false);
		}
	}

	private void UpdateFadeInGlow()
	{
		m_fTimer += Time.deltaTime;
		if(m_fTimer < _FadeInOutTime)
		{
			SetBlend(m_fTimer / _FadeInOutTime);
		}
		else
		{
			// Clamping to the full time keeps Blend at exactly 1 while active.
			m_fTimer = _FadeInOutTime;
			SetBlend(1);
			m_eState = EState.ACTIVE_GLOW;
			m_fActiveTimer = 0;
			if(_EvShowingEnd != null)
				_EvShowingEnd();
		}
	}
	
	protected virtual void UpdateActive()
	{
	}

	private void SetBlend(float fBlend)
	{
		for(int i = 0; i < m_COMaterials.Length; i++)
		{
			// With a linear 0 to 1 curve, blend 0.5 gives alpha 0.5; other curves reshape that.
			m_vColor[i].a = _Animation.Evaluate(fBlend);
			m_COMaterials[i].SetColor("_Color", m_vColor[i]);
		}
	}
	
	public void SetVisible(bool bVisible)
	{
		if(bVisible)
		{
			// SetBlend evaluates the curve, so full alpha is the curve's value at 1, as after a
			// fade-in.
			SetBlend(1);
			m_eState = EState.ACTIVE_GLOW;
			gameObject.SetActive(true);
			m_fTimer = _FadeInOutTime;
		}
		else
		{
			SetBlend(0);
			m_eState = EState.HIDE_GLOW;
			gameObject.SetActive(false);
			m_fTimer = 0;
		}
	}

	public override void Reset ()
	{
		SetVisible(false);
	}
	
	#region Find Renderers
	[ContextMenu("Find Renderers")]
	public void FindRenderers()
	{
		_Renderers = gameObject.GetComponentsInChildren<Renderer>();
	}
	#endregion
}
