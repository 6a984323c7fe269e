using UnityEngine;

public class AdMobAdapter : MonoBehaviour
{
	public AdMobBannerType _iPadBannerType;
	public AdMobBannerType _iPhoneBannerType;
	public AdMobBannerType _AndroidBannerType;
		
    public AdMobAdPosition adPosition = AdMobAdPosition.BottomCenter;    
    public string iPadId = string.Empty;
    public string iPhoneId = string.Empty;
    public string _AndroidId = string.Empty;
  

	private bool m_bBannerCreated;

	public static event System.Action EventStartAdMob;
	
	private void Awake()
	{
		DialogStageBanner.EventBannerDestroyed += EvBannerDestroyed;
		CreateBanner();

		DonateMonster.EventDonateBought += EvBannerDestroyed;
		DialogStageBanner.EventQuitStage += EvQuitStage;
		DialogStageMenu.EventQuitStage += EvQuitStage;
	}	
	
	private void OnDestroy()
	{
		DialogStageBanner.EventBannerDestroyed -= EvBannerDestroyed;
	    if(m_bBannerCreated)
		{
			AdMobAndroid.destroyBanner();
		}
		DonateMonster.EventDonateBought -= EvBannerDestroyed;
		DialogStageBanner.EventQuitStage -= EvQuitStage;
		DialogStageMenu.EventQuitStage -= EvQuitStage;
	}
	
	private void EvQuitStage()
	{
		Destroy(gameObject);
	}
	
	private void CreateBanner()
	{
		#if UNITY_ANDROID
		m_bBannerCreated = true;
		AdMobAndroid.init(_AndroidId);
		AdMobAndroid.createBanner(AdMobAndroidAd.smartBanner,AdMobAdPlacement.BottomCenter);
		if(EventStartAdMob != null)
		{
			EventStartAdMob();
		}
		#endif
	}
	private void EvBannerDestroyed()
	{
		#if UNITY_ANDROID
		if(m_bBannerCreated)
		{
			AdMobAndroid.destroyBanner();	
			m_bBannerCreated = false;
		}
		#endif
		
		Destroy(gameObject);
	}
}
