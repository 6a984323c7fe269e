/*
 * Fades a set of renderers in and out by writing the alpha of each material's _Color, stepping
 * through hidden, fade-in, hold and fade-out states in Update. While bounce is on, a finished
 * fade-out starts a new fade-in, so the glow pulses; turning Visible off clears bounce so the next
 * fade-out ends hidden, raises _EvHidingEnd and deactivates the object. One timer serves every
 * state: it counts up during fade-in and down during the hold and fade-out.
 */
using UnityEngine;

public class DialogBounceFadeInOut : DialogInOut 
{
    public float _FadeInOutTime = 0.5f;
    public float _ActiveTime = 0.5f;
    public float _MaxBlend = 1.0f;
    public MeshRenderer[] _Renderers;

    protected enum EState
    {
        HIDE_GLOW,
        FADE_IN_GLOW,
        ACTIVE_GLOW,
        FADE_OUT_GLOW,
    };

    protected EState m_eState = EState.HIDE_GLOW;
    private float m_fTimer;
    private Material[] m_COMaterials;
    private Color[] m_vColor;
    private bool m_bBounceEnabled = true;
    protected float m_fActiveTimer = 0;

    public override bool Visible
    {
        get
        {
            return m_eState != EState.HIDE_GLOW;
        }

        set
        {
            if (value)
            {
                gameObject.SetActive(true);
                m_fActiveTimer = 0;
                // m_fTimer is kept, so an interrupted fade-out fades back in from its current
                // alpha.
                if (m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW)
                {
                    m_eState = EState.FADE_IN_GLOW;
                }
            }
            else
            {
                // From the hold the fade-out starts at full glow.
                if (m_eState == EState.ACTIVE_GLOW)
                    m_fTimer = _FadeInOutTime;
                if (m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW)
                {
                    m_eState = EState.FADE_OUT_GLOW;
                }
            }
            // Clearing bounce makes the running fade-out end in HIDE_GLOW instead of looping.
            m_bBounceEnabled = value;
        }
    }

    public override bool IsActive
    {
        get { return m_eState == EState.ACTIVE_GLOW; }
    }

	// Use this for initialization
	void Awake () 
    {
        m_COMaterials = new Material[_Renderers.Length];
        m_vColor = new Color[_Renderers.Length];
        for (int i = 0; i < m_COMaterials.Length; i++)
        {
            // Reading .material gives each renderer its own material instance, so alpha changes
            // leave shared materials alone; the stored colors keep their RGB for SetBlend.
            m_COMaterials[i] = _Renderers[i].material;
            m_vColor[i] = _Renderers[i].material.GetColor("_Color");
        }
        SetVisible(!_HideOnAwake);
	}

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update () 
    {
		switch (m_eState)
		{
            case EState.HIDE_GLOW:
                break;
            case EState.FADE_IN_GLOW:
				UpdateFadeInGlow();
				break;
            case EState.ACTIVE_GLOW:
				UpdateActive();
				break;
            case EState.FADE_OUT_GLOW:
				UpdateFadeOutGlow();
				break;
		}
	}

	private void UpdateFadeOutGlow()
	{
		m_fTimer -= Time.deltaTime;
        if (m_fTimer > 0)
        {
            // Example: _FadeInOutTime 0.5 with 0.2 s left gives blend 0.4, so alpha is 0.4 *
            // _MaxBlend.
            SetBlend(m_fTimer / _FadeInOutTime);
        }
        else
        {
            m_fTimer = 0;
            SetBlend(0);
            if (!m_bBounceEnabled)
            {
                m_eState = EState.HIDE_GLOW;
                if (_EvHidingEnd != null)
                {
                    _EvHidingEnd();
                }
                gameObject.SetActive(false);
            }
            else
            {
                m_eState = EState.FADE_IN_GLOW;
            }
        }
	}

    private void UpdateFadeInGlow()
    {
        m_fTimer += Time.deltaTime;
        if (m_fTimer < _FadeInOutTime)
        {
            SetBlend(m_fTimer / _FadeInOutTime);
        }
        else
        {
            // The timer becomes the hold countdown; _EvShowingEnd fires each time a fade-in
            // completes, so every bounce cycle raises it.
            m_fTimer = _ActiveTime;
            SetBlend(1);
            m_eState = EState.ACTIVE_GLOW;
            m_fActiveTimer = 0;
            if (_EvShowingEnd != null)
            {
                _EvShowingEnd();
            }
        }
    }

	protected virtual void UpdateActive()
	{
		m_fTimer -= Time.deltaTime;
		if (m_fTimer <= 0)
		{
			m_eState = EState.FADE_OUT_GLOW;
			m_fTimer = _FadeInOutTime;
		}
	}

    private void SetBlend(float fBlend)
    {        
        for (int i = 0; i < m_COMaterials.Length; i++)
        {
            m_vColor[i].a = fBlend * _MaxBlend;
            m_COMaterials[i].SetColor("_Color", m_vColor[i]);
        }
    }

    public void SetVisible(bool bVisible)
    {
        if (bVisible)
        {
            SetBlend(_MaxBlend);
            // Starts shown, then runs the bounce loop beginning with a fade-out.
            m_eState = EState.FADE_OUT_GLOW;
            gameObject.SetActive(true);
            m_fTimer = _FadeInOutTime;
            m_bBounceEnabled = true;
        }
        else
        {
            SetBlend(0);
            m_eState = EState.HIDE_GLOW;
            gameObject.SetActive(false);
            m_fTimer = 0;
            m_bBounceEnabled = false;
        }
    }

    public override void Reset()
    {
        SetVisible(false);
    }

    [ContextMenu("Find Renderers")]
    public void FindRenderers()
    {
        _Renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
    }
}
