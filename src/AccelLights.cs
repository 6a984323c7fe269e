/*
 * Moves this object inside the box set by _MinPos and _MaxPos as the device tilts. Each frame
 * UpdateAccelerometr adds calibrated acceleration, scaled by _AccelerometrSpeed and frame time, to
 * the target m_vDestPos and clamps it. Update then eases the real local position toward that
 * target. Calibration is redone whenever the screen orientation changes, and the end of
 * MonsterManager loading plays the entry animation.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Power Up's/Tornado Object")]
public class AccelLights : MonoBehaviour 
{
	public	float		_AccelerometrSpeed = 1.5f;
	public	Vector3		_MinPos;
	public	Vector3		_MaxPos;
	
	public	Animation	_AnimEnter;
	
	Vector3				m_vDestPos;
	Vector3				m_vPostion;
	Transform			m_COTransform;

	Vector3				m_vDeltaAccelerometr;
	Quaternion			m_vFixRotation;
	iPhoneScreenOrientation	m_eCurrorientation;
	
	#region Mono Methods
	void Awake () 
	{
		MonsterManager.EventEndLoading += EvEndLoading;
	}
	
	void Start () 
	{
		m_COTransform = transform;
		// The target starts at the placed position, so the object holds still until tilt moves the
		// target.
		m_vDestPos = m_COTransform.localPosition;
		
		m_eCurrorientation = iPhoneSettings.screenOrientation;
		m_vFixRotation = GameInput.CalibrateAccelerometer();
	}
	void OnDestroy()
	{
		MonsterManager.EventEndLoading -= EvEndLoading;
	}
	
	void Update () 
	{
		UpdateAccelerometr();
		
		m_vPostion = m_COTransform.localPosition;	
		// Each axis closes 10% of the remaining gap per frame, so the motion depends on frame
		// rate: from 0 toward a target of 1 it goes 0.1, then 0.19.
		m_vPostion.x = Mathf.Lerp(m_vPostion.x, m_vDestPos.x, 0.1f); 
		m_vPostion.z = Mathf.Lerp(m_vPostion.z, m_vDestPos.z, 0.1f); 
		m_vPostion.y = Mathf.Lerp(m_vPostion.y, m_vDestPos.y, 0.1f); 
		m_COTransform.localPosition = m_vPostion;
	}
	#endregion

	#region Methods
	void UpdateAccelerometr()
	{
		if(m_eCurrorientation != iPhoneSettings.screenOrientation)	// zmiana orientacji zerujemy accelerometr
		{
			m_eCurrorientation = iPhoneSettings.screenOrientation;
			m_vFixRotation = GameInput.CalibrateAccelerometer();
		}
		
		m_vDeltaAccelerometr = GameInput.FixAcceleration(Input.acceleration, m_vFixRotation);
		// device acceleration is added
		m_vDestPos +=  m_vDeltaAccelerometr * _AccelerometrSpeed * Time.deltaTime;
		// clamp movement area
		m_vDestPos.x = Mathf.Clamp(m_vDestPos.x, _MinPos.x, _MaxPos.x);
		m_vDestPos.y = Mathf.Clamp(m_vDestPos.y, _MinPos.y, _MaxPos.y);
		m_vDestPos.z = Mathf.Clamp(m_vDestPos.z, _MinPos.z, _MaxPos.z);
	}
	#endregion
	
	#region Events
	void EvEndLoading()
	{
		_AnimEnter.Play();
	}

	void EvEndEntering()
	{
		enabled = true;
	}
	#endregion
	#region OnDrawGizmos
	void OnDrawGizmos()
	{
	}
	#endregion
}
