/*
 * Derives a z depth from a y height between _TopPosY and _BottomPosY, and slides points along
 * lines through the camera position captured in Awake. With the defaults, y 8 gives z -0.5, y 0
 * gives -3 and y -8 gives -5.5.
 */
using UnityEngine;

public class ManagerSortScale : MonoBehaviour
{
	public static ManagerSortScale	singleton;

	public float	_TopPosY = 8;
	public float	_BottomPosY = -8;

	public float	_MaxOffsetZ = -5;
	public float	_InitOffsetZ = -0.5f;

	float m_fDeltaY;

	Vector3 m_vPosCame;

	// Use this for initialization
	void Awake () 
	{
		m_fDeltaY = _TopPosY - _BottomPosY;
		singleton = this;

		m_vPosCame = Camera.mainCamera.transform.position;
	}

	void Start () 
	{

	}

	public void OnDrawGizmos () 
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(new Vector3(-10, _TopPosY, 0), new Vector3(10, _TopPosY, 0));
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(new Vector3(-10, _BottomPosY, 0), new Vector3(10, _BottomPosY, 0));
	}

	public float GetPosZ (Vector3 vPos) 
	{
		return (( _TopPosY - vPos.y) / m_fDeltaY) * _MaxOffsetZ + _InitOffsetZ;
	}

	public Vector3 GetVecPosZ (Vector3 vPos1)
	{
		Vector3 vDir = m_vPosCame - vPos1;
		vDir.Normalize();

		// Scaling by 1 over the dot with back makes the step's z component minus |toMove|, while
		// the point stays on its line through the camera.
		float toMove = ((_TopPosY - vPos1.y) / m_fDeltaY) * _MaxOffsetZ + _InitOffsetZ - vPos1.z;

		return (vPos1 + vDir * (Mathf.Abs(toMove) / Vector3.Dot(Vector3.back, vDir)));
	}

	public Vector3 GetVecPosOnSlot (Vector3 vSlotPos)
	{
		Vector3 vDir = m_vPosCame - vSlotPos;
		vDir.Normalize();

		vSlotPos = m_vPosCame - vDir * (Mathf.Abs(m_vPosCame.z - GetPosZ(vSlotPos)));

		return vSlotPos;
	}

	public Vector3 GetVecPosZ2 (Vector3 vPos1)
	{
		Vector3 vDir = vPos1 - m_vPosCame;
		vDir.Normalize();

		float toMove = m_vPosCame.z;

		// Dividing by the direction's z part makes the result's z equal the camera z plus its
		// absolute value.
		return (m_vPosCame + vDir * (Mathf.Abs(toMove) / Vector3.Dot(Vector3.forward, vDir)));
	}

	public float EditorGetPosZ (Vector3 vPos) 
	{
		// Computes the range inline because m_fDeltaY is only set in Awake.
		return ((_TopPosY - vPos.y) / (_TopPosY - _BottomPosY)) * _MaxOffsetZ + _InitOffsetZ;
	}
}
