using System;
using System.Collections.Generic;
using UnityEngine;

// Klasa zarz¹dzaj¹ca dialogami w grze
public class DialogManager : TSingleton<DialogManager>
{	
	// Kamera dialogów
	public Camera	_Camera;
	// W³¹czenie sortowania dialogów
	public bool		_SortDialogs;
	// Lista dialogów    
	public TDialog[] _Dialogs;
	// Lista dialogów
	private Dictionary<string, TDialog> m_vDialogs = new Dictionary<string, TDialog>();
	// Dialogi dodane do listy
	private List<TDialog>				m_vOpenedDialogs = new List<TDialog>();
	// Dialog z aktywnym kursorem
	private TDialog m_coFocusDialog;
	
	/// <summary>
	/// Raycasts hit only this layer, so colliders on dialogs must sit on it.
	/// </summary>
	public int _DialogLayer = 8;
	
	// Zdarzenia
	public static event Action<TDialog> EventDialogOpened;
	
	public int 		NumOpenedDialogs
	{
		get 
		{ 
			return m_vOpenedDialogs.Count;
		}    
	}

	public int 		NumDialogs
	{
		get 
		{ 
			return m_vDialogs.Count;
		}    
	}

	/// <summary>
	/// Throws KeyNotFoundException on an unknown name, while the name-based methods below do
	/// nothing in that case.
	/// </summary>
	public TDialog this[ string name ]
    {
        get { return this.m_vDialogs[ name ]; }
    }
	
	
	#region Monobehaviour
	public override void Awake()
    {
		base.Awake();
		// Dialogs already active and not set to hide on awake open at once; the first of them gets
		// focus.
		for(int i = 0; i < _Dialogs.Length; i++)
		{
			AddDialog(_Dialogs[i]);	
			if(_Dialogs[i].gameObject.activeSelf)
			{
				if(_Dialogs[i]._DialogInOut == null || 
				   (_Dialogs[i]._DialogInOut != null && !_Dialogs[i]._DialogInOut.HideOnAwake))
				{
					m_vOpenedDialogs.Add(_Dialogs[i]);	
				}
			}
		}
		if(m_vOpenedDialogs.Count > 0)
		   m_coFocusDialog = m_vOpenedDialogs[0];
    }
	
	void Update () 
	{
	
	}
	#endregion
	
	/// <summary>
	/// Dodaje dialog do tablicy dialogów
	/// </summary>
	/// <param name="coNewDialog">
	/// A <see cref="TDialog"/>
	/// Obiekt klasy TDialog lub klasy dziedzicz¹cej
	/// </param>
	public void AddDialog(TDialog coNewDialog)
	{
		// Dialogs are keyed by GameObject name, so a second dialog with the same name is ignored.
		if(!m_vDialogs.ContainsKey(coNewDialog.name))
		{
			m_vDialogs.Add(coNewDialog.name, coNewDialog);
			coNewDialog.EvDialogEndHiding += EvDialogEndHiding;				
			coNewDialog.EvDialogDestroyed += RemoveDialog;
		}
	}
	/// <summary>
	/// Usuwa dialog o danej nazwie z tablicy
	/// </summary>
	/// <param name="strDialogName">
	/// A <see cref="System.String"/>
	/// Nazwa dialogu
	/// </param>
	public void RemoveDialog(string strDialogName)
	{
		if(m_vDialogs.ContainsKey(strDialogName))
		{
			m_vDialogs.Remove(strDialogName);
		}
	}
	/// <summary>
	/// Pokazuje dialog na arenie
	/// </summary>
	/// <param name="strDialogName">
	/// A <see cref="System.String"/>
	/// Nazwa dialogu ze s³ownika dialogów
	/// </param>
	/// <param name="vPos">
	/// A <see cref="Vector3"/>
	/// Pozycja na arenie, w której powinien znajdowaæ siê dialog    
	/// </param>
	public void ShowDialogAt(string strDialogName, Vector3 vPos)
	{
		if(m_vDialogs.ContainsKey(strDialogName))
		{
			m_vDialogs[strDialogName].transform.position = vPos;
			ShowDialog(strDialogName);
		}
	}
	/// <summary>
	/// Pokazuje dialog
	/// </summary>
	/// <param name="strDialogName">
	/// A <see cref="System.String"/>
	/// Nazwa dialogu ze s³ownika dialogów
	/// </param>
	public void ShowDialog(string strDialogName)
	{
		if(m_vDialogs.ContainsKey(strDialogName))
		{
			m_vDialogs[strDialogName].Visible = true;
			// A dialog takes focus when nothing is focused, the focused one is not modal, or it is
			// modal itself; otherwise it is placed just under the focused modal.
			if(m_coFocusDialog == null || !m_coFocusDialog.IsModal || m_vDialogs[strDialogName]._IsModal)
			{
				if(!m_vOpenedDialogs.Contains(m_vDialogs[strDialogName]))
				{
					m_vOpenedDialogs.Add(m_vDialogs[strDialogName]);     
				}
				SetFocusOn(m_vDialogs[strDialogName]);
				if(EventDialogOpened != null)
				{
					EventDialogOpened(m_vDialogs[strDialogName]);
				}
			}
			else
			{
				if(m_vOpenedDialogs.Contains(m_vDialogs[strDialogName]))
				{
					m_vOpenedDialogs.Remove(m_vDialogs[strDialogName]);
				}
				// Inserting at Count - 1 keeps the modal dialog last, on top. Example: [A, M] with
				// M modal becomes [A, X, M].
				m_vOpenedDialogs.Insert(m_vOpenedDialogs.Count - 1, m_vDialogs[strDialogName]);   
				if(_SortDialogs)
				{
					SimpleDialogSortZPlus();
				}
				if(EventDialogOpened != null)
				{
					EventDialogOpened(m_vDialogs[strDialogName]);
				}
			}
		}
	}
	/// <summary>
	/// Chowa dialog
	/// </summary>
	/// <param name="strDialogName">
	/// A <see cref="System.String"/>
	/// Nazwa dialogu ze s³ownika dialogów
	/// </param>
	public void HideDialog(string strDialogName)
	{
		if(m_vDialogs.ContainsKey(strDialogName))
		{
			m_vDialogs[strDialogName].Visible = false;
		}
	}
	/// <summary>
	/// Czy dialog jest widoczny
	/// </summary>
	/// <param name="strDialogName">
	/// A <see cref="System.String"/>
	/// Nazwa dialogu ze s³ownika dialogów
	/// </param>
	public bool IsDialogVisible(string strDialogName)
	{
		if(m_vDialogs.ContainsKey(strDialogName))
		{
			return m_vDialogs[strDialogName].Visible;
		}
		return false;
	}
	/// <summary>
	/// Czy dialog ma focus
	/// </summary>
	/// <param name="strDialogName">
	/// A <see cref="System.String"/>
	/// Nazwa dialogu ze s³ownika dialogów
	/// </param>
	public bool HasFocus(string strDialogName)
	{
		if(m_coFocusDialog != null && m_coFocusDialog.name == strDialogName)
		{
			return true;
		}
		return false;
	}
	
	#region Events
	public void EvKeyBackPressed()
	{
		if(m_coFocusDialog && m_coFocusDialog.IsActive == true)
		{
			m_coFocusDialog.EvKeyESCPressed();
		}
	}
		
	public void EvDialogEndHiding(string strDialogName)
	{
		// Any dialog that ends hiding leaves the list; focus then passes to the last one still
		// open.
		m_vOpenedDialogs.Remove(m_vDialogs[strDialogName]);
		if(m_coFocusDialog != null && m_vDialogs[strDialogName] == m_coFocusDialog)
		{
			m_coFocusDialog = null; 
			if(m_vOpenedDialogs.Count > 0)
			{
				SetFocusOn(m_vOpenedDialogs[m_vOpenedDialogs.Count - 1]);	
			}
		}
	}
	
	
	/// <summary>
	/// Zdarzenie wciœniêcia przyciusku myszy
	/// </summary>
	/// <returns>If true a dialog has been clicked</returns>
	public bool EvMouseButtonDown(int nID, Vector3 vPos)
	{
		// A modal focused dialog takes every press without a raycast, so nothing behind it can be
		// hit.
		if(m_coFocusDialog && m_coFocusDialog.IsModal)
		{
			m_coFocusDialog.EvMouseButtonDown(nID, vPos,_Camera);
			return true;		
		}
		
		// Przygotowanie ³¹cza
		Ray coRay = _Camera.ScreenPointToRay(GameInput.GetPosition(nID));		
		// Deklaracja uchwytu do obiektu zderzacza pasuj¹cego do ³¹cza
		RaycastHit coHit;
		
		// The ray uses GameInput's position for the touch, while the dialog is given vPos.
		if(Physics.Raycast(coRay, out coHit, Mathf.Infinity, 1 << _DialogLayer)) // 8 - warstwa dialogów
		{          
			TDialog coDialog = coHit.transform.GetComponent<TDialog>();
			if(coDialog && coDialog.IsActive)
			{
				SetFocusOn(coDialog);
				m_coFocusDialog.EvMouseButtonDown(nID, vPos, _Camera);			
				return true;
			}
			// A hit on the dialog layer that is not an active dialog is not counted as a dialog
			// click.
			return false;
		}
		else
		{
			return false;
		}	
	}
	
	/// <summary>
	/// Zdarzenie puszczenia przycisku myszy
	/// </summary>
	/// <returns>If true a dialog has been clicked</returns> 
	public bool EvMouseButtonUp(int nID, Vector3 vPos, bool bClicked)
	{
		// Release and hold go to the focused dialog even when the finger has moved off it.
		if(m_coFocusDialog)
		{
			if(bClicked)
			{
				m_coFocusDialog.EvMouseClick(nID, vPos,_Camera);
			}
			m_coFocusDialog.EvMouseButtonUp(nID, vPos,_Camera);
			
			return true;		
		}
		return false;
	}
	/// <summary>
	/// Zdarzenie przytrzymania przycisku myszy
	/// </summary>
	/// <returns>If true a dialog has been clicked</returns>
	public bool EvMouseButton(int nID, Vector3 vPos)
	{
		if(m_coFocusDialog)
		{			
			m_coFocusDialog.EvMouseButton(nID, vPos, _Camera);					
			return true;
		}
		return false;
	}
	#endregion
	
	/// <summary>
	/// Ustawia aktywnoœæ kursora na dialogu
	/// </summary>
	/// <param name="coDialog">
	/// A <see cref="TDialog"/>
	/// Uchwyt do obiektu klasy TDialog
	/// </param>
	private void SetFocusOn(TDialog coDialog)
	{
		
		if(m_coFocusDialog != coDialog)
		{
			if(m_coFocusDialog)
			{
				m_coFocusDialog.EvLostFocus();
			}
			m_coFocusDialog = coDialog;
			if(m_coFocusDialog)
			{
				m_coFocusDialog.EvGotFocus();
				
				// Sprawdza czy modalny dialog jest ju¿ ostatnim elementem
				if(m_vOpenedDialogs[m_vOpenedDialogs.Count - 1] != m_coFocusDialog)
				{
					m_vOpenedDialogs.Remove(m_coFocusDialog);
					m_vOpenedDialogs.Add(m_coFocusDialog);					
				}
				// Odœwie¿a sortowanie dialogów
				if(_SortDialogs && m_vOpenedDialogs.Count > 1)
				{
					SimpleDialogSortZPlus();					
				}
			}
		}
	}    
	/// <summary>
	/// Wystawia wszystkie dialogi które s¹ w kolejnoœci na kamerze (wg. ostatniego
	/// u¿ycia dialogów)		
	/// </summary>
	private void SimpleDialogSortZPlus()
	{
		// Obliczenie rozmiaru kroku
		float fZStep = (_Camera.far - _Camera.near) / (m_vOpenedDialogs.Count + 2);
		// Deklaracja wektora do przetrzymywania tymczasowych danych w pêtli
		Vector3 vPos;
		
		Vector3 vCameraPos = _Camera.transform.position;
		for(int i = 0; i < m_vOpenedDialogs.Count; i++)
		{
			// Zapis pozycji aktualnie przetwarzanego dialogu do zmiennej wektorowej    
			vPos = m_vOpenedDialogs[i].transform.position;
			// Obliczanie nowego po³o¿enia na osi Z        
			vPos.z = (_Camera.transform.forward * (_Camera.far - (i + 2) * fZStep)).z + vCameraPos.z;
			// Przypisanie dialogowi nowego po³o¿enia    
			m_vOpenedDialogs[i].transform.position = vPos;
		}
	}
	
	/// <summary>
	/// ¯ml wszystkie dialogi w do³¹czy je odpowiednio do kamery
	/// </summary>
	private void DialogSort()
	{
		// Obliczenie rozmiaru kroku
		float fZStep = (_Camera.far - _Camera.near) / (m_vOpenedDialogs.Count + 2);
		// Deklaracja wektora do przetrzymywania tymczasowych danych w pêtli
		Vector3 vPos;
		
		for(int i =0; i < m_vOpenedDialogs.Count; i++)
		{
			vPos = _Camera.WorldToScreenPoint(m_vOpenedDialogs[i].transform.position);
			vPos.z = 0;
			vPos = _Camera.ScreenToWorldPoint(vPos);
			vPos += _Camera.transform.forward * (_Camera.far - (i + 2) * fZStep);
			m_vOpenedDialogs[i].transform.position = vPos;
		}		
	}
}
