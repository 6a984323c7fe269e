//-------------------------------------------------------------
// class for communications with users (all windows should derive from that class)
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for windows: finds which collider in _Buttons was touched and passes its GameObject name to
/// ButtonPressed.
/// </summary>
public class TDialog : MonoBehaviour
{
	public DialogInOut _DialogInOut;
	public Collider[] _Buttons;

	public System.Action<string> EvDialogEndShowing;
	public System.Action<string> EvDialogEndHiding;
	public System.Action<string> EvDialogDestroyed;
	public enum EButtonType
	{
		YES,
		NO
	}

	public bool _IsModal;
	public bool IsModal
	{
		get {return _IsModal;}
		set {_IsModal = value;}
	}

	/// <summary>
	/// With a DialogInOut the fade handles it and its end events reach EvEndShowing/EvEndHiding
	/// through Awake; without one the object toggles at once and the end event fires right here.
	/// </summary>
	public virtual bool Visible
	{
		get 
		{
			if (_DialogInOut)
			{
				return _DialogInOut.Visible;
			}
			return gameObject.activeSelf;
		}
		set
		{
			if (_DialogInOut)
			{
				_DialogInOut.Visible = value;
			}
			else
			{
				gameObject.SetActive(value);
				if (value)
				{
					EvEndShowing();
				}
				else
				{
					EvEndHiding();
				}
			}
		}
	}

	public virtual bool IsActive
	{
		get
		{
			if (_DialogInOut)
			{
				return _DialogInOut.IsActive;
			}
			return gameObject.activeSelf;
		}
	}

	public virtual bool IsDraging
	{
		get{return false;}
		set{}
	}

	public virtual void Awake()
	{
		if (_DialogInOut)
		{
			_DialogInOut._EvHidingEnd += EvEndHiding;
			_DialogInOut._EvShowingEnd += EvEndShowing;
		}
	}

	// check if any button onscreen has been hit by the cursor (mouse or touch)
	// if yes, return index of that button, if no, return -1
	// can be overriden in subclasses to change the way buttons are selected
	protected virtual int  CheckBtnPressed(Vector3 vPos, Camera coCamera)
	{
		if (IsActive)
		{
			Ray coRay = coCamera.ScreenPointToRay(vPos);
			RaycastHit coRaycastHit;
			for (int nI = 0; nI < _Buttons.Length ; ++nI)
			{
				// Earlier entries in _Buttons win when colliders overlap.
				if (_Buttons[nI].Raycast(coRay, out coRaycastHit, Mathf.Infinity))
				{
					return nI;
				}
			}
		}
		return -1;
	}
	
	// called when mouse button has been clicked on this object
	// nID mouse button (or finger id) that has been clicked on the object
	// returns true when event has been handled (will not be send to other non-modal dialogs in that case)
	// can be overriden in subclasses to handle button
	public virtual bool EvMouseClick(int nID, Vector3 vPos, Camera coCamera)
	{
		return false;
	}

	public virtual bool  EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		int nBtn = CheckBtnPressed(vPos, coCamera);
		if (nBtn != -1)
		{
			// Subclasses switch on the button GameObject name, so renaming a button in the scene
			// breaks its handler.
			ButtonPressed(_Buttons[nBtn].name, nID, vPos, coCamera);
			return true;
		}
		return false;
	}
	
	public virtual void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
	{
	}
	
	public virtual void EvMouseButton(int nID, Vector3 vPos, Camera coCamera)
	{
	}
	public virtual void EvGotFocus()
	{}
	
	public virtual void EvLostFocus()
	{}
	
	public virtual void EvKeyESCPressed()
	{}
	
	public virtual void EvEndShowing()
	{
		if (EvDialogEndShowing != null)
		{
			EvDialogEndShowing(name);				
		}
	}
	public virtual void EvEndHiding()
	{
		if (EvDialogEndHiding != null)
		{
			EvDialogEndHiding(name);				
		}
	}
	
	protected virtual void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		switch (strName)
		{
		case "":
		default:
			break;
		}
	}

	public virtual void OnDestroy()
	{
		if (EvDialogDestroyed != null)
		{
			EvDialogDestroyed(name);				
		}
	}

	[ContextMenu("Set Buttons")]
	public void SetButtons()
	{
		// Collects every child collider except the dialog's own, which would otherwise be taken
		// for a button.
		ArrayList coButtons = new ArrayList(GetComponentsInChildren<Collider>());
		if(coButtons.Contains(collider) == true)
		{
			coButtons.Remove(collider);
		}
		_Buttons = (Collider[])(coButtons.ToArray(typeof(Collider)));
	}
}
