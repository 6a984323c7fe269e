/*
 * Fetches a news banner. Start, and every resume while no texture has arrived, call StartLoading,
 * which uses only the Android addresses. When the network is reachable it downloads a version
 * number first. A new version starts the texture and link downloads side by side. The texture goes
 * onto _Board's material and raises EventTextureDownloaded with the version. Failures reset the
 * version to -1 and raise EventTextureFailDownloaded.
 */
using UnityEngine;
using System.Collections;

public class IDNews : MonoBehaviour {
	
	public	Renderer	_Board;
	
	bool	m_bTextureDownloaded;

	public string	_TextureAdressiOS;
	public string	_TextureAdressAndroid;

	public string	_iOSNewsVersionAdress;
	public string	_AndroidNewsVersionAdress;
	
	public string	_IOSLink;
	public string	_AndroidLink;
	
	public string	_TESTNewsVersionAdress;
	public string	_TESTTextureAdress;
	public string	_TESTIOSLink;
	
	string	m_strIOSRedirect = "www.newsstudio.example";
	
	/// <summary>
	/// Holds -1 until a version is parsed, and again after any failure. EvBtnBannerPressed uses it
	/// as the gate for opening the link.
	/// </summary>
	int		m_nNewsVersion = -1;
	public int NewsVersion
	{
		get{return m_nNewsVersion;}
	}
	
	public static event System.Action<int>	EventTextureDownloaded;
	public static event System.Action		EventTextureFailDownloaded;
	
	#region Mono Methods
	void Start() 
	{
		StartLoading();
	}
	
	void Awake()
	{
		DialogNews.EventBtnBannerPressed += EvBtnBannerPressed;
	}
	
	void OnDestroy()
	{
		DialogNews.EventBtnBannerPressed -= EvBtnBannerPressed;
	}
	void OnApplicationPause(bool bPause)
	{
		if(bPause == false)
		{
			if(m_bTextureDownloaded == false)	// jescze nie udalo sie sciagnac newsa;
			{
				StartLoading();
			}
		}
	}
	#endregion
	
	#region Methods
	void StartLoading()
	{
		StartLoadingAndroid();
	}
	
	void StartLoadingAndroid()
	{
		if(_TextureAdressAndroid != string.Empty)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)	// No internet connection
			{
				if(EventTextureFailDownloaded != null)
				{
					EventTextureFailDownloaded();
				}
			}
			else
			{
				StartCoroutine( DownloadNewsVersion(_AndroidNewsVersionAdress) );
			}
		}
	}
	
	IEnumerator DownloadNewsVersion(string strUrl)
	{
		// Adding the current time makes each request URL differ, for example "...?dummy=12.5", so
		// a cached reply is not reused.
		strUrl += "?dummy="+Time.time;	// no chace
		WWW	www = new WWW(strUrl);
		yield return www;
		if(www.error != null)
		{
			print("No text file with version number "+strUrl+" Error = "+www.error);
			if(EventTextureFailDownloaded != null)
			{
				EventTextureFailDownloaded();
			}
		}
		else
		{
			try
			{
				// Text that is not an integer throws here. The catch resets the version and raises
				// the failure event.
				int nDownloadedVersion = int.Parse(www.text) ;
				// A repeated version starts no downloads and raises no event.
				if(nDownloadedVersion != m_nNewsVersion)	// it is new News
				{
					m_nNewsVersion = nDownloadedVersion;	// zapamietujemy wersje newsa;
					
					StartCoroutine( DownloadTexture(_TextureAdressAndroid));
					StartCoroutine( DownloadNewsLink(_AndroidLink));
				}
			}
			catch(System.Exception e)
			{
				m_nNewsVersion = -1;
				print("Error = "+e.Message+"\nNiepoprawna zawartosc pliku txt z "+strUrl+" = "+www.text);
				if(EventTextureFailDownloaded != null)
				{
					EventTextureFailDownloaded();
				}
			}
		}
		www = null;
		yield return null;
	}
	
	IEnumerator DownloadNewsLink(string strUrl)
	{
		strUrl += "?dummy="+Time.time;	// no chace
		WWW	www = new WWW(strUrl);
		yield return www;
		if(www.error == null)
		{
			m_strIOSRedirect =	www.text;	
		}
		else
		{
			// A failed link download blocks banner presses, even if the texture already arrived.
			m_nNewsVersion = -1;
			if(EventTextureFailDownloaded != null)
			{
				EventTextureFailDownloaded();
			}
		}
		www = null;
		yield return null;
	}
	
	IEnumerator DownloadTexture(string strUrl)
	{
		strUrl += "?dummy="+Time.time;	// no chace
		WWW	www = new WWW(strUrl);
		yield return www;
		if(www.error != null)
		{
			m_nNewsVersion = -1;
			print("No texture to download from "+strUrl);
			if(EventTextureFailDownloaded != null)
			{
				EventTextureFailDownloaded();
			}
		}
		else
		{
			Texture2D	texture = www.texture;
			_Board.material.SetTexture("_MainTex", texture);
			// Once set, resuming the app no longer triggers a reload.
			m_bTextureDownloaded = true;
			if(EventTextureDownloaded != null)
			{
				EventTextureDownloaded(m_nNewsVersion);
			}
		}
		www = null;
		yield return null;
	}
	#endregion
	
	#region Events
	void EvBtnBannerPressed()
	{
		if(m_nNewsVersion != -1)
		{
			Application.OpenURL(m_strIOSRedirect);
		}
	}
	#endregion
}
