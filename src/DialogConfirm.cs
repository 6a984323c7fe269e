/*
 * Confirmation dialog with YES and NO buttons. Callers choose one of three message objects with
 * InitText and then show it. A press raises the static EventButtonPressed with the choice, hides
 * the dialog and plays its sound. EventEndHiding fires once the hide finishes. The dialog also
 * closes itself when SongsManager stops recording.
 */
using System;
using UnityEngine;

public class DialogConfirm : TDialog
{	
	public GameObject _TextDeleteSong;
	public GameObject _TextQuitStage;
	public GameObject _TextQuitGame;
	
	#region Events
	/// <summary>
	/// Called when dialog button is pressed.
	/// </summary>
	public static event Action<EButtonType> EventButtonPressed;
	/// <summary>
	/// Called when dialog ends hiding.
	/// </summary>
	public static event Action		  EventEndHiding;
	#endregion
	
	#region Monobehaviour
	public override void Awake()
	{
		base.Awake();
		// SongsManager's event is static, so the handler is removed again in OnDestroy; otherwise
		// a destroyed dialog would stay subscribed.
		SongsManager.EventStopRecording += EvEndRecording;
	}
	public override void OnDestroy()
	{	
		base.OnDestroy();	
		SongsManager.EventStopRecording -= EvEndRecording;
	}
	#endregion
	
	#region Events
	public override void  EvKeyESCPressed()
	{
			if(IsActive)
			{
				// ESC counts as NO, and only while the dialog is active, so a half-shown or hiding
				// dialog ignores it.
				ButtonPressed("NO", 0, Vector3.zero, null);
			}
	}

	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{	
		switch(strName)
		{
			case "YES":		
				// Subscribers get the choice before hiding starts, so the dialog still reports
				// itself as visible while they run.
				if(EventButtonPressed != null)
				{
					EventButtonPressed(EButtonType.YES);
				}
				Visible = false;
				audio.Play();
				break;
				
			case "NO":
				if(EventButtonPressed != null)
				{
					EventButtonPressed(EButtonType.NO);
				}
				Visible = false;
				audio.Play();
				break;
		}
	}
	#endregion	
	
	/// <summary>
	/// Turns all three messages off and then the given one on. Pass one of the three fields, or
	/// none of them stays visible.
	/// </summary>
	public void InitText(GameObject coText)
	{
		 _TextDeleteSong.SetActive(false);
		 _TextQuitGame.SetActive(false);
		 _TextQuitStage.SetActive(false);
		
		coText.SetActive(true);
	}
	
	public override void EvEndHiding()
	{
		base.EvEndHiding();
		// Runs after the base hiding logic, so listeners act once the dialog is fully hidden.
		if(EventEndHiding != null)
		{
			EventEndHiding();
		}
	}
	
	private void EvEndRecording(float fTime)
	{		
		Visible = false;
	}	



}
