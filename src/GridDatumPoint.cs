/// <summary>
/// Implicit numbers by position; append new points rather than inserting.
/// </summary>
public enum GridDatumPoint
{
	Left, // datum point is located left
	Center, // datum point is in center
	Right // datum point is on the right
}
