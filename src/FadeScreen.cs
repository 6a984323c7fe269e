/*
 * Keeps one persistent instance that runs stage transitions: a stage or quit event fades
 * _FadeInOut in, the end of that fade loads the stored stage and starts fading out, and the end of
 * the fade-out restores input and full volume. While a transition runs, Update ties listener
 * volume to the overlay.
 */
using UnityEngine;

public class FadeScreen : MonoBehaviour 
{
	public Camera _Camera;
	public DialogFadeInOut _FadeInOut;
	public Renderer _BgrndCenterSide;
	
	private string m_strStageName = "MainMenu";
	private int m_nStageNr;


	private static FadeScreen singleton;
	
	// Use this for initialization
	void Awake ()
	{
		if (singleton == null)
		{
			_FadeInOut._EvShowingEnd += EvEndShowing;
			_FadeInOut._EvHidingEnd += EvEndHiding;

			DialogMainMenu.EventBtnStagePressed += EvBtnStagePressed;
			DialogAudioFilters.EventQuitStage += EvQuitStage;
			DialogMainMenu.EventQuitStage += EvQuitStage;
			DialogStageBanner.EventQuitStage += EvQuitStage;
			DialogStageMenu.EventQuitStage += EvQuitStage;

			singleton = this;
            PlayerPrefs.SetString("LoadingStageName", "MainMenu");
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}

		// Stays disabled until a transition starts, so Update runs only during fades.
		enabled = false;
	}

	void OnDestroy()
	{
		// A duplicate's removals name its own methods, so the singleton's subscriptions stay.
		DialogMainMenu.EventBtnStagePressed -= EvBtnStagePressed;
		DialogAudioFilters.EventQuitStage -= EvQuitStage;
		DialogMainMenu.EventQuitStage -= EvQuitStage;
		DialogStageBanner.EventQuitStage -= EvQuitStage;
		DialogStageMenu.EventQuitStage -= EvQuitStage;
	}

	// Update is called once per frame
	void Update ()
	{
		// Example: Blend 0.25 gives volume 0.75.
		AudioListener.volume = 1-_FadeInOut.Blend;
	}

	void EvBtnStagePressed(int nStageNr, string strStageName)
	{
        // Saves the stage being left before m_strStageName takes the new one.
        PlayerPrefs.SetString("LoadingStageName", m_strStageName);
		m_strStageName = strStageName;
		m_nStageNr = nStageNr;
		_FadeInOut.Visible = true;
		_Camera.enabled = true;
		enabled = true;
	}

	void EvEndShowing()
	{
		Application.LoadLevel(m_strStageName);
		_FadeInOut.Visible = false;
		AudioListener.volume = 0;
	}

	void EvEndHiding()
	{
		GameInput.IsActive = true;
		AudioListener.volume = 1;
		enabled = false;
	}

	void EvQuitStage()
	{
		GameInput.IsActive = false;
		m_strStageName = "MainMenu";
		_FadeInOut.Visible = true;
		_Camera.enabled = true;
		enabled = true;
	}
}
