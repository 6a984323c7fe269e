using UnityEngine;
using System;

/// <summary>
/// Follows the master track, the song of the monster MonsterManager.GetMaster() returns, and raises
/// EventLoop each time it wraps.
/// </summary>
public class Synchro : TSingleton<Synchro> {

	#region Events
	// Loops counted so far and the master's timeSamples after the wrap.
	public static Action<int, int> EventLoop;
	#endregion

	#region Variables
	private AudioSource	m_COMaster;
	private int			m_nNumLoops;
	private int			m_nPrevTimeSamples;
	#endregion

	#region Indexers
	public AudioSource Master {
		get {
			return m_COMaster;
		}
	}
	#endregion

	#region Private Methods
	public override void Awake () {
		base.Awake();
		MonsterManager.EventEndLoading += EvEndLoading;
	}

	public override void OnDestroy () {
		base.OnDestroy();
		MonsterManager.EventEndLoading -= EvEndLoading;
	}

	void Update () {
		if (m_COMaster) {
			int nTimeSamples = m_COMaster.timeSamples;
			// A sample below the last one read means the track started over.
			if (nTimeSamples < m_nPrevTimeSamples) {
				m_nNumLoops++;
				if (EventLoop != null) {
					EventLoop(m_nNumLoops, nTimeSamples);
				}
			}
			m_nPrevTimeSamples = nTimeSamples;
		}
	}

	// Every monster exists by now; their songs start right after this event.
	private void EvEndLoading () {
		m_COMaster = MonsterManager.singleton.GetMaster().audio;
	}
	#endregion
}
