/*
 * Reveals a row of playable crystals once the saved play time reaches _TimeToShow, and lets one
 * tracked touch drag across them. Each hit plays a pooled sound chosen by the master track's
 * current sample. Play time is summed in PlayerPrefs from the end of monster loading until pause
 * or destroy. It is compared with the threshold only when loading ends, so crystals appear at the
 * next load after the threshold is crossed. Hit sounds are capped at _MaxNumPlaying, and their
 * volume follows the share of stage slots holding monsters.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrystalsManager : MonoBehaviour {
	

  	/// <summary>
  	/// One sound for a span of master-track samples, with its own pool of AudioSource copies so the
  	/// sound can overlap itself.
  	/// </summary>
  	[System.Serializable]
	public class CrystalSfxData
	{
		public int _SampleStart;
		public int _SampleEnd;
		public GameObject _CrystalSound;
		private List<AudioSource> m_vCrystalSounds = new List<AudioSource>();
		
		public CrystalSfxData()
	    {
	    }	

	    public bool IsInRange(int nSample)
	    {
		    // Both bounds are inclusive, so a sample equal to _SampleEnd still matches.
		    return nSample >= _SampleStart && nSample <= _SampleEnd;
	    }

	    public AudioSource PlaySound(Transform coParent)
	    {
		    // Reuses the first idle pooled source and creates a copy only when all are busy, so
		    // the pool grows to the largest number played at once until RemoveNotPlying shrinks
		    // it.
		    for(int nI = 0; nI < m_vCrystalSounds.Count; ++nI)
		    {
			    if(!m_vCrystalSounds[nI].isPlaying)
				{
					m_vCrystalSounds[nI].Play();
				   return m_vCrystalSounds[nI];
			    }
		    }
		    // All crystal sounds are playing so add new one
		    var coNewSound = (Instantiate(_CrystalSound) as GameObject).audio;
			
			coNewSound.transform.parent = coParent;
		 
		    coNewSound.Play();
		    m_vCrystalSounds.Add(coNewSound);

		    return coNewSound;
	    }
		
		public void RemoveNotPlying() 
		{
			// Walks backwards so RemoveAt does not shift entries not yet visited.
			for(int nI = m_vCrystalSounds.Count - 1; nI >= 0; --nI)
		    {
			    if(!m_vCrystalSounds[nI].isPlaying)
				{
					Destroy(m_vCrystalSounds[nI].gameObject);
					m_vCrystalSounds.RemoveAt(nI);
			    }
		    }
		}
		
		public void StopNotPlying()
		{
			for(int nI = m_vCrystalSounds.Count - 1; nI >= 0; nI--)
		    {
			    if(!m_vCrystalSounds[nI].isPlaying)
				{
					m_vCrystalSounds[nI].Stop();
			    }
		    }
		}
		
		/// <summary>
		/// Adds an idle source to the pool without playing it.
		/// </summary>
		public void CreateSound(Transform coParent)
		{
			var coNewSound = (Instantiate(_CrystalSound) as GameObject).audio;
		    coNewSound.transform.parent = coParent;
		    m_vCrystalSounds.Add(coNewSound);		
		}
		
	}
  
  	[System.Serializable]
  	public class CrystalData
  	{
		public GameObject _Root;
	    public Animation _AnimPressed;
	    public Collider _Collider;
	    public CrystalGlow _CrystalGlow;
    	public CrystalSfxData[] _CrystalSfxData;
	    
	    public CrystalData()
	    {
	    }

	    /// <summary>
	    /// Picks the first entry whose range holds nStartSample. With ranges 0-1000 and 1001-5000,
	    /// sample 7000 matches neither, so a warning is logged and the last entry plays. The glow
	    /// and optional press animation run in both cases, and null comes back only when there are
	    /// no entries.
	    /// </summary>
	    public AudioSource PlaySfx(int nStartSample,Transform coParent, bool bPlayAnimHit)
	    {
			bool bFoundRange = false;
			for(int nI = 0; nI < _CrystalSfxData.Length; ++nI)
		    {
			    bFoundRange = _CrystalSfxData[nI].IsInRange(nStartSample);
			    if(bFoundRange)
			    {
					_CrystalGlow.EvCrystalPressed();
				    if(bPlayAnimHit)
					{
						_AnimPressed.Rewind();
				        _AnimPressed.Play();   
				    }
				    return _CrystalSfxData[nI].PlaySound(coParent);
			    }
		    }
		    
		    if(!bFoundRange && _CrystalSfxData.Length > 0)
			{
				Debug.LogWarning("Sample " + nStartSample + " nie zmieniscil sie w zadnym krysztale");
				_CrystalGlow.EvCrystalPressed();
				if(bPlayAnimHit)
				{
				  _AnimPressed.Rewind();
				  _AnimPressed.Play(); 
				 }
				return _CrystalSfxData[_CrystalSfxData.Length - 1].PlaySound(coParent);
			}
		    return null;
	    }
		
	    public void RemoveNotPlaying()
	    {
		    for(int nI = 0; nI < _CrystalSfxData.Length; ++nI)
		    {
				_CrystalSfxData[nI].RemoveNotPlying();
		    }
	    }
		
		public void StopNotPlaying()
	    {
		    for(int nI = 0; nI < _CrystalSfxData.Length; ++nI)
		    {
				_CrystalSfxData[nI].RemoveNotPlying();
		    }
	    }
		
	}
	public AnimationCurve _AnimVolume;
	public Collider _AllCrystalsCollider;
	public CrystalData[] _Crystals;
	public int _MaxNumPlaying = 8;
	public float _TimeToShow = 60.0f;
	private bool m_bCrystalsAvailable;
	private bool m_bShowDialogCrystalsAvailable;	
	
	private List<AudioSource> m_vPlayingAudio = new List<AudioSource>();
	private int m_nTouchPressedID = -1;
	private int m_nLastCrystalIndexPressed = -1;
	
	private int m_nNumMonstersOnStage = 0;
	private int m_nTotalNumSlots = 1;
	
	private float m_fTimePlayed = 0.0f;
	private float m_fCurrentTime = 0.0f;
	
	private Transform m_COTransform;
	
	public static event System.Action EventShowCrystalsAvailable;
	
	
	
	private void Awake()
    {
		// The saved flag decides whether this is the first reveal: m_bShowDialogCrystalsAvailable
		// stays true only in the session where the crystals unlock, which enables the dialog and
		// demo hits below.
		m_bCrystalsAvailable = PlayerPrefs.GetInt("CrystalsEnabled", 0) == 1;
		m_bShowDialogCrystalsAvailable = !m_bCrystalsAvailable;
		
	    MonsterManager.EventEndLoading += EvEndLoadingMonsters;
		

		
			
		for(int nI = 0; nI < _Crystals.Length; ++nI)
		{
			// Hidden until ShowCrystals, which also subscribes the touch handlers.
			_Crystals[nI]._Root.SetActive(false);
		}
		
		Item.EventMonsterLeftStage += EvMonsterLeftStage;
		Item.EventMonsterEnteredStage += EvMonsterEnteredStage;
	
		m_COTransform = transform;
	}
	
	private void OnDestroy()
	{
		// Removing handlers that were never added does nothing, so this is correct whether or not
		// the crystals were shown.
		GameInput.EventTouchDown -= EvTouchDown;
		GameInput.EventTouchPressed -= EvTouchPressed;
		GameInput.EventTouchUp -= EvTouchUp;
		Item.EventMonsterLeftStage -= EvMonsterLeftStage;
		Item.EventMonsterEnteredStage -= EvMonsterEnteredStage;
		MonsterManager.EventEndLoading -= EvEndLoadingMonsters;
		
		
		// m_fCurrentTime stays 0 until loading ends, so nothing is saved before then.
		if(m_fCurrentTime > 0.0f)
		{
			m_fTimePlayed += Time.time - m_fCurrentTime;
		    PlayerPrefs.SetFloat("PlayedTime",m_fTimePlayed);
		}
		
	}
	
	private void Start()
	{
		m_nTotalNumSlots = SlotManager.singleton._Slots.Length;
	}
	
	
	private void EvTouchDown(int nID)
	{
		Ray coRay = Camera.main.ScreenPointToRay(GameInput.GetPosition(nID)); 
	    RaycastHit coHit;
	  
		// The combined collider is tested first so touches away from the crystals skip the
		// per-crystal tests; the first crystal hit in array order wins.
		if(_AllCrystalsCollider.Raycast(coRay,out coHit,Mathf.Infinity))
		{
			// A hit takes over tracking even if another touch was tracked, and from then on only
			// this touch's drag and release are followed.
			m_nTouchPressedID = nID;
			for(int nI = 0; nI < _Crystals.Length; ++nI)
		    {
			    if(_Crystals[nI]._Collider.Raycast(coRay,out coHit,Mathf.Infinity))
				{
					EvCrystalHit(nI,true);
					break;
				}
			}
			
		}
	}
	
	private void EvTouchPressed(int nID)
	{
		if(m_nTouchPressedID == nID)
		{
			Ray coRay = Camera.main.ScreenPointToRay(GameInput.GetPosition(nID)); 
	        RaycastHit coHit;	
			
			var bFound = false;
			if(_AllCrystalsCollider.Raycast(coRay,out coHit,Mathf.Infinity))
			{		
			   for(int nI = 0; nI < _Crystals.Length; ++nI)
		       {
			       if(_Crystals[nI]._Collider.Raycast(coRay,out coHit,Mathf.Infinity))
				   {
						EvCrystalHit(nI,true);
						bFound = true;
					    break;
				   }
			   }
			}
			// Leaving all crystals clears the last index, so sliding off and back onto the same
			// crystal plays it again.
			if(!bFound)
			{	
				m_nLastCrystalIndexPressed = -1;
			}
		}	
	}
	
	private void EvTouchUp(int nID)
	{
		if(m_nTouchPressedID == nID)
		{
			m_nTouchPressedID = -1;
			m_nLastCrystalIndexPressed = -1;
		}	
	}
	
	private void EvCrystalHit(int nIndex,bool bPlayAnimHit)
	{
		// Repeated events over one crystal play nothing until the touch moves to another crystal
		// or off them all.
		if(m_nLastCrystalIndexPressed != nIndex)
		{
			for(int nI = m_vPlayingAudio.Count - 1; nI >= 0 ; --nI)
		    {
			   // The implicit bool test also drops sources whose objects were destroyed, for
			   // example by RemoveNotPlying.
			   if(!m_vPlayingAudio[nI] || !m_vPlayingAudio[nI].isPlaying)
			   {
				   m_vPlayingAudio.RemoveAt(nI);
			   }
		    }
		
		    // At the cap the hit is dropped and the last index is left as it was, so the next drag
		    // event over the same crystal tries again.
		    if(m_vPlayingAudio.Count < _MaxNumPlaying)
		    {
			   	
			    AudioSource coAudio = _Crystals[nIndex].PlaySfx(Synchro.singleton.Master.timeSamples, m_COTransform,bPlayAnimHit);
			    if(coAudio)
				{
					// Example: 2 monsters on 8 slots reads the volume curve at 0.25.
					coAudio.volume = _AnimVolume.Evaluate((float)m_nNumMonstersOnStage / m_nTotalNumSlots);
					m_vPlayingAudio.Add(coAudio);
					m_nLastCrystalIndexPressed = nIndex;
				}
		    }
		}
	}
	
	public void EvEndShowingCrystals()
	{
	    // This and the four methods below act only in the session of first unlock: they show the
	    // dialog or play crystals 0 to 3 without the press animation.
	    if(m_bShowDialogCrystalsAvailable)
		{
	      TSingleton<DialogManager>.singleton.ShowDialog("DialogCristal");
		}
	}
	
   	public void EvEndShowingCrystal1()
	{
		if(m_bShowDialogCrystalsAvailable)
		{
		    EvCrystalHit(0,false);
		}
	}

   public void EvEndShowingCrystal2()
   {
		if(m_bShowDialogCrystalsAvailable)
		{
		    EvCrystalHit(1,false);
		}
   }

   public void EvEndShowingCrystal3()
   {
		if(m_bShowDialogCrystalsAvailable)
		{
		  EvCrystalHit(2,false);
		}
   }
	
	public void EvEndShowingCrystal4()
   {
		if(m_bShowDialogCrystalsAvailable)
		{
			EvCrystalHit(3,false);
		}
   }
   
    private void EvMonsterEnteredStage()
    {
		m_nNumMonstersOnStage++;
		// Clamped to 0 through the slot count so unmatched enter or leave events cannot push the
		// volume ratio outside 0 to 1.
		m_nNumMonstersOnStage = Mathf.Clamp(m_nNumMonstersOnStage,0,m_nTotalNumSlots);
    }
	
	private void EvMonsterLeftStage()
	{
		m_nNumMonstersOnStage--;
		m_nNumMonstersOnStage = Mathf.Clamp(m_nNumMonstersOnStage,0,m_nTotalNumSlots);
	}
	
	private void ShowCrystals()
	{
		FlurryWrapper.logEvent("Unlocked Crystals");
		
		for(int nI = 0; nI < _Crystals.Length;++nI)
		{
			_Crystals[nI]._Root.SetActive(true);
		}
		// Touch handlers are added only here, so crystals react only after being shown.
		GameInput.EventTouchDown += EvTouchDown;
		GameInput.EventTouchPressed += EvTouchPressed;
		GameInput.EventTouchUp += EvTouchUp;
		m_bCrystalsAvailable = true;
		PlayerPrefs.SetInt("CrystalsEnabled",1);
		animation.Play(); 
		if(EventShowCrystalsAvailable != null)
		{
		    EventShowCrystalsAvailable();
		}
	}
	
	/// <summary>
	/// On pause, the session time is added and saved and the session start moves to now. On resume,
	/// the session start is reset so the paused time is not counted. Before loading ends, neither
	/// counts.
	/// </summary>
	private void OnApplicationPause(bool bPause)
	{
		if(bPause && m_fCurrentTime > 0.0f)
		{
			m_fTimePlayed += Time.time - m_fCurrentTime;
		    PlayerPrefs.SetFloat("PlayedTime",m_fTimePlayed);
			m_fCurrentTime = Time.time;
		}
		else if(m_fCurrentTime > 0.0f)
		{
			m_fCurrentTime = Time.time;
		}
	}
	private void EvEndLoadingMonsters()
	{
		// Reloads the saved total and starts a new session timer; this is the only place the
		// reveal threshold is checked.
		m_fTimePlayed = PlayerPrefs.GetFloat("PlayedTime", 0.0f);	
		m_fCurrentTime = Time.time;
		
		if(m_fTimePlayed >= _TimeToShow)
		{
			ShowCrystals();
		}
		
	}

}
