/*
 * Flashes a quad: EvCrystalPressed shows the object at zero alpha, then each frame Update writes
 * the curve value for elapsed/_TimeFadeOut into the quad's vertex alpha and rebuilds it. When time
 * runs out the object is hidden, which also stops Update.
 */
using UnityEngine;

public class CrystalGlow : MonoBehaviour
{
    public AnimationCurve _AnimFadeOut;
	public float _TimeFadeOut;
	public IDT_MeshQuad _MeshQuad;
	
	private float m_fTimer;

	private GameObject m_GameObject;
	private Color m_VertexColor = Color.white;

	
    private void Awake()
	{
		m_VertexColor = _MeshQuad._VertexColor;
		m_GameObject = gameObject;
		m_GameObject.SetActive(false);
	}
	
	private void Update()
	{
		m_fTimer += Time.deltaTime;
		
		if( m_fTimer >= _TimeFadeOut )
		{
			m_fTimer = _TimeFadeOut;
		   	m_GameObject.SetActive(false);
		}
		
		SetFade(_AnimFadeOut.Evaluate(m_fTimer / _TimeFadeOut));
	}
	
	public void EvCrystalPressed()
	{
		m_fTimer = 0.0f;
		SetFade(0.0f);
		m_GameObject.SetActive(true);
	}
	
	
	private void SetFade(float fBlend)
	{	
		m_VertexColor.a = fBlend;
		_MeshQuad._VertexColor = m_VertexColor;
		_MeshQuad.GenerateQuad();
		
	}
}
