/*
 * Credits screen. Its scroll object rises on its own and wraps back to its start above _MaxPosY.
 * It can be dragged vertically and returns to the main menu on back or ESC.
 */
using UnityEngine;

public class DialogCredits : TDialog {
	
	public float _ScrollSpeed = 1;
	public float _MaxPosY = 1;
	public GameObject _Scroll;
	
	private Vector3 m_vInitScrollPos;
	private Vector3 m_vPrevTouchPos;
	private Transform m_COTransform;
	
	public override bool Visible 
	{
		get 
		{ 
			return base.Visible;
		}
	    set 
		{ 
			base.Visible = value;
			// Every show or hide resets the scroll, so each opening starts from the top. This
			// relies on Awake having stored the start position.
			m_COTransform.position = m_vInitScrollPos;
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		m_COTransform = _Scroll.transform;
		m_vInitScrollPos = m_COTransform.position;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Speed is in world units per second; with _ScrollSpeed 1 the text rises one unit each
		// second regardless of frame rate.
		m_COTransform.position += Vector3.up * _ScrollSpeed * Time.deltaTime;
		if(m_COTransform.position.y > _MaxPosY)
			m_COTransform.position = m_vInitScrollPos;
	}
	
	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		switch(strName)
		{
			case "BtnBack":
				Visible = false;
				audio.Play();
				TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
				break;
		}
	}
	
	#region Events
	public override bool EvMouseButtonDown(int nID, Vector3 vPos, Camera coCamera)
	{
		// Stores where the touch began so the first drag frame measures from there.
		m_vPrevTouchPos = vPos;
		return base.EvMouseButtonDown(nID, vPos, coCamera);
	}

	public override void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
	{
	}

	public override void EvMouseButton(int nID, Vector3 vPos, Camera coCamera)
	{
		// Both points go through the same camera into world space, so the text follows the finger
		// exactly. Horizontal movement is ignored.
		Vector3 vDelta = coCamera.ScreenToWorldPoint(vPos) - coCamera.ScreenToWorldPoint(m_vPrevTouchPos);
		m_COTransform.position += Vector3.up * vDelta.y; 
		m_vPrevTouchPos = vPos;
	}

	public override void EvKeyESCPressed()
	{
		Visible = false;
		audio.Play();
		TSingleton<DialogManager>.singleton.ShowDialog("DialogMainMenu");
	}
	#endregion
}
