/// <summary>
/// Keeps shared tag and object-name strings as constants, so each spelling is defined in one place.
/// </summary>
public class Tags {
	public const string main_control = "main_control";
	public const string player = "player";
	public const string enemy = "enemy";
	public const string Lighting = "Lighting";
	public const string TransparentWall = "TransparentWall";
	public const string LerpHeight = "LerpHeight";
	public const string KeepSFX = "KeepSFX";
	public const string UICamera = "UICamera";
	public const string NGUIRoot = "NGUIRoot";
}
