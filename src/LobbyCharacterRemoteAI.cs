/// <summary>
/// Lobby AI of another player's character: walks it like the main player's lobby AI, to where
/// that player's moves send it.
/// </summary>
public class LobbyCharacterRemoteAI : LobbyCharacterAI
{
}
