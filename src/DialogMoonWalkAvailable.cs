/*
 * Dialog that hides itself when any of its buttons is pressed, whatever its name.
 */
using UnityEngine;

public class DialogMoonWalkAvailable : TDialog {
	
	protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
	{
		Visible = false;
	}
}
