/// <summary>
/// Requires implementers to supply one parameterless OnContinueClick handler, returning nothing.
/// </summary>
public interface IDialog
{
	void OnContinueClick();
}
