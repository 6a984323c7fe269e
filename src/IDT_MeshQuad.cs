using UnityEngine;

/// <summary>
/// Builds the one-quad mesh of the object's MeshFilter: a unit quad in the local xy plane whose
/// _Anchor corner sits at the object's origin, its uvs from _UVs, every vertex in _VertexColor.
/// </summary>
public class IDT_MeshQuad : MonoBehaviour
{
	#region Variables
	public IDT_Enums.EMeshAnchor	_Anchor;
	public Rect						_UVs = new Rect(0f, 0f, 1f, 1f);
	public Color					_VertexColor = Color.white;

	private Mesh					m_coMesh;
	#endregion

	#region Public Methods
	public void GenerateQuad()
	{
		// The quad's own mesh, made once and rebuilt in place on later calls.
		if (m_coMesh == null)
		{
			m_coMesh = new Mesh();
			GetComponent<MeshFilter>().mesh = m_coMesh;
		}
		// The left edge is at 0 for a left anchor, at -1 for a right one.
		float fX = _Anchor == IDT_Enums.EMeshAnchor.BOTTOM_RIGHT ? -1f : 0f;

		m_coMesh.Clear();
		m_coMesh.vertices = new Vector3[] { new Vector3(fX, 0f, 0f), new Vector3(fX, 1f, 0f), new Vector3(fX + 1f, 1f, 0f), new Vector3(fX + 1f, 0f, 0f) };
		m_coMesh.uv = new Vector2[] { new Vector2(_UVs.xMin, _UVs.yMin), new Vector2(_UVs.xMin, _UVs.yMax), new Vector2(_UVs.xMax, _UVs.yMax), new Vector2(_UVs.xMax, _UVs.yMin) };
		m_coMesh.colors = new Color[] { _VertexColor, _VertexColor, _VertexColor, _VertexColor };
		m_coMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		m_coMesh.RecalculateBounds();
	}
	#endregion
}
