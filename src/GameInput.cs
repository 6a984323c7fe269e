using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's input layer; each scene holds one. A touch that goes down is offered to the dialogs
/// first: one a dialog takes keeps going to DialogManager until it is released; any other raises
/// EventTouchDown, EventTouchPressed each frame it is held, then EventTouchUp, with its finger id.
/// The back key (Escape) goes to the focused dialog.
/// </summary>
public class GameInput : MonoBehaviour
{
	#region Events
	public static System.Action<int> EventTouchDown;
	public static System.Action<int> EventTouchPressed;
	public static System.Action<int> EventTouchUp;
	#endregion

	#region Variables
	// While false, touches reach neither the dialogs nor the touch events.
	public static bool IsActive = true;

	// A dialog touch released within this many pixels of its press is a click.
	public float _ClickMaxMove = 20f;

	// Last screen position of each finger
	private static Dictionary<int, Vector3> ms_vPositions = new Dictionary<int, Vector3>();
	// Touches pressed while active, until released: true when a dialog took the press
	private static Dictionary<int, bool> ms_vTouchOnDialog = new Dictionary<int, bool>();
	private static Dictionary<int, Vector3> ms_vTouchDownPos = new Dictionary<int, Vector3>();
	#endregion

	#region Mono Methods
	void Awake()
	{
		// Touches pressed in the previous scene are not routed in this one.
		ms_vTouchOnDialog.Clear();
	}

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch coTouch = Input.GetTouch(i);
			Vector3 vPos = coTouch.position;
			ms_vPositions[coTouch.fingerId] = vPos;
			switch (coTouch.phase)
			{
			case TouchPhase.Began:
				EvTouchBegan(coTouch.fingerId, vPos);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				EvTouchHeld(coTouch.fingerId, vPos);
				break;
			default:
				EvTouchEnded(coTouch.fingerId, vPos);
				break;
			}
		}

		if (Input.GetKeyUp(KeyCode.Escape) && TSingleton<DialogManager>.singleton != null)
		{
			TSingleton<DialogManager>.singleton.EvKeyBackPressed();
		}
	}
	#endregion

	#region Touch Events
	void EvTouchBegan(int nID, Vector3 vPos)
	{
		if (!IsActive)
			return;
		ms_vTouchDownPos[nID] = vPos;
		DialogManager coManager = TSingleton<DialogManager>.singleton;
		if (coManager != null && coManager.EvMouseButtonDown(nID, vPos))
		{
			ms_vTouchOnDialog[nID] = true;
		}
		else
		{
			ms_vTouchOnDialog[nID] = false;
			if (EventTouchDown != null)
				EventTouchDown(nID);
		}
	}

	void EvTouchHeld(int nID, Vector3 vPos)
	{
		bool bOnDialog;
		if (!IsActive || !ms_vTouchOnDialog.TryGetValue(nID, out bOnDialog))
			return;
		if (bOnDialog)
		{
			if (TSingleton<DialogManager>.singleton != null)
				TSingleton<DialogManager>.singleton.EvMouseButton(nID, vPos);
		}
		else if (EventTouchPressed != null)
		{
			EventTouchPressed(nID);
		}
	}

	void EvTouchEnded(int nID, Vector3 vPos)
	{
		bool bOnDialog;
		if (!ms_vTouchOnDialog.TryGetValue(nID, out bOnDialog))
			return;
		ms_vTouchOnDialog.Remove(nID);
		if (!IsActive)
			return;
		if (bOnDialog)
		{
			if (TSingleton<DialogManager>.singleton != null)
				TSingleton<DialogManager>.singleton.EvMouseButtonUp(nID, vPos, (vPos - ms_vTouchDownPos[nID]).magnitude <= _ClickMaxMove);
		}
		else if (EventTouchUp != null)
		{
			EventTouchUp(nID);
		}
	}
	#endregion

	#region Public Methods
	// The touch's last screen position (pixels, origin bottom-left).
	public static Vector3 GetPosition(int nID)
	{
		Vector3 vPos;
		ms_vPositions.TryGetValue(nID, out vPos);
		return vPos;
	}

	public static bool GetKeyUp(KeyCode eKey)
	{
		return Input.GetKeyUp(eKey);
	}

	// The rotation that turns the acceleration of the pose held now (the rest pose) onto -z.
	public static Quaternion CalibrateAccelerometer()
	{
		return Quaternion.FromToRotation(Input.acceleration, new Vector3(0f, 0f, -1f));
	}

	// The acceleration seen from the rest pose, without its part along the rest pose's gravity:
	// zero while the device is held as at calibration, growing as it tilts.
	public static Vector3 FixAcceleration(Vector3 vAcceleration, Quaternion qCalibration)
	{
		Vector3 vFixed = qCalibration * vAcceleration;
		vFixed.z = 0f;
		return vFixed;
	}
	#endregion
}
