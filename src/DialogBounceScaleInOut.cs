/*
 * Scales the transform in along the _BounceAnim curve and back out linearly, using the base
 * class's states and timer and raising the end events.
 */
using UnityEngine;

public class DialogBounceScaleInOut : DialogScaleInOut 
{
    public AnimationCurve _BounceAnim;

	public override bool Visible
	{
		get
		{
			return m_eState != EState.HIDE_SCALE;
		}

		set
		{
			if (value)
			{
				gameObject.SetActive(true);
				if (m_eState == EState.HIDE_SCALE || m_eState == EState.SCALE_OUT)
				{
					m_eState = EState.SCALE_IN;
				}
			}
			else
			{
				if (m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN)
				{
					if (m_eState == EState.SCALE_IN)
					{
						// Converts the timer so the linear scale-out starts at the current curve
						// scale: with _FadeInOutTime 0.5, timer 0.25 and curve value 1.2 at 0.5,
						// the timer becomes 0.6 and scale-out starts from 1.2.
						m_fTimer = _BounceAnim.Evaluate(m_fTimer / _FadeInOutTime) * _FadeInOutTime;
					}

					m_eState = EState.SCALE_OUT;
				}
			}
		}
	}

	protected override void UpdateScaleOut()
	{
		m_fTimer -= Time.deltaTime;
		if (m_fTimer > 0)
		{
			SetScale(m_fTimer / _FadeInOutTime);
		}
		else
		{
			m_fTimer = 0;
			SetScale(0);
			m_eState = EState.HIDE_SCALE;
			if (_EvHidingEnd != null)
			{
				_EvHidingEnd();
			}
			gameObject.SetActive(false);
		}
	}

	protected override void UpdateScaleIn()
	{
		m_fTimer += Time.deltaTime;
		if (m_fTimer < _FadeInOutTime)
		{
            SetScale(_BounceAnim.Evaluate(m_fTimer / _FadeInOutTime));
		}
		else
		{
			m_fTimer = _FadeInOutTime;
			SetScale(1);
			m_eState = EState.ACTIVE;
			if (_EvShowingEnd != null)
			{
				_EvShowingEnd();
			}
		}
	}

	protected override void SetScale(float fScale)
	{
		m_COTransform.localScale = m_vInitScale * fScale;
	}
}
