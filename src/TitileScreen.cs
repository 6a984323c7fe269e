/*
 * Plays a splash sequence, cycling TitleImages through fade-in, hold and fade-out states, with
 * alpha capped at half. After the last image's hold, it stores TitleScreen under LoadingStageName
 * and loads MainMenu, where FromTitileScreen reads that key. An empty image array loads
 * LoadingScreen instead. Escape quits at any time.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/TitileScreen")]
public class TitileScreen : MonoBehaviour {
	
	public	float	TimeFadeIn = 1f;
	public	float	TimeActive = 1f;
	public	float	TimeFadeOut= 1f;
	
	public	GUITexture	_GUITexture;
	public	Texture[]	TitleImages;
	
	float	m_fTimer; 
	int		m_nActiveImg = 0; 
	float	m_fBlend;
	
	EFadeState			m_eFadeState;
	enum EFadeState
	{
		FADE_IN =0,
		ACTIVE,
		FADE_OUT,
	}
	
	Color	m_vColor = new Color(1f, 1f, 1f, 0f);
	
	void Start () 
	{
		FlurryWrapper.startSession("FLURRY_API_KEY_PLACEHOLDER","FLURRY_SECONDARY_KEY_PLACEHOLDER");
		iPhoneSettings.screenCanDarken = false;
		m_fTimer = TimeFadeIn;
		// Cleared here, so the key only says TitleScreen when the sequence reaches its end.
		PlayerPrefs.SetString("LoadingStageName",string.Empty);
		if(TitleImages.Length > 0)
			_GUITexture.texture = TitleImages[m_nActiveImg];
		// Same screen-wide square as in FromTitileScreen, centred vertically.
		_GUITexture.pixelInset	= new Rect(0,(Screen.height - Screen.width)/2 ,Screen.width	,Screen.width);
		m_vColor = _GUITexture.color;
		m_vColor.a = 0f;
		_GUITexture.color = m_vColor;
	}
	void Update()
	{
		if(GameInput.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
			return;
		}
		if(TitleImages.Length > 0) 
		{
			switch(m_eFadeState)
			{
			case EFadeState.FADE_IN:
				UpdateFadeIn();
				break;
			case EFadeState.ACTIVE:
				UpdateActive();
				break;
			case EFadeState.FADE_OUT:
				UpdateFadeOut();
				break;
			}
		}
		else
		{
			Application.LoadLevel("LoadingScreen");
		}
	}
	
	void UpdateFadeIn()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer <= 0f)
		{
			m_fTimer= TimeActive;	// przechodzimy do State Active
			m_eFadeState = EFadeState.ACTIVE;
			m_fBlend	=  1f;	
		}
		else
		{
			// With TimeFadeIn 1 and 0.25 s left, the blend is 0.75, then halved below to an alpha
			// of 0.375.
			m_fBlend 	= 1f-m_fTimer/TimeFadeIn;
		}
		m_fBlend*=0.5f;	// potencjonalny przyszly blad grafiki
		m_vColor.a =m_fBlend; 
		_GUITexture.color = m_vColor; 
	}
		
	void UpdateActive()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer <= 0f)
		{
			// The last image loads MainMenu from this hold state instead of fading out.
			if(m_nActiveImg +1 >= TitleImages.Length)	//to ostatni
			{
				PlayerPrefs.SetString("LoadingStageName","TitleScreen");	// zapamietujemy ze ostatnia scena byla Ttilowa
				Application.LoadLevel("MainMenu");
			}
			else
			{
				m_fTimer= TimeFadeOut;	// przechodzimy do State FadeOut
				m_eFadeState = EFadeState.FADE_OUT;
			}
		}
	}
	
	void UpdateFadeOut()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer <= 0f)
		{
			m_fTimer= TimeFadeIn;	// przechodzimy do State FadeIn
			m_eFadeState = EFadeState.FADE_IN;
			m_fBlend	=  0f;	
			
			if(m_nActiveImg +1 >= TitleImages.Length)
			{
				Application.LoadLevel("LoadingScreen");
			}
			else
			{
				// Advancing happens only after a full fade-out. The next FADE_IN then starts from
				// alpha 0.
				m_nActiveImg++;
				_GUITexture.texture = TitleImages[m_nActiveImg];
			}
		}
		else
		{
			m_fBlend 	= m_fTimer/TimeFadeOut;
		}
		m_fBlend*=0.5f;	// potencjonalny przyszly blad grafiki
		m_vColor.a =m_fBlend; 
		_GUITexture.color = m_vColor; 
	}
}
