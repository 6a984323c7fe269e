/*
 * Shows a monster whose textures change after a donation made through Google Play billing.
 * Touching its collider starts the purchase. A success event for the donation product saves the
 * time, switches to the rich textures and raises EventDonateBought, which AdMobAdapter uses to
 * remove its banner. After _NumDaysResetDonation days since the last donation, Awake moves to the
 * next texture set and returns to the poor look, and both changes are saved in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DonateMonster : MonoBehaviour
{	
	[System.Serializable]
	public class MonsterSet
	{
		public Texture2D _Poor;
		public Texture2D _PoorHat;
		public Texture2D _Rich;
		public Texture2D _RichHat;
	}
	
	
	public static event System.Action EventDonateBought;
	
	public Collider _Collider;
	public string _PurchaseProductID;
	public int _NumDaysResetDonation;
	public Renderer _MonsterRenderer;
	public Renderer _HatRenderer;
	public MonsterSet[] _MonstersSet;
	
	private int m_nLastSetIndex;
	private bool m_bWasDonation;
	
	private void Awake()
	{
		GameInput.EventTouchDown += EvTouchDown;
		m_nLastSetIndex = PlayerPrefs.GetInt("LastSetIndex", 0);
		m_bWasDonation  = PlayerPrefs.GetInt("WasDonation", 0) == 0 ? false : true;
		// A non-positive _NumDaysResetDonation turns rotation off, so the rich look stays.
		// Example: with 3 sets, index 2, a 7-day reset and 8 days passed, the index wraps to 0 and
		// set 0's poor textures show.
		if(m_bWasDonation && _NumDaysResetDonation > 0)
		{
			if(Util.GetPassedTimeSinceLastTime("LastDonation").TotalDays >= _NumDaysResetDonation)
			{
				m_nLastSetIndex++;
				if(m_nLastSetIndex >= _MonstersSet.Length)
				{
					m_nLastSetIndex = 0;
				}	
				m_bWasDonation  = false;
				PlayerPrefs.SetInt("WasDonation", 0);
				PlayerPrefs.SetInt("LastSetIndex", m_nLastSetIndex);
			}		
		}
		
		InitMonsterSet(m_nLastSetIndex,m_bWasDonation);
		GoogleIABManager.purchaseSucceededEvent += EvPurchaseSuccesfull;
	}
	
	private void OnDestroy()
	{
		GameInput.EventTouchDown -= EvTouchDown;
		GoogleIABManager.purchaseSucceededEvent -= EvPurchaseSuccesfull;
	}
	
	
	private void InitMonsterSet(int nSetIndex,bool bWasDonation)
	{
		// Poor looks until a donation, rich ones after it.
		MonsterSet coSet = _MonstersSet[nSetIndex];
		// Renderer.material gives this renderer its own material copy, so only this monster's
		// textures change.
		_MonsterRenderer.material.mainTexture = bWasDonation ? coSet._Rich : coSet._Poor;
		_HatRenderer.material.mainTexture = bWasDonation ? coSet._RichHat : coSet._PoorHat;
	}
	
	
	private void EvTouchDown(int nID)
	{
		Ray coRay = Camera.main.ScreenPointToRay(GameInput.GetPosition(nID)); 
	    RaycastHit coHit;
	  
		// Collider.Raycast tests only this collider, so objects in front of it do not block the
		// touch.
		if(_Collider.Raycast(coRay,out coHit,Mathf.Infinity))
		{
			EvInAppPressed();
		}
	}
	
	
	private void EvInAppPressed()
	{
		FlurryWrapper.logEvent("Donation Pressed");
		// Nothing changes here; the result arrives later through purchaseSucceededEvent.
		GoogleIAB.purchaseProduct(_PurchaseProductID);
	}
	private void EvPlayerDonatedSucces(string strPurchaseID)
	{
		Debug.Log("Zakupilem produkt " + strPurchaseID);
		Util.SaveTime("LastDonation",DateTime.Now);
		// A repeat donation saves the new time and raises the event again, but leaves the textures
		// as they are.
		if(!m_bWasDonation)
		{
			m_bWasDonation = true;
			PlayerPrefs.SetInt("WasDonation", 1);
			InitMonsterSet(m_nLastSetIndex,m_bWasDonation);
		}
		
		if(EventDonateBought != null)
		{
			EventDonateBought();
		}
	}
	
  private void EvPurchaseSuccesfull( GooglePurchase purchase )  
  {
		// Success events for any other product are ignored.
		switch( purchase.productId )
        {
			case "pl.lorlarix.JellyBand.Donation":
			EvPlayerDonatedSucces(purchase.productId);
		    break;
	    }
  }
  
  /// <summary>
  /// The handlers from here on only write what they receive to the log.
  /// </summary>
  private void billingSupportedEvent()
  {
    Debug.Log( "billingSupportedEvent" );
  }

  
  private void billingNotSupportedEvent( string error )
  {
    Debug.Log( "billingNotSupportedEvent: " + error );
  }

  
  private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
  {
    Debug.Log( "queryInventorySucceededEvent" );
    Prime31.Utils.logObject( purchases );
    Prime31.Utils.logObject( skus );
  }
  
  
  private void queryInventoryFailedEvent( string error )
  {
    Debug.Log( "queryInventoryFailedEvent: " + error );
  }
  
  private void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
  {
    Debug.Log( "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature );
  }
  
  
  private void purchaseFailedEvent( string error )
  {
    Debug.Log( "purchaseFailedEvent: " + error );
  }
  
  
  private void consumePurchaseSucceededEvent( GooglePurchase purchase )
  {
    Debug.Log( "consumePurchaseSucceededEvent: " + purchase );
  }
  
  
  private void consumePurchaseFailedEvent( string error )
  {
    Debug.Log( "consumePurchaseFailedEvent: " + error );
  }
}
