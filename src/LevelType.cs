/// <summary>
/// Five level kinds, which UIManager.ShowLevelText passes on for announcement.
/// </summary>
public enum LevelType
{
    Match,
    Join,
    MatchFast,
    MatchMorph,
    JoinMorph
}
