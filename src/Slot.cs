using UnityEngine;

/// <summary>
/// A place on the stage where one monster sings. Its collider catches a monster dropped on it.
/// </summary>
public class Slot : MonoBehaviour {

	#region Variables
	private Item m_COMonsterOnSlot;
	#endregion

	#region Indexers
	// The monster standing here, or null.
	public Item COMonsterOnSlot {
		get {
			return m_COMonsterOnSlot;
		}
		set {
			m_COMonsterOnSlot = value;
		}
	}
	#endregion
}
