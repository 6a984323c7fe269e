/// <summary>
/// Shared enums of the IDT mesh helpers.
/// </summary>
public class IDT_Enums
{
	// The corner of a quad that sits at its object's origin
	public enum EMeshAnchor
	{
		BOTTOM_LEFT,
		BOTTOM_RIGHT,
	}
}
