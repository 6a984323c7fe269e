/*
 * Glow for groups of renderers. The group at m_nCurrentIndex fades in while the other groups take
 * the complementary alpha. It holds for _ActiveTime, fades out, waits _ActiveTime and fades in
 * again, repeating while bounce is enabled. Every alpha is scaled by the main menu fade's Blend
 * and by _MaxBlend. Setting Visible true resets the index and restarts the loop. Setting it false
 * only disables bounce, so the current fade-out completes before hiding and _EvHidingEnd.
 */
using System;
using UnityEngine;

public class DialogMultiFadeInOut : DialogInOut
{
    public float _FadeInOutTime = 0.5f;
    public float _ActiveTime = 0.5f;
    public float _MaxBlend = 1.0f;
    public DialogFadeInOut _MainMenuDialogFadeInOut;
    /// <summary>
    /// Each pack is one group of renderers that shares a single alpha.
    /// </summary>
    public RenderPack[] _RenderersPack;

    private int m_nCurrentIndex = 0;
    protected EState m_eState;
    private float m_fTimer;
    protected float m_fActiveTimer;
    private bool m_bBounceEnabled = true;

    [Serializable]
    public class RenderPack
    {
        public MeshRenderer[] _Renderers;
        private Material[] m_COMaterials;
        private Color[] m_vColor;

        /// <summary>
        /// Caches per-renderer material instances and their base colours; must run before SetBlend,
        /// which Awake ensures.
        /// </summary>
        public void Init()
        {
            m_COMaterials = new Material[_Renderers.Length];
            m_vColor = new Color[_Renderers.Length];
            for (int i = 0; i < m_COMaterials.Length; i++)
            {
                m_COMaterials[i] = _Renderers[i].material;
                m_vColor[i] = _Renderers[i].material.GetColor("_Color");
            }
        }

        public void SetBlend(float fBlend, float fMaxBlend)
        {
            fBlend = Mathf.Clamp01(fBlend);
            for (int i = 0; i < m_COMaterials.Length; i++)
            {
                // The blend is clamped first, so blend 0.6 with max 0.5 gives alpha 0.3, and blend
                // 1.4 also gives 0.5.
                m_vColor[i].a = fBlend * fMaxBlend;
                m_COMaterials[i].SetColor("_Color", m_vColor[i]);
            }
        }
    }

    public override bool Visible
    {
        get
        {
            return m_eState != EState.HIDE_GLOW;
        }

        set
        {
            if (value) // show glow
            {
                m_nCurrentIndex = 0;
                gameObject.SetActive(true);
                m_fActiveTimer = 0;
                if (m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW)
                {
                    m_eState = EState.FADE_IN_GLOW;
                }
            }
            // Bounce decides what happens at the end of the next fade-out: loop again when true,
            // hide when false.
            m_bBounceEnabled = value;
        }
    }

    public override bool IsActive
    {
        get { return m_eState == EState.ACTIVE_GLOW; }
    }

    protected enum EState
    {
        HIDE_GLOW,
        WAIT_HIDE_GLOW,
        FADE_IN_GLOW,
        ACTIVE_GLOW,
        FADE_OUT_GLOW,
    }

    void Awake()
    {
        for (int i = 0; i < _RenderersPack.Length; i++)
        {
            _RenderersPack[i].Init();
        }

        // Runs in Awake; when shown, the loop begins with a fade-out from full alpha.
        SetVisible(!_HideOnAwake);
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_eState)
        {
            case EState.HIDE_GLOW: break;
            case EState.WAIT_HIDE_GLOW: UpdateWaitGlow(); break;
            case EState.FADE_IN_GLOW: UpdateFadeInGlow(); break;
            case EState.ACTIVE_GLOW: UpdateActive(); break;
            case EState.FADE_OUT_GLOW: UpdateFadeOutGlow(); break;
        }
    }

    private void UpdateFadeOutGlow()
    {
        m_fTimer -= Time.deltaTime;
        if (m_fTimer > 0)
        {
            SetBlend(m_nCurrentIndex, m_fTimer / _FadeInOutTime);
        }
        else
        {
            m_fTimer = 0;
            SetBlend(m_nCurrentIndex, 0);
            if (!m_bBounceEnabled)
            {
                m_eState = EState.HIDE_GLOW;
                if (_EvHidingEnd != null)
                    _EvHidingEnd();
                m_nCurrentIndex = 0;
                gameObject.SetActive(false);
            }
            else
            {
                // The wait reuses m_fTimer, counting down from _ActiveTime before the next
                // fade-in.
                m_fTimer = _ActiveTime;
                m_fActiveTimer = 0;
                m_eState = EState.WAIT_HIDE_GLOW;
            }
        }
    }

    private void UpdateFadeInGlow()
    {
        m_fTimer += Time.deltaTime;
        if (m_fTimer < _FadeInOutTime)
        {
            SetBlend(m_nCurrentIndex, m_fTimer / _FadeInOutTime);
        }
        else
        {
            // The timer is reloaded as the active-hold countdown, which UpdateActive then
            // decrements.
            m_fTimer = _ActiveTime;
            SetBlend(m_nCurrentIndex, 1);
            m_eState = EState.ACTIVE_GLOW;
            m_fActiveTimer = 0;
            if (_EvShowingEnd != null)
                _EvShowingEnd();
        }
    }

    protected virtual void UpdateActive()
    {
        m_fTimer -= Time.deltaTime;
        if (m_fTimer <= 0)
        {
            m_eState = EState.FADE_OUT_GLOW;
            // The fade-out counts down from _FadeInOutTime, so its blend falls from 1 to 0.
            m_fTimer = _FadeInOutTime;
        }
    }

    protected void UpdateWaitGlow()
    {
        m_fTimer -= Time.deltaTime;
        if (m_fTimer <= 0)
        {
            m_eState = EState.FADE_IN_GLOW;
            m_fTimer = 0;
        }
    }

    private void SetBlend(int nIndex, float fBlend)
    {
        for (int i = 0; i < _RenderersPack.Length; i++)
        {
            if (i != nIndex)
            {
                // With fBlend 0.25 and a main Blend of 1, the current group gets 0.25 and the
                // others 0.75, before _MaxBlend scales both.
                _RenderersPack[i].SetBlend((1 - fBlend) * _MainMenuDialogFadeInOut.Blend, _MaxBlend);
            }
            else
            {
                _RenderersPack[nIndex].SetBlend(fBlend * _MainMenuDialogFadeInOut.Blend, _MaxBlend);
            }
        }
    }

    private void SetBlend(float fBlend)
    {
        for (int i = 0; i < _RenderersPack.Length; i++)
        {
            // Sets every group to the same value and ignores the main menu's Blend.
            _RenderersPack[i].SetBlend(fBlend, _MaxBlend);
        }
    }

    public void SetVisible(bool bVisible)
    {
        if (bVisible)
        {
            // RenderPack scales by _MaxBlend again, so a _MaxBlend of 0.5 gives a starting alpha
            // of 0.25.
            SetBlend(_MaxBlend);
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
}
