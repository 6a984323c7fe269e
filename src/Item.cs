using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// A singing monster. Its song runs from PlaySong on, heard only while it stands on a slot. A finger
/// drags it onto a slot; it records its slot while SongsManager records, and replays the records.
/// </summary>
public class Item : MonoBehaviour {

	#region Events
	public static Action<Item> EventMonsterLoaded;
	public static Action EventMonsterEnteredStage;
	public static Action EventMonsterLeftStage;
	#endregion

	#region Variables
	// The randomizer's weight when it picks a monster to add.
	public int			_RandomSongValue = 1;
	// Its song is Synchro's master track.
	public bool			master;
	// Hidden while the monster is dragged.
	public Transform	_Shadow;
	public float		_MoveSpeed = 8.0f;

	/// <summary>
	/// Id: slot index, -1 off the stage. Time: seconds since the recording began. Rot: the monster's
	/// z angle. Pos: the master track's sample; the first record's sets the tracks when a replay
	/// starts, so the song sounds as recorded.
	/// </summary>
	private struct SRecord {
		public int m_nId;
		public float m_fTime, m_fRot, m_fPos;

		public SRecord (int nId, float fTime, float fRot, float fPos) {
			m_nId = nId; m_fTime = fTime; m_fRot = fRot; m_fPos = fPos;
		}
	}
	private const int RECORD_SIZE = sizeof(int) + 3 * sizeof(float);

	private Slot			m_COSlot;
	private AudioSource		m_COAudio;
	private AudioFadeInOut	m_COFade;
	private Transform		m_COTransform;
	private Vector3			m_vInitPos;
	private Vector3			m_vDestPos;

	private bool			m_bGrabed;
	private int				m_nTouchID = -1;
	private Vector3			m_vTouchPos;

	private List<SRecord>	m_vRecords;
	private bool			m_bRecording;
	private bool			m_bReplaying;
	private float			m_fStartTime;
	private float			m_fRecordDeltaTime;
	private float			m_fNextRecordTime;
	private int				m_nReplayIndex;
	#endregion

	#region Indexers
	public Slot COSlot {
		get {
			return m_COSlot;
		}
	}

	public bool IsOnStage {
		get {
			return m_COSlot != null;
		}
	}
	#endregion

	#region Private Methods
	void Awake () {
		m_COTransform = transform;
		m_COAudio = audio;
		m_COFade = GetComponent<AudioFadeInOut>();
		m_vInitPos = m_COTransform.position;
		m_vDestPos = m_vInitPos;
		m_vRecords = new List<SRecord>();

		GameInput.EventTouchUp += EvTouchUp;
		SongsManager.EventStartRecording += EvStartRecording;
		SongsManager.EventStopRecording += EvStopRecording;
		SongsManager.EventStartPlayingRecordedSong += EvStartPlayingRecordedSong;
		SongsManager.EventStopPlayingRecordedSong += EvStopPlayingRecordedSong;
	}

	void OnDestroy () {
		GameInput.EventTouchUp -= EvTouchUp;
		SongsManager.EventStartRecording -= EvStartRecording;
		SongsManager.EventStopRecording -= EvStopRecording;
		SongsManager.EventStartPlayingRecordedSong -= EvStartPlayingRecordedSong;
		SongsManager.EventStopPlayingRecordedSong -= EvStopPlayingRecordedSong;
	}

	// Not in Awake: MonsterManager is still setting this monster up while it wakes.
	void Start () {
		if (EventMonsterLoaded != null) {
			EventMonsterLoaded(this);
		}
	}

	void Update () {
		if (m_bGrabed) {
			// Where the finger's ray meets z = 0, then brought forward to the depth its height gives.
			m_vTouchPos = GameInput.GetPosition(m_nTouchID);
			Ray ray = Camera.mainCamera.ScreenPointToRay(m_vTouchPos);
			m_COTransform.position = ManagerSortScale.singleton.GetVecPosZ(ray.origin - ray.direction * (ray.origin.z / ray.direction.z));
		}
		else {
			m_COTransform.position = Vector3.Lerp(m_COTransform.position, m_vDestPos, _MoveSpeed * Time.deltaTime);
		}

		if (m_bRecording && Time.time - m_fStartTime >= m_fNextRecordTime) {
			m_fNextRecordTime += m_fRecordDeltaTime;
			AddRecord();
		}

		if (m_bReplaying) {
			Replay();
		}
	}

	/// <summary>
	/// Every slot change goes through here, keeping Slot.COMonsterOnSlot, the sound and the stage
	/// events right. A slot already given to another monster (a swap) is left to it.
	/// </summary>
	private void ChangeSlot (Slot coSlot, bool bInstant) {
		bool bWasOnStage = IsOnStage;

		if (m_COSlot && m_COSlot.COMonsterOnSlot == this) {
			m_COSlot.COMonsterOnSlot = null;
		}
		m_COSlot = coSlot;

		if (coSlot) {
			coSlot.COMonsterOnSlot = this;
			m_vDestPos = ManagerSortScale.singleton.GetVecPosOnSlot(coSlot.transform.position);
		}
		else {
			m_vDestPos = m_vInitPos;
		}
		if (bInstant) {
			m_COTransform.position = m_vDestPos;
		}

		if (!bWasOnStage && IsOnStage) {
			// Fades in from the master track's current sample (FadeIn restarts the clip).
			int nTimeSamples = Synchro.singleton.Master.timeSamples;
			m_COAudio.mute = false;
			m_COFade.Stop();
			m_COFade.FadeIn();
			m_COFade.TimeSamples = nTimeSamples % m_COAudio.clip.samples;

			if (EventMonsterEnteredStage != null) {
				EventMonsterEnteredStage();
			}
		}
		else if (bWasOnStage && !IsOnStage) {
			// A fade out ends by stopping the clip, but the master track must keep running.
			if (master) {
				m_COAudio.mute = true;
			}
			else {
				m_COFade.FadeOut();
			}

			if (EventMonsterLeftStage != null) {
				EventMonsterLeftStage();
			}
		}
	}

	// Lands on the slot under the finger, sending a monster already there to this one's place, or
	// goes home.
	private void Drop () {
		Ray ray = Camera.mainCamera.ScreenPointToRay(m_vTouchPos);
		RaycastHit hit;
		Slot[] vSlots = SlotManager.singleton._Slots;

		for (int i = 0; i < vSlots.Length; i++) {
			if (vSlots[i].collider.Raycast(ray, out hit, Mathf.Infinity)) {
				Item coOther = vSlots[i].COMonsterOnSlot;
				if (coOther && coOther != this) {
					if (m_COSlot) {
						coOther.MoveToSlot(m_COSlot);
					}
					else {
						coOther.SetOnInitPos();
					}
				}
				MoveToSlot(vSlots[i]);
				return;
			}
		}

		SetOnInitPos();
	}

	// A record only when the slot differs from the last one recorded.
	private void AddRecord () {
		int nId = m_COSlot ? Array.IndexOf(SlotManager.singleton._Slots, m_COSlot) : -1;
		if (m_vRecords.Count == 0 || m_vRecords[m_vRecords.Count - 1].m_nId != nId) {
			m_vRecords.Add(new SRecord(nId, Time.time - m_fStartTime, m_COTransform.localEulerAngles.z, Synchro.singleton.Master.timeSamples));
		}
	}

	private void Replay () {
		while (m_nReplayIndex < m_vRecords.Count && m_vRecords[m_nReplayIndex].m_fTime <= Time.time - m_fStartTime) {
			SRecord rec = m_vRecords[m_nReplayIndex++];
			if (rec.m_nId >= 0) {
				MoveToSlot(SlotManager.singleton._Slots[rec.m_nId]);
			}
			else {
				SetOnInitPos();
			}

			Vector3 vAngles = m_COTransform.localEulerAngles;
			vAngles.z = rec.m_fRot;
			m_COTransform.localEulerAngles = vAngles;
		}
	}

	private static void Write (MemoryStream ms, byte[] data) {
		ms.Write(data, 0, data.Length);
	}

	private void EvTouchUp (int nTouchID) {
		if (m_bGrabed && nTouchID == m_nTouchID) {
			SetGrabed(false, nTouchID);
		}
	}

	private void EvStartRecording (float fRecordDeltaTime) {
		m_vRecords.Clear();
		m_bReplaying = false;
		m_bRecording = true;
		m_fStartTime = Time.time;
		m_fRecordDeltaTime = fRecordDeltaTime;
		m_fNextRecordTime = fRecordDeltaTime;
		AddRecord();
	}

	private void EvStopRecording (float fSongLength) {
		m_bRecording = false;
	}

	/// <summary>
	/// Sets the track to the recording's first sample; the records are applied from Update, once
	/// every monster has done the same, so a monster entering joins the master at its new sample.
	/// </summary>
	private void EvStartPlayingRecordedSong (bool bLoop) {
		m_bReplaying = m_vRecords.Count > 0;
		m_nReplayIndex = 0;
		m_fStartTime = Time.time;
		if (m_bReplaying) {
			m_COAudio.timeSamples = (int)m_vRecords[0].m_fPos % m_COAudio.clip.samples;
		}
	}

	private void EvStopPlayingRecordedSong () {
		m_bReplaying = false;
	}
	#endregion

	#region Public Methods
	// Starts looping, silent while off the stage.
	public void PlaySong () {
		m_COAudio.loop = true;
		m_COAudio.mute = !IsOnStage;
		m_COAudio.Play();
	}

	// Grabbed, it follows finger nTouchID; released, it drops.
	public void SetGrabed (bool bGrabed, int nTouchID) {
		m_bGrabed = bGrabed;
		m_nTouchID = nTouchID;
		if (_Shadow) {
			_Shadow.gameObject.SetActive(!bGrabed);
		}

		if (bGrabed) {
			m_vTouchPos = GameInput.GetPosition(nTouchID);
		}
		else {
			Drop();
		}
	}

	// Put on the slot at once; null leaves it off the stage.
	public void SetOnSlot (Slot coSlot) {
		ChangeSlot(coSlot, true);
	}

	public void MoveToSlot (Slot coSlot) {
		ChangeSlot(coSlot, false);
	}

	// Back home, off the stage.
	public void SetOnInitPos () {
		ChangeSlot(null, false);
	}

	// Its records: an int count, then Id, time, rot and pos for each.
	public byte[] SaveSong (int nStageID, int nSlot) {
		using (MemoryStream ms = new MemoryStream()) {
			Write(ms, BitConverter.GetBytes(m_vRecords.Count));
			for (int i = 0; i < m_vRecords.Count; i++) {
				Write(ms, BitConverter.GetBytes(m_vRecords[i].m_nId));
				Write(ms, BitConverter.GetBytes(m_vRecords[i].m_fTime));
				Write(ms, BitConverter.GetBytes(m_vRecords[i].m_fRot));
				Write(ms, BitConverter.GetBytes(m_vRecords[i].m_fPos));
			}
			return ms.ToArray();
		}
	}

	// data holds nNumRecords records, without the count.
	public void LoadSong (int nNumRecords, byte[] data) {
		m_vRecords.Clear();
		for (int i = 0; i < nNumRecords; i++) {
			int nIndex = i * RECORD_SIZE;
			m_vRecords.Add(new SRecord(BitConverter.ToInt32(data, nIndex), BitConverter.ToSingle(data, nIndex + 4), BitConverter.ToSingle(data, nIndex + 8), BitConverter.ToSingle(data, nIndex + 12)));
		}
	}
	#endregion
}
