/// <summary>
/// Button message sender of the game's prefabs; it sends like NGUI's UIButtonMessage.
/// </summary>
public class UIButtonMessageEx : UIButtonMessage
{
}
