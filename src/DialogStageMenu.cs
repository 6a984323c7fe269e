/*
 * Runs the stage HUD with record, folder, play, random and main-menu buttons, plus a Fredzel
 * button that shows or hides the GUI. TDialog raycasts touches against the collider list and
 * passes the hit collider's name to ButtonPressed. Presses log Flurry events, toggle glow objects
 * and raise static events for other code. SongsManager events for recording and playback hide the
 * buttons and later restore them. Quitting goes through DialogConfirm, and MonsterManager is
 * paused while it is open.
 */
using UnityEngine;
public class DialogStageMenu : TDialog
{
	/// <summary>
	/// Its HasEmptySlot sets the record button's disabled overlay and decides whether recording
	/// first opens the song selector.
	/// </summary>
	public DialogSongSelector _DialogSlotSelector;

	public DialogInOut _BtnRecordFade;
	public GameObject _BtnRecordGlow;
	public GameObject _BtnRecordDisabled;

	public DialogInOut _BtnFolderFade;
	public GameObject _BtnFolderGlow;

	public DialogInOut _BtnPlayFade;
	public GameObject _BtnPlayGlow;

	public DialogInOut _BtnRandomFade;
	public GameObject _BtnRandomGlow;

	public Animation _AnimShow;

	public static event System.Action EventBtnPlayPressed;
	public static event System.Action EventBtnFolderPressed;
	public static event System.Action EventBtnRandomPressed;
	public static event System.Action EventBtnRecordPressed;
	public static event System.Action EventQuitStage;

	#region Mono Methods
	public override void Awake()
	{
		base.Awake();
		MonsterManager.EventEndLoading +=EvEndLoading;
		SongsManager.EventStartRecording +=EvStartRecording;
		SongsManager.EventStopRecording +=EvStopRecording;
		SongsManager.EventSaveSong +=EvSaveSong;
		SongsManager.EventStopPlayingRecordedSong +=EvStopPlayingRecordedSong;
		SongsManager.EventLoadSongSucceed +=EvLoadSongSucceed;
		DialogSongSelector.EventBtnCloseDialogPressed += EvBtnCloseSongsSelectorPressed;
		DialogSongSelector.EventSlotBtnDeletePressed += EvDeleteSong;
		DialogSongSelector.EventStartRecording += EvBtnRecordPressed;
		// Opens a timed Flurry event named after the scene. OnApplicationPause ends it on pause
		// and starts it again on resume.
		FlurryWrapper.logEvent("Start Stage "+Application.loadedLevelName,true);
	}

	/// <summary>
	/// Removes each handler added in Awake, so the static events stop reaching a destroyed dialog.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		MonsterManager.EventEndLoading -=EvEndLoading;
		SongsManager.EventStartRecording -=EvStartRecording;
		SongsManager.EventStopRecording -=EvStopRecording;
		SongsManager.EventSaveSong -=EvSaveSong;
		SongsManager.EventStopPlayingRecordedSong -=EvStopPlayingRecordedSong;
		SongsManager.EventLoadSongSucceed -=EvLoadSongSucceed;
		DialogSongSelector.EventBtnCloseDialogPressed -= EvBtnCloseSongsSelectorPressed;
		DialogSongSelector.EventSlotBtnDeletePressed -= EvDeleteSong;
		DialogSongSelector.EventStartRecording -= EvBtnRecordPressed;
	}

	void Start()
	{
		// The dialog stays disabled until EvEndLoading enables it.
		_BtnRecordDisabled.SetActive(_DialogSlotSelector.HasEmptySlot == false);
		enabled = false;
	}
	/// <summary>
	/// Each Fredzel animation flips this flag: while true the next press plays GuiShow, and while
	/// false it plays GuiHide. While true, the main-menu button plays GuiShow instead of asking to
	/// quit.
	/// </summary>
	bool m_bOnTop = true;
	#endregion

	#region Events
	/// <summary>
	/// The case strings are collider names from _Buttons, so renaming a button collider in the
	/// scene silently drops its case.
	/// </summary>
	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		switch (strName)
		{
			case "5.BtnMainMenu":
				if (m_bOnTop == false)
				{
					// The handler is added here and removed in EvQuitConfirmed once the user
					// answers. EvKeyESCPressed follows the same path.
					DialogConfirm.EventButtonPressed += EvQuitConfirmed;
					DialogConfirm coDialogConfirm = TSingleton<DialogManager>.singleton["DialogConfirm"] as DialogConfirm;
					coDialogConfirm.InitText(coDialogConfirm._TextQuitStage);
					TSingleton<DialogManager>.singleton.ShowDialog("DialogConfirm");
					// Stays off until the user answers; only a non-YES answer turns it back on.
					MonsterManager.singleton.enabled = false;
					audio.Play();
				}
				else
				{
					// A press during an animation is ignored, so m_bOnTop stays in step with the
					// clip that actually played.
					if (_AnimShow.isPlaying == false)
					{
						_AnimShow.Play("GuiShow");
						m_bOnTop = !m_bOnTop;						
					}
				}
				break;
			case "2.BtnFolder":
				// Each button acts only while its DialogInOut is active. The recording and
				// song-load handlers hide these fades, so presses are dropped during those states.
				if (_BtnFolderFade.IsActive)
				{
					FlurryWrapper.logEvent("BtnFolderPressed",false);
					audio.Play();
					_BtnFolderGlow.SetActive(true);
					_BtnPlayGlow.SetActive(false);
					TSingleton<DialogManager>.singleton.ShowDialog("DialogSongSelector");
					if (EventBtnFolderPressed != null)
					{
						EventBtnFolderPressed();
					}
				}
				break;
			case "4.BtnRandom":
				if (_BtnRandomFade.IsActive)
				{
					FlurryWrapper.logEvent("BtnRandomPressed",false);
					_BtnPlayGlow.SetActive(false);
					// The random and play glows exclude each other: pressing one clears the other
					// and toggles its own.
					_BtnRandomGlow.SetActive(!_BtnRandomGlow.activeSelf);
					audio.Play();
					if (EventBtnRandomPressed != null)
					{
						EventBtnRandomPressed();
					}
				}
				break;
			case "1.BtnRecord":
				// EvBtnRecordPressed also handles DialogSongSelector.EventStartRecording, so both
				// entry points share one path.
				EvBtnRecordPressed();
				break;
			case "3.BtnPlayScripted":
				if (_BtnPlayFade.IsActive)
				{
					FlurryWrapper.logEvent("BtnPlayScriptedPressed",false);
					_BtnRandomGlow.SetActive(false);
					_BtnPlayGlow.SetActive(!_BtnPlayGlow.activeSelf);
					if (EventBtnPlayPressed != null)
					{
						EventBtnPlayPressed();
					}
				}
				break;
			case "Fredzel":
				if (_AnimShow.isPlaying == false)
				{
					if (m_bOnTop)
					{
						_AnimShow.Play("GuiShow");
					}
					else
					{
						_AnimShow.Play("GuiHide");
					}
					m_bOnTop = !m_bOnTop;					
				}
				break;
		}
	}
	public void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			FlurryWrapper.endTimedEvent("Start Stage "+Application.loadedLevelName);	
			FlurryWrapper.logEvent("Left Stage "+Application.loadedLevelName,false);
		}
		else
		{
			FlurryWrapper.logEvent("Start Stage "+Application.loadedLevelName,true);
		}
	}

	void EvBtnRecordPressed()
	{
		if (_BtnRecordFade.IsActive)
		{
			FlurryWrapper.logEvent("BtnRecordPressed",false);
			audio.Play();
			_BtnPlayGlow.SetActive(false);
			if (EventBtnRecordPressed != null)
			{
				EventBtnRecordPressed();
			}
			// EventBtnRecordPressed has already fired whatever the slot count. With no empty slot,
			// the selector opens with DeleteSongToRecord set and the folder glow on.
			if (_DialogSlotSelector.HasEmptySlot == false)
			{
				_DialogSlotSelector.DeleteSongToRecord = true;
				_BtnFolderGlow.SetActive(true);
				TSingleton<DialogManager>.singleton.ShowDialog("DialogSongSelector");
			}
		}
	}

	/// <summary>
	/// While recording, the play, random and folder buttons are hidden and their glows are off,
	/// leaving only record with its animated glow. EvStopRecording shows them again and turns the
	/// folder glow on.
	/// </summary>
	void EvStartRecording(float fRecFrequance)
	{
		_BtnRecordGlow.SetActive(true);
		_BtnRecordGlow.animation.Play();
		_BtnPlayFade.Visible = false;
		_BtnPlayGlow.SetActive(false);
		_BtnRandomFade.Visible = false;
		_BtnRandomGlow.SetActive(false);
		_BtnFolderFade.Visible = false;
		_BtnFolderGlow.SetActive(false);
	}

	void EvStopRecording(float fTime)
	{
		_BtnRecordGlow.SetActive(false);
		_BtnRecordGlow.animation.Stop();
		_BtnPlayFade.Visible = true;
		_BtnPlayGlow.SetActive(false);
		_BtnRandomFade.Visible = true;
		_BtnRandomGlow.SetActive(false);
		_BtnFolderFade.Visible = true;
		_BtnFolderGlow.SetActive(true);
	}

	public void EvEndLoading()
	{
		enabled = true;
		_AnimShow.Play();
	}

	public override void EvKeyESCPressed()
	{
		DialogConfirm.EventButtonPressed += EvQuitConfirmed;
		DialogConfirm coDialogConfirm = TSingleton<DialogManager>.singleton["DialogConfirm"] as DialogConfirm;
		coDialogConfirm.InitText(coDialogConfirm._TextQuitStage);
		TSingleton<DialogManager>.singleton.ShowDialog("DialogConfirm");
		MonsterManager.singleton.enabled = false;
		audio.Play();
	}
	
	/// <summary>
	/// YES raises EventQuitStage, and any other answer re-enables MonsterManager. In both cases the
	/// handler removes itself, so a later confirm dialog is not routed here.
	/// </summary>
	protected void EvQuitConfirmed(EButtonType eButtonType)
	{
		if (eButtonType == EButtonType.YES)
		{
			if (EventQuitStage != null)
			{
				EventQuitStage();
			}
		}
		else
		{
			MonsterManager.singleton.enabled = true;
		}

		DialogConfirm.EventButtonPressed -= EvQuitConfirmed;
	}

	void EvBtnCloseSongsSelectorPressed()
	{
		_BtnFolderGlow.SetActive(false);
	}

	void EvSaveSong(int nStageID, int nSlotIndex)
	{
		// Re-checks the selector after a save, since that save may have filled the last empty
		// slot.
		_BtnRecordDisabled.SetActive(_DialogSlotSelector.HasEmptySlot == false);
	}

	void EvDeleteSong(int nSlotIndex)
	{
		// A delete clears the overlay directly, unlike EvSaveSong, which re-checks HasEmptySlot.
		_BtnRecordDisabled.SetActive(false);
	}

	void EvLoadSongSucceed(int nStageID, int nSlot)
	{
		_BtnFolderGlow.SetActive(false);
		// Unlike recording, playback also hides the record button, until EvStopPlayingRecordedSong
		// shows all four again.
		_BtnRecordFade.Visible = false;
		_BtnPlayFade.Visible = false;
		_BtnPlayGlow.SetActive(false);
		_BtnRandomFade.Visible = false;
		_BtnRandomGlow.SetActive(false);
		_BtnFolderFade.Visible = false;
		_BtnFolderGlow.SetActive(false);
	}

	void EvStopPlayingRecordedSong()
	{
		_BtnRecordFade.Visible = true;
		_BtnPlayFade.Visible = true;
		_BtnPlayGlow.SetActive(false);
		_BtnRandomFade.Visible = true;
		_BtnRandomGlow.SetActive(false);
		_BtnFolderFade.Visible = true;
		_BtnFolderGlow.SetActive(false);
	}
	#endregion
}
