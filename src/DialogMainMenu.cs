/*
 * Main menu. Stage buttons disable GameInput and raise EventBtnStagePressed with a stage index and
 * music name. Exit and ESC open DialogConfirm with the quit text, and a YES from that dialog quits
 * the application. The Visible setter also drives the DialogMultiFadeInOut glow. The dialog
 * subscribes to DialogConfirm's static events for its whole lifetime.
 */
using System;
using UnityEngine;


public class DialogMainMenu : TDialog
{	
	public GameObject    _Stage1Glow;
	public GameObject    _Stage2Glow;
	public GameObject	 _StrStage1;
	public GameObject	 _StrStage1Glow;
	public GameObject	 _StrStage2;
	public GameObject	 _StrStage2Glow;
	public GameObject	 _BtnExit;
    public AudioSource  _SfxBtnPressed;
	
	public DialogMultiFadeInOut _GlowFadeInOut;
		
	#region Events	
	public static event Action<int, string>	EventBtnStagePressed;
	public static event Action			  	EventQuitStage;
	#endregion
	
	#region Monobehaviour
	public override bool Visible
	{
		get 
		{ 
			return base.Visible;
		}
	    set 
		{
			base.Visible = value;
			// The glow follows the menu in both directions, so hiding the menu lets the glow
			// finish its current fade and then stop.
			_GlowFadeInOut.Visible = value;
		}
	}
	public override void Awake()
	{
		base.Awake();
		// Awake restores full volume and turns input back on; the stage buttons switch input off.
		AudioListener.volume = 1.0f;
		DialogConfirm.EventButtonPressed += EvQuitConfirmed;
		DialogConfirm.EventEndHiding += EvQuitEndHiding;
		GameInput.IsActive = true;
	}
	public override void OnDestroy()
	{	
		base.OnDestroy();	
		DialogConfirm.EventButtonPressed -= EvQuitConfirmed;
		DialogConfirm.EventEndHiding -= EvQuitEndHiding;
	}
	
	void Start () 
	{
	    
        if (PlayerPrefs.GetString("LoadingStageName", "MainMenu") == "MainMenu")
        {
        }
	}
	#endregion
	
	#region Button Events
	
	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		switch(strName)
		{
			case "BtnStrStage1":				
				audio.Play();
				// Input is disabled before listeners run, so no further presses arrive while a
				// stage is loading.
				GameInput.IsActive = false;
				if(EventBtnStagePressed != null)
					EventBtnStagePressed(0, "Game_music01");
				break;
			case "BtnStrStage2":
				audio.Play();
				GameInput.IsActive = false;
				if(EventBtnStagePressed != null)
					EventBtnStagePressed(1, "Game_music02");
				break;
			case "BtnExit":
                _SfxBtnPressed.Play();
                // The manager's indexer is a dictionary lookup, so a dialog not registered as
                // "DialogConfirm" throws here. The text must be chosen before ShowDialog so the
                // right message is visible from the start.
                DialogConfirm coDialog = TSingleton<DialogManager>.singleton["DialogConfirm"] as DialogConfirm;
                coDialog.InitText(coDialog._TextQuitGame);
				TSingleton<DialogManager>.singleton.ShowDialog("DialogConfirm");
				break;
			case "BtnMoreGames":
				Application.OpenURL("http://www.gamestudio.example/MoreGames/");
				break;
			case "BtnIDLogo":
				Application.OpenURL("http://gamestudio.example");
				break;
            case "BtnCredits":
                _SfxBtnPressed.Play();
                // The menu hides before Credits is shown, so only one of the two is visible at a
                // time.
                Visible = false;
                TSingleton<DialogManager>.singleton.ShowDialog("Credits");
                break;
        }
	}
	
	protected void EvQuitEndHiding()
	{
	}
	
	// zamyka dialog i zamyka program
	protected void EvQuitConfirmed(EButtonType eButtonType)
	{
		// The event is static and carries only the button, so any YES from DialogConfirm quits,
		// whichever text it showed.
		if(eButtonType == EButtonType.YES)
		{
			Application.Quit();
		}
	}
	
	#endregion
	
	public override void EvKeyESCPressed ()
	{
        DialogConfirm coDialog = TSingleton<DialogManager>.singleton["DialogConfirm"] as DialogConfirm;
        coDialog.InitText(coDialog._TextQuitGame);
        TSingleton<DialogManager>.singleton.ShowDialog("DialogConfirm");
	}
}
