/*
 * Animates a walking figure. Each frame a normalized loop time drives a body bounce from animation
 * curves, and while facing a side it also drives foot positions and rotations. FaceLeft, FaceRight
 * and FaceFront rebuild the feet and body quads with matching anchors, UV rects and tint, then set
 * the facing that Update reads. Keys L, R and F call them too, and Start begins facing front.
 */
using UnityEngine;

public class MichaelJacksonScript : MonoBehaviour {
	#region Variables
	public Transform _Body;
	public AnimationCurve _BodyBounceY;

	public Transform _LeftFoot;
	public AnimationCurve _LeftPositionX;
	public AnimationCurve _LeftRotationZ;

	public Transform _RightFoot;
	public AnimationCurve _RightPositionX;
	public AnimationCurve _RightRotationZ;

	public Rect	_FootRectRight;
	public Rect _FootRectLeft;


	public Rect _FaceRectLeft;
	public Rect _FaceRectRight;
	public Rect _FaceRectFront;
	public float _FrontFeetOffset;

	public float _LoopTime = 1;

	public Color _BackFootColor = Color.gray;

	public enum FacingSides {FRONT, LEFT, RIGHT};
	/// <summary>
	/// Loop phase in [0,1]; each frame adds deltaTime/_LoopTime, so with a 2 second loop half a
	/// second adds 0.25.
	/// </summary>
	private float m_fCurrentTime;

	private Transform m_CoTransform;

	private FacingSides m_EFacing;
	#endregion

	#region Private Methods
	// Use this for initialization
	void Start () {
		m_CoTransform = transform;
		FaceFront();
	}

	// Update is called once per frame
	void Update () {
		m_fCurrentTime += Time.deltaTime / _LoopTime;
		// Subtracting 1 instead of zeroing keeps the overshoot, so 1.1 wraps to 0.1 and the motion
		// stays continuous.
		if (m_fCurrentTime > 1) m_fCurrentTime--;

		// Replaces the whole local position, so the body's x and z stay at zero.
		_Body.localPosition = (Vector3.up * _BodyBounceY.Evaluate(m_fCurrentTime));

		Vector3 vecLeftFootLocalPos = _LeftFoot.localPosition;
		Vector3 vecRightFootLocalPos = _RightFoot.localPosition;
		Vector3 vecLeftEulerAngles = _LeftFoot.localEulerAngles;
		Vector3 vecRightEulerAngles = _RightFoot.localEulerAngles;

		switch (m_EFacing) {
		// Front leaves the feet where FaceFront placed them.
		case FacingSides.FRONT:
			break;
		// Right mirrors the left-facing walk: x positions are negated, and rotations are sampled
		// half a loop later and shifted by -45 degrees.
		case FacingSides.RIGHT:
			// Animate feet
			vecLeftFootLocalPos.x = -_LeftPositionX.Evaluate(m_fCurrentTime);
			vecRightFootLocalPos.x = -_RightPositionX.Evaluate(m_fCurrentTime);

			// Animate foot rotations
			vecLeftEulerAngles.z = _LeftRotationZ.Evaluate(m_fCurrentTime + 0.5f) - 45;
			vecRightEulerAngles.z = _RightRotationZ.Evaluate(m_fCurrentTime + 0.5f) - 45;
			break;
		case FacingSides.LEFT:
			// Animate feet
			vecLeftFootLocalPos.x = _LeftPositionX.Evaluate(m_fCurrentTime);
			vecRightFootLocalPos.x = _RightPositionX.Evaluate(m_fCurrentTime);

			// Animate foot rotations
			vecLeftEulerAngles.z = _LeftRotationZ.Evaluate(m_fCurrentTime);
			vecRightEulerAngles.z = _RightRotationZ.Evaluate(m_fCurrentTime);
			break;
		}

		_LeftFoot.localPosition = vecLeftFootLocalPos;
		_RightFoot.localPosition = vecRightFootLocalPos;

		_LeftFoot.localEulerAngles = vecLeftEulerAngles;
		_RightFoot.localEulerAngles = vecRightEulerAngles;

		if (Input.GetKeyUp(KeyCode.L)) {
			FaceLeft();
		}
		if (Input.GetKeyUp(KeyCode.R)) {
			FaceRight();
		}
		if (Input.GetKeyUp(KeyCode.F)) {
			FaceFront();
		}
	}
	#endregion
	#region Public Methods
	/// <summary>
	/// ContextMenu lets this run from the component's inspector menu.
	/// </summary>
	[ContextMenu("Right")]
	public void FaceRight () {
		// Both feet take the right foot rect and a bottom-right anchor, and the right foot is
		// tinted _BackFootColor. Each quad is regenerated so its new settings show.
		IDT_MeshQuad feetMeshSettingsLeft = _LeftFoot.GetComponent<IDT_MeshQuad>();
		feetMeshSettingsLeft._Anchor = IDT_Enums.EMeshAnchor.BOTTOM_RIGHT;
		feetMeshSettingsLeft._UVs = _FootRectRight;
		feetMeshSettingsLeft.GenerateQuad();

		IDT_MeshQuad feetMeshSettingsRight = _RightFoot.GetComponent<IDT_MeshQuad>();
		feetMeshSettingsRight._Anchor = IDT_Enums.EMeshAnchor.BOTTOM_RIGHT;
		feetMeshSettingsRight._UVs = _FootRectRight;
		feetMeshSettingsRight._VertexColor = _BackFootColor;
		feetMeshSettingsRight.GenerateQuad();

		IDT_MeshQuad faceMesh = _Body.GetComponent<IDT_MeshQuad>();
		faceMesh._UVs = _FaceRectRight;
		faceMesh.GenerateQuad();

		m_EFacing = FacingSides.RIGHT;
	}
	
	[ContextMenu("Left")]
	public void FaceLeft () {
		// Mirror of FaceRight, using the left foot rect and a bottom-left anchor.
		IDT_MeshQuad feetMeshSettingsLeft = _LeftFoot.GetComponent<IDT_MeshQuad>();
		feetMeshSettingsLeft._Anchor = IDT_Enums.EMeshAnchor.BOTTOM_LEFT;
		feetMeshSettingsLeft._UVs = _FootRectLeft;
		feetMeshSettingsLeft.GenerateQuad();
		
		IDT_MeshQuad feetMeshSettingsRight = _RightFoot.GetComponent<IDT_MeshQuad>();
		feetMeshSettingsRight._Anchor = IDT_Enums.EMeshAnchor.BOTTOM_LEFT;
		feetMeshSettingsRight._UVs = _FootRectLeft;
		feetMeshSettingsRight._VertexColor = _BackFootColor;
		feetMeshSettingsRight.GenerateQuad();

		IDT_MeshQuad faceMesh = _Body.GetComponent<IDT_MeshQuad>();
		faceMesh._UVs = _FaceRectLeft;
		faceMesh.GenerateQuad();
		
		m_EFacing = FacingSides.LEFT;
	}

	public void FaceFront () {
		IDT_MeshQuad feetMeshSettingsLeft = _LeftFoot.GetComponent<IDT_MeshQuad>();
		feetMeshSettingsLeft._Anchor = IDT_Enums.EMeshAnchor.BOTTOM_LEFT;
		feetMeshSettingsLeft._UVs = _FootRectLeft;
		feetMeshSettingsLeft.GenerateQuad();
		
		IDT_MeshQuad feetMeshSettingsRight = _RightFoot.GetComponent<IDT_MeshQuad>();
		feetMeshSettingsRight._Anchor = IDT_Enums.EMeshAnchor.BOTTOM_RIGHT;
		feetMeshSettingsRight._UVs = _FootRectRight;
		// White clears the back-foot tint that a side facing sets.
		feetMeshSettingsRight._VertexColor = Color.white;
		feetMeshSettingsRight.GenerateQuad();

		IDT_MeshQuad faceMesh = _Body.GetComponent<IDT_MeshQuad>();
		faceMesh._UVs = _FaceRectFront;
		faceMesh.GenerateQuad();

		// Feet sit _FrontFeetOffset either side of centre, keeping their y and z, and are
		// unrotated because Update leaves them alone while facing front.
		_RightFoot.localPosition = Vector3.right * _FrontFeetOffset + Vector3.up * _RightFoot.localPosition.y + Vector3.forward * _RightFoot.localPosition.z;
		_RightFoot.localEulerAngles = Vector3.zero;
		
		_LeftFoot.localPosition = Vector3.left * _FrontFeetOffset + Vector3.up * _LeftFoot.localPosition.y + Vector3.forward * _LeftFoot.localPosition.z;
		_LeftFoot.localEulerAngles = Vector3.zero;

		m_EFacing = FacingSides.FRONT;
	}
	#endregion
}
