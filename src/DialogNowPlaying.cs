/*
 * Shows the name of the song being played with its elapsed and total time, and hides itself when
 * the song ends. A play press in the song selector stores the name and length, resets the timers
 * and fills the text. A successful song load shows the dialog and enables Update. Update then
 * advances the timer and refreshes the text about once a second.
 */
using UnityEngine;

public class DialogNowPlaying : TDialog
{
	static public event System.Action EventBtnStopPlayingPressed;

	public TextMesh _SongName;

	string m_strSongName = string.Empty;

	float m_fSongLength;
	string m_strSongLength = string.Empty;
	float m_fTimer = 0f;
	float m_fPrevTime = 0f;

	public override void Awake()
	{
		base.Awake();

		DialogSongSelector.EventSlotBtnPlayPressed += EvSlotBtnPlayPressed;
		SongsManager.EventLoadSongSucceed += EvLoadSongSucceed;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		DialogSongSelector.EventSlotBtnPlayPressed -= EvSlotBtnPlayPressed;
		SongsManager.EventLoadSongSucceed -= EvLoadSongSucceed;
	}

	/// <summary>
	/// Runs every frame while enabled, and keeps counting even before a song has been chosen.
	/// </summary>
	void Update()
	{
		m_fTimer += Time.deltaTime;
		// Clamping the timer to the song length before the last Init makes the final text show the
		// full length, for example "02:05 / 02:05".
		if (m_fTimer >= m_fSongLength)
		{
			m_fTimer = m_fSongLength;
			EvEndPlayingSong();
			Init(m_fTimer, m_fSongLength, m_strSongName);
		}
		else if (m_fTimer - m_fPrevTime >= 1f)
		{
			m_fPrevTime = m_fTimer;
			Init(m_fTimer, m_fSongLength, m_strSongName);
		}
	}

	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		switch (strName)
		{
		case "ButtonStop":
			// The event is raised before hiding so listeners can stop playback while this dialog
			// still exists.
			if (EventBtnStopPlayingPressed != null)
				EventBtnStopPlayingPressed();
			Visible = false;
			break;
		}
	}

	void EvSlotBtnPlayPressed(int nSlotIndex, float fSongLength, string strSongName)
	{
		m_strSongName = strSongName;

		m_fSongLength = fSongLength;
		m_fTimer = 0f;
		m_fPrevTime = 0f;
		// The total length is rounded to whole seconds and then split. For example, 125.4 rounds
		// to 125, which gives 2 minutes and 5 seconds, formatted "02:05".
		int nTemp = Mathf.RoundToInt(fSongLength);
		int nMinutes = nTemp / 60;
		int nSeconds = nTemp - nMinutes * 60;
		m_strSongLength = nMinutes.ToString ("D2") + ":" + nSeconds.ToString ("D2");
		Init(0f, fSongLength, strSongName);
	}

	void EvLoadSongSucceed(int nStageID, int nSlot)
	{
		TSingleton<DialogManager>.singleton.ShowDialog("DialogNowPlaying");
		enabled = true;
	}

	void Init(float fTimePlayed, float fSongLength, string strSongName)
	{
		// A time of zero or less shows "00:00". Otherwise the elapsed time is rounded and split
		// the same way the total length is.
		if (fTimePlayed > 0)
		{
			int nTemp = Mathf.RoundToInt(fTimePlayed);
			int nMinutes = nTemp / 60;
			int nSeconds = nTemp - nMinutes * 60;
			_SongName.text = "<color=#000000><b>" + strSongName + "</b> (" + nMinutes.ToString ("D2") + ":" + nSeconds.ToString ("D2") + " / " + m_strSongLength + ")</color>";
		}
		else
		{
			_SongName.text = "<color=#000000><b>" + strSongName + "</b> (00:00 / " + m_strSongLength + ")</color>";
		}
	}

	void EvEndPlayingSong()
	{
		Visible = false;
		enabled = false;
	}
}
