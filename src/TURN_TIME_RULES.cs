/// <summary>
/// RoundOptions.TurnTimeRules: 0 per-turn default, 1 five-minute clock, 2 basic, 3 the
/// single-player challenge group.
/// </summary>
public enum TURN_TIME_RULES
{
    TOP = 3,
}
