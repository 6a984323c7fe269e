/*
 * News dialog. Each launch increments a counter stored in PlayerPrefs. When a news texture is
 * downloaded whose version differs from the stored one, the dialog shows itself from the fifth
 * launch on and stores that version. Banner and exit presses raise static events, and every
 * finished hide reopens the main menu.
 */
using System;
using UnityEngine;


public class DialogNews : TDialog
{	
	#region Events	
	public static event Action			  	EventBtnBannerPressed;
	public static event Action			  	EventBtnExitPressed;
	#endregion
	private int m_nNumEntered = 0;
	
	#region Monobehaviour	
	public override void Awake()
	{
		base.Awake();
		IDNews.EventTextureDownloaded += EvTextureDownloaded;
		// Counted once per Awake, so each scene load that creates this dialog adds one entry.
		m_nNumEntered = PlayerPrefs.GetInt("NumGameEntered", 0);
		m_nNumEntered++;
		PlayerPrefs.SetInt("NumGameEntered", m_nNumEntered);
	}
	public override void OnDestroy()
	{	
		base.OnDestroy();	
		IDNews.EventTextureDownloaded -= EvTextureDownloaded;
	}
	#endregion
	
	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		switch(strName)
		{
			case "Banner":
				if(EventBtnBannerPressed != null)
				{
					EventBtnBannerPressed();
				}				
				break;
			case "BtnExit":
				if(EventBtnExitPressed != null)
				{
					EventBtnExitPressed();
				}			
				Visible = false;
				break;
		}
	}
	
	public override void EvEndHiding() {
		base.EvEndHiding();
		// The main menu appears after every hide, whether the dialog closed through exit, ESC or
		// other code.
		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
	}
	
	public override void  EvKeyESCPressed()
	{
		// ESC behaves like BtnExit, but only while the dialog is fully active.
		if(IsActive)
		{		
			if(EventBtnExitPressed != null)
			{
				EventBtnExitPressed();
			}			
			Visible = false;
		}
	}
	
	private void EvTextureDownloaded(int nVersion)
	{
		if(m_nNumEntered >= 5)
		{
			// The key must stay exactly as written, or stored versions are lost; -1 means no
			// version has been seen.
			if(PlayerPrefs.GetInt("NewsVesrion", -1) != nVersion)
			{
				TSingleton<DialogManager>.singleton.ShowDialog("DialogNews");
				PlayerPrefs.SetInt("NewsVesrion", nVersion);
			}
		}
	}
}
