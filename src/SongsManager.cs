using UnityEngine;
using System;
using System.IO;

/// <summary>
/// One in each stage: records songs, has MonsterManager save and load them, replays them once or
/// looped, and deletes them. The stage id is Application.loadedLevel, as in DialogSongSelector.
/// </summary>
public class SongsManager : MonoBehaviour {

	#region Events
	public static Action<float> EventStartRecording;
	public static Action<float> EventStopRecording;
	public static Action<int, int> EventSaveSong;
	public static Action<int, int, float> EventSaveSongSucceed;
	public static Action<int, int, float> EventLoadSong;
	public static Action<int, int> EventLoadSongSucceed;
	public static Action<bool> EventStartPlayingRecordedSong;
	public static Action EventStopPlayingRecordedSong;
	#endregion

	#region Variables
	// How often, in seconds, the monsters look at their slot while recording.
	public float	_RecordDeltaTime = 0.1f;

	private int		m_nStageID;
	private bool	m_bRecording;
	private bool	m_bPlaying;
	private bool	m_bLoop;
	private float	m_fStartTime;
	// Length of the song the monsters hold, the last one recorded or loaded.
	private float	m_fSongLength;
	#endregion

	#region Private Methods
	void Awake () {
		m_nStageID = Application.loadedLevel;

		DialogStageMenu.EventBtnRecordPressed += EvBtnRecordPressed;
		DialogStageMenu.EventBtnPlayPressed += EvBtnPlayPressed;
		DialogStageMenu.EventBtnRandomPressed += StopPlaying;
		DialogNowPlaying.EventBtnStopPlayingPressed += StopPlaying;
		DialogSongSelector.EventEnteredNameForNewSong += EvEnteredNameForNewSong;
		DialogSongSelector.EventSlotBtnPlayPressed += EvSlotBtnPlayPressed;
		DialogSongSelector.EventSlotBtnDeletePressed += EvSlotBtnDeletePressed;
		MonsterManager.EventSaveSongToFileSucceed += EvSaveSongToFileSucceed;
		MonsterManager.EventSaveSongToFileFailed += EvSaveSongToFileFailed;
		MonsterManager.EventLoadSongFromFileSucceed += EvLoadSongFromFileSucceed;
		MonsterManager.EventLoadSongFromFileFailed += EvLoadSongFromFileFailed;
	}

	void OnDestroy () {
		DialogStageMenu.EventBtnRecordPressed -= EvBtnRecordPressed;
		DialogStageMenu.EventBtnPlayPressed -= EvBtnPlayPressed;
		DialogStageMenu.EventBtnRandomPressed -= StopPlaying;
		DialogNowPlaying.EventBtnStopPlayingPressed -= StopPlaying;
		DialogSongSelector.EventEnteredNameForNewSong -= EvEnteredNameForNewSong;
		DialogSongSelector.EventSlotBtnPlayPressed -= EvSlotBtnPlayPressed;
		DialogSongSelector.EventSlotBtnDeletePressed -= EvSlotBtnDeletePressed;
		MonsterManager.EventSaveSongToFileSucceed -= EvSaveSongToFileSucceed;
		MonsterManager.EventSaveSongToFileFailed -= EvSaveSongToFileFailed;
		MonsterManager.EventLoadSongFromFileSucceed -= EvLoadSongFromFileSucceed;
		MonsterManager.EventLoadSongFromFileFailed -= EvLoadSongFromFileFailed;
	}

	// A looped song starts over after its length; a saved one stops.
	void Update () {
		if (m_bPlaying && Time.time - m_fStartTime >= m_fSongLength) {
			if (m_bLoop) {
				StartPlaying(true);
			}
			else {
				StopPlaying();
			}
		}
	}

	private void StartPlaying (bool bLoop) {
		m_bPlaying = true;
		m_bLoop = bLoop;
		m_fStartTime = Time.time;
		if (EventStartPlayingRecordedSong != null) {
			EventStartPlayingRecordedSong(bLoop);
		}
	}

	private void StopPlaying () {
		if (m_bPlaying) {
			m_bPlaying = false;
			if (EventStopPlayingRecordedSong != null) {
				EventStopPlayingRecordedSong();
			}
		}
	}

	private string GetKey (string strName, int nSlot) {
		return strName + "_" + m_nStageID + "_" + nSlot;
	}

	/// <summary>
	/// Stops a recording, or starts one when a slot is free. With none free DialogStageMenu opens
	/// the selector to delete a song, and the press comes again once one is deleted.
	/// </summary>
	private void EvBtnRecordPressed () {
		StopPlaying();

		if (m_bRecording) {
			m_bRecording = false;
			m_fSongLength = Time.time - m_fStartTime;
			if (EventStopRecording != null) {
				EventStopRecording(m_fSongLength);
			}
		}
		else if ((TSingleton<DialogManager>.singleton["DialogSongSelector"] as DialogSongSelector).HasEmptySlot) {
			m_bRecording = true;
			m_fStartTime = Time.time;
			if (EventStartRecording != null) {
				EventStartRecording(_RecordDeltaTime);
			}
		}
	}

	// Play scripted: a looped replay of the song the monsters hold, or its end.
	private void EvBtnPlayPressed () {
		if (m_bPlaying) {
			StopPlaying();
		}
		else if (m_fSongLength > 0) {
			StartPlaying(true);
		}
	}

	private void EvEnteredNameForNewSong (int nSlot) {
		if (EventSaveSong != null) {
			EventSaveSong(m_nStageID, nSlot);
		}
	}

	private void EvSaveSongToFileSucceed (int nStageID, int nSlot) {
		PlayerPrefs.SetFloat(GetKey("SongLength", nSlot), m_fSongLength);
		if (EventSaveSongSucceed != null) {
			EventSaveSongSucceed(nStageID, nSlot, m_fSongLength);
		}
	}

	private void EvSaveSongToFileFailed (string strError, int nStageID, int nSlot) {
		Debug.LogWarning("Song " + nStageID + "_" + nSlot + " not saved: " + strError);
	}

	private void EvSlotBtnPlayPressed (int nSlot, float fSongLength, string strSongName) {
		StopPlaying();
		if (EventLoadSong != null) {
			EventLoadSong(m_nStageID, nSlot, fSongLength);
		}
	}

	private void EvLoadSongFromFileSucceed (int nStageID, int nSlot, float fSongLength) {
		m_fSongLength = fSongLength;
		if (EventLoadSongSucceed != null) {
			EventLoadSongSucceed(nStageID, nSlot);
		}
		StartPlaying(false);
	}

	private void EvLoadSongFromFileFailed (string strError, int nStageID, int nSlot) {
		Debug.LogWarning("Song " + nStageID + "_" + nSlot + " not loaded: " + strError);
	}

	private void EvSlotBtnDeletePressed (int nSlot) {
		PlayerPrefs.DeleteKey(GetKey("SongLength", nSlot));
		PlayerPrefs.DeleteKey(GetKey("SongName", nSlot));
		File.Delete(MonsterManager.singleton.GetMasterPath() + GetKey("Song", nSlot) + ".dat");
	}
	#endregion
}
