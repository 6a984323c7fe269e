/*
 * Loads the monster Items one prefab per EvMonsterLoaded callback, then switches to playing: it
 * enables touch and starts every monster's song. In play, a touch ray grabs the monster it hits.
 * When the randomizer is on, every _RandomNumLoops Synchro loops it adds, removes or swaps
 * monsters on slots. Play, recording and replay of a recorded song switch the randomizer off.
 * Songs are saved and loaded as one file per stage and slot, with all monsters' data in array
 * order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class MonsterManager : MonoBehaviour {

	#region Events
	public static Action EventEndLoading;
	public static Action<int, int> EventRandomNextLoop;
	public static Action<bool> EventRandomEnabled;
	
	public static Action<string, int, int> EventSaveSongToFileFailed;
	public static Action<int, int> EventSaveSongToFileSucceed;
	public static Action<string, int, int> EventLoadSongFromFileFailed;
	public static Action<int, int, float> EventLoadSongFromFileSucceed;
	#endregion

	#region Variables
	public AudioSource	_SfxMonterGrabbed;
	public string		_ReasourcePath;

	public string[]		_MonstersPrefabsNames;
	public Item[]		_Monsters;
	/// <summary>
	/// Same Items keyed by prefab name; Dictionary.Add throws on a repeated name, so the names must
	/// be unique.
	/// </summary>
	private Dictionary<string, Item> m_vMonsters = new Dictionary<string, Item>();

	public static MonsterManager singleton;

	enum EState {LOADING, PLAYING};

	private bool		m_bRandomEnabled;
	private EState		m_eState;
	private int			m_nCurrentLoadingIndex;

	/// <summary>
	/// Cumulative thresholds for a roll of 0 to 99; with the defaults, each outcome covers 25
	/// values.
	/// </summary>
	public int			_ProbDoNothing = 25;
	public int			_ProbChangeMonsterSlot = 50;
	public int			_ProbAddMonsterToScene = 75;
	public int			_ProbRemoveMonsterFromScene = 100;
	public int			_RandomMinNumMonsterOnScene = 4;
	public int			_RandomNumLoops = 2;

	private int 		m_nCurrentRandomLoop;
	#endregion

	#region Indexers
	/// <summary>
	/// Counts monsters holding a slot, using Unity's object test, which treats a destroyed slot as
	/// none; NumMonstersOnStage counts by IsOnStage instead.
	/// </summary>
	public int NumPlayingMonsters {
		get {
			int nCount = 0;
			for (int i = 0; i < _Monsters.Length; i++) {
				if (_Monsters[i].COSlot) { 
					nCount++;
				}
			}
			return nCount;
		}
	}

	/// <summary>
	/// Returns null for an unknown name instead of throwing.
	/// </summary>
	public Item this[string strName] {
		get {
			if (m_vMonsters.ContainsKey(strName)) {
				return m_vMonsters[strName];
			}
			return null;
		}
	}

	public int NumMonstersOnStage {
		get {
			int nCount = 0;
			foreach (KeyValuePair<string,Item> kvp in m_vMonsters) {
				if (kvp.Value.IsOnStage) {
					nCount++;
				}
			}
			return nCount;
		}
	}

	public bool RandomEnabled {
		get { 
			return m_bRandomEnabled; 
		} 
		set {
			m_bRandomEnabled = value;
		}
	}
	#endregion

	#region Private Methods
	void Awake () {
		singleton = this;
		
		// One entry per name, filled by successive LoadMonsterFromResources calls.
		_Monsters = new Item[_MonstersPrefabsNames.Length];
		
		Item.EventMonsterLoaded 	+= 	EvMonsterLoaded;
		
		DialogStageMenu.EventBtnRandomPressed 	+= 	EvBtnRandomPressed;
		DialogStageMenu.EventBtnPlayPressed 	+= 	EvBtnPlayPressed;
		
		Synchro.EventLoop			+=	EvNextLoop;
		
		// Touch stays off until every monster is loaded.
		GameInput.IsActive = false;
		GameInput.EventTouchDown	+= EvTouchDown;

		SongsManager.EventStartRecording += EvStartRecording;
		SongsManager.EventStartPlayingRecordedSong += EvStartPlayingRecordedSong;
		SongsManager.EventSaveSong += SaveSong;
		SongsManager.EventLoadSong += LoadSong;
	}

	void OnDestroy () {
		Item.EventMonsterLoaded 	-= 	EvMonsterLoaded;
		
		DialogStageMenu.EventBtnRandomPressed 	-= 	EvBtnRandomPressed;
		DialogStageMenu.EventBtnPlayPressed 	-= 	EvBtnPlayPressed;
		
		Synchro.EventLoop			-=	EvNextLoop;
		
		GameInput.EventTouchDown	-= 	EvTouchDown;

		SongsManager.EventStartRecording -= EvStartRecording;
		SongsManager.EventStartPlayingRecordedSong -= EvStartPlayingRecordedSong;
		SongsManager.EventSaveSong -= SaveSong;
		SongsManager.EventLoadSong -= LoadSong;
	}

	void Start () {
		LoadMonsterFromResources();
	}

	/// <summary>
	/// Loads only the prefab at m_nCurrentLoadingIndex; EvMonsterLoaded triggers the next load.
	/// After the last one, state becomes PLAYING, input turns on, EventEndLoading fires and every
	/// monster starts its song. At least one name is needed, since the first call reads index 0.
	/// </summary>
	private void LoadMonsterFromResources () {
		_Monsters[m_nCurrentLoadingIndex] = (Instantiate(Resources.Load(_ReasourcePath + _MonstersPrefabsNames[m_nCurrentLoadingIndex])) as GameObject).GetComponent<Item>();
		_Monsters[m_nCurrentLoadingIndex].transform.parent = transform;
		
		m_vMonsters.Add(_MonstersPrefabsNames[m_nCurrentLoadingIndex], _Monsters[m_nCurrentLoadingIndex]);
		
		m_nCurrentLoadingIndex++;
		if (m_nCurrentLoadingIndex >= _MonstersPrefabsNames.Length) {
			m_eState = EState.PLAYING;
			GameInput.IsActive = true;
			
			if (EventEndLoading != null) {
				EventEndLoading();
			}

			for (int i = 0; i < _Monsters.Length; i++) {
				_Monsters[i].PlaySong();
			}
		}
	}

	void EvTouchDown (int nTouchID) {
		if (m_eState == EState.PLAYING) {
			RaycastHit hit = new RaycastHit();
			// Layer mask 512 limits which colliders can be grabbed; the hit object is expected to
			// carry an Item.
			if (Physics.Raycast(Camera.mainCamera.ScreenPointToRay(GameInput.GetPosition(nTouchID)), out hit, Mathf.Infinity, 512)) {
				hit.transform.GetComponent<Item>().SetGrabed(true, nTouchID);

				if (_SfxMonterGrabbed != null) {
					// Not restarted while already playing, so quick successive grabs don't cut the
					// sound short.
					if (!_SfxMonterGrabbed.isPlaying) {
						_SfxMonterGrabbed.Play();
					}
				}
			}			
		}
	}

	private void ActionDoNothing () {
		
	}

	/// <summary>
	/// Forwards every loop, then acts once every _RandomNumLoops loops.
	/// </summary>
	private void EvNextLoop (int nNumLoops, int timeSampes) {
		
		if (m_bRandomEnabled) {
			if (EventRandomNextLoop != null) {
				EventRandomNextLoop(nNumLoops, timeSampes);
			}
			
			m_nCurrentRandomLoop++;
			if (m_nCurrentRandomLoop >= _RandomNumLoops) {
				
				m_nCurrentRandomLoop = 0;

				Item coAddedMonster = null;
				bool bMonsterRemoved = false;
				int nNumMonsters = NumMonstersOnStage;
				
				// Integer Random.Range excludes the maximum, giving 1 to 3 actions.
				int nNumActions = UnityEngine.Random.Range(1, 4);
				for (int i = 0; i < nNumActions; i++) {
					// Above the minimum, a roll picks the action; at or below it, only an add
					// happens. At most one add and one remove happen per round. After an add, a
					// roll of 50 to 74 skips the add branch and falls to the remove branch.
					if (nNumMonsters > _RandomMinNumMonsterOnScene) {
						
						int nRandom = UnityEngine.Random.Range(0, 100);
						if (nRandom < _ProbDoNothing) { // 25 prob
							ActionDoNothing();
						}
						else if (nRandom < _ProbChangeMonsterSlot) { // 50 prob
							ActionChangeMonsterSlot();
						}
						else if (coAddedMonster == null && nRandom < _ProbAddMonsterToScene) { // 75 prob
							coAddedMonster = ActionAddMonsterToScene();
							if (coAddedMonster != null) {
								nNumMonsters++;
							}
						}
						else if (!bMonsterRemoved && nRandom < _ProbRemoveMonsterFromScene) { // 100 prob
							// The monster added this round is excluded from removal.
							bMonsterRemoved = ActionRemoveMonsterFromScene(coAddedMonster);
							if (bMonsterRemoved) {
								nNumMonsters--;
							}
						}
					}
					else {
						if (coAddedMonster == null) {
							coAddedMonster = ActionAddMonsterToScene();
							if (coAddedMonster != null) {
								nNumMonsters++;
							}
						}	
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moves a random slotted monster to another slot; if that slot is occupied, its occupant takes
	/// the freed slot, so the two swap.
	/// </summary>
	private void ActionChangeMonsterSlot () {
		
		List<Item> vMonstersOnStage = new List<Item>();
		for (int i = 0; i < _Monsters.Length; i++) {
			if (_Monsters[i].COSlot) {
				vMonstersOnStage.Add(_Monsters[i]);
			}
		}
		
		if (vMonstersOnStage.Count > 0) {
			int nRandIndex = UnityEngine.Random.Range(0, vMonstersOnStage.Count);
			Slot coSlot = SlotManager.singleton.GetRandSlotExceptOne(vMonstersOnStage[nRandIndex].COSlot);
			Slot coSlotFrom = vMonstersOnStage[nRandIndex].COSlot;
			
			if (coSlot.COMonsterOnSlot) {
				coSlot.COMonsterOnSlot.MoveToSlot(coSlotFrom);
			}
			
			vMonstersOnStage[nRandIndex].MoveToSlot(coSlot);
		}	
	}
	
	// Puts a random monster from outside the stage on a slot and returns it
	private Item ActionAddMonsterToScene () {
		
		// Weighted pick by _RandomSongValue. With weights 1 and 3 the total is 4, and only a roll
		// of 0 picks the first. With all weights zero the loop picks none and the uniform draw
		// below picks one.
		int nTotalValues = 0;
		List<Item> vMonstersOutsideStage = new List<Item>();
		for (int i = 0; i < _Monsters.Length; i++) {
			if (!_Monsters[i].IsOnStage) {
				vMonstersOutsideStage.Add(_Monsters[i]);
				nTotalValues += _Monsters[i]._RandomSongValue;
			}
		}
		
		if (vMonstersOutsideStage.Count > 0) {
			int nRandIndex = UnityEngine.Random.Range(0, nTotalValues);
			int nTemporalCount = 0;
			for (int i = 0; i < vMonstersOutsideStage.Count; i++) {
				nTemporalCount += vMonstersOutsideStage[i]._RandomSongValue;
				if (nTemporalCount > nRandIndex) {
					vMonstersOutsideStage[i].SetOnSlot(SlotManager.singleton.GetRandSlot());
					return vMonstersOutsideStage[i];
				}
			}
			
			int nRandIndex2 = UnityEngine.Random.Range(0, vMonstersOutsideStage.Count);
			vMonstersOutsideStage[nRandIndex2].SetOnSlot(SlotManager.singleton.GetRandSlot());
			return vMonstersOutsideStage[nRandIndex2];
		}
		
		return null;
	}

	private bool ActionRemoveMonsterFromScene (Item coAddedMonster) {
		
		List<Item> vMonstersOnStage = new List<Item>();
		for (int i = 0; i < _Monsters.Length; i++) {
			if (_Monsters[i].IsOnStage && _Monsters[i] != coAddedMonster) {
				vMonstersOnStage.Add(_Monsters[i]);
			}
		}
		
		if (vMonstersOnStage.Count > 0) {
			int nRandIndex = UnityEngine.Random.Range(0, vMonstersOnStage.Count);
			// The slot's occupant reference is cleared before the monster returns to its start
			// position.
			vMonstersOnStage[nRandIndex].COSlot.COMonsterOnSlot = null;
			vMonstersOnStage[nRandIndex].SetOnInitPos();
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Each loaded monster triggers the next load; the event is ignored once playing.
	/// </summary>
	private void EvMonsterLoaded (Item coMonster) {				
		if (m_eState == EState.LOADING) {
			LoadMonsterFromResources();
		}
	}

	private void EvBtnRandomPressed () {		
		// Zeroing the counter puts the first random round _RandomNumLoops loops after enabling.
		m_nCurrentRandomLoop = 0;
		m_bRandomEnabled = !m_bRandomEnabled;
		if (m_bRandomEnabled) { // Adding initial monsters when starting randomizer
			ActionAddMonsterToScene();
		}
		
		if (EventRandomEnabled != null) {
			EventRandomEnabled(m_bRandomEnabled);
		}
	}

	private void EvBtnPlayPressed () {
		// Play, recording and replay of a recorded song each turn the randomizer off, raising
		// EventRandomEnabled only if it was on.
		if (m_bRandomEnabled) {
			m_bRandomEnabled = false;
			if (EventRandomEnabled != null) {
				EventRandomEnabled(m_bRandomEnabled);
			}
		}		
	}

	private void EvStartRecording (float fRecordDeltaTime) {
		if (m_bRandomEnabled) {
			m_bRandomEnabled = false;
			if (EventRandomEnabled != null) {
				EventRandomEnabled(m_bRandomEnabled);
			}
		}			
	}
	
	private void EvStartPlayingRecordedSong (bool bLoop) {
		if (m_bRandomEnabled) {
			m_bRandomEnabled = false;
			if (EventRandomEnabled != null) {
				EventRandomEnabled(m_bRandomEnabled);
			}
		}	
	}
	#endregion

	#region Public Methods
	public void AssignMonsters () {
		// Names come from this object's children, in child order.
		_MonstersPrefabsNames = new string[transform.childCount];
		for (int i = 0; i < transform.childCount; i++) {
			_MonstersPrefabsNames[i] = transform.GetChild(i).name;
		}
	}
	
	public void Reset () {
		for (int i = 0; i < _Monsters.Length; i++) {
			_Monsters[i].SetOnInitPos();
		}
	}
	
	/// <summary>
	/// Returns the first monster whose master test holds, or null when none does.
	/// </summary>
	public Item GetMaster () {
		for (int i = 0 ; i < _Monsters.Length ; i++) {
			if (_Monsters[i].master) {
				return _Monsters[i];
			}
		}
		
		return null;
	}

	public void AssignShadows () {
		for (int i = 0 ; i < _Monsters.Length ; i++) {
			// Each shadow is the monster's child named Plane, or null when it has none.
			_Monsters[i]._Shadow = _Monsters[i].transform.FindChild("Plane");
		}
	}

	public void PlayAllMonsters () {
		for (int i = 0; i < _Monsters.Length; i++) {
			_Monsters[i].PlaySong();
		}
	}

	/// <summary>
	/// The file is Song_&lt;stage&gt;_&lt;slot&gt;.dat under GetMasterPath, holding each monster's
	/// bytes in _Monsters order, which LoadSong reads back in the same order. Any exception raises
	/// EventSaveSongToFileFailed with its message instead of the success event.
	/// </summary>
	private void SaveSong (int nStageID, int nSlot) {
		try {
			using (FileStream fs = File.OpenWrite(GetMasterPath() + "Song_" + nStageID + "_" + nSlot + ".dat")) 
			{
				for (int i = 0; i < _Monsters.Length; i++) {
					byte[] song = _Monsters[i].SaveSong(nStageID, nSlot);
					fs.Write(song, 0, song.Length);
				}
			}

			if (EventSaveSongToFileSucceed != null) {
				EventSaveSongToFileSucceed(nStageID, nSlot);
			}
		}
		catch (Exception e) {
			if (EventSaveSongToFileFailed != null) {
				EventSaveSongToFileFailed(e.Message, nStageID, nSlot);
			}
		}
	}

	private void LoadSong (int nStageID, int nSlot, float fSongLength) {
		try{
			byte[] data = File.ReadAllBytes(GetMasterPath() + "Song_" + nStageID + "_" + nSlot + ".dat");

			// Each monster's block is an int count followed by that many 16-byte records. With 3
			// records a block is 4 + 48 = 52 bytes, so the next block starts 52 bytes later. A
			// short file throws inside the try and raises EventLoadSongFromFileFailed.
			int nIndex = 0;
			int nIntSize = sizeof(int);
			int nOneRecordSize = sizeof(int) + 3 * sizeof(float); // Id + time + rot + pos

			for (int i = 0; i < _Monsters.Length; i++) {
				int nNumRecords = BitConverter.ToInt32(data, nIndex);
				byte[] song = new byte[nOneRecordSize * nNumRecords];
				nIndex += nIntSize;
				Array.Copy(data, nIndex, song, 0, nOneRecordSize * nNumRecords);
				_Monsters[i].LoadSong(nNumRecords, song);
				nIndex += song.Length;
			}

			if (EventLoadSongFromFileSucceed != null) {
				EventLoadSongFromFileSucceed(nStageID, nSlot, fSongLength);
			}
		}
		catch (Exception e) {
			if (EventLoadSongFromFileFailed != null) {
				EventLoadSongFromFileFailed(e.Message, nStageID, nSlot);
			}
		}
	}

	public string GetMasterPath () {
		string strPath = Application.persistentDataPath + "/";

		return strPath;
	} 
	#endregion
}
