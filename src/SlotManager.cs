using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The stage's slots, in the order their indexes are recorded in songs, and the randomizer's
/// picks among them.
/// </summary>
public class SlotManager : TSingleton<SlotManager> {

	#region Variables
	public Slot[]	_Slots;
	#endregion

	#region Public Methods
	// A random free slot, or null when every slot is taken.
	public Slot GetRandSlot () {
		List<Slot> vFreeSlots = new List<Slot>();
		for (int i = 0; i < _Slots.Length; i++) {
			if (!_Slots[i].COMonsterOnSlot) {
				vFreeSlots.Add(_Slots[i]);
			}
		}

		if (vFreeSlots.Count > 0) {
			return vFreeSlots[UnityEngine.Random.Range(0, vFreeSlots.Count)];
		}
		return null;
	}

	/// <summary>
	/// A random slot other than coSlot, free or taken. The draw skips the last index, and a draw of
	/// coSlot itself takes the last one instead, so each other slot is equally likely.
	/// </summary>
	public Slot GetRandSlotExceptOne (Slot coSlot) {
		int nIndex = UnityEngine.Random.Range(0, _Slots.Length - 1);
		if (_Slots[nIndex] == coSlot) {
			nIndex = _Slots.Length - 1;
		}
		return _Slots[nIndex];
	}
	#endregion
}
