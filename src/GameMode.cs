/// <summary>
/// Play modes, in the order of GameModeController's entries (entry i selects mode i). Saved by
/// number as GamePlayMode, so 0 (Normal) is the mode of a player who chose none.
/// </summary>
public enum GameMode
{
	Normal,
	Timed,
	Hard,
	RELAXED
}
