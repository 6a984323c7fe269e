/*
 * When the previous scene stored in PlayerPrefs is the title screen, shows an image over a
 * background. First the image fades out over TimeFadeOut, then the background fades over another
 * TimeFadeOut, and then the object destroys itself. From any other scene the object is destroyed
 * at once.
 */
using UnityEngine;

public class FromTitileScreen : MonoBehaviour {
	
	public	Texture		TitleImage;
	public	Texture		TitleBackground;

	public	GUITexture	_GUITextureImage;
	public	GUITexture	_GUITextureBgrnd;
	
	public	float	TimeFadeOut= 1f;
	
	float	m_fBlend =1f ;
	float	m_fBlendWhite =1f ;
	
	float	m_fTimer; 
	float	m_fTimerWhite; 
	bool	m_bUpdateWhite = false;
	
	Color	m_vColor = new Color(1f, 1f, 1f, 1f);
	void Awake () 
	{
		if(PlayerPrefs.GetString("LoadingStageName","MainMenu") == "TitleScreen")	// sprawdazmy czy poprzednia scena nie jest Titilowa
		{
			m_fTimer = TimeFadeOut;
			m_fTimerWhite = TimeFadeOut;		// fade out White
			// Makes a screen-wide square centred vertically. For a 640×960 screen the y offset is
			// (960−640)/2 = 160.
			_GUITextureImage.pixelInset	= new Rect(0,(Screen.height - Screen.width)/2 ,Screen.width	,Screen.width);
			_GUITextureBgrnd.pixelInset	= new Rect(0,(Screen.height - Screen.width)/2 ,Screen.width	,Screen.width);
			
			m_vColor = _GUITextureImage.color; 
			_GUITextureImage.color = m_vColor; 
			_GUITextureBgrnd.color = m_vColor; 
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	void Update()
	{
		UpdateFadeOut();
		if(m_bUpdateWhite)
		{
			UpdateFadeOutWhite();
		}
		
		m_vColor.a = m_fBlendWhite; 
		_GUITextureBgrnd.color = m_vColor; 
		
		m_vColor.a = m_fBlend; 
		_GUITextureImage.color = m_vColor; 
	}
	
	void UpdateFadeOut()
	{
		m_fTimer -= Time.deltaTime;
		if(m_fTimer <= 0f)
		{
			m_fTimer	=  0f;	
			m_fBlend	=  0f;	
			m_bUpdateWhite	= true;
		}
		else
		{
			// With TimeFadeOut 1 and 0.25 s left, alpha is 0.25. The background starts fading only
			// after the image reaches 0.
			m_fBlend 	= m_fTimer/TimeFadeOut;
		}
	}
	void UpdateFadeOutWhite()
	{
		m_fTimerWhite -= Time.deltaTime;
		if(m_fTimerWhite <= 0f)
		{
			m_fTimerWhite	=  0f;	
			m_fBlendWhite	=  0f;	
			
			Destroy(gameObject);
		}
		else
		{
			m_fBlendWhite 	= m_fTimerWhite/TimeFadeOut;
		}
	}
}
