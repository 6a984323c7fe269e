/*
 * Base for show and hide transition components. Here Visible and IsActive always report true and
 * setting Visible does nothing. Subclasses override them and call _EvShowingEnd or _EvHidingEnd
 * when a transition ends.
 */
using UnityEngine;

public class DialogInOut : MonoBehaviour {
	
	public bool _HideOnAwake = true;
	
	public virtual bool Visible 
	{
		get
		{
			return true;	
		}
    	set
		{
		}
	}
	
	public virtual bool IsActive
	{
		get
		{
			return true;	
		}
	}
	
	public virtual bool HideOnAwake
	{
		get
		{
			return _HideOnAwake;	
		}
	}
	
	public delegate void delegateInOutEnd();
		
	public delegateInOutEnd		_EvShowingEnd;
	public delegateInOutEnd		_EvHidingEnd;
	
	public virtual void Reset()
	{
		print("Metoda niezdefiniowana");
	}
}
