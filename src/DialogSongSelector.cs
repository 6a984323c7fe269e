/*
 * Lists the saved songs for the current level in a fixed set of slots. Each slot's length and name
 * come from PlayerPrefs keys of the form "SongLength_<level>_<slot>" and
 * "SongName_<level>_<slot>". A slot is selected on touch down and acted on at touch up only if the
 * same button is still under the pointer. Play and save do not fire at once. They set m_eAction,
 * show the wait dialog, and run when that dialog's show animation ends, so the UI settles before
 * listeners act. When recording stops, this dialog opens and then shows the keyboard so the new
 * song can be named in the first empty slot. Delete goes through the confirm dialog.
 * m_nSlotSelected is shared by all of these flows.
 */
using UnityEngine;
using System.Collections;

public class DialogSongSelector : TDialog
{
	enum EAction
	{
		NONE,
		SAVE,
		LOAD
	}

	[System.Serializable]
	public class SlotData
	{
		public TextMesh _TextNumber;
		public TextMesh _TextNameTime;

		public BoxCollider _BoxCollider;
		public Collider _BtnPlay;
		public GameObject _HiglightBtnPlay;
		public Collider _BtnDelete;
		public GameObject _HiglightBtnDelete;

		bool m_bEmpty = false;

		/// <summary>
		/// Marking a slot empty also hides its play and delete buttons.
		/// </summary>
		public bool IsEmpty { get { return m_bEmpty; } set { m_bEmpty = value; _BtnPlay.gameObject.SetActive(!value); _BtnDelete.gameObject.SetActive(!value); } }

		public bool CheckSlotPressed(Ray ray)
		{
			RaycastHit oHit;
			// Each check tests only that slot's own collider against the ray. The play and delete
			// checks also fail for an empty slot.
			return _BoxCollider.Raycast(ray, out oHit, Mathf.Infinity);
		}

		public bool CheckBtnPlayPressed(Ray ray)
		{
			RaycastHit oHit;
			return (!m_bEmpty && _BtnPlay.Raycast(ray, out oHit, Mathf.Infinity));
		}

		public bool CheckBtnDeletePressed(Ray ray)
		{
			RaycastHit oHit;
			return (!m_bEmpty && _BtnDelete.Raycast(ray, out oHit, Mathf.Infinity));
		}

		public bool HiglightBtnPlayVisible { get { return _HiglightBtnPlay.activeSelf; } set { _HiglightBtnPlay.SetActive(value); } }
		public bool HiglightBtnDeleteVisible { get { return _HiglightBtnDelete.activeSelf; } set { _HiglightBtnDelete.SetActive(value); } }

		public bool BtnPlayVisible { get { return _BtnPlay.gameObject.activeSelf; } set { _BtnPlay.gameObject.SetActive(value); } }
		public bool BtnDeleteVisible { get { return _BtnDelete.gameObject.activeSelf; } set { _BtnDelete.gameObject.SetActive(value); } }

		public void SetTextNumberNameTime(int nIndex, string strName, string strTime)
		{
			// Slot numbers are shown one-based: index 0 appears as "1".
			_TextNumber.text = "<color=#000000>" + (nIndex + 1) + "</color>";
			_TextNameTime.text = "<color=#000000><b>" + strName + "</b>\n(" + strTime + ")</color>"; 
		}
	}

	static public event System.Action EventBtnCloseDialogPressed;
	static public event System.Action<int, float, string> EventSlotBtnPlayPressed;
	static public event System.Action<int> EventSlotBtnDeletePressed;
	static public event System.Action<int> EventEnteredNameForNewSong;

	static public event System.Action EventStartRecording;

	public SlotData[] _Slots;
	public DialogInOut _InOutDialogWait;
	public int _MaxSongNameLength = 16;

	/// <summary>
	/// The slot index used by the touch, delete, keyboard and load flows. A value of -1 means no
	/// slot.
	/// </summary>
	int m_nSlotSelected = -1;

	bool m_bDeleteSongToRecord;

	/// <summary>
	/// The action to run when the wait dialog finishes showing.
	/// </summary>
	EAction m_eAction = EAction.NONE;

	float m_fSongLenght;

	public bool HasEmptySlot
	{
		get 
		{
			for (int a = 0; a < _Slots.Length; ++a)
			{
				if (_Slots[a].IsEmpty)
					return true;
			}
			return false;
		}
	}

	public bool DeleteSongToRecord 
	{
		get { return m_bDeleteSongToRecord; }
		set 
		{
			m_bDeleteSongToRecord = value;

			// While the flag is set, every play button is hidden, and it returns only on slots
			// that are not empty.
			for (int j = 0; j < _Slots.Length; j++)
			{
				_Slots[j].BtnPlayVisible =  !value && !_Slots[j].IsEmpty;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		SongsManager.EventStopRecording += EvStopRecording;
		SongsManager.EventSaveSongSucceed += EvSaveSongSucceed;
		SongsManager.EventLoadSongSucceed += EvLoadSongSucceed;
		_InOutDialogWait._EvShowingEnd += EvDialogWaitEndShowing;
		InitSlots();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	
		DialogConfirm.EventButtonPressed -= EvBtnConfirmPressed;
		SongsManager.EventStopRecording -= EvStopRecording;
		SongsManager.EventSaveSongSucceed -= EvSaveSongSucceed;
		SongsManager.EventLoadSongSucceed -= EvLoadSongSucceed;
	}

	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		if (IsActive)
		{
			Ray ray = coCamera.ScreenPointToRay(vPos);
			RaycastHit hit;

			// _Buttons[0] is treated as the close button and is checked before the slots.
			// Returning true marks the touch as handled.
			if (_Buttons[0].Raycast(ray, out hit, Mathf.Infinity)) // Close Dialog
			{
				Visible = false;
				if (EventBtnCloseDialogPressed != null)
					EventBtnCloseDialogPressed();
				return true;
			}

			// The selection is reset first, so a touch up after a press outside every slot does
			// nothing.
			m_nSlotSelected = -1;
			for (int j = 0; j < _Slots.Length; j++)
			{
				if (_Slots[j].CheckSlotPressed(ray))
				{
					m_nSlotSelected = j;

					if (_Slots[j].CheckBtnPlayPressed(ray))
					{
						_Slots[j].HiglightBtnPlayVisible = true;
					}
					else if (_Slots[j].CheckBtnDeletePressed(ray))
					{
						_Slots[j].HiglightBtnDeleteVisible = true;
					}
					return true;
				}

			}
		}

		return false;
	}

	/// <summary>
	/// A button fires only if the touch lands on it again at release and its highlight was set at
	/// press time. Highlights are cleared afterwards in every case.
	/// </summary>
	public override void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
	{
		if (m_nSlotSelected >= 0)
		{
			Ray ray = coCamera.ScreenPointToRay(vPos);

			if (_Slots[m_nSlotSelected].CheckSlotPressed(ray))
			{
				if (_Slots[m_nSlotSelected].CheckBtnPlayPressed(ray) && _Slots[m_nSlotSelected].HiglightBtnPlayVisible)
				{
					EvBtnPlayPressed(m_nSlotSelected);
				}
				else if (_Slots[m_nSlotSelected].CheckBtnDeletePressed(ray) && _Slots[m_nSlotSelected].HiglightBtnDeleteVisible)
				{
					EvBtnDeletePressed(m_nSlotSelected);
				}
			}

			_Slots[m_nSlotSelected].HiglightBtnPlayVisible = false;
			_Slots[m_nSlotSelected].HiglightBtnDeleteVisible = false;
		}
	}

	void EvBtnPlayPressed(int nSlotIndex)
	{
		// Game input is blocked until the wait dialog has shown and ActionLoadSong runs. The load
		// itself uses m_nSlotSelected, not this parameter.
		GameInput.IsActive = false;
		_InOutDialogWait.Visible = true;
		m_eAction = EAction.LOAD;
	}

	void EvBtnDeletePressed(int nSlotIndex)
	{
		m_nSlotSelected = nSlotIndex;

		DialogConfirm coDialogConfirm = TSingleton<DialogManager>.singleton["DialogConfirm"] as DialogConfirm;
		coDialogConfirm.InitText (coDialogConfirm._TextDeleteSong);
		// This handler removes itself after any answer, so each prompt adds exactly one
		// subscription.
		DialogConfirm.EventButtonPressed += EvBtnConfirmPressed;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogConfirm");
	}

	void EvBtnConfirmPressed (EButtonType eBtnType)
	{
		if (eBtnType == EButtonType.YES)
		{
			// Confirming resets the slot text and marks it empty, then tells listeners which index
			// was deleted.
			_Slots[m_nSlotSelected].SetTextNumberNameTime(m_nSlotSelected, "Empty", "00:00");
			_Slots[m_nSlotSelected].IsEmpty = true;
			if (EventSlotBtnDeletePressed != null)
				EventSlotBtnDeletePressed(m_nSlotSelected);
		}

		DialogConfirm.EventButtonPressed -= EvBtnConfirmPressed;
	}

	void EvStopRecording (float fSongLength)
	{
		TSingleton<DialogManager>.singleton.ShowDialog("DialogSongSelector");

		GameInput.IsActive =false;
		m_fSongLenght = fSongLength;
		// The keyboard is opened only after this dialog's show animation ends. ShowKeyboard clears
		// this callback, so it runs once.
		_DialogInOut._EvShowingEnd = ShowKeyboard;
	}

	public override void EvEndHiding()
	{
		base.EvEndHiding();

		// A pending delete-before-record request is consumed on hide. Recording restarts only if a
		// free slot is now available.
		if (DeleteSongToRecord)
		{
			DeleteSongToRecord = false;
			if (HasEmptySlot && EventStartRecording != null)
				EventStartRecording();
		}
	}

	void ShowKeyboard()
	{
		_DialogInOut._EvShowingEnd = null;
		GameInput.IsActive = true;
		// If every slot is full this returns -1, no keyboard opens, and input stays enabled.
		m_nSlotSelected = GetFirstEmptySlot();

		if (m_nSlotSelected != -1)
		{	
			// The keyboard is prefilled with any saved name for the slot, or a default such as
			// "New Song 3" for slot index 2.
			StartCoroutine (KeyboardHandler(
									TouchScreenKeyboard.Open(PlayerPrefs.GetString("SongName_" + Application.loadedLevel + "_" + m_nSlotSelected , "New Song " + (m_nSlotSelected+1)), TouchScreenKeyboardType.Default),
									m_fSongLenght, 
									0.0f, 
									_MaxSongNameLength));
		}
	}

	void EvDialogWaitEndShowing()
	{
		switch (m_eAction)
		{
		case EAction.NONE:
			_InOutDialogWait.Visible = false;
			GameInput.IsActive = true;
			break;
		case EAction.LOAD:
			ActionLoadSong();
			break;
		case EAction.SAVE:
			ActionSaveSong();
			break;
		}

	}

	void ActionLoadSong()
	{
		// Call Load
		if (EventSlotBtnPlayPressed != null)
			EventSlotBtnPlayPressed(m_nSlotSelected, PlayerPrefs.GetFloat ("SongLength_" + Application.loadedLevel + "_" + m_nSlotSelected, 0f), PlayerPrefs.GetString("SongName_" + Application.loadedLevel + "_" + m_nSlotSelected , "Empty"));

		_InOutDialogWait.Visible = false;
		GameInput.IsActive = true;

		m_eAction = EAction.NONE;
	}

	void ActionSaveSong()
	{
		if (EventEnteredNameForNewSong != null)
			EventEnteredNameForNewSong(m_nSlotSelected);

		_InOutDialogWait.Visible = false;
		GameInput.IsActive = true;

		m_eAction = EAction.NONE;
	}

	void InitSlots()
	{
		int nStageID =  Application.loadedLevel;

		for (int j = 0; j < _Slots.Length; j++)
		{
			InitOneSlot(PlayerPrefs.GetFloat ("SongLength_" + nStageID + "_" + j, 0f), j, nStageID);
		}
	}

	void InitOneSlot(float fTimePlayed, int nSlotIndex, int nStageID)
	{
		// A stored length above zero marks the slot as used. For example, 125.4 seconds is shown
		// as "02:05". A missing key gives 0, so the slot shows as empty.
		if (fTimePlayed > 0)
		{
			int nTemp = Mathf.RoundToInt(fTimePlayed);
			int nMinutes = nTemp / 60;
			int nSeconds = nTemp - nMinutes * 60;
			_Slots[nSlotIndex].SetTextNumberNameTime(nSlotIndex, PlayerPrefs.GetString("SongName_" + nStageID + "_" + nSlotIndex , "Empty"),
				nMinutes.ToString ("D2") + ":" + nSeconds.ToString ("D2"));
			_Slots[nSlotIndex].IsEmpty = false;
		}
		else
		{
			_Slots[nSlotIndex].SetTextNumberNameTime(nSlotIndex, "Empty", "00:00");
			_Slots[nSlotIndex].IsEmpty = true;
		}

	}

	private IEnumerator KeyboardHandler(TouchScreenKeyboard keyboard, float fSongLength, float delay, int nMaxTextLength)
	{
		yield return new WaitForSeconds( delay );

		if (keyboard != null)
		{
			float waitTime = Time.realtimeSinceStartup;
			bool keyboard_available = true;
			
			// Wait until the keyboard either closes, either gets closed by the user but :
			//  - TouchScreenKeyboard API don't have an event when a keyboard gets closed by the user (input field is out of focus)
			//  - TouchScreenKeyboard API don't have an event to know if the keyboard gets closed or is still open. keyboard.status is not reliable
			//  - TouchScreenKeyboard.active returns false when a keyboard closes and when another gets closed by the user
			while(!keyboard.done && keyboard_available)
			{
				yield return null;
				
				if ( Time.realtimeSinceStartup - waitTime >= 0.5f )
				{
					keyboard_available = CheckScreenKeyboardAvailable();
				}

				// Text is cut to the limit on each frame while typing. For example, with a limit
				// of 16, a 20-character entry keeps its first 16 characters.
				if (keyboard.text.Length > nMaxTextLength)
				{
					keyboard.text = keyboard.text.Substring(0,nMaxTextLength);
				}
				
			}
			
			if (keyboard.text.Length > nMaxTextLength)
			{
				keyboard.text = keyboard.text.Substring(0,nMaxTextLength);
			}

			// The typed name is saved before the slot is redrawn, so InitOneSlot reads the new
			// name.
			PlayerPrefs.SetString("SongName_" + Application.loadedLevel + "_" + m_nSlotSelected , keyboard.text);

			InitOneSlot(fSongLength, m_nSlotSelected, Application.loadedLevel);
			// Saving is deferred like loading: showing the wait dialog leads to ActionSaveSong,
			// which raises EventEnteredNameForNewSong.
			m_eAction = EAction.SAVE;

			GameInput.IsActive =false;
			_InOutDialogWait.Visible = true;
		}
	}

	public bool CheckScreenKeyboardAvailable()
	{
		return true;
	}

	void EvSaveSongSucceed(int nStageID, int nSlot, float fSongLength)
	{
		InitOneSlot(fSongLength, nSlot, nStageID);
	}

	void EvLoadSongSucceed(int nStageID, int nSlot)
	{
		Visible = false;
	}

	public int GetFirstEmptySlot()
	{
		for (int b = 0; b < _Slots.Length; b++)
		{
			if (_Slots[b].IsEmpty)
				return b;
		}
		// Returns -1 when no slot is empty, which callers treat as no selection.
		return -1;
	}
}
