/*
 * Fades a tile's material alpha in or out each frame. TurnOn and TurnOff start a fade, as does any
 * collider entering or leaving the tile's trigger. The renderer is enabled before a fade in and
 * disabled once a fade out reaches zero. With _FadeInSpeed 2, a fade in from 0 takes half a
 * second.
 */
using UnityEngine;

public class MoonwalkTileLight : MonoBehaviour {

	#region Variables
	public enum TileState {IDLE, TURNING_ON, TURNING_OFF};
	private TileState m_EState;

	public float _FadeInSpeed;
	public float _FadeOutSpeed;

	private Renderer m_CoRenderer;
	#endregion

	#region Private Methods
	// Use this for initialization
	void Awake () {
		m_CoRenderer = renderer;
	}

	// Update is called once per frame
	void Update () {
		switch (m_EState) {
		case TileState.TURNING_ON:
			// renderer.material gives this renderer its own material copy, so only this tile
			// fades; alpha isn't clamped and can pass 1 or 0 by one frame's step.
			Color colorOn = m_CoRenderer.material.GetColor("_Color");
			colorOn.a += Time.deltaTime * _FadeInSpeed;
			m_CoRenderer.material.SetColor("_Color", colorOn);
			if (colorOn.a >= 1) {
				m_EState = TileState.IDLE;
			}
			break;
		case TileState.TURNING_OFF:
			Color colorOff = m_CoRenderer.material.GetColor("_Color");
			colorOff.a -= Time.deltaTime * _FadeOutSpeed;
			m_CoRenderer.material.SetColor("_Color", colorOff);
			if (colorOff.a <= 0) {
				m_EState = TileState.IDLE;
				m_CoRenderer.enabled = false;
			}
			break;
		}
	}
	#endregion
	#region Public Methods
	public void TurnOn () {
		m_CoRenderer.enabled = true;
		m_EState = TileState.TURNING_ON;
	}

	public void TurnOff () {
		m_EState = TileState.TURNING_OFF;
	}
	#endregion

	void OnTriggerEnter (Collider collider) {
		print ("HI");
		m_CoRenderer.enabled = true;
		m_EState = TileState.TURNING_ON;
	}
	void OnTriggerExit (Collider collider) {
		print("BYE");
		m_EState = TileState.TURNING_OFF;
	}
}
