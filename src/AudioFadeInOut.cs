/*
 * Wraps an AudioSource in a small state machine that plays, pauses, stops and fades volume along a
 * curve. Update only does work during fades. In any steady state it disables the component so
 * Update stops running, and FadeIn or FadeOut turn it back on. The peak volume is the source's
 * volume read in Start. The curve is sampled over 0 to 1 of the fade's length and scaled by that
 * peak.
 */
using UnityEngine;

public class AudioFadeInOut : MonoBehaviour {
	
	private enum EState { STOP, PAUSE, PLAY, FADE_IN, FADE_OUT }

	public float _TimeFadeIn = 1.0f;
	public float _TimeFadeOut = 1.0f;
	public AnimationCurve _FadeInOutCurve;
	public bool _FadeInOnAwake = false;
	public AudioSource _AudioSource;
		
	private EState m_eState;
	private float m_fFadeInOutTimer;
	
	private float m_fCurrentVolume = 1.0f;	
	private float m_fVolume = 1.0f;
		
	public int TimeSamples
	{
		get
		{
			return _AudioSource.timeSamples;
		}
		set
		{
			_AudioSource.timeSamples = value;
		}
	}
	
	void Start()
	{
		m_fVolume = _AudioSource.volume;
		m_fCurrentVolume = m_fVolume;
		
		if( _FadeInOnAwake )
			FadeIn();
	}
	
	
	// Update is called once per frame
	void Update () {
		switch( m_eState )
		{
		case EState.FADE_IN: UpdateFadeIn(); break;
		case EState.FADE_OUT: UpdateFadeOut(); break;
		case EState.PAUSE: enabled = false; break;
		case EState.PLAY: enabled = false; break;
		case EState.STOP: enabled = false; break;
		}
	}
	
	/// <summary>
	/// The timer advances by the frame time, so the fade lasts _TimeFadeIn seconds at any frame rate.
	/// </summary>
	private void UpdateFadeIn()
	{
		m_fFadeInOutTimer += Time.deltaTime;
		
		if( m_fFadeInOutTimer >= _TimeFadeIn )
		{
			m_fFadeInOutTimer = _TimeFadeIn;
			m_eState = EState.PLAY;
		}
		
		// Example: with _TimeFadeIn 2 and timer 0.5 the curve is read at 0.25 and multiplied by
		// the peak volume.
		_AudioSource.volume = _FadeInOutCurve.Evaluate( m_fFadeInOutTimer / _TimeFadeIn ) * m_fCurrentVolume;
	}

	private void UpdateFadeOut()
	{
		m_fFadeInOutTimer -= Time.deltaTime;
		
		if( m_fFadeInOutTimer <= 0.0f )
		{
			m_fFadeInOutTimer = 0.0f;
			enabled = false;
			// Stop sets STOP and halts the source; the volume written just after is the curve's
			// value at 0.
			Stop();
		}
		
		_AudioSource.volume = _FadeInOutCurve.Evaluate( m_fFadeInOutTimer / _TimeFadeOut ) * m_fCurrentVolume;
	}
	
	private void UpdatePlay()
	{
		enabled = false;
	}
	
	public void Stop()
	{
		_AudioSource.Stop();
		m_eState = EState.STOP;
	}
	
	public void Pause()
	{
		_AudioSource.Pause();
		m_eState = EState.PAUSE;
	}
	
	public void Resume()
	{
		if( m_eState == EState.PAUSE || m_eState == EState.STOP )
		{
			_AudioSource.volume = m_fCurrentVolume;
			_AudioSource.Play();
			m_eState = EState.PLAY;
		}
	}
	
	public void Play()
	{
		_AudioSource.volume = m_fCurrentVolume;
		_AudioSource.Play();
		m_eState = EState.PLAY;
	}

	/// <summary>
	/// Unlike Play(), this leaves the source's current volume unchanged.
	/// </summary>
	public void Play(ulong delay)
	{
		_AudioSource.Play(delay);
		m_eState = EState.PLAY;
	}
	
	public void FadeOut()
	{
		if( m_eState == EState.PLAY )
		{
			m_eState = EState.FADE_OUT;
			m_fFadeInOutTimer = _TimeFadeOut;
			enabled = true;
		}
		else if( m_eState == EState.FADE_IN )
		{
			m_eState = EState.FADE_OUT;
			// Reversing mid-fade keeps the same fraction of progress: with fade-in 1 s, fade-out 2
			// s and timer 0.25, the fade-out starts at 0.5, and both read the curve at 0.25. The
			// component is already enabled here.
			m_fFadeInOutTimer = ( m_fFadeInOutTimer / _TimeFadeIn ) * _TimeFadeOut;
		}
	}
	
	public void FadeIn()
	{
		// Starts from the curve's beginning only from STOP or PAUSE; calling it while playing or
		// fading in does nothing.
		if( m_eState == EState.STOP || m_eState == EState.PAUSE )
		{
			m_eState = EState.FADE_IN;
			m_fFadeInOutTimer = 0.0f;
			_AudioSource.volume = _FadeInOutCurve.Evaluate( 0.0f ) * m_fCurrentVolume;
			_AudioSource.Play();
			enabled = true;
		}
		else if( m_eState == EState.FADE_OUT )
		{
			m_eState = EState.FADE_IN;
			m_fFadeInOutTimer = ( m_fFadeInOutTimer / _TimeFadeOut ) * _TimeFadeIn;
		}
	}
	
	
	public bool IsPlaying()
	{
		return _AudioSource.isPlaying;
	}
	

}
