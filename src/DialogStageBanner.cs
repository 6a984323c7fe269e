/*
 * Runs the stage's banner dialog and the quit-stage prompt. Fifteen seconds after Awake, it
 * subscribes to the AdMob received-ad event and creates the ad adapter, unless PlayerPrefs records
 * a donation. While an ad is reported visible, the banner mesh is hidden and taps no longer open
 * the banner link. Escape opens the confirm dialog. Answering yes marks the stage as quitting and
 * raises EventQuitStage, while answering no resumes MonsterManager.
 */
using UnityEngine;
using System.Collections;

public class DialogStageBanner : TDialog
{
	static public event System.Action EventBannerCreated;
	static public event System.Action EventBannerDestroyed;

	static public event System.Action EventQuitStage;

	public WWWTexture1 _Banner;

	public GameObject _AdMobAdapter;

	public bool _BannerOnBottom = true;

	public MeshRenderer _BannerMeshRenderer;

	bool m_bAdMobActive = false;

	/// <summary>
	/// Set while an ad is reported shown. It hides the banner mesh and disables the banner link.
	/// </summary>
	bool m_biAdsVisible = false;

	/// <summary>
	/// Once set, an ad-hidden report no longer brings the banner mesh back.
	/// </summary>
	bool m_bQuitStage;

	public override void Awake()
	{
		base.Awake();

		DonateMonster.EventDonateBought += EvDonationBought;

		DialogStageMenu.EventQuitStage += EvQuitStage;

		StartCoroutine(DelayShowBanner(true, 15f));
	}

	public override void OnDestroy()
	{
		DonateMonster.EventDonateBought -= EvDonationBought;

		DialogStageMenu.EventQuitStage -= EvQuitStage;

		AdMobAndroidManager.receivedAdEvent -= adMobDidShow;
	}

	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		if (!m_biAdsVisible && Application.internetReachability != NetworkReachability.NotReachable)
		{
			Application.OpenURL(_Banner.BannerUrl);
		}

		// Every touch is reported as handled, whether or not the link was opened.
		return true;
	}

	public void adDidShow(bool bShowed)
	{
		if (bShowed)
		{
			m_biAdsVisible = bShowed;
			_BannerMeshRenderer.enabled = false;
		}
		else if (!m_bQuitStage)
		{
			m_biAdsVisible = false;
			_BannerMeshRenderer.enabled = true;
		}
	}

	public void adMobDidShow()
	{
		m_biAdsVisible = true;
		_BannerMeshRenderer.enabled = false;
	}

	public override void EvKeyESCPressed()
	{
		DialogConfirm.EventButtonPressed += EvQuitConfirmed;
		DialogConfirm coDialogConfirm = TSingleton<DialogManager>.singleton["DialogConfirm"] as DialogConfirm;
		coDialogConfirm.InitText (coDialogConfirm._TextQuitStage);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogConfirm");
		// Monsters are paused while the prompt is open. Only a "no" answer re-enables them here.
		MonsterManager.singleton.enabled = false;
	}

	protected void EvQuitConfirmed(EButtonType eButtonType)
	{
		if (eButtonType == EButtonType.YES)
		{
			EvQuitStage();
			
			if (EventQuitStage != null)
				EventQuitStage();
		}
		else
		{
			MonsterManager.singleton.enabled = true;
		}

		// Unsubscribing after any answer keeps one subscription per prompt.
		DialogConfirm.EventButtonPressed -= EvQuitConfirmed;
	}

	void EvQuitStage()
	{
		m_bQuitStage = true;
	}

	public void ShowBanner(bool bVisible)
	{
		if (bVisible)
		{
			// A stored WasDonation value other than 0 skips creating the ad adapter, and
			// EventBannerCreated is not raised.
			if (PlayerPrefs.GetInt("WasDonation", 0) == 0)
			{
				Instantiate(_AdMobAdapter);
				if (EventBannerCreated != null)
					EventBannerCreated();
			}
		}
		else 
		{
			if (EventBannerDestroyed != null)
				EventBannerDestroyed();
		}
	}

	IEnumerator DelayShowBanner(bool bVisible, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		AdMobAndroidManager.receivedAdEvent += adMobDidShow;

		ShowBanner(bVisible);
	}

	void EvDonationBought ()
	{

	}
}
